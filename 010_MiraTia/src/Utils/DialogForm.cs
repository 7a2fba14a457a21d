namespace MiraTia.Utils
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The base class of dialogs that force the appropriate system font be used.
    /// </summary>
    public class DialogForm : Form
    {
        /// <summary>
        /// Initializes a new instance of the DialogForm class.
        /// </summary>
        public DialogForm()
        {
            // Runs before any derived constructor, so derived designer code and font-based
            // autoscaling measure against the system dialog font.
            this.InitializeComponent();
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Font = SystemFonts.DialogFont;
        }
    }
}
