// Namespaces the OneDrive service names in using directives; their members live in CloudStorageService.
namespace CloudStorageService.Common { }
namespace CloudStorageService.Exceptions { }
