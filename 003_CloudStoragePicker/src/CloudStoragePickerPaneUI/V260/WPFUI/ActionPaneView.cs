namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    /// <summary>
    /// The action pane's saved view (registry value ActionPaneDefaultView): buttons with their
    /// labels, or icons only.
    /// </summary>
    public enum ActionPaneView
    {
        State_Text = 0,
        State_Icon = 1,
    }
}
