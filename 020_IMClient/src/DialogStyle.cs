/*
 * Dialog layout choice: normal style is zero, Teams style is one.
 */
using System.Windows.Forms;

using IMService;
using IMClient.Properties;

namespace IMClient
{
    public enum DialogStyle
    {
        NormalStyle = 0,
        TeamsStyle
    }
}
