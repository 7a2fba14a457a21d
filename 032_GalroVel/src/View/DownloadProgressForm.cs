/*
 * Runs a caller-supplied download delegate on a worker task once the button is pressed. The byte
 * counts it reports become a 0–1000 progress bar updated on the UI thread, and the form closes
 * with OK or Abort depending on the task's outcome. The token handed to the delegate is cancelled
 * whenever the form closes, so the delegate has to watch it in order to stop early.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GalroVel.View
{
    /// <summary>
    /// Downloads cloud files with a progress bar: the title says why, the button starts the
    /// download, and closing the window cancels it. The result is OK once the download succeeded.
    /// </summary>
    internal class DownloadProgressForm : Form
    {
        private readonly Func<CancellationToken, Action<long>, bool> _download;
        private readonly long _total;
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private readonly ProgressBar _progress = new ProgressBar { Dock = DockStyle.Top, Maximum = 1000 };
        private readonly Button _start = new Button { Dock = DockStyle.Bottom };

        public DownloadProgressForm(string title, string buttonText, long total, Func<CancellationToken, Action<long>, bool> download)
        {
            _download = download;
            // Clamped to at least 1, so the progress division cannot divide by zero when total is
            // 0 or negative.
            _total = Math.Max(1, total);
            Text = title;
            _start.Text = buttonText;
            _start.Click += (sender, e) => Start();
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 60);
            Controls.Add(_progress);
            Controls.Add(_start);
            FormClosing += (sender, e) => _cancel.Cancel();
        }

        public DialogResult ShowDialog(IntPtr owner)
        {
            return owner == IntPtr.Zero ? ShowDialog() : ShowDialog(new WindowWrapper(owner));
        }

        private void Start()
        {
            // Disabling the button stops a second click from starting a second download.
            _start.Enabled = false;
            // The progress callback runs on the worker thread, so it posts to the UI thread. With
            // _total 4000 and done 1000 the bar shows 250, and counts past the total stay at 1000.
            Task.Factory.StartNew(() => _download(_cancel.Token, done => BeginInvoke((Action)(() => _progress.Value = (int)Math.Min(1000, done * 1000 / _total)))))
                .ContinueWith(task =>
                {
                    if (!IsDisposed)
                    {
                        // Only a completed task that returns true gives OK. A false result, a
                        // fault or cancellation gives Abort, and setting DialogResult closes the
                        // modal form.
                        DialogResult = task.Status == TaskStatus.RanToCompletion && task.Result ? DialogResult.OK : DialogResult.Abort;
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
