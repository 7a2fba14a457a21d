// Stands in for the COM objects Office hands an add-in. Under Mono a managed class cannot pose as
// a COM object (the add-in releases what Word gives it with Marshal.ReleaseComObject), so each
// stand-in object is a native COM object: IUnknown and IDispatch slots, then the interface's
// methods in the order the add-in's interop interface declares them, each calling a managed
// delegate. The runtime wraps it as a real COM object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace OfficeHost
{
  /// <summary>
  /// A VARIANT as passed by value: the type tag, then the value (a BSTR, an int, a VARIANT_BOOL).
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct Variant
  {
    public ushort vt;
    public ushort reserved1, reserved2, reserved3;
    public IntPtr value;
    public IntPtr value2;

    public string AsString()
    {
      return vt == 8 ? Marshal.PtrToStringBSTR(value) : null;
    }

    public int? AsInt()
    {
      if (vt == 3 || vt == 2 || vt == 11)
        return vt == 2 || vt == 11 ? (short)value.ToInt64() : (int)value.ToInt64();
      return null;
    }
  }

  static class NativeComObject
  {
    const int S_OK = 0, E_NOINTERFACE = unchecked((int)0x80004002), E_NOTIMPL = unchecked((int)0x80004001);
    static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
    static readonly Guid IID_IDispatch = new Guid("00020400-0000-0000-C000-000000000046");
    static readonly List<object> alive = new List<object>();

    [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int QueryInterfaceFn(IntPtr self, ref Guid iid, out IntPtr ppv);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int RefFn(IntPtr self);

    /// <summary>
    /// Creates the native object for interface T (and the interfaces it derives from); methods
    /// fill the slots after IDispatch's. The object lives as long as the process.
    /// </summary>
    public static IntPtr Create<T>(params Delegate[] methods)
    {
      Guid[] iids = new[] { IID_IUnknown, IID_IDispatch, typeof(T).GUID }.Concat(typeof(T).GetInterfaces().Select(i => i.GUID)).ToArray();
      QueryInterfaceFn qi = delegate (IntPtr self, ref Guid iid, out IntPtr ppv)
      {
        ppv = iids.Contains(iid) ? self : IntPtr.Zero;
        return ppv == IntPtr.Zero ? E_NOINTERFACE : S_OK;
      };
      RefFn addRef = self => 1, release = self => 1, notImpl = self => E_NOTIMPL;
      List<Delegate> slots = new List<Delegate> { qi, addRef, release, notImpl, notImpl, notImpl, notImpl };
      slots.AddRange(methods);
      alive.AddRange(slots);

      IntPtr vtbl = Marshal.AllocHGlobal(IntPtr.Size * slots.Count);
      for (int i = 0; i < slots.Count; i++)
        Marshal.WriteIntPtr(vtbl, i * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(slots[i]));
      IntPtr obj = Marshal.AllocHGlobal(IntPtr.Size);
      Marshal.WriteIntPtr(obj, vtbl);
      return obj;
    }

    public static object Wrap<T>(IntPtr obj)
    {
      return Marshal.GetObjectForIUnknown(obj);
    }
  }
}
