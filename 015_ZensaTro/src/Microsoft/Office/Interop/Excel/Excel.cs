/*
 * Declares two late-bound Excel interfaces: Dialogs is indexed by an XlBuiltInDialog value and
 * returns a Dialog, whose Show passes up to thirty arguments to that dialog. Both interfaces are
 * dispatch-only, so each call goes through IDispatch by its DispId. Those ids and the GUIDs must
 * match Excel's type library, or calls reach the wrong member.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
// This file contains COM interop wrappers for Microsoft Excel.

namespace Microsoft.Office.Interop.Excel
{
  /// <summary>
  /// Show is invoked by DispId 496 rather than by vtable slot, so the order of members declared
  /// here does not matter.
  /// </summary>
  [ComImport]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  [Guid("0002087A-0000-0000-C000-000000000046")]
  [TypeIdentifier]
  public interface Dialog
  {
    /// <summary>
    /// Each ArgN is marshaled as a VARIANT. Because the arguments are Optional, omitted ones reach
    /// Excel as missing values, so callers pass only the arguments the dialog uses.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(496)]
    bool Show(
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg1, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg2, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg3, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg4, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg5, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg6, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg7, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg8, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg9, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg10, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg11, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg12, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg13, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg14, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg15, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg16, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg17, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg18, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg19, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg20, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg21, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg22, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg23, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg24, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg25, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg26, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg27, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg28, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg29, 
      [MarshalAs(UnmanagedType.Struct), Optional, In] object Arg30);
  }

  /// <summary>
  /// Inheriting IEnumerable lets the collection be walked with foreach through the COM enumerator.
  /// </summary>
  [ComImport, Guid("00020879-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeIdentifier]
  public interface Dialogs : IEnumerable
  {
    /// <summary>
    /// DispId 0 makes this the default member. It is exposed to .NET as an indexer named _Default,
    /// so dialogs[index] fetches one Dialog.
    /// </summary>
    [IndexerName("_Default")]
    [DispId(0)]
    Dialog this[[In] XlBuiltInDialog Index]
    {
      [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
      [DispId(0)]
      [return: MarshalAs(UnmanagedType.Interface)]
      get;
    }
  }
}
