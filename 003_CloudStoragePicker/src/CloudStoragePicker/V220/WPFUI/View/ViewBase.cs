namespace CloudStoragePicker.V220.WPFUI.View
{
    /// <summary>
    /// V240's ViewBase under this version's XAML namespace (its pages' root element is view:ViewBase).
    /// </summary>
    public class ViewBase : V240.WPFUI.View.ViewBase
    {
    }
}
