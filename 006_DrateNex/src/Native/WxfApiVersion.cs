namespace EldaRex
{
    unsafe partial class CloudCallback
    {
        // Records which WXF API versions the native callback supports: the native callback
        // (EldaRexCloudCallback: its vtable, then the WXF API version it was built for) is asked
        // once, when it is registered.
        void SetWxfApiVersion(EldaRexCloudCallback* callback)
        {
            int version = DrateNex.WxfApi.VersionOf(callback);
            v4_ = version >= 4;
            v5_ = version >= 5;
            v11_ = version >= 11;
        }
    }
}

namespace DrateNex
{
    unsafe partial class CloudCallback
    {
        void SetWxfApiVersion(EldaRexCloudCallback* callback)
        {
            int version = WxfApi.VersionOf(callback);
            v4_ = version >= 4;
            v5_ = version >= 5;
        }
    }

    static unsafe class WxfApi
    {
        /// <summary>
        /// The WXF API version a native callback reports: the int after its vtable pointer; 0 for
        /// no callback.
        /// </summary>
        internal static int VersionOf(EldaRexCloudCallback* callback)
        {
            return callback == null ? 0 : *(int*)((byte*)callback + sizeof(void*));
        }
    }
}
