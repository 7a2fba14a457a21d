using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
// This file contains COM interop wrappers for Microsoft Word: only the members the add-in calls.

namespace Microsoft.Office.Interop.Word
{
  /// <summary>
  /// Dispatch interfaces, so calls go through IDispatch by member name; the GUIDs must match
  /// Word's. Unlike Excel.cs they are not embedded types, so the host example can share them.
  /// </summary>
  [ComImport, Guid("00020970-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface _Application
  {
    Document ActiveDocument { [return: MarshalAs(UnmanagedType.Interface)] get; }
    Dialogs Dialogs { [return: MarshalAs(UnmanagedType.Interface)] get; }
    Documents Documents { [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  [ComImport, Guid("0002096B-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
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
  [ComImport, Guid("0002096B-0000-0000-C000-000000000046")]
  public interface Document : _Document
  {
  }

  [ComImport, Guid("0002096C-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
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
  [ComImport, Guid("00020910-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface Dialogs
  {
    [IndexerName("_Default")]
    [DispId(0)]
    Dialog this[[In] WdWordDialog Index] { [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  [ComImport, Guid("000209B8-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface Dialog
  {
    /// <summary>
    /// -1 when the user confirms the dialog, 0 on Cancel.
    /// </summary>
    int Show([MarshalAs(UnmanagedType.Struct), Optional, In] object TimeOut);
  }

  public enum WdWordDialog
  {
    wdDialogFileSaveAs = 84,
  }

  public enum WdSaveOptions
  {
    wdDoNotSaveChanges = 0,
    wdSaveChanges = -1,
    wdPromptToSaveChanges = -2,
  }
}
