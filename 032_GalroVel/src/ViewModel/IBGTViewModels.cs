namespace GalroVel.ViewModel
{
    /// <summary>
    /// The action window's view models, as the controls reach each other through it.
    /// </summary>
    public interface IBGTViewModels
    {
        ActionListViewViewModel ListViewModel { get; set; }
        FilesVisibilityViewModel FilesVisibilityViewModel { get; set; }
        AgeRangeViewModel AgeRangeViewModel { get; set; }
        RadioButtonActionsViewModel RadioButtonActionsViewModel { get; set; }
        PreviewViewModel PreviewViewModel { get; set; }
        CheckBoxActionsViewModel CheckBoxActionsViewModel { get; set; }
        CmdButtonActionsViewModel CmdButtonActionsViewModel { get; set; }
        ComboBoxActionsViewModels ComboBoxActionsViewModel { get; set; }
        FileSizeFilterActionsViewModels FileSizeFilterActionsViewModel { get; set; }
    }
}
