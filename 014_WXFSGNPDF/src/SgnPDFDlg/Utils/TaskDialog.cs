using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WXFSGNPDF.SgnPDFDlg.Utils;

namespace WXFSGNInterface
{
    /// <summary>
    /// A comctl32 TaskDialogIndirect with custom buttons, an optional verification check box and
    /// an icon; Show returns the pressed button id and the check box state.
    /// </summary>
    public class TaskDialog
    {
        private readonly string title;
        private readonly string instruction;
        private readonly string content;
        private readonly string verification;
        private readonly TASKDIALOG_BUTTON[] buttons;
        private readonly Icon icon;
        private readonly int defaultButton;

        public TaskDialog(string title, string instruction, string content, string verification, TASKDIALOG_BUTTON[] buttons, Icon icon, int defaultButton)
        {
            this.title = title;
            this.instruction = instruction;
            this.content = content;
            this.verification = verification;
            this.buttons = buttons ?? new TASKDIALOG_BUTTON[0];
            this.icon = icon;
            this.defaultButton = defaultButton;
        }

        public TaskDialogResult Show(IWin32Window owner)
        {
            return Show(owner == null ? IntPtr.Zero : owner.Handle);
        }

        public TaskDialogResult Show(IntPtr owner)
        {
            int size = Marshal.SizeOf(typeof(TASKDIALOG_BUTTON));
            IntPtr buttonArray = Marshal.AllocHGlobal(size * Math.Max(1, buttons.Length));
            try
            {
                for (int i = 0; i < buttons.Length; i++)
                    Marshal.StructureToPtr(buttons[i], buttonArray + i * size, false);

                var config = new TASKDIALOGCONFIG
                {
                    cbSize = (uint)Marshal.SizeOf(typeof(TASKDIALOGCONFIG)),
                    hwndParent = owner,
                    dwFlags = TDF_ALLOW_DIALOG_CANCELLATION | TDF_POSITION_RELATIVE_TO_WINDOW | (icon != null ? TDF_USE_HICON_MAIN : 0),
                    dwCommonButtons = (int)TASKDIALOG_COMMON_BUTTON_FLAGS.Cancel,
                    pszWindowTitle = title,
                    hMainIcon = icon?.Handle ?? IntPtr.Zero,
                    pszMainInstruction = instruction,
                    pszContent = content,
                    cButtons = (uint)buttons.Length,
                    pButtons = buttonArray,
                    nDefaultButton = defaultButton,
                    pszVerificationText = verification,
                };

                int button, radio;
                bool verified;
                Marshal.ThrowExceptionForHR(TaskDialogIndirect(ref config, out button, out radio, out verified));
                return new TaskDialogResult { dialogResult = (DialogResult)button, radioButtonResult = radio, verificationChecked = verified };
            }
            finally
            {
                for (int i = 0; i < buttons.Length; i++)
                    Marshal.DestroyStructure(buttonArray + i * size, typeof(TASKDIALOG_BUTTON));
                Marshal.FreeHGlobal(buttonArray);
            }
        }

        private const int TDF_USE_HICON_MAIN = 0x0002;
        private const int TDF_ALLOW_DIALOG_CANCELLATION = 0x0008;
        private const int TDF_POSITION_RELATIVE_TO_WINDOW = 0x1000;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        private struct TASKDIALOGCONFIG
        {
            public uint cbSize;
            public IntPtr hwndParent;
            public IntPtr hInstance;
            public int dwFlags;
            public int dwCommonButtons;
            public string pszWindowTitle;
            public IntPtr hMainIcon;
            public string pszMainInstruction;
            public string pszContent;
            public uint cButtons;
            public IntPtr pButtons;
            public int nDefaultButton;
            public uint cRadioButtons;
            public IntPtr pRadioButtons;
            public int nDefaultRadioButton;
            public string pszVerificationText;
            public string pszExpandedInformation;
            public string pszExpandedControlText;
            public string pszCollapsedControlText;
            public IntPtr hFooterIcon;
            public string pszFooter;
            public IntPtr pfCallback;
            public IntPtr lpCallbackData;
            public uint cxWidth;
        }

        [DllImport("comctl32.dll", CharSet = CharSet.Unicode)]
        private static extern int TaskDialogIndirect(ref TASKDIALOGCONFIG pTaskConfig, out int pnButton, out int pnRadioButton, [MarshalAs(UnmanagedType.Bool)] out bool pfVerificationFlagChecked);
    }
}
