/*
 * Defines the exceptions for a C++ module that fails to load, and a process-wide stack of unload
 * handlers. ModuleLoadExceptionHandlerException carries a second, nested exception beside the
 * primary one, writes it into serialization data and reads it back, and prints both in one block.
 * ModuleUninitializer is a single instance that subscribes to the domain unload and process exit
 * events. When either event is raised, it runs each handler added through AddHandler under one
 * shared lock.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Security;

namespace b
{
    [Serializable]
    class ModuleLoadException : Exception
    {
        public const String Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        protected ModuleLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ModuleLoadException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        public ModuleLoadException(String message)
            : base(message)
        {
        }
    }

    [Serializable]
    class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        private Exception nestedException;

        /// <summary>
        /// The placeholders are {0} for the runtime type, {1} for Message, {2} for the primary
        /// (inner) exception and {3} for the nested exception.
        /// </summary>
        private const String formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key must match the one written in GetObjectData, or deserialization throws
            // because the entry is missing.
            NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
        }

        public ModuleLoadExceptionHandlerException(String message, Exception innerException, Exception nestedException)
            : base(message, innerException)
        {
            NestedException = nestedException;
        }

        public Exception NestedException
        {
            get {
                return nestedException;
            }
            set {
                nestedException = value;
            }
        }

        public override String ToString()
        {
            // A missing inner or nested exception prints as an empty section rather than throwing.
            var innerExceptionAsString = InnerException != null ? InnerException.ToString() : String.Empty;
            var nestedExceptionAsString = NestedException != null ? NestedException.ToString() : String.Empty;

            return String.Format(formatString, new Object[] { GetType(), Message ?? String.Empty, innerExceptionAsString ?? String.Empty, nestedExceptionAsString ?? String.Empty });
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("NestedException", NestedException, typeof(Exception));
        }
    }

    /// <summary>
    /// Handlers are pushed onto a Stack, whose enumeration yields the last pushed first, so
    /// handlers run in reverse order of registration.
    /// </summary>
    internal class ModuleUninitializer : System.Collections.Stack
    {
        /// <summary>
        /// This lock is static and shared by AddHandler and SingletonDomainUnload, so a push cannot
        /// interleave with the unload loop.
        /// </summary>
        static Object lockObject = new object();

        [System.Security.SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            // The try/finally is marked as a constrained execution region, so the finally that
            // releases the lock is prepared before the try runs.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                // Because lockTaken is passed by ref, the finally exits the monitor only if Enter
                // actually acquired it.
                System.Threading.Monitor.Enter(lockObject, ref lockTaken);

                // The handler is prepared when it is added, so it does not need to be compiled
                // later during unload.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if(lockTaken) 
                {
                    System.Threading.Monitor.Exit(lockObject);                
                }
            }
        }

        /// <summary>
        /// This instance is created when the type is first initialized, and the constructor is
        /// private, so this is the only instance.
        /// </summary>
        static internal ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        [System.Security.SecuritySafeCritical]
        private ModuleUninitializer()
        {            
            // One delegate is attached to both events. Handlers stay on the stack after running,
            // so each event that is raised runs all of them.
            EventHandler singleton = new EventHandler(SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += singleton;
            AppDomain.CurrentDomain.ProcessExit += singleton;
        }

        [System.Security.SecurityCritical]
        [System.Runtime.ConstrainedExecution.PrePrepareMethod]
        void SingletonDomainUnload(Object source, EventArgs arguments)
        {            
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                System.Threading.Monitor.Enter(lockObject, ref lockTaken);

                // The lock is held for the whole loop, so an AddHandler call from another thread
                // waits until every handler has returned.
                foreach (EventHandler action in this)
                {
                    action(source, arguments);
                }
            }
            finally
            {
                if(lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObject);                
                }
            }
        }    
    }
}
