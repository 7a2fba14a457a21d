/*
 * Each tab keeps its own Contacts collection, which Refresh rebuilds from the RecipientItems
 * shared by all tabs: items must pass the subclass's IsShown filter and the search text, and the
 * subclass's Order then sets their sequence. Refresh runs at construction, when
 * RefreshContactsWithSearchText stores new text, and when UpdateContactsView is called, so a tab
 * does not see changes to the shared items until one of these runs. The by-source tab also adds
 * and edits personal contacts, those with ProviderId 0. It raises an event for the view to show
 * the add/edit dialog and, on success, swaps that person's entries in the shared items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using RecipientDirectoryDialog.Commands;
using RecipientDirectoryDialog.Model;
using RecipientDirectoryDialog.Properties;
using RecipientDirectoryDialog.Services;

namespace RecipientDirectoryDialog.ViewModel
{
    /// <summary>
    /// One tab of the My Contacts window: the shared recipient items, filtered by the search text
    /// and ordered by the tab's key.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class AllContactsViewModel : ObservableObject
    {
        protected readonly Dictionary<int, string> _sourceDictionary;
        protected readonly RecipientItems _recipientItems;

        /// <summary>
        /// Refresh runs here through the virtual IsShown and Order, before any subclass constructor
        /// body, so overrides may rely only on state set in this constructor, such as Mode and
        /// _sourceDictionary. That is why Contacts is created just before the call.
        /// </summary>
        protected AllContactsViewModel(Dictionary<int, string> sourceDictionary, RecipientItems recipientItems, DialogMode mode)
        {
            // A null dictionary becomes an empty one so SourceOf can look up without a null check;
            // providers with no entry then get an empty source name.
            _sourceDictionary = sourceDictionary ?? new Dictionary<int, string>();
            _recipientItems = recipientItems;
            Mode = mode;
            // The e-mail recipient checkboxes are on only in EMAIL_TO mode; every other mode just
            // views contacts.
            _isCheckBoxEMailToMode = (mode == DialogMode.EMAIL_TO);
            Contacts = new ObservableCollection<RecipientItem>();
            Refresh();
        }

        public DialogMode Mode { get; private set; }

        public abstract string Header { get; }

        public ObservableCollection<RecipientItem> Contacts { get; private set; }

        public string SearchText { get; private set; }

        private bool _isCheckBoxEMailToMode;
        public bool IsCheckBoxEMailToMode
        {
            get { return _isCheckBoxEMailToMode; }
            set
            {
                if (_isCheckBoxEMailToMode != value)
                {
                    _isCheckBoxEMailToMode = value;
                    // IsViewMyContacts is derived from this flag, so its change is announced as
                    // well.
                    Notify("IsCheckBoxEMailToMode");
                    Notify("IsViewMyContacts");
                }
            }
        }

        /// <summary>
        /// Without the e-mail-to checkboxes the dialog only shows contacts.
        /// </summary>
        public bool IsViewMyContacts
        {
            get { return !IsCheckBoxEMailToMode; }
        }

        public virtual bool CanEditPersonalContacts
        {
            get { return false; }
        }

        public RecipientList PersonalRecipientList
        {
            // Built anew on each read from the shared items whose ProviderId is 0, the value this
            // class uses throughout to mark personal contacts.
            get { return new RecipientList(_recipientItems.Where(item => item.ProviderId == 0).ToArray()); }
        }

        public void RefreshContactsWithSearchText(SearchContactsEventArgs e)
        {
            SearchText = e.SearchText;
            Refresh();
        }

        /// <summary>
        /// The event arguments are not inspected; any change to the shared items rebuilds the whole
        /// tab.
        /// </summary>
        public void UpdateContactsView(NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        protected virtual bool IsShown(RecipientItem item)
        {
            return true;
        }

        /// <summary>
        /// Receives items that are already filtered and returns them in the tab's display order.
        /// </summary>
        protected abstract IEnumerable<RecipientItem> Order(IEnumerable<RecipientItem> items);

        /// <summary>
        /// Example: ProviderId 0 gives "Personal", and ProviderId 5 with no dictionary entry gives
        /// an empty string, which sorts ahead of named sources in the by-source tab.
        /// </summary>
        protected string SourceOf(RecipientItem item)
        {
            string source;
            if (item.ProviderId == 0)
                return Resources.SOURCE_PERSONAL;
            return _sourceDictionary.TryGetValue(item.ProviderId, out source) ? source : string.Empty;
        }

        /// <summary>
        /// The search text is trimmed and matched as a case-insensitive substring of any of five
        /// fields, skipping null ones; for example, "  ann " matches a FirstName of "Joanna". Text
        /// made only of spaces is not empty, trims to "", and IndexOf finds "" at 0, so it matches
        /// every item with at least one non-null field.
        /// </summary>
        private bool MatchesSearch(RecipientItem item)
        {
            if (string.IsNullOrEmpty(SearchText))
                return true;
            return new[] { item.DisplayName, item.FirstName, item.LastName, item.EmailItem.email, item.Organization }
                .Any(text => text != null && text.IndexOf(SearchText.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0);
        }

        /// <summary>
        /// Clearing and re-adding keeps the same Contacts instance bound to the view, which then
        /// receives a reset followed by one add per item.
        /// </summary>
        protected void Refresh()
        {
            Contacts.Clear();
            foreach (var item in Order(_recipientItems.Where(item => IsShown(item) && MatchesSearch(item))))
                Contacts.Add(item);
        }
    }

    public class RecentContactsViewModel : AllContactsViewModel
    {
        public RecentContactsViewModel(Dictionary<int, string> sourceDictionary, RecipientItems recipientItems, DialogMode mode)
            : base(sourceDictionary, recipientItems, mode)
        {
        }

        public override string Header
        {
            get { return Resources.TAB_RECENT; }
        }

        protected override bool IsShown(RecipientItem item)
        {
            // Only contacts with a LastUsed value appear on the recent tab.
            return !string.IsNullOrEmpty(item.LastUsed);
        }

        protected override IEnumerable<RecipientItem> Order(IEnumerable<RecipientItem> items)
        {
            // The comparison is ordinal, by character codes, so the order follows the stored text,
            // greatest first, and not a parsed date.
            return items.OrderByDescending(item => item.LastUsed, StringComparer.Ordinal);
        }
    }

    public class ByNameContactsViewModel : AllContactsViewModel
    {
        public ByNameContactsViewModel(Dictionary<int, string> sourceDictionary, RecipientItems recipientItems, DialogMode mode)
            : base(sourceDictionary, recipientItems, mode)
        {
        }

        public override string Header
        {
            get { return Resources.TAB_BY_NAME; }
        }

        protected override IEnumerable<RecipientItem> Order(IEnumerable<RecipientItem> items)
        {
            // Case is ignored under the current culture, so "adam" and "Adam" sort together.
            return items.OrderBy(item => item.DisplayName, StringComparer.CurrentCultureIgnoreCase);
        }
    }

    public class ByCompanyContactsViewModel : AllContactsViewModel
    {
        public ByCompanyContactsViewModel(Dictionary<int, string> sourceDictionary, RecipientItems recipientItems, DialogMode mode)
            : base(sourceDictionary, recipientItems, mode)
        {
        }

        public override string Header
        {
            get { return Resources.TAB_BY_COMPANY; }
        }

        protected override IEnumerable<RecipientItem> Order(IEnumerable<RecipientItem> items)
        {
            // Contacts with a missing or empty organization get key 1 and so come after every
            // named company. For example, "Acme", none and "beta" come out as Acme, beta, then the
            // contact without a company; ties within a company are broken by display name.
            return items.OrderBy(item => string.IsNullOrEmpty(item.Organization) ? 1 : 0)
                .ThenBy(item => item.Organization, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(item => item.DisplayName, StringComparer.CurrentCultureIgnoreCase);
        }
    }

    /// <summary>
    /// Groups contacts by provider; in personal mode it shows the personal contacts only. Personal
    /// contacts are added and edited here.
    /// </summary>
    public class BySourceContactsViewModel : AllContactsViewModel, IAddPersonalContactWindowService
    {
        public BySourceContactsViewModel(Dictionary<int, string> sourceDictionary, RecipientItems recipientItems, DialogMode mode)
            : base(sourceDictionary, recipientItems, mode)
        {
            AddPersonalContactCommand = new ViewModelCommand(ExecuteAddPersonalContact);
            // Edit is enabled only while the selected contact is a personal one; entries from
            // other providers cannot be edited here.
            EditPersonalContactCommand = new ViewModelCommand(ExecuteEditPersonalContact, o => SelectedItem != null && SelectedItem.ProviderId == 0);
        }

        public event EventHandler<WindowServiceEventArgs> AddPersonalContactWindowServiceEvent;

        public override string Header
        {
            get { return Resources.TAB_BY_SOURCE; }
        }

        public override bool CanEditPersonalContacts
        {
            // Only the no-save view mode forbids editing; every other mode allows it.
            get { return Mode != DialogMode.VIEW_MY_CONTACTS_NO_SAVE; }
        }

        public ViewModelCommand AddPersonalContactCommand { get; private set; }

        public ViewModelCommand EditPersonalContactCommand { get; private set; }

        private RecipientItem _selectedItem;
        public RecipientItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Notifies only on a real change, so setting the same item again raises nothing.
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    Notify("SelectedItem");
                }
            }
        }

        protected override bool IsShown(RecipientItem item)
        {
            // In PERSONAL mode this tab hides every non-personal contact; in other modes it shows
            // them all.
            return Mode != DialogMode.PERSONAL || item.ProviderId == 0;
        }

        protected override IEnumerable<RecipientItem> Order(IEnumerable<RecipientItem> items)
        {
            // Provider contacts get key 0 and personal ones key 1, which puts personal contacts
            // last; within each group the source name decides, then the display name.
            return items.OrderBy(item => item.ProviderId == 0 ? 1 : 0)
                .ThenBy(item => SourceOf(item), StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(item => item.DisplayName, StringComparer.CurrentCultureIgnoreCase);
        }

        private void ExecuteAddPersonalContact(object owner)
        {
            // The dialog fills this new, empty list. The current personal contacts are passed as
            // the entries to check against, and true marks an add. On OK nothing is removed and
            // every entry in the list is added.
            var addEditList = new RecipientList();
            if (ShowAddPersonalContactWindow(new AddPersonalContactWindowViewModel(addEditList, PersonalRecipientList, true), owner))
                ReplacePersonalItems(new RecipientItem[0], addEditList);
        }

        private void ExecuteEditPersonalContact(object owner)
        {
            // Repeats the can-execute test, so a call with no selection or a non-personal
            // selection does nothing.
            if (SelectedItem == null || SelectedItem.ProviderId != 0)
                return;
            // Every entry of the person is edited at once; the others are what the checks compare against.
            RecipientItem selected = SelectedItem;
            List<RecipientItem> personal = PersonalRecipientList.Data;
            // Entries count as the same person when their first and last names match, ignoring
            // case. Sorting descending on IsDefault puts the default entry first.
            RecipientItem[] samePerson = personal.FindAll(item => string.Equals(item.FirstName, selected.FirstName, StringComparison.CurrentCultureIgnoreCase)
                && string.Equals(item.LastName, selected.LastName, StringComparison.CurrentCultureIgnoreCase)).OrderByDescending(item => item.IsDefault).ToArray();
            var addEditList = new RecipientList(samePerson);
            // Except removes exactly the person's entries, leaving the rest of the personal
            // contacts as the list the checks compare against.
            var others = new RecipientList(personal.Except(samePerson).ToArray());
            // false marks an edit. On OK all of the person's old entries are removed and the
            // edited list is added, so any entry deleted in the dialog disappears.
            if (ShowAddPersonalContactWindow(new AddPersonalContactWindowViewModel(addEditList, others, false), owner))
                ReplacePersonalItems(samePerson, addEditList);
        }

        private bool ShowAddPersonalContactWindow(AddPersonalContactWindowViewModel viewModel, object owner)
        {
            var args = new WindowServiceEventArgs(viewModel, owner);
            // With no subscriber, Result stays false and the caller changes nothing. The view's
            // handler runs the dialog synchronously and writes the outcome into args before Invoke
            // returns.
            AddPersonalContactWindowServiceEvent?.Invoke(this, args);
            return args.Result;
        }

        private void ReplacePersonalItems(RecipientItem[] oldItems, RecipientList newItems)
        {
            // Old entries are removed first and the new ones added after, so after an edit the
            // person's entries are exactly those left in the dialog's list.
            foreach (var item in oldItems)
                _recipientItems.Remove(item);
            foreach (var item in newItems.Data)
                _recipientItems.Add(item);
            // The selection may be one of the removed items, so it is cleared before this tab is
            // rebuilt; other tabs see the change only when they are refreshed themselves.
            SelectedItem = null;
            Refresh();
        }
    }
}
