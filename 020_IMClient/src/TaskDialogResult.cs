/*
 * Bundles a task dialog's outcome: verification checkbox state, selected radio button value and
 * dialog result.
 */
using System.Windows.Forms;

namespace IMClient {
    public struct TaskDialogResult {
        public bool verificationChecked;
        public int radioButtonResult;
        public DialogResult dialogResult;
    }
}
