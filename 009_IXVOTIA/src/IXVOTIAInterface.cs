/*
 * Declares the COM-visible entry points, with a fixed GUID and an IUnknown-based layout. That
 * layout places the methods in declaration order, so reordering or inserting members breaks
 * compiled COM clients. The DispIds matter only to IDispatch callers.
 */
using System.Runtime.InteropServices;

namespace IXVOTIA
{
    [GuidAttribute("6276BD01-4E99-45B7-B1B3-13C2FCDC7AAF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisibleAttribute(true)]
    public interface IXVOTIAInterface
    {
        [DispId(1)]
        bool InitLicense();

        [DispId(2)]
        bool SetSourceFile(string sourceFile);

        [DispId(3)]
        bool Transform(string outputFile);

        [DispId(4)]
        void SetImageOption(int imageFormat);

        [DispId(5)]
        int GetErrorCode();

        [DispId(6)]
        string GetErrorDescription();

        [DispId(7)]
        void Abort();

        [DispId(8)]
        bool SetMultiSourceFile(string sourceFile);
    }
}
