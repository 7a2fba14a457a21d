/*
 * Lets WPF drag code drive the shell's drag-image helper and exchange drop details through a COM
 * IDataObject using registered clipboard formats. One static helper object serves every drag in
 * the process: the source side calls InitDrag, and the target side calls DragEnter, then DragOver
 * as the pointer moves, then Drop or DragLeave. The helper keeps the window and data given to
 * DragEnter between those calls. The extension methods each build a FORMATETC for one format.
 * Setters put an HGLOBAL into the data object, and readers query it, then lock and read an effect,
 * a string, a process id or a GCHandle, returning None, null or false when anything is missing.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using IComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace CloudStoragePicker.V230.WPFUI
{
    internal static class WpfDragDropHelper
    {
        /// <summary>
        /// RegisterWindowMessage gives the same id to every process that registers the same name,
        /// so a window procedure can recognise the message by comparing against this value.
        /// </summary>
        public static readonly int DragImageMsg =
            NativeMethods.RegisterWindowMessage("ShellGetDragImage");

        /// <summary>
        /// One instance is cast to both the source and target helper interfaces, so any state it
        /// keeps during a drag is shared by every caller of this class in the process.
        /// </summary>
        private static readonly NativeMethods.DragDropHelper DragDropHelper =
            new NativeMethods.DragDropHelper();

        /// <summary>
        /// Registered format ids lie between 0xC000 and 0xFFFF, so the cast makes them negative
        /// (0xC0F1 becomes -16143) while keeping the 16 bits that FORMATETC.cfFormat carries.
        /// </summary>
        private static readonly short CF_PERFORMEDDROPEFFECT =
            (short)NativeMethods.RegisterClipboardFormat("Performed DropEffect");

        private static readonly short CF_LOGICALPERFORMEDDROPEFFECT =
            (short)NativeMethods.RegisterClipboardFormat("Logical Performed DropEffect");

        /// <summary>
        /// Only SetPerferredEffect writes this format; nothing here reads it back.
        /// </summary>
        private static readonly short CF_PREFERREDDROPEFFECT =
            (short)NativeMethods.RegisterClipboardFormat("Preferred DropEffect");

        /// <summary>
        /// This tag carries no data: SetInternalDragTag stores a zero HGLOBAL, and
        /// CheckInternalDrop only asks whether the format is offered.
        /// </summary>
        private static readonly short CF_INTERNALDROPEFFECT =
            (short)NativeMethods.RegisterClipboardFormat("Quavotor Internal DropEffect");

        /// <summary>
        /// Read as a UTF-16 string by GetDownloadFolder; nothing here writes it.
        /// </summary>
        private static readonly short CF_WPFDROP =
            (short)NativeMethods.RegisterClipboardFormat("QuavoTor WPF Drop Format");

        //For same process detection
        private static readonly short CF_CURRENTPROCESSID =
            (short)NativeMethods.RegisterClipboardFormat("QuavoTor Current Process Id Format");

        /// <summary>
        /// Holds a pointer-sized GCHandle value, which DragSourceObject turns back into an object
        /// only after IsInprocessData confirms the data came from this process.
        /// </summary>
        private static readonly short CF_DRAG_SOURCE =
            (short)NativeMethods.RegisterClipboardFormat("QuavoTor Drag Source");

        /// <summary>
        /// Hands the source window and data object to the helper so the shell can build the drag
        /// image before the drag loop starts.
        /// </summary>
        public static void InitDrag(WPFDataObject dataObject, Visual visual)
        {
            // The visual must be displayed in a window backed by an HwndSource; otherwise the
            // as-cast yields null and reading Handle throws NullReferenceException.
            var hwndSource = PresentationSource.FromVisual(visual) as HwndSource;
            NativeMethods.POINT childWindowDragCursorOffset;
            // A zero offset places the cursor at the top-left corner of the drag image.
            childWindowDragCursorOffset.x = childWindowDragCursorOffset.y = 0;
            ((NativeMethods.IDragSourceHelper)DragDropHelper).InitializeFromWindow(hwndSource.Handle, ref childWindowDragCursorOffset, dataObject);
        }

        /// <summary>
        /// Call this first for each drag over a target: DragOver and Drop pass no window or data,
        /// so they rely on what this call gives the helper.
        /// </summary>
        public static void DragEnter(DragEventArgs e, Visual visual, IInputElement relativeTo)
        {
            NativeMethods.POINT childWindowDragPoint;
            var relativePos = e.GetPosition(relativeTo);
            // Casting to int truncates toward zero, so a position of (10.7, 3.2) becomes (10, 3).
            childWindowDragPoint.x = (int) relativePos.X;
            childWindowDragPoint.y = (int) relativePos.Y;
            // e.Data is cast directly to the COM IDataObject, so the WPF data object must
            // implement that interface, or the cast throws InvalidCastException. The
            // DragDropEffects values match the shell's DROPEFFECT bits (Copy 1, Move 2, Link 4),
            // so the int cast passes them unchanged.
            var hwndSource = PresentationSource.FromVisual(visual) as HwndSource;
            ((NativeMethods.IDropTargetHelper)DragDropHelper).DragEnter(hwndSource.Handle, (IComDataObject)e.Data, ref childWindowDragPoint, (int) e.Effects);
        }

        /// <summary>
        /// Reports each pointer move to the helper using the same truncated point conversion as
        /// DragEnter.
        /// </summary>
        public static void DragOver(DragEventArgs e, IInputElement relativeTo)
        {
            NativeMethods.POINT childWindowDragPoint;
            var relativePos = e.GetPosition(relativeTo);
            childWindowDragPoint.x = (int) relativePos.X;
            childWindowDragPoint.y = (int) relativePos.Y;
            ((NativeMethods.IDropTargetHelper)DragDropHelper).DragOver(ref childWindowDragPoint, (int) e.Effects);
        }

        /// <summary>
        /// Passes the data object again, because the helper ends its drag-image tracking here just
        /// as DragLeave does.
        /// </summary>
        public static void Drop(DragEventArgs e, IInputElement relativeTo)
        {
            NativeMethods.POINT childWindowDragPoint;
            var relativePos = e.GetPosition(relativeTo);
            childWindowDragPoint.x = (int) relativePos.X;
            childWindowDragPoint.y = (int) relativePos.Y;
            ((NativeMethods.IDropTargetHelper)DragDropHelper).Drop((IComDataObject)e.Data, ref childWindowDragPoint, (int) e.Effects);
        }

        /// <summary>
        /// Ends the helper's tracking when the pointer leaves the target without dropping.
        /// </summary>
        public static void DragLeave()
        {
            ((NativeMethods.IDropTargetHelper)DragDropHelper).DragLeave();
        }

        /// <summary>
        /// Shows or hides the drag image, returning the helper's result code as an unsigned value.
        /// </summary>
        public static uint Show(bool show)
        {
            return ((NativeMethods.IDropTargetHelper)DragDropHelper).Show(show);
        }

        /// <summary>
        /// Writes the internal tag, then the logical performed effect, then the performed effect.
        /// Each setter swallows exceptions from SetData, so a failure in one does not stop the
        /// next.
        /// </summary>
        public static void SetShellRelatedProtocolData(this IComDataObject dataObject,
            DragDropEffects effect)
        {
            dataObject.SetInternalDragTag();

            dataObject.SetLogicPerformedEffect(effect);

            dataObject.SetPerformedEffect(effect);

        }
        /// <summary>
        /// Only the presence of this format matters, so a null HGLOBAL is stored as its medium.
        /// </summary>
        public static void SetInternalDragTag(this IComDataObject dataObject)
        {
            //Create a FORMATETC struct to represent the data type
            FORMATETC fmt = new FORMATETC()
            {
                cfFormat = CF_INTERNALDROPEFFECT,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            // With fRelease false, the data object is not handed ownership of the medium under the
            // IDataObject contract.
            STGMEDIUM stgMedium = new STGMEDIUM()
            {
                pUnkForRelease = null,
                unionmember = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            //set the data in the data object
            try
            {
                // A data object that rejects the format throws here, and the exception is ignored,
                // so the tag may simply be absent afterwards.
                dataObject.SetData(ref fmt, ref stgMedium, false);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns true when the internal tag format is offered, without fetching any data.
        /// </summary>
        public static bool CheckInternalDrop(this IComDataObject dataObject)
        {
            var query = new FORMATETC()
            {
                cfFormat = CF_INTERNALDROPEFFECT,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            // QueryGetData returns S_OK (0) when the format is available; any other HRESULT,
            // including S_FALSE, counts as no tag.
            return dataObject.QueryGetData(ref query) == 0;
        }
        /// <summary>
        /// Stores the effect as a 4-byte integer in a freshly allocated HGLOBAL under the
        /// performed-effect format.
        /// </summary>
        public static void SetPerformedEffect(this IComDataObject dataObject, DragDropEffects effect)
        {
            //Create a FORMATETC struct to represent the data type
            FORMATETC fmt = new FORMATETC()
            {
                cfFormat = CF_PERFORMEDDROPEFFECT,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            //set The drop effect in the data object
            var pdwEffect = Marshal.AllocHGlobal(4);
            // Move (2) is written as the bytes 02 00 00 00 on little-endian Windows.
            Marshal.WriteInt32(pdwEffect, (int)effect);

            var stgMedium = new STGMEDIUM()
            {
                pUnkForRelease = null,
                unionmember = pdwEffect,
                tymed = TYMED.TYMED_HGLOBAL
            };

            try
            {
                // A rejecting data object throws here, and the exception is ignored.
                dataObject.SetData(ref fmt, ref stgMedium, false);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Reads back the 4-byte performed effect and returns None when the format is not offered,
        /// GetData fails, the medium is not a non-null HGLOBAL, or the lock fails.
        /// </summary>
        public static DragDropEffects CheckPerformedEffect(this IComDataObject dataObject)
        {
            //Create a FORMATETC struct to represent the data type
            var query = new FORMATETC()
            {
                cfFormat = CF_PERFORMEDDROPEFFECT,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            // The initial values matter only when GetData is never reached, because GetData
            // overwrites the struct through its out parameter.
            var stgMedium = new STGMEDIUM()
            {
                pUnkForRelease = null,
                tymed = TYMED.TYMED_NULL,
                unionmember = IntPtr.Zero
            };

            //check the presence of any data that matches the
            //FORMATETC struct
            if (dataObject.QueryGetData(ref query) == 0)
            {
                //data found so retreive it
                try
                {
                    // Some data objects answer QueryGetData yet still fail GetData, so the
                    // exception is caught and treated as no effect.
                    dataObject.GetData(ref query, out stgMedium);
                }
                catch (Exception)
                {
                    return DragDropEffects.None;
                }
                //check if we have a HGLOBAL or not
                if (stgMedium.tymed == TYMED.TYMED_HGLOBAL
                        && stgMedium.unionmember != IntPtr.Zero)
                {
                    // GlobalLock turns the HGLOBAL into a readable pointer and returns zero on
                    // failure, which is checked below.
                    var pdwEffect = NativeMethods.GlobalLock
                        (stgMedium.unionmember);

                    if (pdwEffect != IntPtr.Zero)
                    {
                        try
                        {
                            // The stored integer is cast without validation, so 3 comes back as
                            // Copy | Move.
                            return (DragDropEffects)Marshal.ReadInt32(pdwEffect);
                        }
                        catch (AccessViolationException)
                        {
                            return DragDropEffects.None;
                        }
                        finally
                        {
                            // This finally block runs even after the return above, so the lock
                            // taken by GlobalLock is always released on this path.
                            NativeMethods.GlobalUnlock(stgMedium.unionmember);
                        }
                    }
                }

                NativeMethods.ReleaseStgMedium(ref stgMedium);
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// Reads a UTF-16 string stored under the caller-supplied format and splits it on
        /// semicolons. Returns null when the format is absent or unreadable.
        /// </summary>
        public static string[] GetQuavotorFilter(this IComDataObject dataObject, short filterFormat)
        {
            FORMATETC query = new FORMATETC()
            {
                cfFormat = filterFormat,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            STGMEDIUM stgMedium = new STGMEDIUM()
            {
                pUnkForRelease = null,
                tymed = TYMED.TYMED_NULL,
                unionmember = IntPtr.Zero
            };
            if (dataObject.QueryGetData(ref query) == 0)
            {
                //data found so retreive it
                try
                {
                    dataObject.GetData(ref query, out stgMedium);
                }
                catch (Exception)
                {
                    return null;
                }
                //check if we have a HGLOBAL or not
                if (stgMedium.tymed == TYMED.TYMED_HGLOBAL
                    && stgMedium.unionmember != IntPtr.Zero)
                {
                    var pdwEffect = NativeMethods.GlobalLock
                        (stgMedium.unionmember);

                    if (pdwEffect != IntPtr.Zero)
                    {
                        try
                        {
                            // PtrToStringUni stops at the first null character, and Split keeps
                            // empty entries, so "a;b;" yields three entries: "a", "b" and an empty
                            // string.
                            return Marshal.PtrToStringUni(pdwEffect).Split(';');
                        }
                        catch (AccessViolationException)
                        {
                            return null;
                        }
                        finally
                        {
                            NativeMethods.GlobalUnlock(stgMedium.unionmember);
                        }
                    }
                }

                NativeMethods.ReleaseStgMedium(ref stgMedium);
            }

            return null;
        }

        /// <summary>
        /// Same layout as SetPerformedEffect, but stored under the logical performed-effect format.
        /// </summary>
        public static void SetLogicPerformedEffect(this IComDataObject dataObject, DragDropEffects effect)
        {
            //Create a FORMATETC struct to represent the data type
            FORMATETC fmt = new FORMATETC()
            {
                cfFormat = CF_LOGICALPERFORMEDDROPEFFECT,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            //set The drop effect in the data object
            var pdwEffect = Marshal.AllocHGlobal(4);
            Marshal.WriteInt32(pdwEffect, (int)effect);

            var stgMedium = new STGMEDIUM()
            {
                pUnkForRelease = null,
                unionmember = pdwEffect,
                tymed = TYMED.TYMED_HGLOBAL
            };

            try
            {
                dataObject.SetData(ref fmt, ref stgMedium, false);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same read path as CheckPerformedEffect, but for the logical format, with None for every
        /// missing or failed case.
        /// </summary>
        public static DragDropEffects CheckLogicPerformedDropEffect(this IComDataObject dataObject)
        {
            //Create a FORMATETC struct to represent the data type
            var query = new FORMATETC()
            {
                cfFormat = CF_LOGICALPERFORMEDDROPEFFECT,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            var stgMedium = new STGMEDIUM()
            {
                pUnkForRelease = null,
                tymed = TYMED.TYMED_NULL,
                unionmember = IntPtr.Zero
            };

            //check the presence of any data that matches the
            //FORMATETC struct
            if (dataObject.QueryGetData(ref query) == 0)
            {
                //data found so retreive it
                try
                {
                    dataObject.GetData(ref query, out stgMedium);
                }
                catch (Exception)
                {
                    return DragDropEffects.None;
                }
                //check if we have a HGLOBAL or not
                if (stgMedium.tymed == TYMED.TYMED_HGLOBAL
                        && stgMedium.unionmember != IntPtr.Zero)
                {
                    var pdwEffect = NativeMethods.GlobalLock
                        (stgMedium.unionmember);

                    if (pdwEffect != IntPtr.Zero)
                    {
                        try
                        {
                            return (DragDropEffects)Marshal.ReadInt32(pdwEffect);
                        }
                        catch (AccessViolationException)
                        {
                            return DragDropEffects.None;
                        }
                        finally
                        {
                            NativeMethods.GlobalUnlock(stgMedium.unionmember);
                        }
                    }
                }

                NativeMethods.ReleaseStgMedium(ref stgMedium);
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// Stores the effect as a 4-byte integer under the preferred-effect format, using the same
        /// layout as the other effect setters.
        /// </summary>
        public static void SetPerferredEffect(this IComDataObject dataObject, DragDropEffects effect)
        {
            //Create a FORMATETC struct to represent the data type
            FORMATETC fmt = new FORMATETC()
            {
                cfFormat = CF_PREFERREDDROPEFFECT,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            //set The drop effect in the data object
            var pdwEffect = Marshal.AllocHGlobal(4);
            Marshal.WriteInt32(pdwEffect, (int)effect);

            var stgMedium = new STGMEDIUM()
            {
                pUnkForRelease = null,
                unionmember = pdwEffect,
                tymed = TYMED.TYMED_HGLOBAL
            };

            try
            {
                dataObject.SetData(ref fmt, ref stgMedium, false);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns the null-terminated UTF-16 string stored under the WPF drop format, or null when
        /// it is absent or cannot be fetched or locked.
        /// </summary>
        public static string GetDownloadFolder(this IComDataObject dataObject)
        {
            //Create a FORMATETC struct to represent the data type
            var query = new FORMATETC()
            {
                cfFormat = CF_WPFDROP,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            var stgMedium = new STGMEDIUM()
            {
                pUnkForRelease = null,
                unionmember = IntPtr.Zero,
                tymed = TYMED.TYMED_NULL
            };

            //check the presence of any data that matches the
            //FORMATETC struct
            if (dataObject.QueryGetData(ref query) == 0)
            {
                //data found so retreive it
                try
                {
                    dataObject.GetData(ref query, out stgMedium);
                }
                catch (Exception)
                {
                    return null;
                }
                //check if we have a HGLOBAL or not
                if (stgMedium.tymed == TYMED.TYMED_HGLOBAL
                        && stgMedium.unionmember != IntPtr.Zero)
                {
                    var pdwEffect = NativeMethods.GlobalLock
                        (stgMedium.unionmember);

                    if (pdwEffect != IntPtr.Zero)
                    {
                        try
                        {
                            // Reading stops at the first null character, so a buffer holding
                            // "C:\\Temp\0junk" yields "C:\\Temp".
                            var ret = Marshal.PtrToStringUni(pdwEffect);
                            return ret;
                        }
                        catch (AccessViolationException)
                        {
                            return null;
                        }
                        finally
                        {
                            NativeMethods.GlobalUnlock(stgMedium.unionmember);
                        }
                    }
                }

                NativeMethods.ReleaseStgMedium(ref stgMedium);
            }

            return null;
        }
        /// <summary>
        /// Returns true only when the process-id format holds the id of the running process.
        /// DragSourceObject calls this first, because a GCHandle value means nothing in another
        /// process.
        /// </summary>
        public static bool IsInprocessData(this IComDataObject dataObject)
        {
            //Create a FORMATETC struct to represent the data type
            var query = new FORMATETC()
            {
                cfFormat = CF_CURRENTPROCESSID,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            var stgMedium = new STGMEDIUM()
            {
                pUnkForRelease = null,
                unionmember = IntPtr.Zero,
                tymed = TYMED.TYMED_NULL
            };

            //check the presence of any data that matches the
            //FORMATETC struct
            if (dataObject.QueryGetData(ref query) == 0)
            {
                //data found so retreive it
                try
                {
                    dataObject.GetData(ref query, out stgMedium);
                }
                catch (Exception)
                {
                    return false;
                }
                //check if we have a HGLOBAL or not
                if (stgMedium.tymed == TYMED.TYMED_HGLOBAL
                        && stgMedium.unionmember != IntPtr.Zero)
                {
                    var pdwEffect = NativeMethods.GlobalLock
                        (stgMedium.unionmember);

                    if (pdwEffect != IntPtr.Zero)
                    {
                        try
                        {
                            var pid = Marshal.ReadInt32(pdwEffect);
                            // A drag from another process, or stale data whose id belongs to an
                            // ended process, compares unequal and yields false.
                            return pid == System.Diagnostics.Process.GetCurrentProcess().Id;
                        }
                        catch (AccessViolationException)
                        {
                            return false;
                        }
                        finally
                        {
                            NativeMethods.GlobalUnlock(stgMedium.unionmember);
                        }
                    }
                }

                NativeMethods.ReleaseStgMedium(ref stgMedium);
            }

            return false;
        }

        /// <summary>
        /// A null result from DragSourceObject passes through the cast as null, so callers still
        /// need a null check.
        /// </summary>
        public static IWPFDragSource GetDragSource(this IComDataObject dataObject)
        {
            // The cast throws InvalidCastException if the stored object is not an IWPFDragSource.
            return (IWPFDragSource)dataObject.DragSourceObject();
        }

        /// <summary>
        /// The object a drag in this process stored as its drag source (V225's lists store theirs
        /// too), or null.
        /// </summary>
        public static object DragSourceObject(this IComDataObject dataObject)
        {
            //the drag source is a GCHandle, which only has meaning in this process
            if (!dataObject.IsInprocessData())
            {
                // Skipping the lookup for other processes keeps a foreign integer from being
                // treated as a GCHandle.
                return null;
            }

            //Create a FORMATETC struct to represent the data type
            FORMATETC query = new FORMATETC()
            {
                cfFormat = CF_DRAG_SOURCE,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };

            var stgMedium = new STGMEDIUM()
            {
                pUnkForRelease = null,
                unionmember = IntPtr.Zero,
                tymed = TYMED.TYMED_NULL
            };

            //check the presence of any data that matches the
            //FORMATETC struct
            if (dataObject.QueryGetData(ref query) == 0)
            {
                //data found so retreive it
                try
                {
                    // A failed fetch returns null, just as a missing format does.
                    dataObject.GetData(ref query, out stgMedium);
                }
                catch (Exception)
                {
                    return null;
                }
                //check if we have a HGLOBAL or not
                if (stgMedium.tymed == TYMED.TYMED_HGLOBAL
                        && stgMedium.unionmember != IntPtr.Zero)
                {
                    // The pointer-sized handle value is read from the locked block, not from the
                    // HGLOBAL itself.
                    var pdwEffect = NativeMethods.GlobalLock
                        (stgMedium.unionmember);

                    if (pdwEffect != IntPtr.Zero)
                    {
                        try
                        {
                            // The HGLOBAL holds a pointer-sized GCHandle value, so ReadIntPtr
                            // reads 8 bytes in a 64-bit process and 4 bytes in a 32-bit one.
                            // Each read of the data object gets a new handle, so this one is
                            // freed right after reading Target.
                            GCHandle gchandle = GCHandle.FromIntPtr(Marshal.ReadIntPtr(pdwEffect));
                            // Target is read before Free, because Target cannot be read once the
                            // handle is freed.
                            var ret = gchandle.Target;
                            gchandle.Free();
                            return ret;

                        }
                        //may cause exception when target free            
                        catch (InvalidOperationException)
                        {
                            // GCHandle.FromIntPtr throws InvalidOperationException when the stored
                            // value is zero, so an empty handle block gives null.
                            return null;
                        }
                        catch (AccessViolationException)
                        {
                            return null;
                        }
                        finally
                        {
                            NativeMethods.GlobalUnlock(stgMedium.unionmember);
                        }
                    }
                }

                NativeMethods.ReleaseStgMedium(ref stgMedium);
            }

            // Reached when the format is absent or the medium is not a lockable HGLOBAL; in both
            // cases no source object is returned.
            return null;
        }

    }
}
