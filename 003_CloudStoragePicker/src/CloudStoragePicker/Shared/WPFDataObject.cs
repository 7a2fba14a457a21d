using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// The data object of a drag out of a pane's file list. Besides what the shell's drag helpers
    /// and the drop target set on it (drag image, drop effects, the target's include and exclude
    /// filters), it offers the dragged entries as files (CF_HDROP: when the target first asks,
    /// each entry of the drag source's items is downloaded into the drag's temporary directory),
    /// the drag source itself to a target in this process ("QuavoTor Drag Source", a GCHandle the
    /// reader frees) and this process's id ("QuavoTor Current Process Id Format"). A version's
    /// list views make it through the constructor for their own drag source (a partial file of the
    /// version).
    /// </summary>
    public sealed partial class WPFDataObject : DataObjectBase, IDisposable
    {
        private const short CF_HDROP = 15;
        private static readonly short CF_DRAG_SOURCE = (short)NativeMethods.RegisterClipboardFormat("QuavoTor Drag Source");
        private static readonly short CF_CURRENTPROCESSID = (short)NativeMethods.RegisterClipboardFormat("QuavoTor Current Process Id Format");
        private static readonly short CF_INCLUDEFILTER = (short)NativeMethods.RegisterClipboardFormat("QuavoTor Include Filter");
        private static readonly short CF_EXCLUDEFILTER = (short)NativeMethods.RegisterClipboardFormat("QuavoTor Exclude Filter");

        private readonly string _tempDirectory;
        private readonly Func<DownloadList> _dragItems;
        private string[] _files;

        private WPFDataObject(IntPtr owner, string tempDirectory, object dragSource, Func<DownloadList> dragItems)
        {
            _tempDirectory = tempDirectory;
            _dragItems = dragItems;
            SetInherentData(new DropFilesUnit(this));
            SetInherentData(new DragSourceUnit(dragSource));
            SetInherentData(new ProcessIdUnit());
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

        /// <summary>
        /// The name patterns of the dragged files the target took (set by the target); null when
        /// it set none.
        /// </summary>
        public string[] IncludeFilter
        {
            get { return Filter(CF_INCLUDEFILTER); }
        }

        /// <summary>
        /// The name patterns of the dragged files the target left (set by the target); null when
        /// it set none.
        /// </summary>
        public string[] ExcludeFilter
        {
            get { return Filter(CF_EXCLUDEFILTER); }
        }

        public void Dispose()
        {
            if (Image != IntPtr.Zero)
            {
                NativeMethods.DeleteObject(Image);
                Image = IntPtr.Zero;
            }
        }

        /// <summary>
        /// A filter the target set: UTF-16 patterns separated by ';'.
        /// </summary>
        private string[] Filter(short format)
        {
            var data = GetStoredData(format);
            if (data == null)
                return null;
            return Encoding.Unicode.GetString(data).TrimEnd('\0').Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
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
                DownloadList items = _dragItems();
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
            TargetManageTempItems = true;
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
        /// A DROPFILES block (wide paths, double-null ended).
        /// </summary>
        private sealed class DropFilesUnit : DataUnit
        {
            private readonly WPFDataObject _owner;

            public DropFilesUnit(WPFDataObject owner) : base(CF_HDROP)
            {
                _owner = owner;
            }

            protected override IntPtr ConstructContents()
            {
                const int headerSize = 20;
                var names = Encoding.Unicode.GetBytes(string.Join("\0", _owner.RenderFiles()) + "\0\0");
                var block = Marshal.AllocHGlobal(headerSize + names.Length);
                Marshal.WriteInt32(block, 0, headerSize);
                Marshal.WriteInt32(block, 4, 0);
                Marshal.WriteInt32(block, 8, 0);
                Marshal.WriteInt32(block, 12, 0);
                Marshal.WriteInt32(block, 16, 1);
                Marshal.Copy(names, 0, block + headerSize, names.Length);
                return block;
            }
        }

        private sealed class DragSourceUnit : DataUnit
        {
            private readonly object _source;

            public DragSourceUnit(object source) : base(CF_DRAG_SOURCE)
            {
                _source = source;
            }

            protected override IntPtr ConstructContents()
            {
                var block = Marshal.AllocHGlobal(IntPtr.Size);
                Marshal.WriteIntPtr(block, GCHandle.ToIntPtr(GCHandle.Alloc(_source)));
                return block;
            }
        }

        private sealed class ProcessIdUnit : DataUnit
        {
            public ProcessIdUnit() : base(CF_CURRENTPROCESSID)
            {
            }

            protected override IntPtr ConstructContents()
            {
                var block = Marshal.AllocHGlobal(4);
                Marshal.WriteInt32(block, System.Diagnostics.Process.GetCurrentProcess().Id);
                return block;
            }
        }
    }
}
