/*
 * Categories a phone number can carry, with None as the zero default.
 */
using System.Xml.Serialization;

namespace RecipientDirectoryDialog.Model
{
    public enum PhoneCategory
    {
        None,
        Home,
        Work,
        Mobile,
        Fax,
        Pager,
        Other
    }
}
