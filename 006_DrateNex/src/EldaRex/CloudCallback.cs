/*
 * Keeps the native callback pointer behind three picker interfaces and can detach and reattach it
 * through one saved slot.
 */
namespace EldaRex
{
    using CloudStoragePicker;

    partial class CloudCallback : IPickerCallback, IPickerRangeDownloadCallback, IPickerCallback2
    {
        unsafe EldaRexCloudCallback* callback_;
        unsafe EldaRexCloudCallback* lastCallback_;

        bool v4_ = false;
        bool v5_ = false;
        bool v11_ = false;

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
            // Leaves lastCallback_ as it is, so a later RestoreCallback can bring back a pointer
            // saved before this call.
            callback_ = null;
        }

        public virtual unsafe void ClearCallback()
        {
            lastCallback_ = callback_;
            callback_ = null;
        }

        public virtual unsafe void RestoreCallback()
        {
            // Without an earlier ClearCallback, this sets callback_ to null, which the constructor
            // stores in lastCallback_.
            callback_ = lastCallback_;
        }
    }

}
