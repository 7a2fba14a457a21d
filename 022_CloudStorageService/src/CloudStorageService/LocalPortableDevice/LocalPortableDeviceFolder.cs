/*
 * Represents a folder or storage object on a portable device and builds entries for what it holds.
 * List, CreateFolder, MovedOrCopied and ParentOf create new folder and file objects whose ids are
 * built from existing ones. CreateFileUpload chains Load, the device upload and a fresh List, and
 * files reuse MovedOrCopied for their own moves and copies. In List and CreateFolder, COM failures
 * pass through LocalPortableDeviceAPI.HandleCOMException before being rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using PortableDeviceApiLib;

namespace CloudStorageService.LocalPortableDevice
{
    /// <summary>
    /// A folder (or storage) object on a device: its children, new folders and new files go
    /// through the device's WPD content on an STA task. A child's id is this id, '&lt;', and the
    /// child's object id.
    /// </summary>
    internal class LocalPortableDeviceFolder : LocalPortableDeviceEntry, ICloudFolder, ICloudFolderCreateFileUpload
    {
        public LocalPortableDeviceFolder(string id, LocalPortableDeviceFolder parentFolder, PortableDevice portableDevice, LocalPortableDeviceService service, string name = null)
            : base(id, parentFolder, portableDevice, service, name)
        {
        }

        public LocalPortableDeviceFolder(string id, LocalPortableDeviceFolder parentFolder, LocalPortableDeviceService service, string name = null)
            : base(id, parentFolder, service, name)
        {
        }

        /// <summary>
        /// Folders and functional objects (the device's storages) become folders, everything else
        /// files; each is named from the properties read with it.
        /// </summary>
        public virtual Task<ICloudEntry[]> List(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTaskOnlyInSTA<ICloudEntry[]>(() =>
            {
                try
                {
                    // SetDevice is called before _portableDevice is used in each STA operation.
                    SetDevice();
                    IPortableDeviceContent content;
                    _portableDevice.Content(out content);
                    IPortableDeviceProperties properties;
                    content.Properties(out properties);
                    IEnumPortableDeviceObjectIDs objectIds;
                    // Enumerates only the direct children of this object, with flags 0 and no
                    // filter.
                    content.EnumObjects(0, InternalObjectId(_id), null, out objectIds);

                    var entries = new List<ICloudEntry>();
                    string objectId;
                    uint fetched = 0;
                    // One id per call: the loop runs while Next returns 0 and hands back exactly
                    // one id, so it stops at the end of the enumeration or on any other status.
                    while (objectIds.Next(1, out objectId, ref fetched) == 0 && fetched == 1)
                    {
                        // Checked once per child; a cancelled listing ends with
                        // OperationCanceledException and returns no partial array.
                        cancellationToken.ThrowIfCancellationRequested();
                        IPortableDeviceValues values;
                        // The child's properties are read once, with a null key list, and the same
                        // values feed both the type check and ApplyProperties.
                        properties.GetValues(objectId, null, out values);
                        var type = new ContentTypeProperty(values).Value;
                        if (type == WPDEnumerators.ContentType.Folder || type == WPDEnumerators.ContentType.FunctionalObject)
                        {
                            // For example, folder "D<s1" with child "o7" gives "D<s1<o7", and this
                            // folder becomes the child's parent.
                            var folder = new LocalPortableDeviceFolder(_id + "<" + objectId, this, _portableDevice, _service);
                            folder.ApplyProperties(values);
                            entries.Add(folder);
                        }
                        else
                        {
                            // Every other content type, Unknown included, becomes a file.
                            var file = new LocalPortableDeviceFile(_id + "<" + objectId, this, _portableDevice, _service);
                            file.ApplyProperties(values);
                            entries.Add(file);
                        }
                    }
                    return entries.ToArray();
                }
                catch (COMException ex)
                {
                    LocalPortableDeviceAPI.HandleCOMException(ex);
                    // Unless HandleCOMException throws by itself, the original COMException is
                    // rethrown with its stack kept.
                    throw;
                }
            });
        }

        public virtual Task<ICloudFolder> CreateFolder(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTaskOnlyInSTA<ICloudFolder>(() =>
            {
                try
                {
                    SetDevice();
                    IPortableDeviceContent content;
                    _portableDevice.Content(out content);
                    // The new object is described by property values alone: parent id, name and
                    // original file name (both set to name), folder content type and the
                    // properties-only format.
                    var values = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValues();
                    values.SetStringValue(ref WPDPropertyKeys.WPD_OBJECT_PARENT_ID, InternalObjectId(_id));
                    values.SetStringValue(ref WPDPropertyKeys.WPD_OBJECT_NAME, name);
                    values.SetStringValue(ref WPDPropertyKeys.WPD_OBJECT_ORIGINAL_FILE_NAME, name);
                    var contentType = ContentTypeProperty.ConvertGuid(WPDEnumerators.ContentType.Folder);
                    values.SetGuidValue(ref WPDPropertyKeys.WPD_OBJECT_CONTENT_TYPE, ref contentType);
                    var format = ContentTypeProperty.ConverExtToFormatGuid(PortableDeviceProperty.WPD_OBJECT_FORMAT_PROPERTIES_ONLY);
                    values.SetGuidValue(ref WPDPropertyKeys.WPD_OBJECT_FORMAT, ref format);

                    string objectId = null;
                    // The device returns the new object's id through objectId.
                    content.CreateObjectWithPropertiesOnly(values, ref objectId);
                    var folder = new LocalPortableDeviceFolder(_id + "<" + objectId, this, _portableDevice, _service, name);
                    // Marked loaded because its name is already known; its dates keep their
                    // default values.
                    folder._loaded = true;
                    return folder;
                }
                catch (COMException ex)
                {
                    LocalPortableDeviceAPI.HandleCOMException(ex);
                    throw;
                }
            });
        }

        /// <summary>
        /// An empty file.
        /// </summary>
        public virtual Task<ICloudFile> CreateFile(string name, CancellationToken cancellationToken)
        {
            // An empty in-memory stream and a no-op progress callback take the same upload path,
            // so the new file is also found by name.
            return CreateFileUpload(name, new MemoryStream(), cancellationToken, progress => { });
        }

        /// <summary>
        /// Sends the stream to the device as a new object of this folder; the new file is found
        /// among the children by its name.
        /// </summary>
        public virtual Task<ICloudFile> CreateFileUpload(string name, Stream stream, CancellationToken cancellationToken, Action<long> progress, object extraResumableData = null)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                // Load runs first, then the upload, then a fresh List; each step is chained onto
                // the completion of the one before.
                Load().ContinueWithTCS(tcs, () =>
                {
                    LocalPortableDeviceAPI.UploadFile(InternalObjectId(_id), name, stream, progress ?? (p => { }), _portableDevice).ContinueWithTCS(tcs, () =>
                    {
                        List(cancellationToken).ContinueWithTCS(tcs, children =>
                        {
                            // With several files of this name, the first one the device lists is
                            // returned; a folder of the same name is skipped by OfType.
                            var file = children.OfType<ICloudFile>().FirstOrDefault(c => c.Name == name);
                            if (file == null)
                                throw new CloudFileNotFoundException(name);
                            tcs.TrySetResult(file);
                        });
                    });
                });
            });
        }

        public override Task<ICloudEntry> Move(ICloudFolder folder)
        {
            // true for a move, false for a copy; the entry created is a folder.
            return MovedOrCopied(MoveCopyInternal(folder.Id, true), folder, true);
        }

        public override Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            return MovedOrCopied(MoveCopyInternal(folder.Id, false), folder, true);
        }

        /// <summary>
        /// The entry the device made in folder, under the object id it answered with.
        /// </summary>
        internal Task<ICloudEntry> MovedOrCopied(Task<string> moveCopy, ICloudFolder folder, bool isFolder)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                moveCopy.ContinueWithTCS(tcs, objectId =>
                {
                    // target is null when folder is not a LocalPortableDeviceFolder, and the new
                    // entry then has no parent object. Its id is folder.Id, '<' and the object id
                    // returned, and it takes this object's _name.
                    var target = folder as LocalPortableDeviceFolder;
                    ICloudEntry entry = isFolder
                        ? new LocalPortableDeviceFolder(folder.Id + "<" + objectId, target, _portableDevice, _service, _name)
                        : (ICloudEntry)new LocalPortableDeviceFile(folder.Id + "<" + objectId, target, _portableDevice, _service, _name);
                    tcs.TrySetResult(entry);
                });
            });
        }

        protected override void LoadProperties()
        {
            ApplyProperties(GetPropertyValues());
            // The parent is only built when none was given.
            if (_parent == null)
                _parent = ParentOf(_id, _portableDevice, _service);
        }

        /// <summary>
        /// Name (the original file name, else the object name) and dates.
        /// </summary>
        internal void ApplyProperties(IPortableDeviceValues values)
        {
            _name = new OriginalFileNameProperty(values).Value;
            if (string.IsNullOrEmpty(_name))
                _name = new NameProperty(values).Value;
            // Unparsable dates become DateTime.MinValue; folders read no size.
            DateTime.TryParse(new DateCreatedProperty(values).Value, out _createdDate);
            DateTime.TryParse(new DateModifiedProperty(values).Value, out _modifiedDate);
            _loaded = true;
        }

        /// <summary>
        /// The folder holding the object of that id: the device's top folder or a folder.
        /// </summary>
        internal static LocalPortableDeviceFolder ParentOf(string id, PortableDevice portableDevice, LocalPortableDeviceService service)
        {
            // An id that names the device's top folder gets a LocalPortableDeviceTopFolder, which
            // is built from the service without the device.
            var parentId = InternalFullParentId(id);
            if (LocalPortableDeviceTopFolder.IsDeviceTopFolder(parentId))
                return new LocalPortableDeviceTopFolder(parentId, null, service);
            // Built without a parent of its own; its LoadProperties resolves one from its id when
            // it loads.
            return new LocalPortableDeviceFolder(parentId, null, portableDevice, service);
        }
    }
}
