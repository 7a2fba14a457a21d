/*
 * Holds a raw pointer to an unmanaged callback and implements the picker callback interfaces.
 * Register, Unregister, ClearCallback and RestoreCallback swap that pointer, and ClearCallback
 * keeps a saved copy so RestoreCallback can reinstate it.
 */
using CloudStoragePicker;


namespace EldaRex
{
    // コールバックラッパー
    internal unsafe partial class CloudCallback :
        IPickerCallback,
        IPickerRangeDownloadCallback,
        IPickerCallback2
    {
        private EldaRexCloudCallback* callback_;
        private EldaRexCloudCallback* lastCallback_;

        bool v4_ = false;
        bool v5_ = false;
        bool v11_ = false;


        public CloudCallback()
        {
            callback_ = null;
            lastCallback_ = null;
        }



        // コールバック処理をセットする
        public void Register(EldaRexCloudCallback* callback)
        {
            callback_ = callback;

            SetWxfApiVersion(callback);
        }
        // コールバック処理の解除をする
        public void Unregister()
        {
            // lastCallback_ is kept, so a later RestoreCallback can bring back an earlier pointer.
            callback_ = null;
        }
        // コールバックを一時的に無効にする
        public virtual void ClearCallback()
        {
            // Calling this twice without a restore saves null, so a later RestoreCallback leaves
            // the callback null.
            lastCallback_ = callback_;
            callback_ = null;
        }
        //　一時的に無効にしたコールバックを元に戻す
        public virtual void RestoreCallback()
        {
            callback_ = lastCallback_;
        }
    }
}
