/*
 * Walks a form's controls recursively, to any depth, and gives each Button a flat style with a
 * ControlDark border. Other controls are left as they are, but their children are still visited.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CloudStoragePicker
{
    /// <summary>
    /// Gives the pickers' dialogs the product's flat look.
    /// </summary>
    public static class WzFlatUtils
    {
        public static void InitFlatForm(Form form)
        {
            InitFlatControls(form.Controls);
        }

        static void InitFlatControls(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                var button = control as Button;
                if (button != null)
                {
                    button.FlatStyle = FlatStyle.Flat;
                    button.FlatAppearance.BorderColor = SystemColors.ControlDark;
                }
                // The recursion reaches buttons nested inside panels or other containers.
                InitFlatControls(control.Controls);
            }
        }
    }
}
