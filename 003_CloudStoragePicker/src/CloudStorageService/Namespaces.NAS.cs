// Namespaces the NAS service names in using directives; their members live in CloudStorageService.
namespace CloudStorageService.Extensions { }
namespace CloudStorageService.Synology { }
