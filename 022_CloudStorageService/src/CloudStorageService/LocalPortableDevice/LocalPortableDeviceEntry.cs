/*
 * Base entry for an item on a portable device, backed by a PortableDevice that is opened on demand
 * and by a composite string id. The id holds the shell parsing name before '>', the device id up
 * to the first '<', and the chain of object ids separated by '<'; the static Internal* helpers
 * slice it apart. Rename, Delete and MoveCopyInternal first make sure Load has run once
 * (SetDevice, then the subclass's LoadProperties), then call the matching LocalPortableDeviceAPI
 * method with the object id and the device. Capability queries the device's supported commands and
 * the entry's name attributes, blocking until done.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using PortableDeviceApiLib;

namespace CloudStorageService.LocalPortableDevice
{
    /// <summary>
    /// Subclasses must override LoadProperties. The Move, Copy, recycle-bin, restore, trash and
    /// shared-link members throw in this base.
    /// </summary>
    internal class LocalPortableDeviceEntry : ICloudEntry, IPortableDeviceShellEntry
    {
        protected readonly LocalPortableDeviceService _service;
        protected string _id;
        protected PortableDevice _portableDevice;
        /// <summary>
        /// Tracks whether ConnectDevice has called Open on _portableDevice, so Close and Open are
        /// each issued only when the state calls for them.
        /// </summary>
        protected bool _isDeviceConnected;
        protected string _name;
        /// <summary>
        /// Set once Load finishes. Rename, Delete and MoveCopyInternal check it so they can skip
        /// reloading.
        /// </summary>
        protected bool _loaded;
        protected DateTime _createdDate;
        protected DateTime _modifiedDate;
        protected ICloudFolder _parent;

        /// <summary>
        /// Takes a device that already exists. SetDevice leaves a non-null device as it is, so this
        /// device is not opened by this class.
        /// </summary>
        protected LocalPortableDeviceEntry(string id, LocalPortableDeviceFolder parentFolder, PortableDevice portableDevice, LocalPortableDeviceService service, string name = null)
                : this(id, parentFolder, service, name)
        {
            _portableDevice = portableDevice;
        }

        /// <summary>
        /// Leaves _portableDevice null, so the first SetDevice call creates and opens a device for
        /// this entry.
        /// </summary>
        protected LocalPortableDeviceEntry(string id, LocalPortableDeviceFolder parentFolder, LocalPortableDeviceService service, string name = null)
        {
            _id = id;
            _parent = parentFolder;
            _service = service;
            _name = name;
        }

        public string Id { get { return _id; } }

        public bool Loaded { get { return _loaded; } }

        public string Name { get { return _name; } }

        public ICloudFolder Parent { get { return _parent; } }

        public DateTime CreateDate { get { return _createdDate; } }

        public DateTime ModifiedDate { get { return _modifiedDate; } }

        /// <summary>
        /// Builds the flags by scanning the device's supported commands: delete maps to Delete,
        /// create-with-data to Copy and Add, copy to DownloadMoveCopyRestore, and move to
        /// UploadMoveCopyRestore. It then reads the can-write attribute of the name properties and
        /// clears Edit when that value is 0. The work runs on a started task and .Result blocks the
        /// caller until it ends. Any exception in the outer try is swallowed and the flags gathered
        /// so far are returned, or None if the device could not be set up.
        /// </summary>
        public virtual EntryCapability Capability
        {
            get
            {
                return Task<EntryCapability>.Factory.StartNewTaskOnlyInSTA(() =>
                {
                    EntryCapability capability = EntryCapability.None;
                    try
                    {
                        SetDevice();
                        IPortableDeviceCapabilities devCapability;
                        IPortableDeviceKeyCollection supportedCommands;
                        uint cmdCount = 0;
                        _portableDevice.Capabilities(out devCapability);
                        devCapability.GetSupportedCommands(out supportedCommands);
                        supportedCommands.GetCount(ref cmdCount);
                        for (uint i = 0; i < cmdCount; i++)
                        {
                            // The key is zeroed before GetAt fills it, then compared with each WPD
                            // command key in turn.
                            _tagpropertykey key = new _tagpropertykey();
                            key.fmtid = Guid.Empty;
                            key.pid = 0;
                            supportedCommands.GetAt(i, ref key);
                            if (key.Equals(WPDPropertyKeys.WPD_COMMAND_OBJECT_MANAGEMENT_DELETE_OBJECTS))
                            {
                                capability |= EntryCapability.Delete;
                            }
                            else if (key.Equals(WPDPropertyKeys.WPD_COMMAND_OBJECT_MANAGEMENT_CREATE_OBJECT_WITH_PROPERTIES_AND_DATA))
                            {
                                capability |= EntryCapability.Copy | EntryCapability.Add;
                            }
                            else if (key.Equals(WPDPropertyKeys.WPD_COMMAND_OBJECT_MANAGEMENT_COPY_OBJECTS))
                            {
                                capability |= EntryCapability.DownloadMoveCopyRestore;
                            }
                            else if (key.Equals(WPDPropertyKeys.WPD_COMMAND_OBJECT_MANAGEMENT_MOVE_OBJECTS))
                            {
                                capability |= EntryCapability.UploadMoveCopyRestore;
                            }
                        }

                        IPortableDeviceContent content;
                        _portableDevice.Content(out content);

                        IPortableDeviceProperties properties;
                        content.Properties(out properties);
                        string objectID = InternalObjectId(_id);
                        IPortableDeviceKeyCollection supportedProperties;
                        // A COM failure from here on skips the Edit check below; the outer catch
                        // then returns only the command-based flags.
                        properties.GetSupportedProperties(objectID, out supportedProperties);

                        IPortableDeviceValues objectProperties;
                        properties.GetValues(objectID, supportedProperties, out objectProperties);

                        int editPropertyAttribute = 0;
                        try
                        {
                            try
                            {
                                IPortableDeviceValues returnValues;
                                properties.GetPropertyAttributes(objectID, WPDPropertyKeys.WPD_OBJECT_NAME,
                                    out returnValues);
                                // When both calls succeed, editPropertyAttribute holds the second
                                // read, the original-file-name attribute. If the second call
                                // throws, the first value stays, and if the first call throws, it
                                // stays 0.
                                returnValues.GetBoolValue(WPDPropertyKeys.WPD_PROPERTY_ATTRIBUTE_CAN_WRITE, out editPropertyAttribute);
                                properties.GetPropertyAttributes(objectID, WPDPropertyKeys.WPD_OBJECT_ORIGINAL_FILE_NAME,
                                    out returnValues);
                                returnValues.GetBoolValue(WPDPropertyKeys.WPD_PROPERTY_ATTRIBUTE_CAN_WRITE, out editPropertyAttribute);
                            }
                            catch { }
                        }
                        finally
                        {
                            // Runs even when the attribute reads throw, so an attribute that could
                            // not be read (still 0) removes Edit.
                            if (editPropertyAttribute == 0 && (capability & EntryCapability.Edit) != 0)
                            {
                                capability = ~EntryCapability.Edit & capability;
                            }
                        }
                    }
                    catch { }
                    return capability;
                }).Result;
            }
        }

        /// <summary>
        /// Loads at most once: it opens the device if needed, calls the subclass's LoadProperties,
        /// and only then sets _loaded. A failure therefore leaves the entry unloaded, and a later
        /// call tries again.
        /// </summary>
        public virtual Task Load()
        {
            return Task.Factory.StartNewTaskOnlyInSTA(() =>
            {
                if (!_loaded)
                {
                    SetDevice();
                    LoadProperties();
                    _loaded = true;
                }
            });
        }

        /// <summary>
        /// Loads first when needed, renames on the device, and in the continuation of that rename
        /// stores the new name locally and completes with this entry. _name receives the full name
        /// including the extension, e.g. "a.txt", while the device's object name becomes "a".
        /// </summary>
        public virtual Task<ICloudEntry> Rename(string name)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                Task loadTask = Task.Factory.CompletedTask();
                if (!_loaded)
                {
                    loadTask = Load();
                }

                loadTask.ContinueWithTCS(tcs, () =>
                {
                    LocalPortableDeviceAPI.Rename(InternalObjectId(_id), name, _portableDevice).ContinueWithTCS(tcs, () =>
                    {
                        _name = name;
                        tcs.TrySetResult(this);
                    });
                });
            });
        }

        public virtual Task<ICloudEntry> Move(ICloudFolder folder)
        {
            throw new NotSupportedException();
        }

        public virtual Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            throw new NotSupportedException();
        }

        public virtual Task<ICloudEntry> Move(ICloudFolder folder, string name)
        {
            throw new NotSupportedException();
        }

        public virtual Task<ICloudEntry> Copy(ICloudFolder folder, string name)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Follows the same load-then-act chain as Rename. The device delete task is handed to
        /// CompleteWithTCS for the outer task.
        /// </summary>
        public virtual Task Delete(CancellationToken cancellationToken = default)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                Task loadTask = Task.Factory.CompletedTask();
                if (!_loaded)
                {
                    loadTask = Load();
                }

                loadTask.ContinueWithTCS(tcs, () =>
                {
                    LocalPortableDeviceAPI.Delete(InternalObjectId(_id), _portableDevice).CompleteWithTCS(tcs);
                });
            });
        }

        public Task MoveToRecycleBin(nint owner, CancellationToken cancellationToken = default)
        {
            throw new NotSupportedException();
        }

        public Task<ICloudEntry> Restore()
        {
            throw new NotSupportedException();
        }

        public Task<Uri> GetSharedLink()
        {
            throw new CloudShareFolderNotSupportException();
        }

        public Task TrashDelete(CancellationToken cancellationToken = default)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads every property the device reports as supported for this object in one GetValues
        /// call. _portableDevice must already be set, by SetDevice or the device constructor. COM
        /// errors go through HandleCOMException, which always throws; other exceptions are
        /// rethrown.
        /// </summary>
        protected IPortableDeviceValues GetPropertyValues()
        {
            try
            {
                IPortableDeviceContent content;
                _portableDevice.Content(out content);

                IPortableDeviceProperties properties;
                content.Properties(out properties);

                IPortableDeviceKeyCollection supportedProperties;
                properties.GetSupportedProperties(InternalObjectId(_id), out supportedProperties);

                IPortableDeviceValues objectProperties;
                properties.GetValues(InternalObjectId(_id), supportedProperties, out objectProperties);
                return objectProperties;
            }
            catch (Exception ex)
            {
                if (ex is COMException)
                {
                    LocalPortableDeviceAPI.HandleCOMException(ex as COMException);
                }
                throw ex;
            }
        }

        /// <summary>
        /// Shared move and copy for subclasses. destFolderId is a full entry id like _id, since
        /// only its part after the last '&lt;' is sent to the device. The task's result is the new
        /// object id the device returns.
        /// </summary>
        protected Task<string> MoveCopyInternal(string destFolderId, bool isMove)
        {
            return Task<string>.Factory.StartNewTCS(tcs =>
            {
                Task loadTask = Task.Factory.CompletedTask();
                if (!_loaded)
                {
                    loadTask = Load();
                }

                loadTask.ContinueWithTCS(tcs, () =>
                {
                    LocalPortableDeviceAPI.MoveCopyObject(InternalObjectId(_id), InternalObjectId(destFolderId), _portableDevice,
                        isMove).CompleteWithTCS(tcs);
                });
            });
        }

        /// <summary>
        /// Object id on the device, the text after the last '&lt;'. For "S&gt;D&lt;A&lt;B" it
        /// returns "B"; an id without '&lt;' throws ArgumentException.
        /// </summary>
        protected static string InternalObjectId(string id)
        {
            var index = id.LastIndexOf('<');
            if (index == -1)
            {
                throw new ArgumentException();
            }
            return id.Substring(index + 1);
        }

        /// <summary>
        /// The immediate parent's segment, the second-to-last '&lt;'-separated piece. For
        /// "S&gt;D&lt;A&lt;B" it is "A"; for "S&gt;D&lt;B" it is "S&gt;D", since the device prefix
        /// is not split off.
        /// </summary>
        protected static string InternalParentId(string id)
        {
            var pathArr = id.Split('<');
            if (pathArr.Length < 2)
            {
                throw new ArgumentException();
            }

            return pathArr[pathArr.Length - 2];
        }

        /// <summary>
        /// Everything before the last '&lt;', which is the parent's full entry id:
        /// "S&gt;D&lt;A&lt;B" gives "S&gt;D&lt;A".
        /// </summary>
        protected static string InternalFullParentId(string id)
        {
            var index = id.LastIndexOf('<');
            if (index == -1)
            {
                throw new ArgumentException();
            }
            return id.Substring(0, index);
        }

        /// <summary>
        /// Device id between the first '&gt;' and the first '&lt;': "S&gt;D&lt;A&lt;B" gives "D".
        /// Both markers must exist and '&gt;' must come first; otherwise Substring gets a negative
        /// length and throws.
        /// </summary>
        protected static string InternalDeviceId(string id)
        {
            var startIndex = id.IndexOf('>');
            var lastIndex = id.IndexOf('<');
            if (startIndex == -1 || lastIndex == -1)
            {
                throw new ArgumentException();
            }
            return id.Substring(startIndex + 1, lastIndex - startIndex - 1);
        }

        /// <summary>
        /// Everything after the first '&gt;', meaning the device id plus the object chain:
        /// "D&lt;A&lt;B" for "S&gt;D&lt;A&lt;B".
        /// </summary>
        protected static string InternalFullId(string id)
        {
            var index = id.IndexOf('>');
            if (index == -1)
            {
                throw new ArgumentException();
            }
            return id.Substring(index + 1);
        }

        /// <summary>
        /// Shell parsing name before the first '&gt;', "S" for "S&gt;D&lt;A&lt;B". It is used to
        /// build shell items.
        /// </summary>
        protected static string InternalShellItemId(string id)
        {
            var index = id.IndexOf('>');
            if (index == -1)
            {
                throw new ArgumentException();
            }
            return id.Substring(0, index);
        }

        /// <summary>
        /// Creates and opens a device only when none is held. DisConnectDevice acts only if the
        /// connected flag is set. If Open fails, _portableDevice stays non-null and
        /// _isDeviceConnected stays false, so a later SetDevice does not create a device again. COM
        /// errors are mapped by HandleCOMException.
        /// </summary>
        protected void SetDevice()
        {
            if (_portableDevice == null)
            {
                try
                {
                    _portableDevice = new PortableDevice();
                    DisConnectDevice();
                    ConnectDevice();
                }
                catch (Exception ex)
                {
                    if (ex is COMException)
                    {
                        LocalPortableDeviceAPI.HandleCOMException(ex as COMException);
                    }
                    else throw ex;
                }
            }
        }

        protected void DisConnectDevice()
        {
            if (_isDeviceConnected)
            {
                _portableDevice.Close();
                _isDeviceConnected = false;
            }
        }

        /// <summary>
        /// Opens the device named by the id's device part with an empty client-information value
        /// set, then records that it is open.
        /// </summary>
        protected void ConnectDevice()
        {
            if (!_isDeviceConnected)
            {
                var clientInfo = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValues();
                _portableDevice.Open(InternalDeviceId(_id), clientInfo);
                _isDeviceConnected = true;
            }
        }

        /// <summary>
        /// Load calls this. The base throws NotSupportedException, so any entry type that gets
        /// loaded must override it.
        /// </summary>
        protected virtual void LoadProperties()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds the Windows shell item for this entry from the part of the id before '&gt;'. A
        /// name the shell cannot parse raises CloudFolderNotFoundException inside the task.
        /// </summary>
        public Task<object> GetPortableDeviceShellEntry(CancellationToken cancellationToken = default)
        {
            return Task<object>.Factory.StartNewTaskOnlyInSTA(() =>
            {
                var item = LocalPortableDeviceAPI.CreateItemWithParsingName(InternalShellItemId(_id));
                if (item == null)
                    throw new CloudFolderNotFoundException();
                return item;
            });
        }

        public string GetShellItemId()
        {
            return InternalShellItemId(_id);
        }
    }
}
