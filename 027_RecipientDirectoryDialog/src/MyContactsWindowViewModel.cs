/*
 * Drives the contacts picker dialog: it loads the recipient list into one shared RecipientItems
 * collection, builds the tab view models over it and tracks which contacts the user ticks. Search
 * text and collection changes reach the tabs through two private events that
 * CreateAllContactsViews wires up, so the tabs never call each other. A semicolon-separated string
 * of pre-selected addresses ticks matching cached contacts and turns the rest into extra entries
 * kept in a separate reserved list. The push button either warns that nothing is selected or asks
 * the window to close, and SelectedRecipientList merges ticked and reserved entries for the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Collections.Specialized;
using RecipientDirectoryDialog.Model;
using RecipientDirectoryDialog.Services;
using RecipientDirectoryDialog.Commands;
using RecipientDirectoryDialog.Properties;
using RecipientDirectoryDialog.Misc;
namespace RecipientDirectoryDialog
{
    /// <summary>
    /// Chooses the dialog layout: PERSONAL shows a single by-source tab, and every other value
    /// shows four tabs.
    /// </summary>
    public enum DialogMode
    {
        EMAIL_TO,
        PERSONAL,
        VIEW_MY_CONTACTS,
        VIEW_MY_CONTACTS_NO_SAVE 
    }
}

namespace RecipientDirectoryDialog.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class MyContactsWindowViewModel : ObservableObject, IDialogResultRequest, IConfirmWindowService
    {
        #region Constructor

        /// <summary>
        /// Order matters: the short-description lookup must be loaded before InitData, because the
        /// tab view models built there receive it.
        /// </summary>
        public MyContactsWindowViewModel(IRecipientManager recipientManager,RecipientList recipientList, DialogMode mode = DialogMode.EMAIL_TO)
        {
            this._recipientManager = recipientManager;
            _sourceDirectionary = recipientManager.GetShortDescriptionDictionary();
            _pushButtonCommand = new ViewModelCommand(ExecutePushButtonCommand, CanExecutePushButtonCommand);
            // PERSONAL gets its own title, and every other mode shares the My Contacts title.
            _windowTitle = mode == DialogMode.PERSONAL? Resources.TITLE_PERSONAL_CONTACTS : Resources.TITLE_MY_CONTACTS;
            InitData(recipientList, mode);
        }

        /// <summary>
        /// Adds pre-selection on top of the basic setup; the chained constructor runs first, so
        /// RecipientItems and the tabs already exist when the addresses are matched.
        /// </summary>
        public MyContactsWindowViewModel(IRecipientManager recipientManager, RecipientList recipientList,string preSelectedAddresses,DialogMode mode = DialogMode.EMAIL_TO)
            : this(recipientManager, recipientList, mode)
        {
            InitPreSelectedAddresses(preSelectedAddresses);
            // Reads the first tab, so this must follow tab creation; the basic constructor leaves
            // this caption unset.
            _pushButtonContent = IsViewMyContacts ? Resources.OK_BUTTON : Resources.SELECT_BUTTON;
        }
        #endregion

        #region Search

        /// <summary>
        /// Private events let the view model broadcast to each tab without holding typed references
        /// to them.
        /// </summary>
        private delegate void SearchContacts(SearchContactsEventArgs e);
        private event SearchContacts SearchContactsEvent;

        private delegate void UpdateContacts(NotifyCollectionChangedEventArgs e);
        private event UpdateContacts UpdateContactsEvent;

        private string _searchText;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (_searchText != value)
                {
                    _searchText = value;
                    Notify("SearchText");
                    // Raised after the property notification, so each subscribed tab refilters its
                    // own view with the new text; assigning an unchanged value does nothing.
                    SearchContactsEvent(new SearchContactsEventArgs(_searchText));
                }
            }
        }
        #endregion

        #region Collections
        private readonly IRecipientManager _recipientManager;
        /// <summary>
        /// Short descriptions from the recipient manager, passed unchanged to every tab.
        /// </summary>
        private readonly Dictionary<int, string> _sourceDirectionary;
        private ObservableCollection<AllContactsViewModel> _viewTabItems;
        public ObservableCollection<AllContactsViewModel> ViewTabItems
        {
            get
            {
                // Created lazily, so tab building in the constructor can add to it on first
                // access.
                if (this._viewTabItems == null)
                    this._viewTabItems = new ObservableCollection<AllContactsViewModel>();
                return this._viewTabItems;
            }
        }
        /// <summary>
        /// The one collection that all tabs are built over, so a selection flag set on an item here
        /// is the same flag every tab sees.
        /// </summary>
        public RecipientItems RecipientItems
{ get; private set; }
	
        #endregion

        #region ViewModels

        private int _viewTabItemSelectedIndex;
        public int ViewTabItemSelectedIndex
        {
            get { return _viewTabItemSelectedIndex; }
            set
            {
                if (_viewTabItemSelectedIndex != value)
                {
                    _viewTabItemSelectedIndex = value;
                    Notify("ViewTabItemSelectedIndex");
                }
            }
        }
        /// <summary>
        /// Entries for pre-selected addresses that matched no cached contact; they are not part of
        /// RecipientItems but are appended to SelectedRecipientList.
        /// </summary>
        private RecipientList _revervedSelectedRecipientList;

        public RecipientList PersonalRecipientList
        {
            get
            {
                // Takes the first by-source tab, which is the only tab in PERSONAL mode and the
                // last of four otherwise; returns null if there is none.
                var personalItemsViews = ViewTabItems.Where((tabViewModel) => tabViewModel is BySourceContactsViewModel).ToList();
                if (personalItemsViews.Count() > 0)
                    return personalItemsViews[0].PersonalRecipientList;
                return null;
            }
        }

        public RecipientList SelectedRecipientList
        {
            get
            {
               
                List<RecipientItem> tmpList = (from item in RecipientItems where item.IsSelected == true group item by item.EmailItem.email into emailGroup select emailGroup.First()).ToList();
                RecipientList result = new RecipientList();
                result.AddRange(tmpList.ToArray());
                // Null only when the basic constructor was used; reserved entries are appended
                // without the email grouping.
                if (_revervedSelectedRecipientList != null)
                {
                    result.AddRange(_revervedSelectedRecipientList .Data.ToArray());
                }
                return result;
            }
        }
        #endregion

        #region Properties

        private bool _isPersonalMode;
        public bool IsPersonalMode
        {
            get
            {
                return _isPersonalMode;
            }
            set
            {
                if (_isPersonalMode != value)
                {
                    _isPersonalMode = value;
                    Notify("IsPersonalMode");
                }
            }
        }
        private string _windowTitle;
        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle != value)
                {
                    _windowTitle = value;
                    Notify("WindowTitle");
                }
            }
        }

        private ViewModelCommand _pushButtonCommand;
        public ViewModelCommand PushButtonCommand
        {
            get { return _pushButtonCommand; }
        }

        private string _pushButtonContent;
        public string PushButtonContent
        {
            get { return _pushButtonContent; }
        }

        /// <summary>
        /// Requires at least one tab; CreateAllContactsViews adds one in every mode.
        /// </summary>
        public bool IsViewMyContacts
        {
            get 
            {
                return ViewTabItems[0].IsViewMyContacts;
            }
        }
        #endregion

        #region Init Method

        /// <summary>
        /// Builds the shared collection before the tabs, since every tab is constructed over
        /// RecipientItems; when RegeditOperation reports the setting, items with ProviderId 0 are
        /// removed before anything else sees them.
        /// </summary>
        private void InitData(RecipientList recipientList, DialogMode mode)
        {
            //Filter personal contacts if is disabled
            if (RegeditOperation.IsPersonalContactDisabled())
                recipientList = new RecipientList(recipientList.Data.FindAll(item => item.ProviderId != 0).ToArray());

            RecipientItems = new RecipientItems(recipientList.Data);
            // Only non-PERSONAL modes forward collection changes, because only their tabs
            // subscribe to UpdateContactsEvent.
            if(mode!= DialogMode.PERSONAL)
                RecipientItems.CollectionChanged += RecipientItemsCollectionChanged;
            CreateAllContactsViews(mode);
            IsPersonalMode = (mode == DialogMode.PERSONAL);
        }

        private void InitPreSelectedAddresses(string preSelectedAddresses)
        {
           _revervedSelectedRecipientList = new RecipientList();
           if (!string.IsNullOrEmpty(preSelectedAddresses))
           {
               string[] addresses = preSelectedAddresses.Split(new char[] { ';'}, StringSplitOptions.RemoveEmptyEntries);
               for (int i = 0 ; i < addresses.Length; i ++)
               {
                   addresses[i] = addresses[i].Trim();
               }

               // Both passes read the same trimmed array: the first ticks known contacts, and the
               // second keeps the unmatched rest as reserved entries.
               AddInCacheAddressIntoPreSelections(addresses);
               AddNotInCacheAddressIntoFinalSelections(addresses);
           }
        }

        private void AddInCacheAddressIntoPreSelections(string[] addresses)
        {
            // Segments that held only spaces are empty after trimming, so they are removed here
            // and match nothing.
            addresses = addresses.Where(address => !string.IsNullOrEmpty(address)).ToArray();

            (from item in RecipientItems
                where
                    addresses.Any(
                        address =>
                            {
                                // Email matches ignore case, using the current culture.
                                if (string.Equals(item.EmailItem.email, address, StringComparison.CurrentCultureIgnoreCase))
                                    return true;
                                // A name match compares "First Last" with its outer spaces
                                // trimmed, so a contact with only LastName Lee matches "Lee"; the
                                // match counts only for an item marked IsDefault.
                                if (!string.IsNullOrEmpty(item.FirstName) || !string.IsNullOrEmpty(item.LastName))
                                {
                                    if (string.Equals(string.Format("{0} {1}", item.FirstName, item.LastName).Trim(), address,
                                        StringComparison.CurrentCultureIgnoreCase) && item.IsDefault)
                                        return true;
                                }
                                return false;
                            })
                select item).ToList().ForEach(recipientItem =>
                {
                    // ToList collects all matches before any flag changes, so the query is not
                    // re-run while items are being updated.
                    recipientItem.IsSelected = true;
                });
        }

        private void AddNotInCacheAddressIntoFinalSelections(string[] addresses)
        {
            // An address counts as cached if it matches any item by email or by trimmed full name,
            // and here IsDefault is not checked. So a name that matches only non-default items is
            // neither ticked above nor added below.
            var notInCacheAddresses = (from address in addresses
                                       where (from item in RecipientItems
                                              where
                                                  string.Equals(item.EmailItem.email, address,
                                                      StringComparison.CurrentCultureIgnoreCase) || string.Equals(
                                                          string.Format("{0} {1}", item.FirstName, item.LastName).Trim(),
                                                          address, StringComparison.CurrentCultureIgnoreCase)
                                              select item).Count() == 0
                                       select address).ToList();

            foreach (var notInCacheAddress in notInCacheAddresses)
            {
                // Skips empty entries left by segments that held only spaces.
                if (!string.IsNullOrEmpty(notInCacheAddress))
                {
                    // Any text that fails email validation is treated as a person's name.
                    bool isValidEmail = Utils.ValidateEmailAddress(notInCacheAddress);
                    string displayName = notInCacheAddress;
                    string firstName = string.Empty;
                    string lastName = string.Empty;

                    if (!isValidEmail)
                    {
                        // Splits on single spaces and keeps only the first two parts: "Ann Marie
                        // Lee" gives FirstName Ann and LastName Marie, and "Ann" alone leaves
                        // LastName empty.
                        string[] nameStrings = notInCacheAddress.Split(' ');
                        firstName = nameStrings[0];
                        if (nameStrings.Length > 1)
                            lastName = nameStrings[1];
                    }
                    // Two parts give "Lee, Ann" and one part gives "Ann". For a valid email both
                    // names are empty, so the display name stays the address itself.
                    if (!string.IsNullOrEmpty(lastName) && !string.IsNullOrEmpty(firstName))
                        displayName = string.Format("{0}, {1}", lastName, firstName);
                    else if (!isValidEmail)
                        displayName = string.Format("{0}{1}", lastName, firstName);

                    // Name-only entries carry an empty email, and only a valid address fills this
                    // field.
                    string emailAddress = isValidEmail ? notInCacheAddress : string.Empty;
                    // Each reserved entry is a personal-source contact with a blank phone, company
                    // and IM email, and its email category is set to Other.
                    _revervedSelectedRecipientList.Add(0, SourceType.RST_PERSONAL, string.Empty, string.Empty, displayName,
                                                   firstName,lastName,string.Empty, string.Empty,
                                                   new EmailItem() { category = EmailCategory.Other, displayName = displayName, email = emailAddress },
                                                   new IMItem() { displayName = displayName, email = string.Empty },                                                 
                                                   new PhoneItem() { category = PhoneCategory.None, number = string.Empty },
                                                   new CompanyItem() { address = string.Empty,displayName = string.Empty},
                                                   true,string.Empty);
                }
            }
        }
        #endregion

        #region Event Body
        public event EventHandler<RequestCloseWindowEventArgs> RequestCloseWindow;
        /// <summary>
        /// Forwards each change of the shared collection to the tabs subscribed to
        /// UpdateContactsEvent.
        /// </summary>
        private void RecipientItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateContactsEvent(e);
        }
        #endregion
        #region Function

        /// <summary>
        /// Tab order fixes what ViewTabItemSelectedIndex means: outside PERSONAL mode, index 0 is
        /// recent, 1 by name, 2 by company and 3 by source. The by-source tab subscribes to search
        /// only, not to collection updates.
        /// </summary>
        private void CreateAllContactsViews(DialogMode mode)
        {
            if (mode == DialogMode.PERSONAL)
            {
                var personalContactsViewModel = new BySourceContactsViewModel(_sourceDirectionary, RecipientItems, mode);
                SearchContactsEvent += personalContactsViewModel.RefreshContactsWithSearchText;
                ViewTabItems.Add(personalContactsViewModel);
                return;
            }

            // Built with DialogMode.PERSONAL whatever the dialog mode is; the real mode reaches
            // this tab only through IsCheckBoxEMailToMode, which is true just for EMAIL_TO.
            RecentContactsViewModel CreateRecentContactsViewModel = new RecentContactsViewModel(_sourceDirectionary, RecipientItems, DialogMode.PERSONAL);
            CreateRecentContactsViewModel.IsCheckBoxEMailToMode = (mode == DialogMode.EMAIL_TO);
            SearchContactsEvent += CreateRecentContactsViewModel.RefreshContactsWithSearchText;
            UpdateContactsEvent += CreateRecentContactsViewModel.UpdateContactsView;
            ViewTabItems.Add(CreateRecentContactsViewModel);

            var byNameContactsViewModel = new ByNameContactsViewModel(_sourceDirectionary, RecipientItems, mode);
            SearchContactsEvent += byNameContactsViewModel.RefreshContactsWithSearchText;
            UpdateContactsEvent += byNameContactsViewModel.UpdateContactsView;
            ViewTabItems.Add(byNameContactsViewModel);

            var byCompanyContactsViewModel = new ByCompanyContactsViewModel(_sourceDirectionary, RecipientItems, mode);
            SearchContactsEvent += byCompanyContactsViewModel.RefreshContactsWithSearchText;
            UpdateContactsEvent += byCompanyContactsViewModel.UpdateContactsView;
            ViewTabItems.Add(byCompanyContactsViewModel);

            var bySourceContactsViewModel = new BySourceContactsViewModel(_sourceDirectionary, RecipientItems, mode);
            SearchContactsEvent += bySourceContactsViewModel.RefreshContactsWithSearchText;
            ViewTabItems.Add(bySourceContactsViewModel);
        }

        private bool CanExecutePushButtonCommand(object arg)
        {
            // Always enabled, because the empty-selection case is handled when the command runs.
            return true;
        }

        /// <summary>
        /// Outside view-only mode, at least one ticked cached contact is required, and reserved
        /// entries from pre-selected addresses do not count. With none ticked, a warning box is
        /// requested and the window stays open; otherwise RequestCloseWindow is raised with true.
        /// </summary>
        private void ExecutePushButtonCommand(object obj)
        {
            if (!IsViewMyContacts)
            {
                List<RecipientItem> selectedRecipientItem = (from item in RecipientItems where item.IsSelected == true group item by item.EmailItem.email into emailGroup select emailGroup.First()).ToList();
                if (selectedRecipientItem.Count == 0)
                {
                    FlatMessageBoxViewModel firstParamter = new FlatMessageBoxViewModel(Resources.WARNING_NO_CONTACT_SELECTED, Resources.OK_BUTTON, null, false);
                    // With no subscriber the warning is skipped, and the method still returns
                    // without closing.
                    if (ConfirmWindowServiceEvent != null)
                        ConfirmWindowServiceEvent(this, new WindowServiceEventArgs(firstParamter, obj));
                    return;
                }
            }

            if (RequestCloseWindow != null)
                RequestCloseWindow(this, new RequestCloseWindowEventArgs(true));
        }
        #endregion

        #region Implements IConfirmWindowService

        public event EventHandler<WindowServiceEventArgs> ConfirmWindowServiceEvent;

        #endregion
    }
}
