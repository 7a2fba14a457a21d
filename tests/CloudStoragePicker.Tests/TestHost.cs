using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CloudPickerHostExample;
using CloudStoragePicker;
using CloudStorageService;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// Starts the host example on a registry root of its own, and puts the browser stand-in where
    /// the pickers look for the user's browser (xdg-open on the PATH).
    /// </summary>
    static class TestHost
    {
        static bool _started;

        /// <summary>
        /// Waits for the sign-in dialog of the given type, fills it in and presses its OK button;
        /// returns the dialog's error text once the try ended ("" when the dialog closed).
        /// </summary>
        public static string SubmitDialog(string formType, string okButton, Action<Form> fill)
        {
            Form form = null;
            for (int i = 0; i < 900 && form == null; i++)
            {
                form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == formType && f.IsHandleCreated && f.Visible);
                if (form == null) Thread.Sleep(100);
            }
            Assert.NotNull(form);
            form.Invoke((Action)(() =>
            {
                fill(form);
                ((Button)form.Controls[okButton]).PerformClick();
            }));
            for (int i = 0; i < 900; i++)
            {
                Thread.Sleep(100);
                if (form.IsDisposed || !form.Visible)
                    return string.Empty;
                string error = (string)form.Invoke((Func<string>)(() => form.Controls[okButton].Enabled ? form.Controls["labelErrorMessage"].Text : string.Empty));
                if (error.Length > 0)
                    return error;
            }
            throw new TimeoutException();
        }

        /// <summary>
        /// Fills the FTP and SFTP pickers' login form and presses OK (seen gets the form as it was
        /// offered); returns the form's error text once the try ended ("" when the form closed).
        /// </summary>
        public static string EnterFtpLogin(string site, string user, string password, int port, Action<Form> seen = null)
        {
            return SubmitDialog("FTPLoginForm", "buttonOK", form =>
            {
                seen?.Invoke(form);
                form.Controls["textBoxSite"].Text = site;
                form.Controls["textBoxUserName"].Text = user;
                form.Controls["textBoxPassword"].Text = password;
                form.Controls["textBoxPort"].Text = port.ToString();
                form.Controls["labelErrorMessage"].Text = string.Empty;
            });
        }

        public static void Start()
        {
            if (_started)
                return;
            _started = true;
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\CloudPickerHostExampleTests", false);
            Host.Start(Registry.CurrentUser.CreateSubKey(@"Software\CloudPickerHostExampleTests\Auth"));

            var dir = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "browser")).FullName;
            var script = Path.Combine(dir, "xdg-open");
            // The host example as built, beside its libraries (not the runner's shadow copy).
            File.WriteAllText(script, "#!/bin/sh\nexec mono \"" + new Uri(typeof(Host).Assembly.CodeBase).LocalPath + "\" browse \"$1\"\n");
            Environment.SetEnvironmentVariable("PATH", dir + ":" + Environment.GetEnvironmentVariable("PATH"));
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
        }

        /// <summary>
        /// Sends two local files into the folder the panes' way (PickerManager.Upload), checks that
        /// the folder's listing gives them back byte for byte and returns them.
        /// </summary>
        public static ICloudEntry[] PaneUpload(Picker picker, ICloudFolder folder)
        {
            var data = new[] { System.Text.Encoding.UTF8.GetBytes("pane upload"), new byte[70000] };
            new Random(3).NextBytes(data[1]);
            var names = new[] { "p" + Guid.NewGuid().ToString("N") + "-pane.txt", "q" + Guid.NewGuid().ToString("N") + "-pane.bin" };
            var list = new UploadList(picker);
            for (int i = 0; i < 2; i++)
            {
                string path = Path.GetTempFileName();
                File.WriteAllBytes(path, data[i]);
                list.Add(path, names[i], folder.Id, string.Empty, folder.Name);
            }
            Assert.True(PickerManager.Instance.Upload(IntPtr.Zero, "Upload", "Cancel", PickerDownloadAndUploadFlags.FLAG_NONE, list));
            var sent = names.Select(name => Wait(folder.List()).Single(e => e.Name == name)).ToArray();
            Assert.Equal(data, sent.Select(Read));
            return sent;
        }

        public static byte[] Read(ICloudEntry entry)
        {
            var file = (ICloudFile)entry;
            var read = new MemoryStream();
            var download = file as ICloudFileDownloadUpload;
            Wait(download != null ? download.Download(0, file.FileSize, read, CancellationToken.None, p => { })
                : ((ICloudFileReadWrite)file).ReadStream((offset, stream) => stream.CopyToAsync(read), 0, file.FileSize, CancellationToken.None));
            return read.ToArray();
        }

        public static T Wait<T>(System.Threading.Tasks.Task<T> task)
        {
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), "timed out");
            return task.Result;
        }

        public static void Wait(System.Threading.Tasks.Task task)
        {
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), "timed out");
        }
    }
}
