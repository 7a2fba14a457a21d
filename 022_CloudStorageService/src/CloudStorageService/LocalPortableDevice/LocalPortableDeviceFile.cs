/*
 * Represents one file object on a portable device and moves its bytes and its place in the folder
 * tree. Download and Upload first run Load, then call LocalPortableDeviceAPI and finish a task
 * completion source. Move and Copy hand the result to a folder object through MovedOrCopied.
 * ApplyProperties fills name, dates and size, either when a folder lists its children or when the
 * file loads itself, and that size decides whether Download can stream straight through.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PortableDeviceApiLib;

namespace CloudStorageService.LocalPortableDevice
{
    /// <summary>
    /// A file object on a device; its content goes through the device's default resource stream.
    /// </summary>
    internal class LocalPortableDeviceFile : LocalPortableDeviceEntry, ICloudFile, ICloudFileDownloadUpload
    {
        /// <summary>
        /// Byte count from the size property; 0 until properties are applied, or when reading the
        /// size fails.
        /// </summary>
        long _fileSize;

        public LocalPortableDeviceFile(string id, LocalPortableDeviceFolder parentFolder, PortableDevice portableDevice, LocalPortableDeviceService service, string name = null)
            : base(id, parentFolder, portableDevice, service, name)
        {
        }

        public LocalPortableDeviceFile(string id, LocalPortableDeviceFolder parentFolder, LocalPortableDeviceService service, string name = null)
            : base(id, parentFolder, service, name)
        {
        }

        public long FileSize
        {
            get { return _fileSize; }
        }

        /// <summary>
        /// The device sends the whole object; a range is cut from it here.
        /// </summary>
        public Task Download(long rangeOffset, long rangeSize, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                Load().ContinueWithTCS(tcs, () =>
                {
                    // Whole when the range starts at or before 0 and its size is negative or
                    // reaches the file size; the bytes then go straight to the caller's stream,
                    // otherwise the full object is buffered in memory first.
                    bool whole = rangeOffset <= 0 && (rangeSize < 0 || rangeSize >= _fileSize);
                    var target = whole ? stream : new MemoryStream();
                    LocalPortableDeviceAPI.DownloadFile(InternalObjectId(_id), target, progress ?? (p => { }), _portableDevice).ContinueWithTCS(tcs, () =>
                    {
                        if (!whole)
                        {
                            var all = ((MemoryStream)target).ToArray();
                            // Both ends are clamped to the buffer: for a 1000-byte file, offset
                            // 200 and size 300 write bytes 200 to 499, size -1 writes from 200 to
                            // the end, and offset 2000 writes nothing.
                            int start = (int)Math.Min(Math.Max(rangeOffset, 0), all.Length);
                            int count = rangeSize < 0 ? all.Length - start : (int)Math.Min(rangeSize, all.Length - start);
                            stream.Write(all, start, count);
                        }
                        tcs.TrySetResult();
                    });
                });
            });
        }

        /// <summary>
        /// Replaces the file: the old object is deleted and the stream sent as a new object of the
        /// same name in the same folder.
        /// </summary>
        public Task<ICloudFile> Upload(Stream stream, CancellationToken cancellationToken, Action<long> progress, object extraResumableData = null)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                Load().ContinueWithTCS(tcs, () =>
                {
                    var folder = _parent as LocalPortableDeviceFolder ?? LocalPortableDeviceFolder.ParentOf(_id, _portableDevice, _service);
                    // The delete comes before CreateFileUpload, so the folder does not hold two
                    // objects of this name when the new file is looked up by name.
                    LocalPortableDeviceAPI.Delete(InternalObjectId(_id), _portableDevice).ContinueWithTCS(tcs, () =>
                        folder.CreateFileUpload(_name, stream, cancellationToken, progress).CompleteWithTCS(tcs));
                });
            });
        }

        public override Task<ICloudEntry> Move(ICloudFolder folder)
        {
            return ParentFolder().MovedOrCopied(MoveCopyInternal(folder.Id, true), folder, false);
        }

        public override Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            return ParentFolder().MovedOrCopied(MoveCopyInternal(folder.Id, false), folder, false);
        }

        LocalPortableDeviceFolder ParentFolder()
        {
            var folder = _parent as LocalPortableDeviceFolder ?? LocalPortableDeviceFolder.ParentOf(_id, _portableDevice, _service);
            // The parent's id paired with this file's name, because MovedOrCopied names the entry
            // it creates from its own _name.
            return new LocalPortableDeviceFolder(folder.Id, null, _portableDevice, _service, _name);
        }

        protected override void LoadProperties()
        {
            ApplyProperties(GetPropertyValues());
            // An entry built from an id alone has no parent, so one is rebuilt from the id.
            if (_parent == null)
                _parent = LocalPortableDeviceFolder.ParentOf(_id, _portableDevice, _service);
        }

        /// <summary>
        /// Name (the original file name, else the object name), dates and size.
        /// </summary>
        internal void ApplyProperties(IPortableDeviceValues values)
        {
            _name = new OriginalFileNameProperty(values).Value;
            if (string.IsNullOrEmpty(_name))
                _name = new NameProperty(values).Value;
            // A date that fails to parse becomes DateTime.MinValue.
            DateTime.TryParse(new DateCreatedProperty(values).Value, out _createdDate);
            DateTime.TryParse(new DateModifiedProperty(values).Value, out _modifiedDate);
            try
            {
                _fileSize = (long)new SizeProperty(values).GetUlongPropertyValue();
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // A COMException while reading the size leaves it at 0.
                _fileSize = 0;
            }
            _loaded = true;
        }
    }
}
