/*
 * Wraps a mapped view's address and unmaps the view when the handle is released.
 */
using System;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace System.IO.MemoryMappedFiles
{
    /// <summary>
    /// Memory mapped view handle.
    /// </summary>
    internal sealed class SafeMemoryMappedViewHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeMemoryMappedViewHandle() : base(true) { }

        protected override bool ReleaseHandle()
        {
            if (!NativeMethods.UnmapViewOfFile(handle)) return false;
            handle = IntPtr.Zero;
            return true;
        }

        /// <summary>
        /// Adds a reference so the view cannot be unmapped while the returned pointer, offset by
        /// position bytes, is in use; each call must be matched by ReleasePointer.
        /// </summary>
        public unsafe IntPtr AcquirePointer(long position)
        {
            bool ignored = false;
            DangerousAddRef(ref ignored);
            return (IntPtr)(((byte*)handle) + position);
        }
        public void ReleasePointer()
        {
            DangerousRelease();
        }
    }
}
