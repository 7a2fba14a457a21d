using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
  /// <summary>
  /// Index of Excel's built-in dialogs in the Dialogs collection.
  /// </summary>
  [TypeIdentifier("00020813-0000-0000-C000-000000000046", "Microsoft.Office.Interop.Excel.XlBuiltInDialog")]
  public enum XlBuiltInDialog
  {
    xlDialogSaveAs = 5,
  }
}
