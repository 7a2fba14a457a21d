namespace MiraTia.Utils
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Forms;
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// The progress bar when converting files.
    /// </summary>
    public class ConversionProgressBar : DialogForm
    {
        /// <summary>
        /// Replaced in place with the converted targets. ShowProgessBar drops null or empty entries
        /// before handing the array back.
        /// </summary>
        private string[] files;

        /// <summary>
        /// Decides the dialog result in fileConverter_RunWorkerCompleted: true gives OK, false
        /// gives Cancel.
        /// </summary>
        private bool convertSuccess;

        private ConvertType convertType;
        
        private MiraTia.API.TRANSFORM_USAGE_CONTEXT tuc;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The conversion progess bar.
        /// </summary>
        private System.Windows.Forms.ProgressBar progressBarConversion;

        /// <summary>
        /// The cancel button.
        /// </summary>
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// To show the file being converted.
        /// </summary>
        private System.Windows.Forms.Label labelConversionFile;

        /// <summary>
        /// Background worker to check and convert files.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorkerFileConverter;

        /// <summary>
        /// Initializes a new instance of the ConversionProgressBar class.
        /// </summary>
        /// <param name="files">The files to convert.</param>
        /// <param name="productName">The title of the dialog.</param>
        private ConversionProgressBar(string[] files, string productName, Icon icon, ConvertType convertType, MiraTia.API.TRANSFORM_USAGE_CONTEXT tuc)
        {
            using (new UILanguage())
            {
                this.InitializeComponent();
            }

            // set product name as dialog window caption.
            this.Text = productName;
            this.Icon = icon;
            this.convertType = convertType;
            this.tuc = tuc;

            // record the files.
            this.files = files;
            // Starts true so a StdConvert with an empty list succeeds. Maximum becomes 0, the loop
            // is skipped, and the dialog returns OK with an empty array.
            this.convertSuccess = true;

            // set progress style to marquee mode if only single file is converted.
            if(files.Length == 1 || convertType == ConvertType.InitialConvert || convertType == ConvertType.PostConvert)
            {
                // Marquee leaves Maximum at the designer default. The final progress report then
                // sets Value to that default, not to the file count.
                this.progressBarConversion.Style = ProgressBarStyle.Marquee;
                return;
            }

            // if more than 1 file provided, changed to continuous mode.
            this.progressBarConversion.Maximum = files.Length;
        }

        /// <summary>
        /// Show progress bar dialog.
        /// </summary>
        /// <param name="files">The files to be converted.</param>
        /// <param name="parent">The owner of progress bar dialog.</param>
        /// <param name="product">Product name, which appear in the caption of progress bar.</param>
        public static bool ShowProgessBar(ref string[] files, IWin32Window parent, string product, Icon icon, 
                                          MiraTia.API.TRANSFORM_USAGE_CONTEXT tuc, ConvertType convertType = ConvertType.StdConvert)
        {
            // Set the thread's synchronization context so that activation returns
            // to the Windows thread associated with this dialog when it is torn down.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());

            using (new UILanguage())
            {
                using (ConversionProgressBar convertProgress = new ConversionProgressBar(files, product, icon, convertType, tuc))
                {
                    convertProgress.ShowDialog(parent);
                    // Only fileConverter_RunWorkerCompleted sets OK, and only when convertSuccess
                    // is true. On any other result the caller's files array is left as it was.
                    if (convertProgress.DialogResult == DialogResult.OK)
                    {
                        List<string> newFiles = new List<string>();
                        foreach (string f in convertProgress.files)
                        {
                            if (!String.IsNullOrEmpty(f))
                            {
                                newFiles.Add(f);
                            }
                        }

                        files = newFiles.ToArray();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// The signature fits the native cancel callback. The context argument is ignored.
        /// </summary>
        private bool IsCancelled(IntPtr context)
        {
            return backgroundWorkerFileConverter.CancellationPending;
        }

        /// <summary>
        /// Convert the files in background.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event args.</param>
        private void fileConverter_DoWork(object sender, DoWorkEventArgs e)
        { 
            // Runs on the UI thread through Invoke while the worker waits. The else chain below
            // keeps an InitialConvert out of the per-file loop.
            if(convertType == ConvertType.InitialConvert)
            {
                Invoke(new Action(() =>
                    {
                        int count = files.Length;
                        // count goes in as the input count. The native call may change it, and the
                        // updated value sizes the target list read next.
                        convertSuccess = MiraTia.API.WXFLibApi.ExecutePostTransforms(Handle, files, ref count, tuc, IsCancelled, IntPtr.Zero);

                        files = MiraTia.API.WXFLibApi.GetTargetFile(count).ToArray();
                    }));
            }

            else if(convertType == ConvertType.PostConvert)
            {
                int count = files.Length;
                // Unlike the other native calls, this runs directly on the worker thread, and
                // files is not replaced.
                convertSuccess = MiraTia.API.WXFLibApi.ExecutePostTransforms(Handle, files, ref count, tuc, IsCancelled, IntPtr.Zero);
                // Returns before the completion report, so the marquee label never shows the
                // completion text.
                return;
            }
            else if(convertType == ConvertType.FinalConvert)
            {
                Invoke(new Action(() =>
                    {
                        convertSuccess = MiraTia.API.WXFLibApi.ExecuteFinalTransforms(Handle, files, files.Length, tuc, IsCancelled, IntPtr.Zero);
                        // files.Length on the right is read before the assignment, so it is the
                        // input count. With 3 inputs, GetTargetFile(3) is asked for 3 targets.
                        files = MiraTia.API.WXFLibApi.GetTargetFile(files.Length).ToArray();
                    }));
            }
            else
            {
                // cache localized information to avoid invoking in non-UI thread.
                string conversionFile = this.labelConversionFile.Text;
                // Cancellation is checked only between files. A file already handed to the native
                // call finishes first, unless the call stops itself through IsCancelled.
                for (int i = 0; i < files.Length; ++i)
                {
                    // check whether "cancel" button is clicked
                    if (backgroundWorkerFileConverter.CancellationPending)
                    {
                        break;
                    }
                    
                    // The first argument is the file index, used as the bar value against Maximum,
                    // not a percentage.
                    backgroundWorkerFileConverter.ReportProgress(i, conversionFile + Path.GetFileName(files[i]));
                    // The target is set before ExecuteTransforms and read back after it, so these
                    // three calls must stay in this order.
                    MiraTia.API.WXFLibApi.SetProviderTarget(files[i]);
                    
                    // A new temporary directory per file, disposed once that file's transform has
                    // finished.
                    using (TempDirectory tempDir = new TempDirectory(true))
                    {
						// Only the call for the last file passes true. Every earlier file passes
						// false.
						if (i == files.Length - 1)
						{
							convertSuccess = MiraTia.API.WXFLibApi.ExecuteTransforms(true, Handle, tempDir.Folder, 1, tuc, IsCancelled, IntPtr.Zero);
						}
						else
						{
							convertSuccess = MiraTia.API.WXFLibApi.ExecuteTransforms(false, Handle, tempDir.Folder, 1, tuc, IsCancelled, IntPtr.Zero);
						}
                    }

                    // On failure the loop stops. This entry and all later ones keep their original
                    // paths.
                    if (!convertSuccess)
                    {
                        break;
                    }

                    files[i] = MiraTia.API.WXFLibApi.GetProviderTarget();
                }
                // A cancel during the last file still counts as failure, even if that transform
                // succeeded.
                if (backgroundWorkerFileConverter.CancellationPending)
                {
                    convertSuccess = false;
                }

                if (convertSuccess)
                {
                    // Drives the bar to Maximum and shows the completion text. This is reached
                    // only on success.
                    backgroundWorkerFileConverter.ReportProgress(progressBarConversion.Maximum, Resource.PROGRESSBAR_COMPLETE);
                }
            }
        }

        /// <summary>
        /// Called when convert files complete.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Completed event arguments.</param>
        private void fileConverter_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Setting DialogResult on the modal form closes it. OnFormClosing lets the close
            // through because the worker is no longer busy here.
            if (!convertSuccess)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Called when convert progress in background changed.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Progress event arguments.</param>
        private void fileConverter_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Value must stay within Minimum and Maximum. Every report passes an index or Maximum
            // and a string, so UserState is never null.
            this.progressBarConversion.Value = e.ProgressPercentage;
            this.labelConversionFile.Text = e.UserState.ToString();
        }
        
        /// <summary>
        /// Called when the dialog closing. Because conversion may not be completed, this method
        /// tell the background worker to cancel at once and cancel the close if necessary.
        /// </summary>
        /// <param name="e">Close event argument.</param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The Cancel button and the window close both land here. While the worker runs, the
            // close is refused and cancellation is requested. The form closes later, when
            // RunWorkerCompleted sets DialogResult.
            if (this.backgroundWorkerFileConverter.IsBusy)
            {
                this.backgroundWorkerFileConverter.CancelAsync();
                this.labelConversionFile.Text = Resource.PROGRESSBAR_CANCEL;
                e.Cancel = true;
            }
            else
            {
                base.OnFormClosing(e);
            }
        }

        /// <summary>
        /// Called when the dialog is about to show.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Started after base.OnLoad, so the window handle exists before the worker uses Handle
            // or Invoke.
            this.backgroundWorkerFileConverter.RunWorkerAsync();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed otherwise false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConversionProgressBar));
            this.progressBarConversion = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelConversionFile = new System.Windows.Forms.Label();
            this.backgroundWorkerFileConverter = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // progressBarConversion
            // 
            resources.ApplyResources(this.progressBarConversion, "progressBarConversion");
            this.progressBarConversion.Name = "progressBarConversion";
            this.progressBarConversion.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // labelConversionFile
            // 
            this.labelConversionFile.AutoEllipsis = true;
            resources.ApplyResources(this.labelConversionFile, "labelConversionFile");
            this.labelConversionFile.Name = "labelConversionFile";
            // 
            // backgroundWorkerFileConverter
            // 
            this.backgroundWorkerFileConverter.WorkerReportsProgress = true;
            this.backgroundWorkerFileConverter.WorkerSupportsCancellation = true;
            this.backgroundWorkerFileConverter.DoWork += new System.ComponentModel.DoWorkEventHandler(this.fileConverter_DoWork);
            this.backgroundWorkerFileConverter.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.fileConverter_ProgressChanged);
            this.backgroundWorkerFileConverter.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.fileConverter_RunWorkerCompleted);
            // 
            // ConversionProgressBar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelConversionFile);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.progressBarConversion);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConversionProgressBar";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
