/*
 * Keeps an unmanaged pointer to an EldaRexCloudCallback for picker events, plus one saved copy.
 * Register stores the pointer and hands it to SetWxfApiVersion, while ClearCallback parks it and
 * RestoreCallback puts it back, so those two run as a pair.
 */
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker;
using CloudStorageService;

namespace DrateNex
{
    unsafe partial class CloudCallback : IPickerCallback
    {
        unsafe EldaRexCloudCallback* callback_;
        unsafe EldaRexCloudCallback* lastCallback_;
        bool v4_;
        bool v5_;

        public unsafe CloudCallback()
        {
            callback_ = null;
            lastCallback_ = null;
            v4_ = false;
            v5_ = false;
        }

        public unsafe void Register(EldaRexCloudCallback* callback)
        {
            callback_ = callback;
            SetWxfApiVersion(callback);
        }

        public unsafe void Unregister()
        {
            callback_ = null;
        }

        public virtual unsafe void ClearCallback()
        {
            // Saving before nulling is what lets RestoreCallback undo this, whereas Unregister
            // drops the pointer without saving it.
            lastCallback_ = callback_;
            callback_ = null;
        }

        public virtual unsafe void RestoreCallback()
        {
            callback_ = lastCallback_;
        }

        public virtual bool OnPickerRecentFilesAction(CloudStoragePicker.WPFUI.MenuItemOperation operation, string name)
        {
            // Every recent-files menu action is declined, whatever the operation or name.
            return false;
        }
    }
}
