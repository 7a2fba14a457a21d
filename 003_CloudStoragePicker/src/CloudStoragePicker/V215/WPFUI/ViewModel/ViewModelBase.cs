namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    /// <summary>
    /// The shared view-model base under this version's name: its files name it in their own namespace.
    /// It stands on V220's (an empty subclass too), so the page base both versions share
    /// (FilePaneViewModelBase&lt;,&gt;, on this one) serves both versions' command models.
    /// </summary>
    public class ViewModelBase : global::CloudStoragePicker.V220.WPFUI.ViewModel.ViewModelBase
    {
    }
}
