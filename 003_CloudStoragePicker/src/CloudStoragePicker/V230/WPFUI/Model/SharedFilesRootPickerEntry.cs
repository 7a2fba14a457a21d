/*
 * Root entry for shared files: it always appears on the file pane, reports PickerType.SharedFiles,
 * and logs in by showing the shared-files dialog.
 */
using CloudStorageService;
using System;
using System.Threading.Tasks;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    class SharedFilesRootPickerEntry : WpfRootPickerEntry
    {
        public SharedFilesRootPickerEntry(IPickerFolder pickerFolder)
            : base(pickerFolder)
        {
        }

        public override bool IsShowOnFilePane
        {
            get { return true; }
        }

        public override PickerType PickerType
        {
            get { return PickerType.SharedFiles; }
        }

        public override Task<WpfRootPickerEntry> Login(IntPtr owner)
        {
            // The task is cancelled when the dialog returns false and otherwise completes with
            // this entry; PickerEntry has to be a VirtualSharedFilesFolder for the call below.
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS(tcs => 
            {
                var virtualSharedFilesFolder = PickerEntry as PickerEntry.VirtualSharedFilesFolder;
                if (!virtualSharedFilesFolder.ShowSharedFilesDlg())
                {
                    tcs.TrySetCanceled();
                }
                else
                {
                    tcs.TrySetResult(this);
                }
            });
        }
    }
}
