/*
 * Extension methods that reinterpret an IntPtr's bits as integers, take its 16-bit halves, or move
 * it by a byte offset.
 */
using System;

namespace UXNag.Utils
{
    public static class IntPtrExtension
    {
        public static unsafe int ToIntUnsafe(this IntPtr value)
        {
            return (int)value.ToPointer();
        }

        public static unsafe short ToShortUnsafe(this IntPtr value)
        {
            return (short)value.ToPointer();
        }

        public static unsafe IntPtr Offset(this IntPtr value, int offset)
        {
            return (IntPtr)((byte*)value.ToPointer() + offset);
        }

        public static unsafe short LOWORD(this IntPtr value)
        {
            return (short)(value.ToPointer());
        }

        public static unsafe short HIWORD(this IntPtr value)
        {
            // Takes bits 16 to 31 after the int cast. For 0x00050003, HIWORD gives 5 and LOWORD
            // gives 3.
            return (short)((int)(value.ToPointer()) >> 16);
        }
    }
}
