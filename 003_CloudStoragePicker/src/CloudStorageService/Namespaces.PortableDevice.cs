// Namespaces the portable-device part names in using directives; their members live elsewhere.
namespace IOUriBackport { }
namespace PickerUI { }
