/*
 * Owns a native pointer and passes it to Module1.hq on either Dispose or finalization. Both paths
 * reach the same _tryCleanup.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
	class NativePointerOwner : context_node_base, IDisposable
	{
		unsafe public void Dispose()
		{
            Dispose(true);
            // Once cleanup has run here, finalization is suppressed, so the finalizer does not
            // pass the pointer a second time.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
		}

		unsafe ~NativePointerOwner()
		{
			Dispose(false);
		}

		[HandleProcessCorruptedStateExceptions]
		virtual unsafe protected void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
		{
            if (disposing == true)
            {
                _tryCleanup();
                // KeepAlive keeps the object reachable until cleanup returns, so the finalizer
                // cannot run on another thread in the middle of it.
                GC.KeepAlive(this);
            }
            else
            {
                _tryCleanup();
            }
		}

		private unsafe void _tryCleanup()
		{
			Module1.hq((void*)_ptr);
			GC.KeepAlive(this);
		}

		unsafe System.SByte* _ptr;
	};
}
