using System.Collections.Generic;
using System.Collections.ObjectModel;
using RecipientDirectoryDialog.ViewModel;

namespace RecipientDirectoryDialog.Model
{
    public struct EmailItem
    {
        public string displayName;
        public string email;
        public EmailCategory category;
    }

    public struct IMItem
    {
        public string displayName;
        public string email;
    }

    public struct PhoneItem
    {
        public string number;
        public PhoneCategory category;
    }

    public struct CompanyItem
    {
        public string displayName;
        public string address;
    }

    /// <summary>
    /// One addressable recipient of a provider; personal contacts have provider id 0.
    /// </summary>
    public class RecipientItem : ObservableObject
    {
        public int ProviderId { get; set; }
        public SourceType Source { get; set; }
        public string Profile { get; set; }
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Organization { get; set; }
        public string Address { get; set; }
        public EmailItem EmailItem { get; set; }
        public IMItem IMItem { get; set; }
        public PhoneItem PhoneItem { get; set; }
        public CompanyItem CompanyItem { get; set; }
        public bool IsDefault { get; set; }

        /// <summary>
        /// When the host last used this recipient (sortable text); empty for never.
        /// </summary>
        public string LastUsed { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    Notify("IsSelected");
                }
            }
        }
    }

    /// <summary>
    /// The list the host hands in and gets back.
    /// </summary>
    public class RecipientList
    {
        public RecipientList()
        {
            Data = new List<RecipientItem>();
        }

        public RecipientList(RecipientItem[] items)
        {
            Data = new List<RecipientItem>(items);
        }

        public List<RecipientItem> Data { get; private set; }

        public int Count
        {
            get { return Data.Count; }
        }

        public RecipientItem this[int index]
        {
            get { return Data[index]; }
        }

        public void Clear()
        {
            Data.Clear();
        }

        public void AddRange(RecipientItem[] items)
        {
            Data.AddRange(items);
        }

        public void Add(int providerId, SourceType source, string profile, string id, string displayName, string firstName, string lastName,
            string organization, string address, EmailItem emailItem, IMItem imItem, PhoneItem phoneItem, CompanyItem companyItem,
            bool isDefault, string lastUsed)
        {
            Data.Add(new RecipientItem()
            {
                ProviderId = providerId, Source = source, Profile = profile, Id = id, DisplayName = displayName,
                FirstName = firstName, LastName = lastName, Organization = organization, Address = address,
                EmailItem = emailItem, IMItem = imItem, PhoneItem = phoneItem, CompanyItem = companyItem,
                IsDefault = isDefault, LastUsed = lastUsed
            });
        }
    }

    public class RecipientItems : ObservableCollection<RecipientItem>
    {
        public RecipientItems(List<RecipientItem> items)
            : base(items)
        {
        }
    }
}
