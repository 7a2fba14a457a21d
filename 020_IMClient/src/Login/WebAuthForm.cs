using System;
using System.Drawing;
using System.Windows.Forms;

namespace IMClient.Login
{
    /// <summary>
    /// Shows a sign-in page and closes when the browser reaches the callback address, or, in
    /// title mode, when the page title carries the code ("Success code=...") or the refusal
    /// ("Denied error=...").
    /// </summary>
    class WebAuthForm : DialogForm
    {
        readonly Uri _callback;
        readonly bool _titleMode;
        readonly WebBrowser _browser;

        public WebAuthForm(Uri request, Uri callback, int width, int height, bool titleMode)
        {
            _callback = callback;
            _titleMode = titleMode;
            ClientSize = new Size(width, height);
            StartPosition = FormStartPosition.CenterScreen;
            _browser = new WebBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };
            _browser.Navigating += OnNavigating;
            _browser.DocumentTitleChanged += OnDocumentTitleChanged;
            Controls.Add(_browser);
            _browser.Navigate(request);
        }

        /// <summary>
        /// The callback address or the title that ended the sign-in; null when the user closed
        /// the window.
        /// </summary>
        public string Result { get; private set; }

        void OnNavigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (!_titleMode && e.Url.GetLeftPart(UriPartial.Path).StartsWith(_callback.GetLeftPart(UriPartial.Path), StringComparison.OrdinalIgnoreCase))
            {
                e.Cancel = true;
                Result = e.Url.ToString();
                Close();
            }
        }

        void OnDocumentTitleChanged(object sender, EventArgs e)
        {
            string title = _browser.DocumentTitle ?? string.Empty;
            Text = title;
            if (_titleMode && (title.StartsWith("Success code=") || title.StartsWith("Denied error=")))
            {
                Result = title;
                Close();
            }
        }
    }
}
