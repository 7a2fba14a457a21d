/*
 * Builds a fixed-size error dialog whose message text has clickable spans: each link key found in
 * the message becomes a link that opens its address, and an OK button closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using IMClient.Properties;

namespace IMClient.Login
{
    /// <summary>
    /// A message whose words named in links (key) open their address (value) when clicked; a
    /// key without an address stays plain text.
    /// </summary>
    class PromptWithLinkDialogForm : DialogForm
    {
        public PromptWithLinkDialogForm(string message, Dictionary<string, string> links)
        {
            Text = Resources.ERROR_TITLE;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            // A MaximumSize of 420 wide and 0 high makes the label wrap at 420 pixels and grow
            // only in height.
            var label = new LinkLabel { Text = message, AutoSize = true, MaximumSize = new Size(420, 0), Dock = DockStyle.Top };
            // Setting Text on a LinkLabel makes the whole text one link, so that default link is
            // removed before the keys are added.
            label.Links.Clear();
            foreach (var link in links)
            {
                // Only the first ordinal match is linked; a key that is absent gives -1 and is
                // skipped. Example: in "Update .NET Framework now", the key ".NET Framework"
                // starts at 7 and runs 14 characters.
                int start = link.Value == null ? -1 : message.IndexOf(link.Key, StringComparison.Ordinal);
                if (start >= 0)
                    label.Links.Add(start, link.Key.Length, link.Value);
            }
            // LinkData carries the address, and shell execute opens it with the system's handler
            // for that kind of address.
            label.LinkClicked += (s, e) => Process.Start(new ProcessStartInfo((string)e.Link.LinkData) { UseShellExecute = true });

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // Enter presses OK, and the button's DialogResult ends ShowDialog with OK.
            AcceptButton = ok;
            Controls.Add(ok);
            Controls.Add(label);
        }
    }
}
