/*
 * Wraps comctl32's TaskDialogIndirect. Callers describe a dialog with managed strings,
 * TASKDIALOG_BUTTON entries, an icon and common-button flags. Show marshals these into the native
 * config and button array, runs the modal dialog, and maps the clicked button id, radio choice and
 * check-box state into a TaskDialogResult. OverrideConfirmResult reads a DialogResult from such a
 * dialog as skip or cancel, and WindowWrapper lets a raw window handle act as the owner.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GalroVel.View
{
    public struct TASKDIALOG_BUTTON
    {
        public int id;
        public string text;
    }

    /// <summary>
    /// The common buttons of a task dialog (TDCBF_*); combine with OR.
    /// </summary>
    [Flags]
    public enum TASKDIALOG_COMMON_BUTTON_WRAPPER
    {
        /// <summary>
        /// BWF_NULL shows no common buttons, which leaves only the custom ones.
        /// </summary>
        BWF_NULL = 0,
        BWF_OK = 0x0001,
        BWF_YES = 0x0002,
        BWF_NO = 0x0004,
        BWF_CANCEL = 0x0008,
        BWF_RETRY = 0x0010,
        BWF_CLOSE = 0x0020,
    }

    public struct TaskDialogResult
    {
        public bool verificationChecked;
        public int radioButtonResult;
        public DialogResult dialogResult;
    }

    /// <summary>
    /// The answer to the "file cannot be processed" dialog: skip or cancel, for this file or all.
    /// </summary>
    public class OverrideConfirmResult
    {
        public enum Choice
        {
            Skip,
            Cancel,
        }

        public Choice choice;
        public bool applyToAll;

        public OverrideConfirmResult(DialogResult dialogResult, bool applyToAll)
        {
            // Only Ignore counts as skip; every other result, including a dialog closed with Esc,
            // reads as cancel.
            choice = dialogResult == DialogResult.Ignore ? Choice.Skip : Choice.Cancel;
            this.applyToAll = applyToAll;
        }
    }

    /// <summary>
    /// A native window handle as a WinForms owner.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }

    /// <summary>
    /// comctl32's TaskDialogIndirect with custom buttons, an icon and a verification check box.
    /// </summary>
    public class TaskDialog
    {
        /// <summary>
        /// Field order, packing and the LPWStr string must match the native layout, because Show
        /// writes these structs straight into unmanaged memory with StructureToPtr.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        private struct TASKDIALOG_BUTTON_NATIVE
        {
            public int nButtonID;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pszButtonText;
        }

        /// <summary>
        /// Fields follow the native config order exactly. cbSize is computed from this struct's
        /// size, so adding, removing or resizing a field changes what comctl32 reads and can make
        /// the call fail.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        private struct TASKDIALOGCONFIG
        {
            public uint cbSize;
            public IntPtr hwndParent;
            public IntPtr hInstance;
            public uint dwFlags;
            public uint dwCommonButtons;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszWindowTitle;
            public IntPtr hMainIcon;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszMainInstruction;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszContent;
            public uint cButtons;
            public IntPtr pButtons;
            public int nDefaultButton;
            public uint cRadioButtons;
            public IntPtr pRadioButtons;
            public int nDefaultRadioButton;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszVerificationText;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszExpandedInformation;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszExpandedControlText;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszCollapsedControlText;
            public IntPtr hFooterIcon;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszFooter;
            public IntPtr pfCallback;
            public IntPtr lpCallbackData;
            public uint cxWidth;
        }

        /// <summary>
        /// TDF_USE_HICON_MAIN makes comctl32 read hMainIcon as an icon handle; Show sets it only
        /// when an Icon was supplied.
        /// </summary>
        private const uint TDF_USE_HICON_MAIN = 0x0002;
        private const uint TDF_ALLOW_DIALOG_CANCELLATION = 0x0008;
        private const uint TDF_POSITION_RELATIVE_TO_WINDOW = 0x1000;

        /// <summary>
        /// PreserveSig = false turns a failing HRESULT into an exception, and the three native
        /// output pointers become out parameters.
        /// </summary>
        [DllImport("comctl32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void TaskDialogIndirect([In] ref TASKDIALOGCONFIG pTaskConfig, out int pnButton, out int pnRadioButton, [MarshalAs(UnmanagedType.Bool)] out bool pfVerificationFlagChecked);

        private readonly string _caption;
        private readonly string _instruction;
        private readonly string _content;
        private readonly string _verification;
        private readonly TASKDIALOG_BUTTON[] _buttons;
        private readonly Icon _icon;
        private readonly TASKDIALOG_COMMON_BUTTON_WRAPPER _commonButtons;

        public TaskDialog(string caption, string instruction, string content, string verification, TASKDIALOG_BUTTON[] buttons, Icon icon, TASKDIALOG_COMMON_BUTTON_WRAPPER commonButtons)
        {
            _caption = caption;
            _instruction = instruction;
            _content = content;
            _verification = verification;
            _buttons = buttons ?? new TASKDIALOG_BUTTON[0];
            _icon = icon;
            _commonButtons = commonButtons;
        }

        public TaskDialogResult Show(IWin32Window owner)
        {
            int size = Marshal.SizeOf(typeof(TASKDIALOG_BUTTON_NATIVE));
            // At least one slot is allocated so the buffer is valid even with no custom buttons:
            // three buttons of size s take 3s bytes, and none take s bytes.
            IntPtr buttons = Marshal.AllocHGlobal(size * Math.Max(1, _buttons.Length));
            try
            {
                for (int i = 0; i < _buttons.Length; i++)
                {
                    // fDeleteOld is false because the slot is fresh memory; each copy allocates an
                    // unmanaged string for the button text.
                    Marshal.StructureToPtr(new TASKDIALOG_BUTTON_NATIVE { nButtonID = _buttons[i].id, pszButtonText = _buttons[i].text }, buttons + i * size, false);
                }
                // The first custom button becomes the default, and with none, nDefaultButton 0
                // leaves the choice to comctl32. Allowing cancellation lets Esc or the close box
                // end the dialog.
                TASKDIALOGCONFIG config = new TASKDIALOGCONFIG
                {
                    cbSize = (uint)Marshal.SizeOf(typeof(TASKDIALOGCONFIG)),
                    hwndParent = owner?.Handle ?? IntPtr.Zero,
                    dwFlags = TDF_ALLOW_DIALOG_CANCELLATION | TDF_POSITION_RELATIVE_TO_WINDOW | (_icon != null ? TDF_USE_HICON_MAIN : 0),
                    dwCommonButtons = (uint)_commonButtons,
                    pszWindowTitle = _caption,
                    hMainIcon = _icon?.Handle ?? IntPtr.Zero,
                    pszMainInstruction = _instruction,
                    pszContent = _content,
                    cButtons = (uint)_buttons.Length,
                    pButtons = buttons,
                    nDefaultButton = _buttons.Length > 0 ? _buttons[0].id : 0,
                    pszVerificationText = _verification,
                };
                int button, radio;
                bool verified;
                TaskDialogIndirect(ref config, out button, out radio, out verified);
                // The clicked id is cast straight to DialogResult. OK, Cancel, Yes, No and Retry
                // map to their DialogResult namesakes, and a custom id maps to whatever value
                // shares its number, so id 5 reads as Ignore.
                return new TaskDialogResult { dialogResult = (DialogResult)button, radioButtonResult = radio, verificationChecked = verified };
            }
            finally
            {
                // Only the slots written above are destroyed, freeing their text strings before
                // the buffer itself is released, whether or not the dialog call threw.
                for (int i = 0; i < _buttons.Length; i++)
                {
                    Marshal.DestroyStructure(buttons + i * size, typeof(TASKDIALOG_BUTTON_NATIVE));
                }
                Marshal.FreeHGlobal(buttons);
            }
        }
    }
}
