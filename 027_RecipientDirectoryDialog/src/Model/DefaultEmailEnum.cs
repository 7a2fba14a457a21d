/*
 * Lists two email choices, FirstEmail and SecondEmail, with the values zero and one.
 */
using System.Reflection;
using System.Security;
using RecipientDirectoryDialog.Misc;
using System.Windows;

namespace RecipientDirectoryDialog.Model
{
    [Obfuscation(Exclude = true)]
    public enum DefaultEmailEnum
    {
        FirstEmail,
        SecondEmail
    }
}
