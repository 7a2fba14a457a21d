// Namespaces the CloudMe, MediaFire and ZenlaRo parts name in using directives; their members live elsewhere.
namespace ExternalManager { }
namespace ExportCloudStorageType { }
namespace CloudStorageService.Error { }
namespace CloudStorageService.Util { }
namespace CloudStorageService.OneDrive { }
namespace CloudStoragePicker.Exceptions { }
namespace CloudStoragePicker.Win32 { }
