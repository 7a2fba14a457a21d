/*
 * Backs a dialog that adds or edits one personal contact holding up to two email addresses. The
 * constructor takes the list being edited and the full personal list, and InitData fills the bound
 * fields from the first one or two entries of the edited list. Setters raise change notifications,
 * and editing a name or address clears that field's highlight flag. AddButtonCommand runs its
 * checks in a fixed order and stops at the first failure, setting an error text and usually a
 * highlight. On success it rewrites the edited list from the fields and raises RequestCloseWindow
 * with true; DoNotAddButtonCommand raises it with false.
 */
namespace RecipientDirectoryDialog.ViewModel
{
    using RecipientDirectoryDialog.Commands;
    using RecipientDirectoryDialog.Model;
    using RecipientDirectoryDialog.Properties;
    using RecipientDirectoryDialog.Services;
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// The hosting window listens to RequestCloseWindow through IDialogResultRequest. The flag in
    /// the event args is true only after the edited list has been rewritten.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class AddPersonalContactWindowViewModel : ObservableObject, IDialogResultRequest
    {
        /// <summary>
        /// Serves as both input and output: InitData reads it to prefill the fields, and
        /// SaveAddEditRecipientItems clears and refills it, so the caller reads the result from
        /// this same list.
        /// </summary>
        private RecipientList _addEditRecipientList;
        /// <summary>
        /// Only read here, for duplicate checks and per-person address counts; it is never changed.
        /// </summary>
        private RecipientList _personalRecipientsList;
        /// <summary>
        /// Chooses the add or edit texts in InitData, and in add mode sends the first entry's
        /// address to Email whatever its IsDefault flag.
        /// </summary>
        private bool _isAddPersonalContact;
        private AddPersonalContactWindowCommandModel _viewModelCommand;

        private string _windowTitle;
        private string _windowHeading;
        private string _errorTextContent;

        private string _lastName;
        private bool _highlightLastName;
        private string _firstName;
        private bool _highlightFirstName;
        private string _organization;
        private string _email;
        private bool _highlightEmail;
        private string _secondEmail;
        private bool _isSecondEmailEnable;
        private bool _highlightSecondEmail;

        private string _buttonContent;
        private string _doNotAddButtonContent;

        public event EventHandler<RequestCloseWindowEventArgs> RequestCloseWindow;

        /// <summary>
        /// InitData must run after both lists and the mode flag are stored, because it reads all
        /// three.
        /// </summary>
        public AddPersonalContactWindowViewModel(RecipientList addEditRecipientList, RecipientList personalRecipientsList, bool isAddPersonalContact)
        {
            this._addEditRecipientList = addEditRecipientList;
            this._personalRecipientsList = personalRecipientsList;
            this._isAddPersonalContact = isAddPersonalContact;

            this.InitData();
        }

        /// <summary>
        /// Created on first access and then reused, so every binding shares one command object tied
        /// to this instance.
        /// </summary>
        public AddPersonalContactWindowCommandModel ViewModelCommand
        {
            get
            {
                if (null == _viewModelCommand)
                {
                    _viewModelCommand = new AddPersonalContactWindowCommandModel(this);
                }

                return _viewModelCommand;
            }
        }

        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
            set
            {
                if (_windowTitle != value)
                {
                    _windowTitle = value;
                    Notify(nameof(WindowTitle));
                }
            }
        }

        public string WindowHeading
        {
            get
            {
                return _windowHeading;
            }
            set
            {
                if (_windowHeading != value)
                {
                    _windowHeading = value;
                    Notify(nameof(WindowHeading));
                }
            }
        }

        public string ErrorTextContent
        {
            get
            {
                return _errorTextContent;
            }
            set
            {
                if (_errorTextContent != value)
                {
                    _errorTextContent = value;
                    Notify(nameof(ErrorTextContent));
                }
            }
        }

        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                if (_lastName != value)
                {
                    _lastName = value;
                    Notify(nameof(LastName));

                    // Clearing the flag here removes the error outline as soon as the user edits a
                    // field that AddButtonCommand flagged.
                    HighlightLastName = false;
                    Notify(nameof(HighlightLastName));
                }
            }
        }

        public bool HighlightLastName
        {
            get
            {
                return _highlightLastName;
            }
            set
            {
                if (_highlightLastName != value)
                {
                    _highlightLastName = value;
                    Notify(nameof(HighlightLastName));
                }
            }
        }

        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    Notify(nameof(FirstName));

                    HighlightFirstName = false;
                    Notify(nameof(HighlightFirstName));
                }
            }
        }

        public bool HighlightFirstName
        {
            get
            {
                return _highlightFirstName;
            }
            set
            {
                if (_highlightFirstName != value)
                {
                    _highlightFirstName = value;
                    Notify(nameof(HighlightFirstName));
                }
            }
        }

        public string Organization
        {
            get
            {
                return _organization;
            }
            set
            {
                if (_organization != value)
                {
                    _organization = value;
                    Notify(nameof(Organization));
                }
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    Notify(nameof(Email));

                    HighlightEmail = false;
                    Notify(nameof(HighlightEmail));

                    // The second address input is enabled only while Email has text. For example,
                    // clearing Email to "" disables it but leaves any SecondEmail value in place.
                    IsSecondEmailEnable = !string.IsNullOrEmpty(_email);
                    Notify(nameof(IsSecondEmailEnable));
                }
            }
        }

        public bool HighlightEmail
        {
            get
            {
                return _highlightEmail;
            }
            set
            {
                if (_highlightEmail != value)
                {
                    _highlightEmail = value;
                    Notify(nameof(HighlightEmail));
                }
            }
        }

        public string SecondEmail
        {
            get
            {
                return _secondEmail;
            }
            set
            {
                if (_secondEmail != value)
                {
                    _secondEmail = value;
                    Notify(nameof(SecondEmail));

                    HighlightSecondEmail = false;
                    Notify(nameof(HighlightSecondEmail));
                }
            }
        }

        public bool IsSecondEmailEnable
        {
            get
            {
                return _isSecondEmailEnable;
            }
            set
            {
                if (_isSecondEmailEnable != value)
                {
                    _isSecondEmailEnable = value;
                    Notify(nameof(IsSecondEmailEnable));
                }
            }
        }

        public bool HighlightSecondEmail
        {
            get
            {
                return _highlightSecondEmail;
            }
            set
            {
                if (_highlightSecondEmail != value)
                {
                    _highlightSecondEmail = value;
                    Notify(nameof(HighlightSecondEmail));
                }
            }
        }

        public string ButtonContent
        {
            get
            {
                return _buttonContent;
            }
            set
            {
                if (_buttonContent != value)
                {
                    _buttonContent = value;
                    Notify(nameof(ButtonContent));
                }
            }
        }

        public string DoNotAddButtonContent
        {
            get
            {
                return _doNotAddButtonContent;
            }
            set
            {
                if (_doNotAddButtonContent != value)
                {
                    _doNotAddButtonContent = value;
                    Notify(nameof(DoNotAddButtonContent));
                }
            }
        }

        /// <summary>
        /// Changing this after construction does not re-run InitData, so the window texts keep the
        /// mode chosen in the constructor.
        /// </summary>
        public bool IsAddPersonalContact
        {
            get => this._isAddPersonalContact;
            set
            {
                if (this._isAddPersonalContact != value)
                {
                    this._isAddPersonalContact = value;
                    this.Notify(nameof(this.IsAddPersonalContact));
                }
            }
        }

        /// <summary>
        /// The checks run in this order: required last name, first name and email, address formats,
        /// the two-address limit per person, an existing identical contact, identical addresses in
        /// both fields, and addresses already used anywhere in the personal list. Only the first
        /// failure is reported.
        /// </summary>
        public void AddButtonCommand()
        {
            if (string.IsNullOrEmpty(LastName))
            {
                HighlightLastName = true;
                ErrorTextContent = Resources.LAST_NAME_EMPTY_ERROR;
                return;
            }

            if (string.IsNullOrEmpty(FirstName))
            {
                HighlightFirstName = true;
                ErrorTextContent = Resources.FIRST_NAME_EMPTY_ERROR;
                return;
            }

            if (string.IsNullOrEmpty(Email))
            {
                HighlightEmail = true;
                ErrorTextContent = Resources.EMAIL_EMPTY_ERROR;
                return;
            }

            if (!string.IsNullOrEmpty(Email) && !Utils.ValidateEmailAddress(Email))
            {
                HighlightEmail = true;
                ErrorTextContent = Resources.INVALID_EMAIL_FORMAT_ERROR;
                return;
            }

            // The second address is optional, so its format is checked only when something was
            // entered.
            if (!string.IsNullOrEmpty(SecondEmail) && !Utils.ValidateEmailAddress(SecondEmail))
            {
                HighlightSecondEmail = true;
                ErrorTextContent = Resources.INVALID_EMAIL_FORMAT_ERROR;
                return;
            }

            // This check sets no highlight, because it concerns the whole contact rather than one
            // field.
            if(!ValidateMaxEmailForOnePersonal())
            {
                ErrorTextContent = Resources.EXCEED_MAX_EMAIL_PER_PERSONAL_ERROR;
                return;
            }

            // Fails when an existing entry has the same first and last name, ignoring case, and
            // either entered address, trimmed.
            if(!ValidateContactExist())
            {
                ErrorTextContent = Resources.CONTACT_EXISTS_ERROR;
                return;
            }

            if (!string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(SecondEmail) && string.Equals(Email.Trim(), SecondEmail.Trim(), StringComparison.CurrentCultureIgnoreCase))
            {
                HighlightSecondEmail = true;
                ErrorTextContent = Resources.EMAIL_EXISTS_ERROR;
                return;
            }

            // Looks at every personal entry whatever its name, so an address owned by another
            // person is also rejected.
            if(!ValidateEmailExistForOnePersonal())
            {
                ErrorTextContent = Resources.EMAIL_EXISTS_ERROR;
                return;
            }

            // The list is rewritten before the close event fires, so a handler that reads it sees
            // the saved entries.
            this.SaveAddEditRecipientItems();

            RequestCloseWindow?.Invoke(this, new RequestCloseWindowEventArgs(true));
        }

        public void DoNotAddButtonCommand()
        {
            RequestCloseWindow?.Invoke(this, new RequestCloseWindowEventArgs(false));
        }

        /// <summary>
        /// Each personal entry holds one address, so the count is: existing same-name entries, plus
        /// each entered address, minus existing entries that repeat an entered address. For
        /// example, with "Smith, Ann" already holding a@x and b@x, entering c@x gives 2+1-0=3 and
        /// fails. Entering a@x and c@x gives 2+2-1=3 and fails. Entering a@x and b@x gives 2+2-2=2
        /// and passes. Names are compared ignoring case without trimming, while entered addresses
        /// are trimmed.
        /// </summary>
        private bool ValidateMaxEmailForOnePersonal()
        {
            // Null names are matched as empty strings, so a contact with no first name matches
            // entries whose first name is empty.
            List<RecipientItem> splitList = this._personalRecipientsList.Data.FindAll((RecipientItem item) => String.Compare(item.FirstName, FirstName ?? string.Empty, true) == 0 && String.Compare(item.LastName, LastName ?? string.Empty, true) == 0); ;
            int totalCount = splitList.Count;

            if (!string.IsNullOrEmpty(Email))
            {
                totalCount++;
            }

            if (!string.IsNullOrEmpty(SecondEmail))
            {
                totalCount++;
            }

            totalCount -= splitList.FindAll((RecipientItem item) => String.Compare(item.EmailItem.email, Email == null ? string.Empty : Email.Trim(), true) == 0 ||
                String.Compare(item.EmailItem.email, SecondEmail == null ? string.Empty : SecondEmail.Trim(), true) == 0).Count;

            return totalCount <= 2;
        }

        /// <summary>
        /// Returns true when no entry matches. A null entered address is compared as the empty
        /// string.
        /// </summary>
        private bool ValidateContactExist()
        {
            return !this._personalRecipientsList.Data.Exists(
                item => item.FirstName.Equals(FirstName == null ? string.Empty : FirstName, StringComparison.CurrentCultureIgnoreCase) &&
                item.LastName.Equals(LastName == null ? string.Empty : LastName, StringComparison.CurrentCultureIgnoreCase) &&
                (item.EmailItem.email.Equals(Email == null ? string.Empty : Email.Trim(), StringComparison.CurrentCultureIgnoreCase) || item.EmailItem.email.Equals(SecondEmail == null ? string.Empty : SecondEmail.Trim(), StringComparison.CurrentCultureIgnoreCase)));
        }

        /// <summary>
        /// Both addresses are tested even after the first one fails, so the user sees both
        /// highlights at once when both are taken.
        /// </summary>
        private bool ValidateEmailExistForOnePersonal()
        {
            bool result = true;
            if (this._personalRecipientsList.Data.Exists(
               item => item.EmailItem.email.Equals(Email == null ? string.Empty : Email.Trim(), StringComparison.CurrentCultureIgnoreCase)))
            {
                HighlightEmail = true;
                result = false;
            }

            if (this._personalRecipientsList.Data.Exists(
                item => item.EmailItem.email.Equals(SecondEmail == null ? string.Empty : SecondEmail.Trim(), StringComparison.CurrentCultureIgnoreCase)))
            {
                HighlightSecondEmail = true;
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Builds the display name as "Last, First", for example "Smith, Ann". When one part is
        /// empty it simply joins the parts, giving just the non-empty one.
        /// </summary>
        private void SaveAddEditRecipientItems()
        {
            string displayName = string.Empty;
            if (!string.IsNullOrEmpty(LastName) && !string.IsNullOrEmpty(FirstName))
            {
                displayName = string.Format("{0}, {1}", this.LastName, this.FirstName);
            }
            else
            {
                displayName = string.Format("{0}{1}", this.LastName, this.FirstName);
            }

            // The list is cleared first, so it ends up holding only the entries built here.
            this._addEditRecipientList.Clear();
            // With both addresses filled, two entries are written: Email marked as default and
            // SecondEmail as non-default.
            if (!string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(SecondEmail))
            {
                this.AddItemIntoAddEditRecipientList(displayName, Email.Trim(), true);
                this.AddItemIntoAddEditRecipientList(displayName, SecondEmail.Trim(), false);
                return;
            }

            // With a single address, it becomes the default only when the personal list has no
            // entry with this name yet. If one exists, the new address is added as non-default and
            // becomes that person's second address. The earlier checks keep this count at 0 or 1:
            // two same-name entries plus one new address gives 3 and fails the limit, unless the
            // address repeats one of them, which the contact-exists check rejects.
            if (!string.IsNullOrEmpty(Email) && string.IsNullOrEmpty(SecondEmail))
            {
                int splitListCount = this._personalRecipientsList.Data.FindAll((RecipientItem item) => String.Compare(item.FirstName, FirstName ?? string.Empty, true) == 0 && String.Compare(item.LastName, LastName ?? string.Empty, true) == 0).Count;
                if (0 == splitListCount)
                {
                    this.AddItemIntoAddEditRecipientList(displayName, Email.Trim(), true);
                }
                else if (1 == splitListCount)
                {
                    this.AddItemIntoAddEditRecipientList(displayName, Email.Trim(), false);
                }
            }
        }

        /// <summary>
        /// Each entry carries a single address, with the name parts and organization taken from the
        /// current fields. The other text fields are filled with empty strings, and a null
        /// Organization becomes empty.
        /// </summary>
        private void AddItemIntoAddEditRecipientList(string displayName, string email, bool defaultEmail)
        {
            email = email.Trim();
            this._addEditRecipientList.Add(0, SourceType.RST_PERSONAL, string.Empty, string.Empty, displayName, this.FirstName, this.LastName, this.Organization ?? string.Empty, string.Empty,
              new EmailItem() { category = EmailCategory.Other, displayName = displayName, email = email }, new IMItem() { displayName = displayName, email = string.Empty },
              new PhoneItem() { category = PhoneCategory.None, number = string.Empty },
              new CompanyItem() { address = string.Empty, displayName = this.Organization ?? string.Empty }, defaultEmail, string.Empty);
        }

        /// <summary>
        /// Window texts come from Resources according to the mode. Edit mode sets no
        /// DoNotAddButtonContent, so that text stays null.
        /// </summary>
        private void InitData()
        {
            if (this._isAddPersonalContact)
            {
                this.WindowTitle = Resources.ADD_PERSONAL_CONTACT_TITLE;
                this.WindowHeading = Resources.ADD_PERSONAL_CONTACT_HEADING;
                this.ButtonContent = Resources.ADD_PERSONAL_CONTACT_BUTTON;
                this.DoNotAddButtonContent = Resources.DO_NOT_ADD_PERSONAL_CONTACT_BUTTON;
            }
            else
            {
                this.WindowTitle = Resources.EDIT_PERSONAL_CONTACT_TITLE;
                this.WindowHeading = Resources.EDIT_PERSONAL_CONTACT_HEADING;
                this.ButtonContent = Resources.OK_BUTTON;
            }

            // Names and organization come only from the first entry. An empty list leaves every
            // field unset.
            if (this._addEditRecipientList.Count > 0)
            {
                var defaultEmail = this._addEditRecipientList[0];
                this.LastName = defaultEmail.LastName;
                this.FirstName = defaultEmail.FirstName;
                this.Organization = defaultEmail.Organization;
                // In add mode the first entry's address always goes to Email. In edit mode a
                // non-default first entry fills SecondEmail instead.
                if (true == defaultEmail.IsDefault || this._isAddPersonalContact)
                {
                    this.Email = defaultEmail.EmailItem.email.Trim();
                }
                else
                {
                    this.SecondEmail = defaultEmail.EmailItem.email.Trim();
                }
            }

            // Enables the second field when Email has text, or when Email is empty but SecondEmail
            // was filled from a non-default entry, so that address stays editable.
            this.IsSecondEmailEnable = string.IsNullOrEmpty(this.Email) ? !string.IsNullOrEmpty(this.SecondEmail) : true;

            // Resets every highlight after the prefill, so the dialog always opens without error
            // outlines, even for fields that were never assigned.
            this.HighlightFirstName = false;
            this.HighlightLastName = false;
            this.HighlightEmail = false;
            this.HighlightSecondEmail = false;

            // Runs only for index 1, and only when the list has at least two entries; any further
            // entries are ignored. For example, in edit mode with [non-default x, default y], the
            // first entry puts x in SecondEmail and this pass puts y in Email.
            for (int i = 1; i < Math.Min(_addEditRecipientList.Count, 2); i++)
            {
                var recp = this._addEditRecipientList[i];
                if (recp.IsDefault)
                {
                    this.Email = recp.EmailItem.email.Trim();
                }
                else
                {
                    this.SecondEmail = recp.EmailItem.email.Trim();
                }
            }
        }
    }
}
