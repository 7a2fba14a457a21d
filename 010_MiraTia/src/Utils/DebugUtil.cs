namespace MiraTia.Utils
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Debug trace helpers. Calls to the public methods marked Conditional("DEBUG") are removed
    /// from builds without DEBUG.
    /// </summary>
    public static class DebugUtil
    {
        /// <summary>
        /// Indent level.
        /// </summary>
        private static int level;

        /// <summary>
        /// Output a string with current thread and indent.
        /// </summary>
        /// <param name="s">The string to output.</param>
        /// <param name="mark">The mark for output entering or leaving some function/method.</param>
        private static void Output(string s, string mark)
        {
            Thread thread = Thread.CurrentThread;
            // Two spaces per level, so level 3 gives six spaces. An unnamed thread prints an empty
            // name before the colon.
            System.Diagnostics.Debug.WriteLine(thread.Name + ":" + (new string(' ', level * 2)) + mark + s);
        }

        /// <summary>
        /// Output a enter string with current thread.
        /// </summary>
        /// <param name="s">The string to output.</param>
        [Conditional("DEBUG")]
        public static void Enter(string s)
        {
            Output(s, " --> ");
            // level is one static counter shared by all threads. Output from different threads
            // uses the same indent.
            ++level;
        }

        /// <summary>
        /// Output a leave string with current thread.
        /// </summary>
        /// <param name="s">The string to output.</param>
        [Conditional("DEBUG")]
        public static void  Leave(string s)
        {
            // The zero floor keeps an unmatched Leave from making level negative. A negative value
            // would make new string(' ', level * 2) throw.
            if (level > 0)
            {
                --level;
            }

            Output(s, " <-- ");
        }

        /// <summary>
        /// Output a string with current thread.
        /// </summary>
        /// <param name="s">The string to output.</param>
        [Conditional("DEBUG")]
        public static void Output(string s)
        {
            Output(s, "     ");
        }

        /// <summary>
        /// Output a COM RCW object's inside by directly output its addref/release debug messages.
        /// </summary>
        /// <param name="s">The string to output.</param>
        /// <param name="obj">The object.</param>
        [Conditional("DEBUG")]
        public static void OutputCOM(string s, object obj)
        {
            if (obj == null)
            {
                return;
            }

            if (!Marshal.IsComObject(obj))
            {
                return;
            }

            // Each pointer taken below is released again, so the object's reference counts end as
            // they started. The calls exist only to produce AddRef/Release traffic in the debug
            // output.
            IntPtr p1 = Marshal.GetIUnknownForObjectInContext(obj);
            if (p1 != IntPtr.Zero)
            {
                Marshal.Release(p1);
            }

            IntPtr p2 = Marshal.GetIUnknownForObject(obj);
            // GetObjectForIUnknown raises the wrapper's count, and ReleaseComObject lowers it
            // again.
            Marshal.ReleaseComObject(Marshal.GetObjectForIUnknown(p2));
            Marshal.Release(p2);
        }

        /// <summary>
        /// Output clipboard data.
        /// </summary>
        /// <param name="data">The data saved in clipboard.</param>
        [Conditional("DEBUG")]
        public static void OutputClipboardData(IDataObject data)
        {
            if (data == null)
            {
                return;
            }

            // false lists only the formats stored in the data object, not the ones it could
            // convert to.
            foreach (string format in data.GetFormats(false))
            {
                MemoryStream stream = data.GetData(format, false) as MemoryStream;
            }
        }
    }
}
