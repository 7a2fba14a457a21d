/*
 * Holds a native callback pointer and can detach it into a one-slot save and reattach it later.
 * Register also passes the new pointer to SetWxfApiVersion.
 */
namespace DrateNex
{
    using CloudStoragePicker;

    partial class CloudCallback : IPickerCallback
    {
        unsafe EldaRexCloudCallback* callback_;
        unsafe EldaRexCloudCallback* lastCallback_;

        bool v4_ = false;
        bool v5_ = false;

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
            // ClearCallback and RestoreCallback must alternate. A second ClearCallback saves null,
            // so the next RestoreCallback leaves no callback.
            lastCallback_ = callback_;
            callback_ = null;
        }

        public virtual unsafe void RestoreCallback()
        {
            callback_ = lastCallback_;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool OnPickerRecentFilesAction(CloudStoragePicker.WPFUI.MenuItemOperation operation, string name)
        {
            return false;
        }
    }

}
