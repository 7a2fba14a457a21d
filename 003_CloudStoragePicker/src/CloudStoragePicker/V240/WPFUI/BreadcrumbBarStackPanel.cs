namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// V230's breadcrumb bar panel over this version's crumbs (its "..." entry).
    /// </summary>
    internal class BreadcrumbBarStackPanel : V230.WPFUI.BreadcrumbBarStackPanel
    {
        protected override object CollapsedEntry
        {
            get { return Model.WpfNavigateEntry.CollapsedEntry; }
        }
    }
}
