/*
 * Copies a managed string into unmanaged memory, hands the pointer to the caller through
 * _to_object, and frees that memory on Dispose or finalization.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    class UnmanagedString : context_node_base, IDisposable
    {
        public unsafe UnmanagedString(System.Char** _to_object, System.String _from_object)
		{
            // A null string yields IntPtr.Zero, so the caller receives a null pointer and cleanup
            // skips the free.
            IntPtr newString = Marshal.StringToHGlobalUni(_from_object);
            _ip = newString;
            *_to_object = (char*)_ip.ToPointer();
            GC.KeepAlive(this);
		}

        unsafe ~UnmanagedString()
        {
            Dispose(false);
        }

		public void Dispose()
		{
            Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
     
		[HandleProcessCorruptedStateExceptions]
		virtual protected void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing) {
			if (disposing == true)
			{
                _tryCleanup();
			} else
				   this._tryCleanup();
		}

		private void _tryCleanup()
		{
			// The handle is reset to zero after freeing, so a repeated Dispose call does not free
			// the same block twice.
			if (_ip != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_ip);
				_ip = IntPtr.Zero;
			}
			GC.KeepAlive(this);
		}
        IntPtr _ip;
    };
}
