/*
 * Collects objects created while marshaling in _clean_up_list and disposes each IDisposable among
 * them when the context is disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace msclr.interop
{
	class marshal_context : IDisposable
	{
		public marshal_context()
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            if (disposing == true)
            {
                DisposeCleanUpList();
            }
        }        

		private void DisposeCleanUpList()
		{
			// Items are disposed in list order from the head. Entries that are not IDisposable are
			// skipped. The list is not cleared, so a second Dispose disposes the items again.
			foreach (var item in this._clean_up_list)
			{
				IDisposable disposableItem = item as IDisposable;
				if (disposableItem != null)
				{
					disposableItem.Dispose();
				}
			}
			GC.KeepAlive(this);
		}

        internal readonly LinkedList<Object> _clean_up_list = new LinkedList<Object>();
	};
}
