using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
// This file contains COM interop wrappers for Microsoft Word: only the members the add-in calls.

namespace Microsoft.Office.Interop.Word
{
  /// <summary>
  /// Embedded interop types, declared the way Excel.cs declares Excel's: dispatch interfaces, so
  /// calls go through IDispatch by member name; the GUIDs must match Word's.
  /// </summary>
  [ComImport, Guid("00020970-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeIdentifier]
  public interface _Application
  {
    Document ActiveDocument { [return: MarshalAs(UnmanagedType.Interface)] get; }
    Dialogs Dialogs { [return: MarshalAs(UnmanagedType.Interface)] get; }
    Documents Documents { [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  [ComImport, Guid("0002096B-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeIdentifier]
  public interface _Document
  {
    string FullName { [return: MarshalAs(UnmanagedType.BStr)] get; }
    bool Saved { get; }
    int SaveFormat { get; }
    void SaveAs(
      [MarshalAs(UnmanagedType.Struct), Optional, In] object FileName,
      [MarshalAs(UnmanagedType.Struct), Optional, In] object FileFormat,
      [MarshalAs(UnmanagedType.Struct), Optional, In] object LockComments,
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Password,
      [MarshalAs(UnmanagedType.Struct), Optional, In] object AddToRecentFiles);
    void RejectAllRevisions();
    void Close(
      [MarshalAs(UnmanagedType.Struct), Optional, In] object SaveChanges,
      [MarshalAs(UnmanagedType.Struct), Optional, In] object OriginalFormat,
      [MarshalAs(UnmanagedType.Struct), Optional, In] object RouteDocument);
  }

  /// <summary>
  /// The document object as Word hands it out; it carries _Document's members.
  /// </summary>
  [ComImport, Guid("0002096B-0000-0000-C000-000000000046"), TypeIdentifier]
  public interface Document : _Document
  {
  }

  [ComImport, Guid("0002096C-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeIdentifier]
  public interface Documents
  {
    [return: MarshalAs(UnmanagedType.Interface)]
    Document Add(
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Template,
      [MarshalAs(UnmanagedType.Struct), Optional, In] object NewTemplate,
      [MarshalAs(UnmanagedType.Struct), Optional, In] object DocumentType,
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Visible);
  }

  /// <summary>
  /// Collection of Word's built-in dialogs, indexed by WdWordDialog.
  /// </summary>
  [ComImport, Guid("00020910-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeIdentifier]
  public interface Dialogs
  {
    [IndexerName("_Default")]
    [DispId(0)]
    Dialog this[[In] WdWordDialog Index] { [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  [ComImport, Guid("000209B8-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeIdentifier]
  public interface Dialog
  {
    /// <summary>
    /// -1 when the user confirms the dialog, 0 on Cancel.
    /// </summary>
    int Show([MarshalAs(UnmanagedType.Struct), Optional, In] object TimeOut);
  }

  [TypeIdentifier("00020905-0000-0000-C000-000000000046", "Microsoft.Office.Interop.Word.WdWordDialog")]
  public enum WdWordDialog
  {
    wdDialogFileSaveAs = 84,
  }

  [TypeIdentifier("00020905-0000-0000-C000-000000000046", "Microsoft.Office.Interop.Word.WdSaveOptions")]
  public enum WdSaveOptions
  {
    wdDoNotSaveChanges = 0,
    wdSaveChanges = -1,
    wdPromptToSaveChanges = -2,
  }
}
