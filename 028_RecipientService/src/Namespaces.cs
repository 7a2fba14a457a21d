// Namespaces the files import that hold nothing of their own here.
namespace RecipientService.Utility { }
namespace RecipientService.UpdateFromService { }
namespace RecipientService.Facade.Model { }
namespace RecipientService.Providers.OutlookContacts.Model { }
namespace WebEssential { }
namespace Microsoft.Exchange.WebServices.Data { }
