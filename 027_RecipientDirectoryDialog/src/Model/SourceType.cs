/*
 * Source kinds as distinct bit values, so several can be combined with bitwise OR.
 */
using System.Windows;
using RecipientDirectoryDialog.Model;

namespace RecipientDirectoryDialog.Model
{
    public enum SourceType
    {
        RST_NONE = 0,
        RST_EMAIL = 0x0001,
        RST_IM = 0x0002,
        RST_SMS = 0x0004,
        RST_PERSONAL = 0x0008
    }
}
