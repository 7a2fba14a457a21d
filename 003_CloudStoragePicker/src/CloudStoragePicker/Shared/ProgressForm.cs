using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CloudStoragePicker
{
    /// <summary>
    /// A small modal box that shows a title and a running bar while a job runs, and closes when the
    /// job ends. With CanCel it offers a Cancel button, which cancels the job's token; with
    /// StopCloseImmediately the box closes at the cancel, without waiting for the job to end.
    /// </summary>
    public class ProgressForm : Form
    {
        [Flags]
        public enum Options
        {
            None = 0,
            CanCel = 1,
            StopCloseImmediately = 2,
        }

        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private readonly Options _options;

        private ProgressForm(Options options, string title, string text, string cancelText)
        {
            _options = options;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(320, 96);
            Controls.Add(new Label { Text = text, Location = new Point(12, 10), Size = new Size(296, 18) });
            Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Location = new Point(12, 32), Size = new Size(296, 18) });
            var cancel = new Button { Text = cancelText, Location = new Point(228, 60), Size = new Size(80, 26), Visible = (options & Options.CanCel) != 0 };
            cancel.Click += (sender, e) => Cancel();
            Controls.Add(cancel);
            CancelButton = cancel;
        }

        /// <summary>
        /// Shows the box and runs the job (given the box as owner, the cancellation and a progress
        /// to report the percentage done), and waits till the box closes; completed is handed the
        /// job's task once it ended. True when the job ran to its end.
        /// </summary>
        public static bool Run(IWin32Window owner, Options options, string title, string text, string cancelText,
            Func<IWin32Window, CancellationToken, IProgress<int>, Task> job, Action<Task> completed)
        {
            using (var form = new ProgressForm(options, title, text, cancelText))
            {
                Task task = null;
                var bar = (ProgressBar)form.Controls[1];
                var progress = new Progress<int>(percent => { bar.Style = ProgressBarStyle.Continuous; bar.Value = Math.Max(0, Math.Min(100, percent)); });
                form.Shown += (sender, e) =>
                {
                    task = job(form, form._cts.Token, progress);
                    task.ContinueWith(t =>
                    {
                        completed?.Invoke(t);
                        if (!form.IsDisposed)
                            form.Close();
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                };
                form.ShowDialog(owner);
                return task != null && task.Status == TaskStatus.RanToCompletion;
            }
        }

        private void Cancel()
        {
            _cts.Cancel();
            if ((_options & Options.StopCloseImmediately) != 0)
                Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            _cts.Cancel();
            base.OnFormClosing(e);
        }
    }
}
