namespace MiraTia.Utils
{
    using System;
    using System.Security.Permissions;
    using System.Windows.Forms;

    /// <summary>
    /// A dialog form which has chance not to have close button.
    /// </summary>
    public class NoCloseDialogForm : DialogForm
    {
        /// <summary>
        /// A hidden style to remove close button on system menu.
        /// </summary>
        private const int CP_NOCLOSE_BUTTON = 0x200;

        /// <summary>
        /// Initializes a new instance of the NoCloseDialogForm class.
        /// </summary>
        public NoCloseDialogForm()
        {
            // The DialogForm constructor has already set the dialog font, so nothing more is
            // needed here.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the required creation parameters when the control handle is created.
        /// </summary>
        protected override CreateParams CreateParams
        {
            // need unmanaged code permission to override properties
            [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
            get
            {
                // Read when the window handle is created, so the style applies only to handles
                // created after this. The OR keeps every class style the base already set.
                CreateParams param = base.CreateParams;

                // Get the CreateParams and add CP_NOCLOSE_BUTTON constant 
                // as you would if overriding a message -- this removes the button entirely
                param.ClassStyle = param.ClassStyle | CP_NOCLOSE_BUTTON;

                // return the augmented CreateParams
                return param;
            }
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
    }
}
