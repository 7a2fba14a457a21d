using System;
using System.IO;
using System.Runtime.InteropServices;
using IComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace CloudStoragePicker
{
    public sealed partial class WPFDataObject
    {
        /// <summary>
        /// The list a drag in this process came from (the object a WPFDataObject was made with),
        /// for a drop target of any pane version to take as its own IWPFDragSource; null when the
        /// data holds none. Each read of the data gives its own handle, freed here.
        /// </summary>
        public static object DragSourceOf(IComDataObject dataObject)
        {
            var bytes = Read(dataObject, CF_DRAG_SOURCE);
            if (bytes == null || bytes.Length < IntPtr.Size)
                return null;
            var pointer = IntPtr.Size == 8 ? new IntPtr(BitConverter.ToInt64(bytes, 0)) : new IntPtr(BitConverter.ToInt32(bytes, 0));
            try
            {
                var handle = GCHandle.FromIntPtr(pointer);
                var source = handle.Target;
                handle.Free();
                return source;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Whether the data was made in this process (a drag out of one of its lists).
        /// </summary>
        public static bool IsInProcess(IComDataObject dataObject)
        {
            var bytes = Read(dataObject, CF_CURRENTPROCESSID);
            return bytes != null && bytes.Length >= 4 && BitConverter.ToInt32(bytes, 0) == System.Diagnostics.Process.GetCurrentProcess().Id;
        }

        private static byte[] Read(IComDataObject dataObject, short format)
        {
            var name = System.Windows.DataFormats.GetDataFormat(format & 0xFFFF).Name;
            var data = new System.Windows.DataObject(dataObject);
            var stream = data.GetDataPresent(name) ? data.GetData(name) as MemoryStream : null;
            return stream == null ? null : stream.ToArray();
        }
    }
}
