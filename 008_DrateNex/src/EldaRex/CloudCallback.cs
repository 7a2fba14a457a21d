/*
 * Keeps the same pointer bookkeeping as the DrateNex picker callback, here also serving
 * range-download and second picker callback interfaces, with one extra flag. Register passes the
 * pointer to SetWxfApiVersion, and ClearCallback saves it for RestoreCallback to reinstate.
 */
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker;
using CloudStorageService;

namespace EldaRex
{
    unsafe partial class CloudCallback : IPickerCallback,
        IPickerRangeDownloadCallback,
        IPickerCallback2
    {
        unsafe EldaRexCloudCallback* callback_;
        /// <summary>
        /// Only ClearCallback writes this, so restoring after Unregister yields the last cleared
        /// pointer, or null if none was cleared.
        /// </summary>
        unsafe EldaRexCloudCallback* lastCallback_;
        bool v4_;
        bool v5_;
        bool v11_;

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
            lastCallback_ = callback_;
            callback_ = null;
        }

        public virtual unsafe void RestoreCallback()
        {
            callback_ = lastCallback_;
        }
    }
}
