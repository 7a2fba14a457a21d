/*
 * Unsafe helpers that read a pointer-sized value as integers or move it by a byte count. The casts
 * truncate, so on 64-bit only the low bits survive; HIWORD of 0x00050003 gives 5 and LOWORD gives
 * 3.
 */
using System;

namespace IMClient
{
    static class IntPtrExtension
    {
        public static unsafe int ToIntUnsafe(this IntPtr value)
        {
            return (int) value.ToPointer();
        }
        public static unsafe short ToShortUnsafe (this IntPtr value)
        {
            return (short) value.ToPointer();
        }
        
        public static unsafe IntPtr Offset(this IntPtr value, int offset)
        {
            return (IntPtr)((byte*)value.ToPointer() + offset);
        }
        
        public static unsafe short LOWORD(this IntPtr value)
        {
            return (short)value.ToPointer();
        }
        public static unsafe short HIWORD(this IntPtr value)
        {
            return (short) ((int)value.ToPointer() >> 16);
        }
    }
}
