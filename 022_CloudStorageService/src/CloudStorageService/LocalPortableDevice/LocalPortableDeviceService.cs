using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
#if !CSEXPLORER_NO_WINTEGRATION
using IOUriBackport;
#endif
using ShellAPI;

namespace CloudStorageService.LocalPortableDevice
{
    /**************************************************************************
     * WPD API Call 구현 - WPD SDK는 STA, MTA Thread 모두에서 사용 가능하나, ComboPicker 에서는 STA에서만 수행되어야 하므로 STA 에서만 동작하도록 구현
      *************************************************************************/
    internal class LocalPortableDeviceService : ICloudService
    {
        private readonly System.Threading.Tasks.TaskScheduler _taskScheduler;	

        public PortableDeviceApiLib.PortableDeviceManager PortableManager
        {
            get { return _portableManager; }
        }

        private PortableDeviceApiLib.PortableDeviceManager _portableManager;

        private readonly Guid _folderGuid;

        public LocalPortableDeviceService()
        {
            _folderGuid = ShellAPI.KnownFolderID.ComputerFolder;
            if (ExternalManager.ExternalThread.STATaskScheduler != null)
                _taskScheduler = ExternalManager.ExternalThread.STATaskScheduler;

            Task.Factory.StartNewTaskOnlyInSTA( () =>
            {
                _portableManager = new PortableDeviceApiLib.PortableDeviceManager();
            }).Wait();
        }


        /***********************************************
         * ICloudService interface satisfied member functions
         **********************************************/

        public KnownFolderKey SupportedFolders
        {
            get { return KnownFolderKey.None; }
        }


        public bool IsEmptyTrashSupport
        {
            get { return false; }
        }

        public Task EmptyTrash()
        {
            throw new NotSupportedException();
        }

        public bool SupportGetTrashedItems => false;

        public Task<ICloudEntry[]> GetTrashedItems(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken)) => throw new NotSupportedException();

        public Task Login()
        {
            return System.Threading.Tasks.Task.Factory.CompletedTask();
        }

        public Task Logout()
        {
            return System.Threading.Tasks.Task.Factory.CompletedTask();
        }

        public Task<CloudAccountInfo> GetAccountInfo()
        {
            return System.Threading.Tasks.Task<CloudAccountInfo>.Factory.CompletedTask(new CloudAccountInfo
            {
                accountType = "",
                countryId = "",
                email = "",
                groupName = "",
                userId = "",
                userName = ""
            });
        }

        public CloudCapability GetCapability()
        {
            return CloudCapability.FreeSpace | CloudCapability.DirectoryMove | CloudCapability.DirectoryRename;
        }

        public Task<ICloudFolder> GetKnownFolder(KnownFolderKey key)
        {
            if( key != KnownFolderKey.None && key != KnownFolderKey.Root )
                throw new ArgumentOutOfRangeException("key", key, "Not supported KnownFolderKey" );

            return System.Threading.Tasks.Task<ICloudFolder>.Factory.StartNewTaskOnlyInSTA( () =>
            {
				var sfi = LocalPortableDeviceAPI.GetShellItemByGuid(_folderGuid);
                if (sfi == null)
                    return null; // 폴더를 찾을 수 없음
				return new LocalPortableDeviceRootFolder(sfi,null,this);
            });
        }

        public ICloudFile GetFileById(string fileId, string filename = null)
        {
            return new LocalPortableDeviceFile(fileId, null, this);
        }

        public ICloudFolder GetFolderById(string folderId, string foldername = null)
        {
            if( LocalPortableDeviceTopFolder.IsDeviceTopFolder(folderId) )
                return new LocalPortableDeviceTopFolder(folderId, null, this);
            
            return new LocalPortableDeviceFolder(folderId, null, this);
        }

        public Task<CloudQuota> GetQuota()
        {
            throw new NotSupportedException();
        }

        public Task<long> GetMaxUploadSize()
        {
            return System.Threading.Tasks.Task<long>.Factory.CompletedTask(long.MaxValue);
        }
    }

    internal class BaseProperty
    {
        private PortableDeviceApiLib.IPortableDeviceValues _propertyValues;

        public BaseProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
        {
            _propertyValues = propertyValues;
        }

        public PortableDeviceApiLib._tagpropertykey PropertyKey { get; set; }

        public string GetStringPropertyValue()
        {
            try
            {
                var key = this.PropertyKey;
                string propertyValue;
                this._propertyValues.GetStringValue(ref key, out propertyValue);
                return propertyValue;
            }
            catch
            {
                return null;
            }
        }

        public Guid GetGUIDPropertyValue()
        {
            var key = this.PropertyKey;
            Guid propertyValue;
            this._propertyValues.GetGuidValue(ref key, out propertyValue);
            return propertyValue;
        }

        public uint GetUIntPropertyValue()
        {
            var key = this.PropertyKey;
            uint propertyValue;
            this._propertyValues.GetUnsignedIntegerValue (ref key, out propertyValue);
            return propertyValue;
        }

        public int GetBoolPropertyValue()
        {
            var key = this.PropertyKey;
            int propertyValue;
            this._propertyValues.GetBoolValue(ref key, out propertyValue);
            return propertyValue;
        }

        public ulong GetUlongPropertyValue()
        {
            var key = this.PropertyKey;
            ulong propertyValue;
            this._propertyValues.GetUnsignedLargeIntegerValue(ref key, out propertyValue);
            return propertyValue;
        }
    }


    internal class NameProperty : BaseProperty
    {
        public NameProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_OBJECT_NAME;
        }

        public string Value
        {
            get
            {
                try
                {
                    return GetStringPropertyValue();
                }
                catch
                {
                    return null;
                }
            }
        }
    }


    internal class OriginalFileNameProperty : BaseProperty
    {
        public OriginalFileNameProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_OBJECT_ORIGINAL_FILE_NAME;
        }

        public string Value
        {
            get
            {
                try
                {
                    return GetStringPropertyValue();
                }
                catch
                {
                    return null;
                }
            }
        }
    }


    internal class ParentIdProperty : BaseProperty
    {
        public ParentIdProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_OBJECT_PARENT_ID;
        }

        public string Value
        {
            get
            {
                return GetStringPropertyValue();
            }
        }
    }


    internal class PParentIdProperty : BaseProperty
    {
        public PParentIdProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_PROPERTY_OBJECT_PROPERTIES_BULK_PARENT_OBJECT_ID;
        }

        public string Value
        {
            get
            {
                return GetStringPropertyValue();
            }
        }
    }


    internal class PersistentUniqueIdProperty : BaseProperty
    {
        public PersistentUniqueIdProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_OBJECT_PERSISTENT_UNIQUE_ID;
        }

        public string Value
        {
            get
            {
                return GetStringPropertyValue();
            }
        }
    }


    internal class ContentTypeProperty : BaseProperty
    {
        public ContentTypeProperty(PortableDeviceApiLib.IPortableDeviceValues deviceProperties)
            : base(deviceProperties)
        {
            PropertyKey = WPDPropertyKeys.WPD_OBJECT_CONTENT_TYPE;
        }

        public WPDEnumerators.ContentType Value
        {
            get
            {
                Guid contentTypeGuid = GetGUIDPropertyValue();
                string contentTypeString = contentTypeGuid.ToString();
                return this.ConvertContentType(contentTypeString);
            }
        }

        private static readonly Dictionary<string, WPDEnumerators.ContentType> WpdContentTypeGuids = new Dictionary<string, WPDEnumerators.ContentType>
        {
            {"99ED0160-17FF-4C44-9D98-1D7A6F941921", WPDEnumerators.ContentType.FunctionalObject},
            {"27E2E392-A111-48E0-AB0C-E17705A05F85", WPDEnumerators.ContentType.Folder},
            {"EF2107D5-A52A-4243-A26B-62D4176D7603", WPDEnumerators.ContentType.Image},
            {"680ADF52-950A-4041-9B41-65E393648155", WPDEnumerators.ContentType.Document},
            {"EABA8313-4525-4707-9F0E-87C6808E9435", WPDEnumerators.ContentType.Contact},
            {"346B8932-4C36-40D8-9415-1828291F9DE9", WPDEnumerators.ContentType.ContactGroup},
            {"4AD2C85E-5E2D-45E5-8864-4F229E3C6CF0", WPDEnumerators.ContentType.Audio},
            {"9261B03C-3D78-4519-85E3-02C5E1F50BB9", WPDEnumerators.ContentType.Video},
            {"60A169CF-F2AE-4E21-9375-9677F11C1C6E", WPDEnumerators.ContentType.Television},
            {"1A33F7E4-AF13-48F5-994E-77369DFE04A3", WPDEnumerators.ContentType.Playlist},
            {"00F0C3AC-A593-49AC-9219-24ABCA5A2563", WPDEnumerators.ContentType.MixedContentAlbum},
            {"AA18737E-5009-48FA-AE21-85F24383B4E6", WPDEnumerators.ContentType.AudioAlbum},
            {"75793148-15F5-4A30-A813-54ED8A37E226", WPDEnumerators.ContentType.ImageAlbum},
            {"012B0DB7-D4C1-45D6-B081-94B87779614F", WPDEnumerators.ContentType.VideoAlbum},
            {"9CD20ECF-3B50-414F-A641-E473FFE45751", WPDEnumerators.ContentType.Memo},
            {"8038044A-7E51-4F8F-883D-1D0623D14533", WPDEnumerators.ContentType.Email},
            {"0FED060E-8793-4B1E-90C9-48AC389AC631", WPDEnumerators.ContentType.Appointment},
            {"63252F2C-887F-4CB6-B1AC-D29855DCEF6C", WPDEnumerators.ContentType.Task},
            {"D269F96A-247C-4BFF-98FB-97F3C49220E6", WPDEnumerators.ContentType.Program},
            {"0085E0A6-8D34-45D7-BC5C-447E59C73D48", WPDEnumerators.ContentType.GenericFile},
            {"A1FD5967-6023-49A0-9DF1-F8060BE751B0", WPDEnumerators.ContentType.Calendar},
            {"E80EAAF8-B2DB-4133-B67E-1BEF4B4A6E5F", WPDEnumerators.ContentType.GenericMessage},
            {"031DA7EE-18C8-4205-847E-89A11261D0F3", WPDEnumerators.ContentType.NetworkAssociation},
            {"DC3876E8-A948-4060-9050-CBD77E8A3D87", WPDEnumerators.ContentType.Certificate},
            {"0BAC070A-9F5F-4DA4-A8F6-3DE44D68FD6C", WPDEnumerators.ContentType.WirelessProfile},
            {"5E88B3CC-3E65-4E62-BFFF-229495253AB0", WPDEnumerators.ContentType.MediaCast},
            {"821089F5-1D91-4DC9-BE3C-BBB1B35B18CE", WPDEnumerators.ContentType.Section},
            {"28D8D31E-249C-454E-AABC-34883168E634", WPDEnumerators.ContentType.Unspecified},
            {"80E170D2-1055-4A3E-B952-82CC4F8A8689", WPDEnumerators.ContentType.All}
        };

        private WPDEnumerators.ContentType ConvertContentType(string contentGuid)
        {
            if (WpdContentTypeGuids.ContainsKey(contentGuid.ToUpper()))
            {
                return WpdContentTypeGuids[contentGuid.ToUpper()];
            }
            return WPDEnumerators.ContentType.Unknown;
        }

        public static Guid ConvertGuid(WPDEnumerators.ContentType contentType)
        {
            if (WpdContentTypeGuids.ContainsValue(contentType))
            {
                return new Guid(WpdContentTypeGuids.FirstOrDefault(type => type.Value
                    == contentType).Key);
            }
            return new Guid();
        }

        private static readonly Dictionary<WPDEnumerators.ContentType, string[]>
            ExtToContentTypes = new Dictionary<WPDEnumerators.ContentType, string[]>
        {
            {WPDEnumerators.ContentType.Video, new[] {"WMV", "AVI", "MPEG"}},
	        {WPDEnumerators.ContentType.Contact, new[] {"VCF"}},
            {WPDEnumerators.ContentType.Audio, new[] {"MP3", "WMA", "WAV"}},
            {WPDEnumerators.ContentType.Image, new[]
            {"PNG", "JPE", "JPEG", "JPG", "JFIF", "BMP", "GIF", "CIFF", "TIFF", "ICO"}},
            {WPDEnumerators.ContentType.Document, new[] { "TEXT", "DOC", "DOCX", "XLS", "PPT" } }

        };

        public static Guid ConvertExtToContentGuid(string fileExt)
        {
            var selectedContentType = WPDEnumerators.ContentType.Document;
            try
            {
                var matched = ExtToContentTypes.FirstOrDefault(type => type.Value.FirstOrDefault(ext => ext == fileExt) == fileExt);
                if (matched.Value != null)
                    selectedContentType = matched.Key;
			}
            catch { }
            return ConvertGuid(selectedContentType);
        }

        private static readonly Dictionary<string, string> WpdFormatTypesGuids = new Dictionary<string, string>
        {
            {"PROPERTIESONLY", "30010000-AE6C-4804-98BA-C57B46965FE7"},
	        {"UNSPECIFIED", "30000000-AE6C-4804-98BA-C57B46965FE7"},
            {"WMV", "B9810000-AE6C-4804-98BA-C57B46965FE7"},
            {"AVI", "300A0000-AE6C-4804-98BA-C57B46965FE7"},
            {"MPEG", "300B0000-AE6C-4804-98BA-C57B46965FE7"},
            {"VCF", "BB820000-AE6C-4804-98BA-C57B46965FE7"},
            {"WMA", "B9010000-AE6C-4804-98BA-C57B46965FE7"},
            {"WAV", "30080000-AE6C-4804-98BA-C57B46965FE7"},
            {"MP3", "30090000-AE6C-4804-98BA-C57B46965FE7"},
            {"PNG","380B0000-AE6C-4804-98BA-C57B46965FE7"},
            {"JPE","38010000-AE6C-4804-98BA-C57B46965FE7"},
            {"JPEG","38010000-AE6C-4804-98BA-C57B46965FE7"},
            {"JPG","38010000-AE6C-4804-98BA-C57B46965FE7"},
            {"JFIF","38010000-AE6C-4804-98BA-C57B46965FE7"},
            {"BMP","38040000-AE6C-4804-98BA-C57B46965FE7"},
            {"GIF","38070000-AE6C-4804-98BA-C57B46965FE7"},
            {"CIFF","38050000-AE6C-4804-98BA-C57B46965FE7"},
            {"TIFF","380D0000-AE6C-4804-98BA-C57B46965FE7"},
            {"TEXT","30040000-AE6C-4804-98BA-C57B46965FE7"},
            {"DOC","BA830000-AE6C-4804-98BA-C57B46965FE7"},
            {"DOCX","BA830000-AE6C-4804-98BA-C57B46965FE7"},
            {"XLS","BA850000-AE6C-4804-98BA-C57B46965FE7"},
            {"PPT","BA860000-AE6C-4804-98BA-C57B46965FE7"},
	        {"ICO","077232ED-102C-4638-9C22-83F142BFC822"}
        };

        public static Guid ConverExtToFormatGuid(string fileExt)
        {
            string fileFormatGuid;
         
            if (WpdFormatTypesGuids.ContainsKey(fileExt) && WpdFormatTypesGuids.TryGetValue(fileExt, out fileFormatGuid))
            {
                return new Guid(fileFormatGuid);
            }

            return Guid.Empty;
        }
    }

    internal class SizeProperty : BaseProperty
    {
        public SizeProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_OBJECT_SIZE;
        }

        public string Value
        {
            get
            {
                return GetStringPropertyValue();
            }
        }
    }


    internal class DateCreatedProperty : BaseProperty
    {
        public DateCreatedProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_OBJECT_DATE_CREATED;
        }

        public string Value
        {
            get
            {
                return GetStringPropertyValue();
            }
        }
    }


    internal class DateModifiedProperty : BaseProperty
    {
        public DateModifiedProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_OBJECT_DATE_MODIFIED;
        }

        public string Value
        {
            get
            {
                return GetStringPropertyValue();
            }
        }
    }


    internal class DateAuthProperty : BaseProperty
    {
        public DateAuthProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_OBJECT_DATE_AUTHORED;
        }

        public string Value
        {
            get
            {
                return GetStringPropertyValue();
            }
        }
    }


    internal class CanDeleteProperty : BaseProperty
    {
        public CanDeleteProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_OBJECT_CAN_DELETE;
        }

        public bool Value
        {
            get
            {
                return Convert.ToBoolean(GetBoolPropertyValue());
            }
        }
    }


    internal class IsHiddenProperty : BaseProperty
    {
        public IsHiddenProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_OBJECT_ISHIDDEN;
        }

        public bool Value
        {
            get
            {
                return Convert.ToBoolean(GetBoolPropertyValue());
            }
        }
    }


    internal class StorageCapacityProperty : BaseProperty
    {
        public StorageCapacityProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_STORAGE_CAPACITY;
        }

        public ulong Value
        {
            get
            {
                return GetUlongPropertyValue();
            }
        }
    }


    internal class StorageFreeSpaceProperty : BaseProperty
    {
        public StorageFreeSpaceProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_STORAGE_FREE_SPACE_IN_BYTES;
        }

        public ulong Value
        {
            get
            {
                return GetUlongPropertyValue();
            }
        }
    }


    internal class StorageMaxObjectSizeProperty : BaseProperty
    {
        public StorageMaxObjectSizeProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_STORAGE_MAX_OBJECT_SIZE;
        }

        public ulong Value
        {
            get
            {
                return GetUlongPropertyValue();
            }
        }
    }


    internal class StorageFileSystemTypeProperty : BaseProperty
    {
        public StorageFileSystemTypeProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_STORAGE_FILE_SYSTEM_TYPE;
        }

        public string Value
        {
            get
            {
                return GetStringPropertyValue();
            }
        }
    }


    internal class ObjectFormatProperty : BaseProperty
    {
        public ObjectFormatProperty(PortableDeviceApiLib.IPortableDeviceValues propertyValues)
            : base(propertyValues)
        {
            PropertyKey = WPDPropertyKeys.WPD_OBJECT_FORMAT;
        }

        public Guid Value
        {
            get
            {
                return GetGUIDPropertyValue();
            }
        }
    }
}
