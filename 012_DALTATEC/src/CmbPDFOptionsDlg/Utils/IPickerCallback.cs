using System.Runtime.InteropServices;

namespace DALTATEC.CmbPDFOptionsDlg.Utils
{
    /// <summary>
    /// The cloud picker's callback object, created by CLSID in the picker's activation context.
    /// Only SetContent is called here. The native interface id is not in the repo: the Guid below
    /// is a placeholder that must be replaced by the picker's real IID.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("3C1D3B52-7F0E-4B55-9E3B-6E2B9C0A5D11")]
    public interface IPickerCallback
    {
        void SetContent(long content);
    }
}
