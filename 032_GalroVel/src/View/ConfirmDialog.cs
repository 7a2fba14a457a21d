/*
 * Builds and shows Win32-style task dialogs through a TaskDialog wrapper in two cases: a
 * skip-or-cancel prompt when a file cannot be cleaned, and a delete or wipe confirmation. Each
 * public static Show picks the matching private constructor, shows the dialog, and then reads the
 * verification checkbox state that ShowDialog stores in _applyToAll. The file-error Show returns
 * the button result and the checkbox state together. The delete/wipe Show first checks the
 * no-prompt flags stored through RegeditOperation, and after the dialog closes it writes them
 * back.
 */
using System.Windows.Forms;
using GalroVel.Model;
using GalroVel.Properties;

namespace GalroVel.View
{
    /// <summary>
    /// providing the unified dialogs in different UI.
    /// </summary>
    internal class ConfirmDialog
    {
        /// <summary>
        /// Error code compared with resultCode to choose the locked-file message.
        /// </summary>
        private const int ERROR_SHARING_VIOLATION = 32;

        private TaskDialog taskdialog;
        private bool _applyToAll;
        public bool ApplyToAll
        {
            get { return _applyToAll; }
        }

        /// <summary>
        /// Prepare a override confirm dialog.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="resultCode"></param>
        private ConfirmDialog(string fileName, int resultCode)
        {
            string caption = Resources.TOOL_CLEAN_FILE_TITLE;
            string mainInstruction = string.Format(Resources.TOOL_CLEAN_FILE_INSTRUCTION, fileName);
            string content;

            string verificationText = Resources.TOOL_CLEAN_FILE_VERIFICATIONTEXT;
            // resultCode chooses the content text: 32 gives the in-use message, the access-denied
            // code gives the access message, and any other code gives a generic message without
            // the file name.
            if (resultCode == ERROR_SHARING_VIOLATION)
            {
                content = string.Format(Resources.TOOL_CLEAN_FILE_CONTENT_INUSE_LOCKED, fileName);
            }
            else if (resultCode == CommonUtils.NativeMethods.ERROR_ACCESS_DENIED)
            {
                content = string.Format(Resources.TOOL_CLEAN_FILE_CONTENT_ACCESS, fileName);
            }
            else
            {
                content = Resources.TOOL_CLEAN_FILE_CONTENT_OTHER;
            }
            // The two custom buttons; the id of whichever one the user presses comes back as the
            // dialog result.
            TASKDIALOG_BUTTON[] buttons = {
                    new TASKDIALOG_BUTTON{id = CommonUtils.NativeMethods.IDIGNORE,text = Resources.TOOL_CLEAN_FILE_SKIP},
                    new TASKDIALOG_BUTTON{id = CommonUtils.NativeMethods.IDCANCEL,text = Resources.TOOL_CLEAN_FILE_CANCEL}
                };
            taskdialog = new TaskDialog(caption, mainInstruction, content, verificationText, buttons, Resources.CleanFile, TASKDIALOG_COMMON_BUTTON_WRAPPER.BWF_NULL);
        }

        private DialogResult ShowDialog(IWin32Window owner)
        {
            var taskResult = taskdialog.Show(owner);
            // _applyToAll is only meaningful after ShowDialog has run; until then it keeps its
            // default of false.
            _applyToAll = taskResult.verificationChecked;
            return taskResult.dialogResult;
        }

        public static OverrideConfirmResult Show(IWin32Window owner, string fileName, int resultCode)
        {
            ConfirmDialog confirmDialog = new ConfirmDialog(fileName, resultCode);
            DialogResult dialogResult = confirmDialog.ShowDialog(owner);
            // Read after ShowDialog, because that call is what sets the checkbox state.
            bool applyToAll = confirmDialog.ApplyToAll;

            return new OverrideConfirmResult(dialogResult, applyToAll);
        }

        /// <summary>
        /// Prepares the dialog.
        /// </summary>
        /// <param name="isWipe"></param>
        private ConfirmDialog(bool isWipe)
        {
            string caption = "QuavoTor";
            string mainInstruction = isWipe ? Resources.DIALOG_SURE_DELETE : Resources.DIALOG_SURE_DELETE_AND_RECYCLE_BIN;
            string content = string.Empty;
            string verificationText = Resources.DIALOG_NOT_DISPLAY;
            TASKDIALOG_BUTTON[] buttons = {
                    new TASKDIALOG_BUTTON{id = CommonUtils.NativeMethods.IDOK,text = Resources.CMD_DELETE_CONTENT},
                    new TASKDIALOG_BUTTON{id = CommonUtils.NativeMethods.IDCANCEL,text = Resources.TOOL_CLEAN_FILE_CANCEL}
                };
            taskdialog = new TaskDialog(caption, mainInstruction, content, verificationText, buttons, (System.Drawing.Icon)null, TASKDIALOG_COMMON_BUTTON_WRAPPER.BWF_NULL);
        }

        /// <summary>
        /// Show the delete/wipe confirm dialog.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="isWipe"></param>
        /// <returns></returns>
        public static bool Show(IWin32Window owner, bool isWipe)
        {
            // When the matching no-prompt flag is set, the method returns true at once and shows
            // no dialog.
            if (isWipe && RegeditOperation.GetNoPromptOnWipe())
            {
                return true;
            }

            if (!isWipe && RegeditOperation.GetNoPromptOnDelete())
            {
                return true;
            }

            ConfirmDialog confirmDialog = new ConfirmDialog(isWipe);
            DialogResult dialogResult = confirmDialog.ShowDialog(owner);

            if (isWipe)
            {
                // The flag is stored as true only when the box is checked and the user chose OK;
                // checking the box and then cancelling stores false, so the prompt appears again
                // next time.
                RegeditOperation.SetNoPromptOnWipe(confirmDialog.ApplyToAll && dialogResult == DialogResult.OK);
            }
            else
            {
                RegeditOperation.SetNoPromptOnDelete(confirmDialog.ApplyToAll && dialogResult == DialogResult.OK);
            }

            return dialogResult == DialogResult.OK;
        }
    }
}
