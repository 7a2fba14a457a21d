// Stands in for the COM objects Office hands an add-in. Under Mono a managed class cannot pose as
// a COM object (the add-in releases what Word gives it with Marshal.ReleaseComObject), so each
// stand-in object is a native COM object: IUnknown and IDispatch slots, then the interface's
// methods in the order the add-in's interop interface declares them, each calling a managed
// delegate. The runtime wraps it as a real COM object. Members the add-in calls late-bound, by
// name, are answered through IDispatch (GetIDsOfNames, Invoke); Mono's Type.InvokeMember does
// not late-bind to COM objects, so only the .NET Framework reaches them.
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
    const int DISPID_UNKNOWN = -1, DISP_E_UNKNOWNNAME = unchecked((int)0x80020006), DISP_E_MEMBERNOTFOUND = unchecked((int)0x80020003);
    static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
    static readonly Guid IID_IDispatch = new Guid("00020400-0000-0000-C000-000000000046");
    static readonly List<object> alive = new List<object>();
    static readonly List<IntPtr> objects = new List<IntPtr>();

    // Unloading a domain (as the test runner does) finalizes all its objects, reachable or not,
    // in no set order; a delegate's finalizer frees the native entry point of its slot. A runtime
    // wrapper finalized after that would call Release through freed code, so before the domain
    // goes, every wrapper of these objects is released while the slots still stand.
    static NativeComObject()
    {
      AppDomain.CurrentDomain.DomainUnload += delegate
      {
        foreach (IntPtr obj in objects)
          Marshal.FinalReleaseComObject(Marshal.GetObjectForIUnknown(obj));
      };
    }

    [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int QueryInterfaceFn(IntPtr self, ref Guid iid, out IntPtr ppv);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int RefFn(IntPtr self);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int GetIDsOfNamesFn(IntPtr self, ref Guid iid, IntPtr names, int count, int lcid, IntPtr dispIds);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int InvokeFn(IntPtr self, int dispId, ref Guid iid, int lcid, short flags, IntPtr dispParams, IntPtr result, IntPtr excepInfo, IntPtr argErr);

    /// <summary>
    /// Creates the native object for interface T (and the interfaces it derives from); methods
    /// fill the slots after IDispatch's. The object lives as long as the process (its slots as
    /// long as the domain).
    /// </summary>
    public static IntPtr Create<T>(params Delegate[] methods)
    {
      return Create<T>(new Dictionary<string, Func<Variant[], int>>(), methods);
    }

    /// <summary>
    /// As Create, with members called by name through IDispatch: each gets its arguments in the
    /// order of the member's parameter list (an omitted optional one as VT_ERROR).
    /// </summary>
    public static IntPtr Create<T>(IDictionary<string, Func<Variant[], int>> byName, params Delegate[] methods)
    {
      List<Func<Variant[], int>> members = byName.Values.ToList();
      List<string> names = byName.Keys.ToList();
      GetIDsOfNamesFn getIDsOfNames = delegate (IntPtr self, ref Guid iid, IntPtr nameArray, int count, int lcid, IntPtr dispIds)
      {
        int index = names.FindIndex(n => String.Equals(n, Marshal.PtrToStringUni(Marshal.ReadIntPtr(nameArray)), StringComparison.OrdinalIgnoreCase));
        for (int i = 0; i < count; i++)
          Marshal.WriteInt32(dispIds, i * 4, i == 0 && index >= 0 ? index + 1 : DISPID_UNKNOWN);
        return index >= 0 && count == 1 ? S_OK : DISP_E_UNKNOWNNAME;
      };
      InvokeFn invoke = delegate (IntPtr self, int dispId, ref Guid iid, int lcid, short flags, IntPtr dispParams, IntPtr result, IntPtr excepInfo, IntPtr argErr)
      {
        if (dispId < 1 || dispId > members.Count)
          return DISP_E_MEMBERNOTFOUND;
        // DISPPARAMS: the arguments, last first; then named-argument ids and the two counts.
        IntPtr args = Marshal.ReadIntPtr(dispParams);
        int count = Marshal.ReadInt32(dispParams, 2 * IntPtr.Size);
        int size = Marshal.SizeOf(typeof(Variant));
        Variant[] values = Enumerable.Range(0, count)
          .Select(i => (Variant)Marshal.PtrToStructure(args + (count - 1 - i) * size, typeof(Variant))).ToArray();
        return members[dispId - 1](values);
      };

      Guid[] iids = new[] { IID_IUnknown, IID_IDispatch, typeof(T).GUID }.Concat(typeof(T).GetInterfaces().Select(i => i.GUID)).ToArray();
      QueryInterfaceFn qi = delegate (IntPtr self, ref Guid iid, out IntPtr ppv)
      {
        ppv = iids.Contains(iid) ? self : IntPtr.Zero;
        return ppv == IntPtr.Zero ? E_NOINTERFACE : S_OK;
      };
      RefFn addRef = self => 1, release = self => 1, notImpl = self => E_NOTIMPL;
      List<Delegate> slots = new List<Delegate> { qi, addRef, release, notImpl, notImpl, getIDsOfNames, invoke };
      slots.AddRange(methods);
      alive.AddRange(slots);

      IntPtr vtbl = Marshal.AllocHGlobal(IntPtr.Size * slots.Count);
      for (int i = 0; i < slots.Count; i++)
        Marshal.WriteIntPtr(vtbl, i * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(slots[i]));
      IntPtr obj = Marshal.AllocHGlobal(IntPtr.Size);
      Marshal.WriteIntPtr(obj, vtbl);
      objects.Add(obj);
      return obj;
    }

    public static object Wrap<T>(IntPtr obj)
    {
      return Marshal.GetObjectForIUnknown(obj);
    }
  }
}
