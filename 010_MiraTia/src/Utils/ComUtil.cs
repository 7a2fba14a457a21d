namespace MiraTia.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Threading;

    /// <summary>
    /// Utilities for COM programming.
    /// </summary>
    public static class ComUtil
    {
        /// <summary>
        /// Add reference count to a RCW(Run Time Callable Wrapper) and return the AddRef'ed one.
        /// </summary>
        /// <typeparam name="T">Type of the RCW.</typeparam>
        /// <param name="obj">The RCW.</param>
        /// <returns>The new RCW with added ref count.</returns>
        public static T AddRefRCW<T>(T obj)
        {
            // GetIUnknownForObject adds a raw reference. GetObjectForIUnknown on that pointer
            // returns the runtime wrapper with its count raised by one. The caller must balance
            // that with one more ReleaseComObject.
            IntPtr pObj = Marshal.GetIUnknownForObject(obj);
            try
            {
                return (T)Marshal.GetObjectForIUnknown(pObj);
            }
            finally
            {
                // In finally, so the raw reference is dropped even if the cast throws.
                Marshal.Release(pObj);
            }
        }

        /// <summary>
        /// Free a collection of RCW.
        /// </summary>
        /// <typeparam name="T">Tyoe of the RCW.</typeparam>
        /// <param name="objs">The RCW collection to release.</param>
        public static void FreeRCWCollection<T>(ICollection<T> objs)
        {
            foreach (T o in objs)
            {
                // Null entries are skipped. The collection itself is not cleared.
                if (o != null)
                {
                    // A failed release is ignored so the remaining objects are still released.
                    try
                    {
                        Marshal.ReleaseComObject(o);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Execute a COM action, and auto reinit if needed.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="reinit">The init action to refresh the context.</param>
        public static void AutoReinitComCall(ComAction action, ReinitAction reinit)
        {
            AutoReinitComCall<object>(
                delegate
                {
                    action();
                    return null;
                },
                reinit);
        }

        /// <summary>
        /// Execute a COM action, and auto reinit if needed.
        /// </summary>
        /// <typeparam name="T">Type in action.Invoke.</typeparam>
        /// <param name="action">The action.</param>
        /// <param name="reinit">The init action to refresh the context.</param>
        /// <returns>The return value of action.Invoke.</returns>
        public static T AutoReinitComCall<T>(ComAction<T> action, ReinitAction reinit)
        {
            // The loop has no retry limit. It ends only when action returns or throws an exception
            // outside the three cases below.
            for (; ; )
            {
                try
                {
                    return action();
                }
                catch (Exception e)
                {
                    // InvalidCastException and the two RPC error codes are treated as a broken
                    // connection and retried. Anything else propagates unchanged.
                    if (!(e is System.InvalidCastException ||
                        e is COMException &&
                        ((((COMException)e).ErrorCode == -2147023174) || // RPC_S_SERVER_UNAVAILABLE
                        (((COMException)e).ErrorCode == -2147023170)))) // RPC_S_CALL_FAILED
                    {
                        throw;
                    }
                    else
                    {
                        // reinit and try
                        try
                        {
                            // If reinit itself throws, the loop waits one second and tries action
                            // again.
                            reinit();
                        }
                        catch
                        {
                            Thread.Sleep(1000);
                        }
                    }
                }
            }
        }
    }
}
