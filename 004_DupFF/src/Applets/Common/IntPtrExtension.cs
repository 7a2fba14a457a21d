/*
 * Extension methods that read a native pointer-sized value as integers, split out its low and high
 * 16-bit halves, or move an address by a byte count, all through unsafe pointer casts.
 */
using System;

namespace Applets.Common
{
    internal static class IntPtrExtension
    {
        public static int ToIntUnsafe(this IntPtr value)
        {
            unsafe
            {
                return (int)value.ToPointer();
            }
        }

        public static short ToShortUnsafe(this IntPtr value)
        {
            unsafe
            {
                return (short)value.ToPointer();
            }
        }
        
        public static IntPtr Offset(this IntPtr value, int offset)
        {
            unsafe
            {
                // Casting to a byte pointer makes the offset count bytes, so 0x1000 plus 4 gives
                // 0x1004.
                return (IntPtr)(((byte*)value.ToPointer()) + offset);
            }
        }

        public static short LOWORD(this IntPtr value)
        {
            unsafe
            {
                return (short)value.ToPointer();
            }
        }

        public static short HIWORD(this IntPtr value)
        {
            unsafe
            {
                // For 0x00050003, shifting right by 16 leaves 5, while LOWORD returns 3.
                return (short)((int)value.ToPointer() >> 16);
            }
        }
    }
}
