using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
  /// <summary>
  /// Office asks an add-in that implements this for the XML of its ribbon tab.
  /// </summary>
  [ComImport, Guid("000C0396-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IRibbonExtensibility
  {
    [DispId(1)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string GetCustomUI([In, MarshalAs(UnmanagedType.BStr)] string RibbonID);
  }

  /// <summary>
  /// The ribbon control whose action called the add-in back.
  /// </summary>
  [ComImport, Guid("000C0395-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IRibbonControl
  {
    [DispId(1)]
    string Id { [return: MarshalAs(UnmanagedType.BStr)] get; }
  }
}
