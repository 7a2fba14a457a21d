// Namespaces the files import (using directives) whose own content is not in this part.
namespace GalroVel.Logger { }
namespace GalroVel.Data.Model { }
namespace GalroVel.Language { }
namespace GalroVel.WinForms { }
namespace GalroVel.Common.Enum { }
namespace GalroVel.Enums { }
namespace GalroVel.Misc { }
namespace GalroVel.Controller { }
namespace GalroVel.Plugins { }
namespace GalroVel.Plugins.UI { }
namespace GalroVel.BGTException { }
namespace GalroVel.ViewModel.EntryOperator { }
namespace FileOperationAPIWrapper.Model { }
namespace Win32 { }
