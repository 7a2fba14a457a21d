/*
 * Stores a picker callback's native pointer, activation-context source and class ID on a
 * TransParam, then later rebuilds a COM IPickerCallback from them. GetPickerCallback returns null
 * unless SetPickerCallback stored a non-empty context source and a nonzero pointer. The object is
 * created while a temporary activation context is active and receives the stored pointer through
 * SetContent. The context is deactivated and released before returning.
 */
using System;
using System.Runtime.InteropServices;
using DALTATEC.CmbPDFOptionsDlg.Utils;

namespace DALTATEC
{
    static class TransParamExtension
    {
        public static void SetPickerCallback(this TransParam tp, Int64 content, string actctx, Guid clsid)
        {
            tp.PickerCallbackContent = new IntPtr(content);
            tp.PickerCallbackACTCTX = actctx;
            tp.PickerCallbackCLSID = clsid;
        }
        public static IPickerCallback GetPickerCallback(this TransParam tp)
        {
            if (string.IsNullOrEmpty(tp.PickerCallbackACTCTX) || tp.PickerCallbackContent == IntPtr.Zero)
                return null;

            IntPtr oldActCtx = IntPtr.Zero;
            IntPtr cookie = IntPtr.Zero;

            try
            {
                NativeMethods.ACTCTX ctx = new NativeMethods.ACTCTX();
                // The Win32 activation API expects cbSize to hold the structure's own size.
                ctx.cbSize = Convert.ToUInt32(Marshal.SizeOf(typeof(NativeMethods.ACTCTX)));
                ctx.dwFlags = 8u;
                ctx.lpSource = tp.PickerCallbackACTCTX;
                ctx.lpResourceName = new IntPtr(2);

                cookie = NativeMethods.CreateActCtxW(ref ctx);

                object instance;
                string errorMessage;
                if (cookie != IntPtr.Zero && NativeMethods.ActivateActCtx(cookie, out oldActCtx) && NativeMethods.CreateComObject(tp.PickerCallbackCLSID, typeof(IPickerCallback).GUID, out instance, out errorMessage))
                {
                    var ins = instance as IPickerCallback;
                    ins.SetContent(((IntPtr)tp.PickerCallbackContent).ToInt64());
                    return ins;
                }
            }
            finally
            {
                // Deactivates before releasing, the reverse of the setup order; each step runs
                // only if its earlier step produced a handle.
                if (oldActCtx != IntPtr.Zero)
                    NativeMethods.DeactivateActCtx(0, oldActCtx);

                if (cookie != IntPtr.Zero)
                    NativeMethods.ReleaseActCtx(cookie);
            }
            return null;
        }
    }
}
