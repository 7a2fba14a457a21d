namespace CloudStoragePicker.V225.WPFUI.View
{
    /// <summary>
    /// V240's ViewBase under this version's XAML namespace (its pages' root element is view:ViewBase).
    /// </summary>
    public class ViewBase : V240.WPFUI.View.ViewBase
    {
    }
}
