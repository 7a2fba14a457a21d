using System;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// Base of this version's file pane page view models (V215's FilePaneViewModelBase&lt;,&gt;) over its pane,
    /// context and host.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModelBase : V215.WPFUI.ViewModel.FilePaneViewModelBase<FilePaneViewModel, WpfFileRootContext>
    {
        public FilePaneViewModelBase(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
            : base(filePaneViewModel, adjustPaneCursor)
        {
        }

        protected override void OnFilePaneMaximizeButton(bool expand) => RootContext.Callback.OnFilePaneMaximizeButton(expand);

        protected override void OnFilePaneAddButton(DownloadList list) => RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Add, list);
    }
}
