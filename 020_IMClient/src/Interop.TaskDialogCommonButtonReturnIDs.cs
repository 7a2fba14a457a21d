using System;

namespace IMClient
{
    /// <summary>
    /// Indicates which standard buttons are required in the task dialog box. Multiple buttons can be combined using a bitwise OR operation.
    /// </summary>
    [Flags]
    public enum TASKDIALOG_COMMON_BUTTON_FLAGS
    {
        None = 0,
        /// <summary>
        /// Each value is a distinct bit so buttons combine with OR; a new member needs the next
        /// unused power of two.
        /// </summary>
        Ok = 0x0001,
        Yes = 0x0002,
        No = 0x0004,
        Cancel = 0x0008,
        Retry = 0x0010,
        Close = 0x0020
    }
}
