/*
 * Turns one dlg.template section into a row of control models. The constructor walks the section's
 * columns and elements, and CreateModel picks a model for each element from its runtime type and
 * its element ids. Every group or single-control model it builds is also stored on the shared
 * window view model, so later code reaches it there as well as through Controls. LabelModel fills
 * its text only when Init runs, reading the navigator's GalroVelInfo, which must be available by
 * then.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using GalroVel.ViewModel;

namespace GalroVel.Model.ControlModel
{
    /// <summary>
    /// One row of the action window, built from a dlg.template section. Each ui element becomes a
    /// control model; control groups become the view model their control ids name (radio buttons
    /// *RB, check boxes *CB, command buttons *CMD, size filter FSF*, the age/auto-select combo),
    /// and the single controls LV (file list), FV (files visibility), AR (age range) and PV
    /// (preview) become theirs. The created view models are registered on the window's view model.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class SectionModel : ModelBase
    {
        /// <summary>
        /// Holds only the elements CreateModel recognised, in column order and then in element
        /// order within each column.
        /// </summary>
        private readonly ObservableCollection<ControlBaseModel> _controls = new ObservableCollection<ControlBaseModel>();

        public SectionModel(DlgSection dlgSection, int rowIndex, ListViewNavigator listViewNavigator, BGTActionWindowViewModel viewModels)
        {
            RowIndex = rowIndex;
            // The counter advances once per column even when none of that column's elements yields
            // a model, so WidthIndex stays the column's position in the template: with columns
            // [icon, label] and [group], the icon and label get 0 and the group gets 1.
            int column = 0;
            foreach (DlgColumn dlgColumn in dlgSection.dlgColumns)
            {
                foreach (DlgUIElement element in dlgColumn.dlgUIElements)
                {
                    ControlBaseModel model = CreateModel(element, rowIndex, listViewNavigator, viewModels);
                    // Unrecognised elements come back null and are dropped without taking a slot.
                    if (model != null)
                    {
                        model.WidthIndex = column;
                        _controls.Add(model);
                    }
                }
                column++;
            }
        }

        public int RowIndex { get; }

        public ObservableCollection<ControlBaseModel> Controls => _controls;

        /// <summary>
        /// The type checks run before the id switch, so an icon, label or group is never matched by
        /// its id. Each assignment to a viewModels property replaces any earlier one: if a template
        /// holds two groups of one kind, both appear in Controls but only the later one stays
        /// registered.
        /// </summary>
        private static ControlBaseModel CreateModel(DlgUIElement element, int rowIndex, ListViewNavigator navigator, BGTActionWindowViewModel viewModels)
        {
            if (element is DlgIcon icon)
            {
                return new IconModel(icon, rowIndex, navigator, viewModels);
            }
            if (element is DlgLabel label)
            {
                LabelModel labelModel = new LabelModel(label, rowIndex, navigator, viewModels);
                // The collection is created on the first label and then shared by every later
                // section built with the same viewModels.
                if (viewModels.LabelModels == null)
                {
                    viewModels.LabelModels = new LabelModels();
                }
                viewModels.LabelModels.Add(labelModel);
                return labelModel;
            }
            if (element is DlgControlsGroup group)
            {
                // Null ids become empty strings so the EndsWith and StartsWith tests below cannot
                // throw; an empty id matches none of them.
                string[] ids = group.dlgControls.Select(c => c.elementId ?? string.Empty).ToArray();
                // The first matching test wins, so a group holding both an *RB and a *CB id
                // becomes a radio-button model.
                if (ids.Any(id => id.EndsWith("RB")))
                {
                    return viewModels.RadioButtonActionsViewModel = new RadioButtonActionsViewModel(group, rowIndex, navigator, viewModels);
                }
                if (ids.Any(id => id.EndsWith("CB")))
                {
                    return viewModels.CheckBoxActionsViewModel = new CheckBoxActionsViewModel(group, rowIndex, navigator, viewModels);
                }
                if (ids.Any(id => id.EndsWith("CMD")))
                {
                    return viewModels.CmdButtonActionsViewModel = new CmdButtonActionsViewModel(group, rowIndex, navigator, viewModels);
                }
                if (ids.Any(id => id.StartsWith("FSF")))
                {
                    return viewModels.FileSizeFilterActionsViewModel = new FileSizeFilterActionsViewModels(group, rowIndex, navigator, viewModels);
                }
                // Any group whose ids match none of the patterns, including a group with no
                // controls, falls through to the combo box model.
                return viewModels.ComboBoxActionsViewModel = new ComboBoxActionsViewModels(group, rowIndex, navigator, viewModels);
            }
            // A null or unknown id matches no case and yields null.
            switch (element.elementId)
            {
                case "LV":
                    return viewModels.ListViewModel = new ActionListViewViewModel(rowIndex, navigator, viewModels);
                case "FV":
                    return viewModels.FilesVisibilityViewModel = new FilesVisibilityViewModel(rowIndex, GetAttribute(element, "text"), GetAttribute(element, "ignoredText"), navigator, viewModels);
                case "AR":
                    return viewModels.AgeRangeViewModel = new AgeRangeViewModel(rowIndex, navigator, viewModels);
                case "PV":
                    return viewModels.PreviewViewModel = new PreviewViewModel(rowIndex, navigator, viewModels);
            }
            return null;
        }

        private static string GetAttribute(DlgUIElement element, string name)
        {
            // Gives an empty string when the attribute list or the attribute is missing; with
            // duplicate names the first one wins.
            return element.dlgAttributes?.FirstOrDefault(a => a.name == name)?.value ?? string.Empty;
        }
    }

    /// <summary>
    /// A text of the action window: PM the primary message (the organizer's for organizers), SM
    /// the secondary message, LH the file list's header, otherwise the element's text attribute.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LabelModel : ControlBaseModel
    {
        private readonly DlgLabel _dlgLabel;
        private string _content;
        private string _toolTip;
        private bool _isShowToolTip;

        /// <summary>
        /// Only keeps the template label; Content stays null until Init runs.
        /// </summary>
        public LabelModel(DlgLabel dlgLabel, int rowIndex, ListViewNavigator listViewNavigator, IBGTViewModels bGTViewModels)
            : base(rowIndex, 0, listViewNavigator, bGTViewModels)
        {
            _dlgLabel = dlgLabel;
        }

        public string Content
        {
            get { return _content; }
            set { if (_content != value) { _content = value; Notify("Content"); } }
        }

        public string ToolTip
        {
            get { return _toolTip; }
            set { if (_toolTip != value) { _toolTip = value; Notify("ToolTip"); } }
        }

        public bool IsShowToolTip
        {
            get { return _isShowToolTip; }
            set { if (_isShowToolTip != value) { _isShowToolTip = value; Notify("IsShowToolTip"); } }
        }

        public void Init()
        {
            IGalroVelInfo info = ListViewNavigator.GalroVelInfo;
            switch (_dlgLabel.elementId)
            {
                case "PM":
                    // The organizer branch sets only Content, so ToolTip and IsShowToolTip keep
                    // whatever values they had before.
                    if (info.GetToolUICategory() == BGTUICategory.Organizer)
                    {
                        Content = info.GetOrganizerMessage();
                    }
                    else
                    {
                        bool showToolTip;
                        string toolTip;
                        // Both tooltip outputs come from this one call, so the tooltip's
                        // visibility and its text are always set together.
                        Content = info.GetPrimaryMessage(out showToolTip, out toolTip);
                        IsShowToolTip = showToolTip;
                        ToolTip = toolTip;
                    }
                    break;
                case "SM":
                    Content = info.GetSecondaryMessage();
                    break;
                case "LH":
                    Content = info.GetFileListName();
                    break;
                default:
                    Content = _dlgLabel.dlgAttributes?.FirstOrDefault(a => a.name == "text")?.value ?? string.Empty;
                    break;
            }
        }
    }
}
