// Stands in for the Exchange Web Services client library's folders, items, contacts, contact
// groups and views: built from and asking for the EWS SOAP elements the server answers with.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// Only Contacts is defined here; the real enum names every default folder.
    /// </summary>
    public enum WellKnownFolderName { Contacts }
    public enum FolderTraversal { Shallow, Deep }
    public enum BasePropertySet { IdOnly, FirstClassProperties }
    public enum EmailAddressKey { EmailAddress1, EmailAddress2, EmailAddress3 }
    public enum PhysicalAddressKey { Business, Home, Other }
    public enum ImAddressKey { ImAddress1, ImAddress2, ImAddress3 }
    public enum PhoneNumberKey
    {
        AssistantPhone, BusinessFax, BusinessPhone, BusinessPhone2, Callback, CarPhone, CompanyMainPhone, HomeFax, HomePhone, HomePhone2,
        Isdn, MobilePhone, OtherFax, OtherTelephone, Pager, PrimaryPhone, RadioPhone, Telex, TtyTddPhone,
    }

    public class PropertySet
    {
        public PropertySet(BasePropertySet basePropertySet) { BasePropertySet = basePropertySet; }
        public BasePropertySet BasePropertySet { get; private set; }

        internal static string Shape(PropertySet set)
        {
            return set != null && set.BasePropertySet == BasePropertySet.IdOnly ? "IdOnly" : "AllProperties";
        }
    }

    public abstract class PagedView
    {
        protected PagedView(int pageSize, int offset) { PageSize = pageSize; Offset = offset; }
        public int PageSize { get; set; }
        public int Offset { get; set; }
        public PropertySet PropertySet { get; set; }

        internal XElement ToXml(string name)
        {
            return new XElement(ExchangeService.M + name, new XAttribute("MaxEntriesReturned", PageSize), new XAttribute("Offset", Offset), new XAttribute("BasePoint", "Beginning"));
        }
    }

    public class ItemView : PagedView
    {
        public ItemView(int pageSize, int offset) : base(pageSize, offset) { }
    }

    public class FolderView : PagedView
    {
        public FolderView(int pageSize, int offset) : base(pageSize, offset) { }
        public FolderTraversal Traversal { get; set; }
    }

    /// <summary>
    /// Gives only Items and MoreAvailable; the real results also have TotalCount and
    /// NextPageOffset.
    /// </summary>
    public class FindItemsResults<TItem> where TItem : Item
    {
        internal FindItemsResults() { Items = new Collection<TItem>(); }
        public Collection<TItem> Items { get; private set; }
        public bool MoreAvailable { get; internal set; }
    }

    public class FindFoldersResults
    {
        internal FindFoldersResults() { Folders = new Collection<Folder>(); }
        public Collection<Folder> Folders { get; private set; }
        public bool MoreAvailable { get; internal set; }
    }

    public abstract class ServiceId
    {
        public string UniqueId { get; internal set; }
        public string ChangeKey { get; internal set; }

        internal XElement ToXml(string name)
        {
            var element = new XElement(ExchangeService.T + name, new XAttribute("Id", UniqueId));
            if (ChangeKey != null)
                element.Add(new XAttribute("ChangeKey", ChangeKey));
            return element;
        }

        internal static T From<T>(XElement element) where T : ServiceId, new()
        {
            return element == null ? null : new T { UniqueId = (string)element.Attribute("Id"), ChangeKey = (string)element.Attribute("ChangeKey") };
        }
    }

    public class ItemId : ServiceId { }

    public class FolderId : ServiceId { }

    public class Folder
    {
        internal Folder(ExchangeService service) { Service = service; }

        public ExchangeService Service { get; private set; }
        public FolderId Id { get; private set; }
        public string DisplayName { get; private set; }

        /// <summary>
        /// Reads the folder's properties from the server again.
        /// </summary>
        public void Load()
        {
            Fill(GetFolder(Service, Id.ToXml("FolderId")));
        }

        public FindItemsResults<Item> FindItems(ItemView view)
        {
            // Traversal is always Shallow here; the real ItemView has a Traversal property.
            XElement root = Service.Call(new XElement(ExchangeService.M + "FindItem", new XAttribute("Traversal", "Shallow"),
                new XElement(ExchangeService.M + "ItemShape", new XElement(ExchangeService.T + "BaseShape", PropertySet.Shape(view.PropertySet))),
                view.ToXml("IndexedPageItemView"),
                new XElement(ExchangeService.M + "ParentFolderIds", Id.ToXml("FolderId")))).Element(ExchangeService.M + "RootFolder");
            var results = new FindItemsResults<Item> { MoreAvailable = (string)root.Attribute("IncludesLastItemInRange") == "false" };
            foreach (XElement item in root.Elements(ExchangeService.T + "Items").Elements())
                results.Items.Add(Item.FromXml(Service, item));
            return results;
        }

        public FindFoldersResults FindFolders(FolderView view)
        {
            XElement root = Service.Call(new XElement(ExchangeService.M + "FindFolder", new XAttribute("Traversal", view.Traversal.ToString()),
                new XElement(ExchangeService.M + "FolderShape", new XElement(ExchangeService.T + "BaseShape", PropertySet.Shape(view.PropertySet))),
                view.ToXml("IndexedPageFolderView"),
                new XElement(ExchangeService.M + "ParentFolderIds", Id.ToXml("FolderId")))).Element(ExchangeService.M + "RootFolder");
            var results = new FindFoldersResults { MoreAvailable = (string)root.Attribute("IncludesLastItemInRange") == "false" };
            foreach (XElement folder in root.Elements(ExchangeService.T + "Folders").Elements())
                results.Folders.Add(FromXml(Service, folder));
            return results;
        }

        internal static XElement GetFolder(ExchangeService service, XElement folderId)
        {
            return service.Call(new XElement(ExchangeService.M + "GetFolder",
                new XElement(ExchangeService.M + "FolderShape", new XElement(ExchangeService.T + "BaseShape", "AllProperties")),
                new XElement(ExchangeService.M + "FolderIds", folderId))).Element(ExchangeService.M + "Folders").Elements().First();
        }

        internal static Folder FromXml(ExchangeService service, XElement element)
        {
            Folder folder = element.Name.LocalName == "ContactsFolder" ? new ContactsFolder(service) : new Folder(service);
            folder.Fill(element);
            return folder;
        }

        void Fill(XElement element)
        {
            Id = ServiceId.From<FolderId>(element.Element(ExchangeService.T + "FolderId"));
            DisplayName = (string)element.Element(ExchangeService.T + "DisplayName") ?? DisplayName;
        }
    }

    public class ContactsFolder : Folder
    {
        internal ContactsFolder(ExchangeService service) : base(service) { }

        public static ContactsFolder Bind(ExchangeService service, WellKnownFolderName name)
        {
            string id = name.ToString();
            return (ContactsFolder)FromXml(service, GetFolder(service,
                new XElement(ExchangeService.T + "DistinguishedFolderId", new XAttribute("Id", char.ToLowerInvariant(id[0]) + id.Substring(1)))));
        }
    }

    public class Item
    {
        internal Item(ExchangeService service) { Service = service; }

        public ExchangeService Service { get; private set; }
        public ItemId Id { get; private set; }
        public string DisplayName { get; private set; }

        public static Item Bind(ExchangeService service, ItemId id)
        {
            return FromXml(service, GetItem(service, id));
        }

        /// <summary>
        /// Reads the item's properties from the server again.
        /// </summary>
        public void Load()
        {
            Fill(GetItem(Service, Id));
        }

        static XElement GetItem(ExchangeService service, ItemId id)
        {
            return service.Call(new XElement(ExchangeService.M + "GetItem",
                new XElement(ExchangeService.M + "ItemShape", new XElement(ExchangeService.T + "BaseShape", "AllProperties")),
                new XElement(ExchangeService.M + "ItemIds", id.ToXml("ItemId")))).Element(ExchangeService.M + "Items").Elements().First();
        }

        internal static Item FromXml(ExchangeService service, XElement element)
        {
            Item item = element.Name.LocalName == "Contact" ? new Contact(service)
                : element.Name.LocalName == "DistributionList" ? new ContactGroup(service)
                : new Item(service);
            item.Fill(element);
            return item;
        }

        /// <summary>
        /// A property missing from the server's answer reads as null here, even after an IdOnly
        /// view; the real classes throw ServiceObjectPropertyException for a property that was not
        /// loaded.
        /// </summary>
        internal virtual void Fill(XElement element)
        {
            Id = ServiceId.From<ItemId>(element.Element(ExchangeService.T + "ItemId"));
            DisplayName = Text(element, "DisplayName");
        }

        internal static string Text(XElement element, string name)
        {
            return (string)element.Element(ExchangeService.T + name);
        }
    }

    public class Contact : Item
    {
        internal Contact(ExchangeService service) : base(service) { }

        public string GivenName { get; private set; }
        public string MiddleName { get; private set; }
        public string Surname { get; private set; }
        public string CompanyName { get; private set; }
        public DictionaryProperty<EmailAddressKey, EmailAddress> EmailAddresses { get; private set; }
        public DictionaryProperty<PhysicalAddressKey, PhysicalAddressEntry> PhysicalAddresses { get; private set; }
        public DictionaryProperty<PhoneNumberKey, string> PhoneNumbers { get; private set; }
        public DictionaryProperty<ImAddressKey, string> ImAddresses { get; private set; }

        internal override void Fill(XElement element)
        {
            base.Fill(element);
            GivenName = Text(element, "GivenName");
            MiddleName = Text(element, "MiddleName");
            Surname = Text(element, "Surname");
            CompanyName = Text(element, "CompanyName");
            EmailAddresses = new DictionaryProperty<EmailAddressKey, EmailAddress>(element, "EmailAddresses",
                entry => new EmailAddress { Address = entry.Value, Name = (string)entry.Attribute("Name"), RoutingType = (string)entry.Attribute("RoutingType") });
            PhysicalAddresses = new DictionaryProperty<PhysicalAddressKey, PhysicalAddressEntry>(element, "PhysicalAddresses",
                entry => new PhysicalAddressEntry
                {
                    Street = Text(entry, "Street"),
                    City = Text(entry, "City"),
                    State = Text(entry, "State"),
                    CountryOrRegion = Text(entry, "CountryOrRegion"),
                    PostalCode = Text(entry, "PostalCode"),
                });
            PhoneNumbers = new DictionaryProperty<PhoneNumberKey, string>(element, "PhoneNumbers", entry => entry.Value);
            ImAddresses = new DictionaryProperty<ImAddressKey, string>(element, "ImAddresses", entry => entry.Value);
        }
    }

    public class ContactGroup : Item
    {
        internal ContactGroup(ExchangeService service) : base(service) { Members = new Collection<GroupMember>(); }

        public Collection<GroupMember> Members { get; private set; }

        internal override void Fill(XElement element)
        {
            base.Fill(element);
            Members.Clear();
            foreach (XElement mailbox in element.Elements(ExchangeService.T + "Members").Elements(ExchangeService.T + "Member").Elements(ExchangeService.T + "Mailbox"))
                Members.Add(new GroupMember { AddressInformation = EmailAddress.FromMailbox(mailbox) });
        }
    }

    public class GroupMember
    {
        public EmailAddress AddressInformation { get; internal set; }
    }

    public class EmailAddress
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string RoutingType { get; set; }
        public string MailboxType { get; set; }
        public ItemId Id { get; set; }

        internal static EmailAddress FromMailbox(XElement mailbox)
        {
            return new EmailAddress
            {
                Name = Item.Text(mailbox, "Name"),
                Address = Item.Text(mailbox, "EmailAddress"),
                RoutingType = Item.Text(mailbox, "RoutingType"),
                MailboxType = Item.Text(mailbox, "MailboxType"),
                Id = ServiceId.From<ItemId>(mailbox.Element(ExchangeService.T + "ItemId")),
            };
        }
    }

    public class PhysicalAddressEntry
    {
        public string Street { get; internal set; }
        public string City { get; internal set; }
        public string State { get; internal set; }
        public string CountryOrRegion { get; internal set; }
        public string PostalCode { get; internal set; }
    }

    /// <summary>
    /// A keyed contact property (e-mail addresses, addresses, phone numbers, IM addresses): the
    /// entries the server sent, by their Key attribute.
    /// </summary>
    public class DictionaryProperty<TKey, TEntry> where TKey : struct
    {
        readonly Dictionary<TKey, TEntry> _entries = new Dictionary<TKey, TEntry>();

        internal DictionaryProperty(XElement item, string name, Func<XElement, TEntry> read)
        {
            foreach (XElement entry in item.Elements(ExchangeService.T + name).Elements(ExchangeService.T + "Entry"))
            {
                TKey key;
                if (Enum.TryParse((string)entry.Attribute("Key"), out key))
                    _entries[key] = read(entry);
            }
        }

        /// <summary>
        /// Only TryGetValue is offered here; the real keyed dictionaries also have an indexer by
        /// key.
        /// </summary>
        public bool TryGetValue(TKey key, out TEntry value)
        {
            return _entries.TryGetValue(key, out value);
        }
    }
}
