/*
 * Drives the Windows shell drag-image helper and reads and writes custom clipboard formats on a
 * COM IDataObject during drag and drop. The source side calls InitDrag. The target side forwards
 * WPF drag events through DragEnter, DragOver, Drop and DragLeave to one shared helper object,
 * converting positions to integer points. Format ids are registered once when the type loads and
 * are shared by every method. Setters allocate a 4-byte HGLOBAL and call SetData while ignoring
 * any exception. Getters query the format, fetch the medium, lock it, read it and unlock it, and
 * any failure along the way yields None, null or false.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using IDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace CloudStoragePicker.V240.WPFUI
{
    internal static class WpfDragDropHelper
    {
#pragma warning disable SA1310 // FieldNamesMustNotContainUnderscore

        /// <summary>
        /// RegisterWindowMessage returns the same id for the same string across the system, so
        /// window procedures can compare incoming messages against this value.
        /// </summary>
        public static readonly int
            DragImageMsg = NativeMethods.RegisterWindowMessage
                                            ("ShellGetDragImage");

        /// <summary>
        /// A single shared COM instance. Each call casts it to either IDragSourceHelper or
        /// IDropTargetHelper, since both interfaces are reached on the same object.
        /// </summary>
        private static readonly NativeMethods.DragDropHelper DragDropHelper =
            new NativeMethods.DragDropHelper();

        /// <summary>
        /// Registered formats fall in the range 0xC000 to 0xFFFF. The cast to short wraps them into
        /// negative numbers but keeps the 16 bits that FORMATETC.cfFormat carries; for example,
        /// 0xC000 (49152) becomes -16384.
        /// </summary>
        private static readonly short CF_PERFORMEDDROPEFFECT =
            (short)NativeMethods.RegisterClipboardFormat
            ("Performed DropEffect");

        private static readonly short CF_LOGICALPERFORMEDDROPEFFECT =
            (short)NativeMethods.RegisterClipboardFormat
            ("Logical Performed DropEffect");

        private static readonly short CF_PREFERREDDROPEFFECT =
            (short)NativeMethods.RegisterClipboardFormat
                                       ("Preferred DropEffect");

        /// <summary>
        /// This format carries no payload. Its mere presence marks a drag as internal, and
        /// CheckInternalDrop tests for it.
        /// </summary>
        private static readonly short CF_INTERNALDROPEFFECT =
            (short)NativeMethods.RegisterClipboardFormat
                                     ("Quavotor Internal DropEffect");

        private static readonly short CF_WPFDROP =
            (short)NativeMethods.RegisterClipboardFormat
                    ("QuavoTor WPF Drop Format");

        private static readonly short CF_CURRENTPROCESSID =
            (short)NativeMethods.RegisterClipboardFormat
                ("QuavoTor Current Process Id Format");

        private static readonly short CF_DRAG_SOURCE =
            (short)NativeMethods.RegisterClipboardFormat
                ("QuavoTor Drag Source");

#pragma warning restore SA1310 // FieldNamesMustNotContainUnderscore

        /// <summary>
        /// The visual must be hosted in an HwndSource, because otherwise hwnd is null and reading
        /// Handle throws. The point passed is (0,0), and the WPFDataObject must also be usable as a
        /// COM IDataObject for the cast to succeed.
        /// </summary>
        public static void InitDrag(WPFDataObject dataObject, Visual visual)
        {
            var hwnd = PresentationSource.FromVisual(visual) as HwndSource;
            NativeMethods.POINT pt;
            pt.x = pt.y = 0;
            ((NativeMethods.IDragSourceHelper)DragDropHelper).InitializeFromWindow
                (hwnd.Handle, ref pt, (IDataObject)dataObject);
        }

        /// <summary>
        /// Coordinates come from the event relative to relativeTo. The window handle is taken from
        /// visual, which must be hosted in an HwndSource.
        /// </summary>
        public static void DragEnter(DragEventArgs e, Visual visual,
                    IInputElement relativeTo)
        {
            NativeMethods.POINT point;
            var pt = e.GetPosition(relativeTo);
            // The casts truncate toward zero, so 12.7 becomes 12 and -0.5 becomes 0.
            point.x = (int)pt.X;
            point.y = (int)pt.Y;

            var hwnd = PresentationSource.FromVisual(visual) as HwndSource;
            ((NativeMethods.IDropTargetHelper)DragDropHelper).DragEnter(
                hwnd.Handle,
                (IDataObject)e.Data,
                ref point,
                (int)e.Effects);
        }

        /// <summary>
        /// Passes no window or data, so the helper relies on what the earlier DragEnter call gave
        /// it. Call DragEnter first.
        /// </summary>
        public static void DragOver(DragEventArgs e, IInputElement relativeTo)
        {
            NativeMethods.POINT point;
            var pt = e.GetPosition(relativeTo);
            point.x = (int)pt.X;
            point.y = (int)pt.Y;
            ((NativeMethods.IDropTargetHelper)DragDropHelper).DragOver(
                 ref point,
                 (int)e.Effects);
        }

        /// <summary>
        /// Ends the helper's drag session. Like DragLeave, it must be followed by a fresh DragEnter
        /// before any further DragOver calls.
        /// </summary>
        public static void Drop(DragEventArgs e, IInputElement relativeTo)
        {
            NativeMethods.POINT point;
            var pt = e.GetPosition(relativeTo);
            point.x = (int)pt.X;
            point.y = (int)pt.Y;
            ((NativeMethods.IDropTargetHelper)DragDropHelper).Drop(
                 (IDataObject)e.Data,
                 ref point,
                 (int)e.Effects);
        }

        /// <summary>
        /// Tells the helper the pointer has left the target, which ends the session without a drop.
        /// </summary>
        public static void DragLeave()
        {
            ((NativeMethods.IDropTargetHelper)DragDropHelper).DragLeave();
        }

        /// <summary>
        /// Returns the helper's HRESULT as an unsigned value, where 0 means success.
        /// </summary>
        public static uint Show(bool show)
        {
            return ((NativeMethods.IDropTargetHelper)DragDropHelper).Show(show);
        }

        /// <summary>
        /// Writes three things in order: the internal marker, then the logical performed effect and
        /// the performed effect, both with the same value.
        /// </summary>
        public static void SetShellRelatedProtocolData(
            this IDataObject dataObject,
            DragDropEffects effect)
        {
            dataObject.SetInternalDragTag();
            dataObject.SetLogicPerformedEffect(effect);
            dataObject.SetPerformedEffect(effect);
        }

        /// <summary>
        /// The medium has a null HGLOBAL, so only the format's presence matters. Exceptions are
        /// swallowed so that a data object refusing the format does not stop the drag.
        /// </summary>
        public static void SetInternalDragTag(this IDataObject dataObject)
        {
            FORMATETC fe = new FORMATETC
            {
                cfFormat = CF_INTERNALDROPEFFECT,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL,
            };
            STGMEDIUM stgmedium = new STGMEDIUM
            {
                pUnkForRelease = null,
                unionmember = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL,
            };

            try
            {
                // The last argument is false, so the data object does not take ownership of the
                // medium.
                dataObject.SetData(ref fe, ref stgmedium, false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// QueryGetData returns 0 (S_OK) only when the format is offered. Any other HRESULT gives
        /// false. No data is read.
        /// </summary>
        public static bool CheckInternalDrop(this IDataObject dataObject)
        {
            var internalFormat = new FORMATETC
            {
                cfFormat = CF_INTERNALDROPEFFECT,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL,
            };

            var ret = dataObject.QueryGetData(ref internalFormat);
            return ret == 0;
        }

        /// <summary>
        /// Stores the effect as a 32-bit integer in a new 4-byte HGLOBAL; for example, Move is
        /// written as 2.
        /// </summary>
        public static void SetPerformedEffect(this IDataObject dataObject, DragDropEffects effect)
        {
            FORMATETC fe = new FORMATETC
            {
                cfFormat = CF_PERFORMEDDROPEFFECT,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };
            var p = Marshal.AllocHGlobal(4);
            Marshal.WriteInt32(p, (int)effect);
            STGMEDIUM stgmedium = new STGMEDIUM();
            stgmedium.pUnkForRelease = null;
            stgmedium.unionmember = p;
            stgmedium.tymed = TYMED.TYMED_HGLOBAL;

            try
            {
                dataObject.SetData(ref fe, ref stgmedium, false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads back the 32-bit value stored by SetPerformedEffect. The result is None when the
        /// format is absent, GetData throws, the medium is not a non-null HGLOBAL, the lock fails
        /// or the read faults. The value is not checked, so a combination such as Copy|Move comes
        /// back as 3.
        /// </summary>
        public static DragDropEffects CheckPerformedEffect(this IDataObject dataObject)
        {
            FORMATETC fe = new FORMATETC
            {
                cfFormat = CF_PERFORMEDDROPEFFECT,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            var stg = new STGMEDIUM
            {
                pUnkForRelease = null,
                tymed = TYMED.TYMED_NULL,
                unionmember = IntPtr.Zero,
            };

            // Querying first lets a missing format return None without calling GetData at all.
            var hr = dataObject.QueryGetData(ref fe);
            if (hr == 0)
            {
                try
                {
                    dataObject.GetData(ref fe, out stg);
                }
                catch (Exception)
                {
                    return DragDropEffects.None;
                }

                // Only a non-null HGLOBAL medium is read. Any other medium falls through to the
                // release below and returns None.
                if (stg.tymed == TYMED.TYMED_HGLOBAL && stg.unionmember != IntPtr.Zero)
                {
                    var p = NativeMethods.GlobalLock(stg.unionmember);
                    if (p != IntPtr.Zero)
                    {
                        try
                        {
                            var effect = Marshal.ReadInt32(p);
                            return (DragDropEffects)effect;
                        }
                        catch (AccessViolationException)
                        {
                            return DragDropEffects.None;
                        }
                        finally
                        {
                            // Runs on both return paths inside the try, so the lock taken above is
                            // always released.
                            NativeMethods.GlobalUnlock(stg.unionmember);
                        }
                    }
                }

                // Reached only when the medium was not read, so it is released here before None is
                // returned.
                NativeMethods.ReleaseStgMedium(ref stg);
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// Unlike the other getters, the format id comes from the caller. The stored UTF-16 text is
        /// split on ';', so "a;b;" yields "a", "b" and "" and an empty string yields one empty
        /// element. The result is null whenever the data cannot be read.
        /// </summary>
        public static string[] GetQuavotorFilter(this IDataObject dataObject, short filterFormat)
        {
            FORMATETC fe = new FORMATETC
            {
                cfFormat = filterFormat,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            var stg = new STGMEDIUM
            {
                pUnkForRelease = null,
                tymed = TYMED.TYMED_NULL,
                unionmember = IntPtr.Zero,
            };

            var hr = dataObject.QueryGetData(ref fe);
            if (hr == 0)
            {
                try
                {
                    dataObject.GetData(ref fe, out stg);
                }
                catch (Exception)
                {
                    return null;
                }

                if (stg.tymed == TYMED.TYMED_HGLOBAL && stg.unionmember != IntPtr.Zero)
                {
                    var p = NativeMethods.GlobalLock(stg.unionmember);
                    if (p != IntPtr.Zero)
                    {
                        try
                        {
                            // PtrToStringUni stops at the first null character, so the stored text
                            // must be null-terminated.
                            var filter = Marshal.PtrToStringUni(p);
                            return filter.Split(';');
                        }
                        catch (AccessViolationException)
                        {
                            return null;
                        }
                        finally
                        {
                            NativeMethods.GlobalUnlock(stg.unionmember);
                        }
                    }
                }

                NativeMethods.ReleaseStgMedium(ref stg);
            }

            return null;
        }

        /// <summary>
        /// Works the same way as SetPerformedEffect but writes the logical performed-effect format.
        /// </summary>
        public static void SetLogicPerformedEffect(this IDataObject dataObject, DragDropEffects effect)
        {
            FORMATETC fe = new FORMATETC
            {
                cfFormat = CF_LOGICALPERFORMEDDROPEFFECT,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };
            var p = Marshal.AllocHGlobal(4);
            Marshal.WriteInt32(p, (int)effect);
            STGMEDIUM stgmedium = new STGMEDIUM();
            stgmedium.pUnkForRelease = null;
            stgmedium.unionmember = p;
            stgmedium.tymed = TYMED.TYMED_HGLOBAL;

            try
            {
                dataObject.SetData(ref fe, ref stgmedium, false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Works the same way as CheckPerformedEffect but reads the logical performed-effect
        /// format, with the same fallback to None.
        /// </summary>
        public static DragDropEffects CheckLogicPerformedDropEffect(this IDataObject dataObject)
        {
            FORMATETC fe = new FORMATETC
            {
                cfFormat = CF_LOGICALPERFORMEDDROPEFFECT,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            var stg = new STGMEDIUM
            {
                pUnkForRelease = null,
                tymed = TYMED.TYMED_NULL,
                unionmember = IntPtr.Zero,
            };

            var hr = dataObject.QueryGetData(ref fe);
            if (hr == 0)
            {
                try
                {
                    dataObject.GetData(ref fe, out stg);
                }
                catch (Exception)
                {
                    return DragDropEffects.None;
                }

                if (stg.tymed == TYMED.TYMED_HGLOBAL && stg.unionmember != IntPtr.Zero)
                {
                    var p = NativeMethods.GlobalLock(stg.unionmember);
                    if (p != IntPtr.Zero)
                    {
                        try
                        {
                            var effect = Marshal.ReadInt32(p);
                            return (DragDropEffects)effect;
                        }
                        catch (AccessViolationException)
                        {
                            return DragDropEffects.None;
                        }
                        finally
                        {
                            NativeMethods.GlobalUnlock(stg.unionmember);
                        }
                    }
                }

                NativeMethods.ReleaseStgMedium(ref stg);
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// Writes the preferred effect as a 4-byte integer. This class has no matching reader for
        /// it.
        /// </summary>
        public static void SetPerferredEffect(this IDataObject dataObject, DragDropEffects effect)
        {
            FORMATETC fe = new FORMATETC
            {
                cfFormat = CF_PREFERREDDROPEFFECT,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };
            var p = Marshal.AllocHGlobal(4);
            Marshal.WriteInt32(p, (int)effect);
            STGMEDIUM stgmedium = new STGMEDIUM();
            stgmedium.pUnkForRelease = null;
            stgmedium.unionmember = p;
            stgmedium.tymed = TYMED.TYMED_HGLOBAL;
            try
            {
                dataObject.SetData(ref fe, ref stgmedium, false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the null-terminated UTF-16 string stored under the WPF drop format and returns it
        /// as a path. It may be empty, and it is null when the format is absent or unreadable.
        /// </summary>
        public static string GetDownloadFolder(this IDataObject dataObject)
        {
            FORMATETC fe = new FORMATETC
            {
                cfFormat = CF_WPFDROP,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            var stg = new STGMEDIUM
            {
                pUnkForRelease = null,
                tymed = TYMED.TYMED_NULL,
                unionmember = IntPtr.Zero,
            };

            var hr = dataObject.QueryGetData(ref fe);
            if (hr == 0)
            {
                try
                {
                    dataObject.GetData(ref fe, out stg);
                }
                catch (Exception)
                {
                    return null;
                }

                if (stg.tymed == TYMED.TYMED_HGLOBAL && stg.unionmember != IntPtr.Zero)
                {
                    var p = NativeMethods.GlobalLock(stg.unionmember);
                    if (p != IntPtr.Zero)
                    {
                        try
                        {
                            var path = Marshal.PtrToStringUni(p);
                            return path;
                        }
                        catch (AccessViolationException)
                        {
                            return null;
                        }
                        finally
                        {
                            NativeMethods.GlobalUnlock(stg.unionmember);
                        }
                    }
                }

                NativeMethods.ReleaseStgMedium(ref stg);
            }

            return null;
        }

        /// <summary>
        /// True only when a 32-bit process id stored in the data equals the current process id. If
        /// the format is absent or unreadable, the data counts as coming from another process.
        /// </summary>
        public static bool IsInprocessData(this IDataObject dataObject)
        {
            FORMATETC fe = new FORMATETC
            {
                cfFormat = CF_CURRENTPROCESSID,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL,
            };

            var stg = new STGMEDIUM
            {
                pUnkForRelease = null,
                tymed = TYMED.TYMED_NULL,
                unionmember = IntPtr.Zero,
            };

            var hr = dataObject.QueryGetData(ref fe);
            if (hr == 0)
            {
                try
                {
                    dataObject.GetData(ref fe, out stg);
                }
                catch (Exception)
                {
                    return false;
                }

                if (stg.tymed == TYMED.TYMED_HGLOBAL && stg.unionmember != IntPtr.Zero)
                {
                    var p = NativeMethods.GlobalLock(stg.unionmember);
                    if (p != IntPtr.Zero)
                    {
                        try
                        {
                            var pid = Marshal.ReadInt32(p);
                            return pid == Process.GetCurrentProcess().Id;
                        }
                        catch (AccessViolationException)
                        {
                            return false;
                        }
                        finally
                        {
                            NativeMethods.GlobalUnlock(stg.unionmember);
                        }
                    }
                }

                NativeMethods.ReleaseStgMedium(ref stg);
            }

            return false;
        }

        /// <summary>
        /// The HGLOBAL holds a pointer-sized GCHandle value, which is turned back into the managed
        /// object and cast to IWPFDragSource. GCHandle values only have meaning inside the process
        /// that created them, so this works only for in-process data.
        /// </summary>
        public static IWPFDragSource GetDragSource(this IDataObject dataObject)
        {
            FORMATETC fe = new FORMATETC
            {
                cfFormat = CF_DRAG_SOURCE,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            var stg = new STGMEDIUM
            {
                pUnkForRelease = null,
                tymed = TYMED.TYMED_NULL,
                unionmember = IntPtr.Zero,
            };

            var hr = dataObject.QueryGetData(ref fe);
            if (hr == 0)
            {
                try
                {
                    dataObject.GetData(ref fe, out stg);
                }
                catch (Exception)
                {
                    return null;
                }

                if (stg.tymed == TYMED.TYMED_HGLOBAL && stg.unionmember != IntPtr.Zero)
                {
                    var p = NativeMethods.GlobalLock(stg.unionmember);
                    if (p != IntPtr.Zero)
                    {
                        try
                        {
                            var ptrRef = Marshal.ReadIntPtr(p);
                            // A zero handle value makes FromIntPtr throw
                            // InvalidOperationException, which is caught below and turned into
                            // null.
                            var handle = GCHandle.FromIntPtr(ptrRef);
                            var source = (IWPFDragSource)handle.Target;
                            // The handle is freed once the target has been taken, so each stored
                            // handle can be resolved only once.
                            handle.Free();
                            return source;
                        }
                        catch (InvalidOperationException)
                        {
                            return null;
                        }
                        catch (AccessViolationException)
                        {
                            return null;
                        }
                        finally
                        {
                            NativeMethods.GlobalUnlock(stg.unionmember);
                        }
                    }
                }

                NativeMethods.ReleaseStgMedium(ref stg);
            }

            return null;
        }
    }
}
