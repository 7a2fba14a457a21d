/*
 * Root entry for shared files that is always shown on the file pane and always reports SharePoint.
 * Its Login shows the shared-files dialog instead of creating an account.
 */
using CloudStoragePicker.PickerEntry;
using System;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker.V215.WPFUI.Model
{
    class SharedFilesRootPickerEntry : WpfRootPickerEntry
    {
        public SharedFilesRootPickerEntry(IPickerFolder pickerFolder)
            : base(pickerFolder)
        { }

        public override bool IsShowOnFilePane
        {
            get { return true; }
        }

        public override PickerType PickerType
        {
            get { return PickerType.SharePoint; }
        }

        public override Task<WpfRootPickerEntry> Login(IntPtr owner)
        {
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS<WpfRootPickerEntry>((tcs) =>
            {
                // Assumes the folder is a VirtualSharedFilesFolder. A false dialog result cancels
                // the task; otherwise the task completes with this same entry, not a new one.
                if (!(this.PickerEntry as VirtualSharedFilesFolder).ShowSharedFilesDlg())
                {
                    tcs.TrySetCanceled();
                    return;
                }
                tcs.TrySetResult(this);
            });
        }
    }
}
