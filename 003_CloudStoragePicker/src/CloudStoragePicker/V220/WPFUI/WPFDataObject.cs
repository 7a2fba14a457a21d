using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using CloudStorageService;
using IComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// The data object of a drag out of a file list. It keeps what the shell's drag helpers and
    /// the drop target set on it (drag image, drop effects, markers) and hands the dragged entries
    /// over as files (CF_HDROP): when the target first asks for them, each entry of the source's
    /// DragItems is downloaded into the drag's temporary directory (a folder with its contents).
    /// </summary>
    public sealed class WPFDataObject : IComDataObject, IDisposable
    {
        private const int S_OK = 0;
        private const int DV_E_FORMATETC = unchecked((int)0x80040064);
        private const int E_NOTIMPL = unchecked((int)0x80004001);
        private const int OLE_E_ADVISENOTSUPPORTED = unchecked((int)0x80040003);
        private const int DATA_S_SAMEFORMATETC = 0x00040130;
        private const short CF_HDROP = 15;

        private readonly IntPtr _owner;
        private readonly string _tempDirectory;
        private readonly IWPFDragSource _source;
        private readonly List<KeyValuePair<FORMATETC, STGMEDIUM>> _data = new List<KeyValuePair<FORMATETC, STGMEDIUM>>();
        private string[] _files;

        public WPFDataObject(IntPtr owner, string tempDirectory, IWPFDragSource source)
        {
            _owner = owner;
            _tempDirectory = tempDirectory;
            _source = source;
        }

        /// <summary>
        /// The drag image (an HBITMAP the data object owns and frees).
        /// </summary>
        public IntPtr Image { get; set; }

        /// <summary>
        /// Whether the drop target has taken the downloaded files, so the temporary directory is
        /// the target's to use (it may copy them after the drag has ended).
        /// </summary>
        public bool TargetManageTempItems { get; private set; }

        public void GetData(ref FORMATETC format, out STGMEDIUM medium)
        {
            if (format.cfFormat == CF_HDROP && (format.tymed & TYMED.TYMED_HGLOBAL) != 0)
            {
                medium = new STGMEDIUM { tymed = TYMED.TYMED_HGLOBAL, unionmember = CreateDropFiles(RenderFiles()), pUnkForRelease = null };
                TargetManageTempItems = true;
                return;
            }
            var cf = format.cfFormat;
            var tymed = format.tymed;
            foreach (var pair in _data)
            {
                if (pair.Key.cfFormat == cf && (pair.Key.tymed & tymed) != 0)
                {
                    medium = Copy(pair.Value);
                    return;
                }
            }
            throw new COMException("Format not offered", DV_E_FORMATETC);
        }

        public void GetDataHere(ref FORMATETC format, ref STGMEDIUM medium)
        {
            throw new COMException("GetDataHere", E_NOTIMPL);
        }

        public int QueryGetData(ref FORMATETC format)
        {
            if (format.cfFormat == CF_HDROP)
                return (format.tymed & TYMED.TYMED_HGLOBAL) != 0 ? S_OK : DV_E_FORMATETC;
            var cf = format.cfFormat;
            var tymed = format.tymed;
            return _data.Any(pair => pair.Key.cfFormat == cf && (pair.Key.tymed & tymed) != 0) ? S_OK : DV_E_FORMATETC;
        }

        public int GetCanonicalFormatEtc(ref FORMATETC formatIn, out FORMATETC formatOut)
        {
            formatOut = formatIn;
            formatOut.ptd = IntPtr.Zero;
            return DATA_S_SAMEFORMATETC;
        }

        public void SetData(ref FORMATETC formatIn, ref STGMEDIUM medium, bool release)
        {
            var cf = formatIn.cfFormat;
            foreach (var old in _data.Where(pair => pair.Key.cfFormat == cf).ToList())
            {
                var oldMedium = old.Value;
                NativeMethods.ReleaseStgMedium(ref oldMedium);
                _data.Remove(old);
            }
            _data.Add(new KeyValuePair<FORMATETC, STGMEDIUM>(formatIn, release ? medium : Copy(medium)));
        }

        public IEnumFORMATETC EnumFormatEtc(DATADIR direction)
        {
            if (direction != DATADIR.DATADIR_GET)
                throw new COMException("EnumFormatEtc", E_NOTIMPL);
            var formats = new List<FORMATETC>
            {
                new FORMATETC { cfFormat = CF_HDROP, dwAspect = DVASPECT.DVASPECT_CONTENT, lindex = -1, ptd = IntPtr.Zero, tymed = TYMED.TYMED_HGLOBAL }
            };
            formats.AddRange(_data.Select(pair => pair.Key));
            return new FormatEnumerator(formats.ToArray(), 0);
        }

        public int DAdvise(ref FORMATETC format, ADVF advf, IAdviseSink adviseSink, out int connection)
        {
            connection = 0;
            return OLE_E_ADVISENOTSUPPORTED;
        }

        public void DUnadvise(int connection)
        {
            throw new COMException("DUnadvise", OLE_E_ADVISENOTSUPPORTED);
        }

        public int EnumDAdvise(out IEnumSTATDATA enumAdvise)
        {
            enumAdvise = null;
            return OLE_E_ADVISENOTSUPPORTED;
        }

        public void Dispose()
        {
            foreach (var pair in _data)
            {
                var medium = pair.Value;
                NativeMethods.ReleaseStgMedium(ref medium);
            }
            _data.Clear();
            if (Image != IntPtr.Zero)
            {
                NativeMethods.DeleteObject(Image);
                Image = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The dragged entries as files on this computer: a local entry's own path, a service
        /// entry downloaded into the temporary directory. Made once per drag.
        /// </summary>
        private string[] RenderFiles()
        {
            if (_files == null)
            {
                var files = new List<string>();
                DownloadList items = _source.DragItems;
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    if (!string.IsNullOrEmpty(item.path) && (File.Exists(item.path) || Directory.Exists(item.path)))
                        files.Add(item.path);
                    else if (item.entry != null)
                        files.Add(Download(item.entry, _tempDirectory));
                }
                _files = files.ToArray();
            }
            return _files;
        }

        private static string Download(ICloudEntry entry, string directory)
        {
            if (!entry.Loaded)
                entry.Load().WaitWithMsgPump();
            string path = Path.Combine(directory, entry.Name);
            var folder = entry as ICloudFolder;
            if (folder != null)
            {
                Directory.CreateDirectory(path);
                var list = folder.List(CancellationToken.None);
                list.WaitWithMsgPump();
                foreach (var child in list.Result)
                    Download(child, path);
                return path;
            }
            var file = (ICloudFile)entry;
            using (var stream = File.Create(path))
            {
                var download = file as ICloudFileDownloadUpload;
                var readWrite = file as ICloudFileReadWrite;
                var external = file as ICloudFileDownloadUploadExternal;
                if (download != null)
                    download.Download(0, file.FileSize, stream, CancellationToken.None, null).WaitWithMsgPump();
                else if (readWrite != null)
                    readWrite.ReadStream((length, source) => source.CopyToAsync(stream), 0, file.FileSize, CancellationToken.None).WaitWithMsgPump();
                else if (external != null)
                    external.DownloadExternal(stream, CancellationToken.None, null).WaitWithMsgPump();
                else
                    throw new NotSupportedException("The service cannot download " + file.Name);
            }
            return path;
        }

        /// <summary>
        /// A DROPFILES block (wide paths, double-null ended) in global memory.
        /// </summary>
        private static IntPtr CreateDropFiles(string[] files)
        {
            const int headerSize = 20;
            var names = Encoding.Unicode.GetBytes(string.Join("\0", files) + "\0\0");
            var block = Marshal.AllocHGlobal(headerSize + names.Length);
            Marshal.WriteInt32(block, 0, headerSize);
            Marshal.WriteInt32(block, 4, 0);
            Marshal.WriteInt32(block, 8, 0);
            Marshal.WriteInt32(block, 12, 0);
            Marshal.WriteInt32(block, 16, 1);
            Marshal.Copy(names, 0, block + headerSize, names.Length);
            return block;
        }

        /// <summary>
        /// A copy the caller may release: global memory is duplicated, an interface is shared with
        /// one more reference.
        /// </summary>
        private static STGMEDIUM Copy(STGMEDIUM medium)
        {
            var copy = medium;
            if (medium.tymed == TYMED.TYMED_HGLOBAL && medium.unionmember != IntPtr.Zero)
            {
                int size = (int)NativeMethods.GlobalSize(medium.unionmember).ToUInt64();
                copy.unionmember = Marshal.AllocHGlobal(size);
                var source = NativeMethods.GlobalLock(medium.unionmember);
                try
                {
                    var bytes = new byte[size];
                    Marshal.Copy(source, bytes, 0, size);
                    Marshal.Copy(bytes, 0, copy.unionmember, size);
                }
                finally
                {
                    NativeMethods.GlobalUnlock(medium.unionmember);
                }
            }
            else if ((medium.tymed == TYMED.TYMED_ISTREAM || medium.tymed == TYMED.TYMED_ISTORAGE) && medium.unionmember != IntPtr.Zero)
            {
                Marshal.AddRef(medium.unionmember);
            }
            copy.pUnkForRelease = null;
            return copy;
        }

        private sealed class FormatEnumerator : IEnumFORMATETC
        {
            private readonly FORMATETC[] _formats;
            private int _index;

            public FormatEnumerator(FORMATETC[] formats, int index)
            {
                _formats = formats;
                _index = index;
            }

            public int Next(int celt, FORMATETC[] rgelt, int[] pceltFetched)
            {
                int fetched = 0;
                while (fetched < celt && _index < _formats.Length)
                    rgelt[fetched++] = _formats[_index++];
                if (pceltFetched != null && pceltFetched.Length > 0)
                    pceltFetched[0] = fetched;
                return fetched == celt ? 0 : 1;
            }

            public int Skip(int celt)
            {
                _index = Math.Min(_formats.Length, _index + celt);
                return _index < _formats.Length ? 0 : 1;
            }

            public int Reset()
            {
                _index = 0;
                return 0;
            }

            public void Clone(out IEnumFORMATETC newEnum)
            {
                newEnum = new FormatEnumerator(_formats, _index);
            }
        }
    }
}
