/*
 * Categories an email entry can carry, with None as the zero default.
 */
using System.Xml.Serialization;

namespace RecipientDirectoryDialog.Model
{
    public enum EmailCategory
    {
        None,
        Home,
        Work,
        Other
    }
}
