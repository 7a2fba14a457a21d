namespace MiraTia.Utils
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    /// <summary>
    /// Wrapper class of COM object.
    /// </summary>
    /// <typeparam name="T">Type of COM object in this wrapper.</typeparam>
    public abstract class BlockComWrapper<T> : IDisposable
        where T : class
    {
        /// <summary>
        /// COM object in this wrapper.
        /// </summary>
        protected T _comobj;

        /// <summary>
        /// Initializes a new instance of the BlockComWrapper class.
        /// </summary>
        public BlockComWrapper()
        {
            // Creation goes through BlockComInvoke, so an STA caller gets the object made on an
            // MTA pool thread. CreateObject is virtual and called from the base constructor, so an
            // override runs before the derived constructor body.
            this._comobj = BlockComInvoke<T>(delegate { return this.CreateObject(); });
        }

        /// <summary>
        /// Initializes a new instance of the BlockComWrapper class.
        /// </summary>
        /// <param name="comobj">COM object to wrap.</param>
        public BlockComWrapper(T comobj)
        {
            // The wrapper takes over this reference and releases it in Dispose.
            this._comobj = comobj;
        }

        /// <summary>
        /// Destructor of BlockComWrapper instances.
        /// </summary>
        ~BlockComWrapper()
        {
            Dispose(false);
        }

        /// <summary>
        /// Do the real dispose in a thread with multi-thread apartment.
        /// </summary>
        public void Dispose()
        {
            // Release goes through BlockComInvoke, like creation, so an STA caller releases on an
            // MTA pool thread.
            BlockComInvoke(delegate
            {
                Dispose(true);
            });

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the COM object.
        /// </summary>
        /// <param name="disposing">Unused.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The null check and the reset make repeated Dispose calls harmless.
            if (this._comobj != null)
            {
                Marshal.ReleaseComObject(this._comobj);
                this._comobj = null;
            }
        }

        /// <summary>
        /// Gets the COM object in this wrapper.
        /// </summary>
        public T ComObject
        {
            get { return this._comobj; }
        }

        /// <summary>
        /// Create COM object in this wrapper when applicable.
        /// </summary>
        /// <returns>New COM object.</returns>
        protected virtual T CreateObject()
        {
            // A derived class that uses the parameterless constructor must override this.
            // Otherwise construction throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Command the current thread as multi-thread appartment, and execute action.
        /// </summary>
        /// <param name="action">The action to invoke.</param>
        protected static void BlockComInvoke(ComAction action)
        {
            BlockComInvoke<object>(delegate
            {
                action();
                return null;
            });
        }

        /// <summary>
        /// Command the current thread as multi-thread appartment, and execute action.
        /// </summary>
        /// <typeparam name="R">Type of the return value.</typeparam>
        /// <param name="action">The action to invoke.</param>
        /// <returns>The return value of action.</returns>
        protected static R BlockComInvoke<R>(ComAction<R> action)
        {
            // Any apartment other than STA, including unknown, runs the action on the calling
            // thread.
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                // If not in STA apartment, invoke directly.
                return action();
            }
            else
            {
                // else in STA, do the job in a MTA thread pool thread.
                R r = default(R);
                // The exception is captured on the pool thread so it can be rethrown on the
                // calling thread.
                Exception ex = null;
                using (ManualResetEvent resetEvent = new ManualResetEvent(false))
                {
                    ThreadPool.QueueUserWorkItem(
                        delegate
                        {
                            try
                            {
                                r = action();
                            }
                            catch (Exception e)
                            {
                                ex = e;
                            }

                            // Set runs after the try/catch, so the waiting thread wakes even when
                            // the action throws.
                            resetEvent.Set();
                        });

                    // The -1 timeout waits forever. The STA thread stays blocked until the pool
                    // thread signals.
                    NativeMethods.WaitForSingleObject(resetEvent.SafeWaitHandle, -1);
                }

                if (ex != null)
                {
                    // The pool thread's exception object is rethrown on the calling thread.
                    throw ex;
                }

                return r;
            }
        }
    }
}
