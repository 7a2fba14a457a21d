/*
 * Fixed English strings served as static read-only properties, each getter returning a literal, so
 * the text does not change with the culture at run time. The contact tabs take their headers from
 * the four TAB_ entries, and SourceOf returns SOURCE_PERSONAL for contacts whose ProviderId is 0.
 * The other entries hold window titles, button labels and validation messages.
 */
namespace RecipientDirectoryDialog.Properties
{
    /// <summary>
    /// The dialog's display strings (English).
    /// </summary>
    internal static class Resources
    {
        internal static string TITLE_MY_CONTACTS { get { return "My Contacts"; } }
        internal static string TITLE_PERSONAL_CONTACTS { get { return "Personal Contacts"; } }
        internal static string OK_BUTTON { get { return "OK"; } }
        internal static string SELECT_BUTTON { get { return "Select"; } }
        internal static string WARNING_NO_CONTACT_SELECTED { get { return "Please select at least one contact."; } }
        internal static string LAST_NAME_EMPTY_ERROR { get { return "Please enter a last name."; } }
        internal static string FIRST_NAME_EMPTY_ERROR { get { return "Please enter a first name."; } }
        internal static string EMAIL_EMPTY_ERROR { get { return "Please enter an email address."; } }
        internal static string INVALID_EMAIL_FORMAT_ERROR { get { return "The email address is not valid."; } }
        internal static string EXCEED_MAX_EMAIL_PER_PERSONAL_ERROR { get { return "A contact can have at most two email addresses."; } }
        internal static string CONTACT_EXISTS_ERROR { get { return "This contact already exists."; } }
        internal static string EMAIL_EXISTS_ERROR { get { return "This email address already exists."; } }
        internal static string ADD_PERSONAL_CONTACT_TITLE { get { return "Add Personal Contact"; } }
        internal static string ADD_PERSONAL_CONTACT_HEADING { get { return "Add a new personal contact"; } }
        internal static string ADD_PERSONAL_CONTACT_BUTTON { get { return "Add"; } }
        internal static string DO_NOT_ADD_PERSONAL_CONTACT_BUTTON { get { return "Don't Add"; } }
        internal static string EDIT_PERSONAL_CONTACT_TITLE { get { return "Edit Personal Contact"; } }
        internal static string EDIT_PERSONAL_CONTACT_HEADING { get { return "Edit the personal contact"; } }
        /// <summary>
        /// Header of the recent tab, which lists only contacts that have a LastUsed value.
        /// </summary>
        internal static string TAB_RECENT { get { return "Recent"; } }
        internal static string TAB_BY_NAME { get { return "By Name"; } }
        internal static string TAB_BY_COMPANY { get { return "By Company"; } }
        internal static string TAB_BY_SOURCE { get { return "By Source"; } }
        /// <summary>
        /// This is also the source name the by-source tab sorts personal contacts by, although they
        /// already sort after every provider's contacts.
        /// </summary>
        internal static string SOURCE_PERSONAL { get { return "Personal"; } }
        internal static string NO_COMPANY { get { return "(No company)"; } }
    }
}
