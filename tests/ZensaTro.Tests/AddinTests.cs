/*
 * Runs the add-in the way the host would, through the in-process WordApplication type, and checks
 * the CommandResult from Program.RunCommand. The outside state is set per test: a win32_version
 * value under the WinIni registry key, the paid flag through the native StandInSetPaid export, and
 * dialog answers from a file named by MIRATIA_DIALOG_INPUT. The constructor sets a supported
 * version and paid. Dispose undoes all of it, and removes the temporary folder. This registry key,
 * environment variable and native flag are shared by the whole process and user, which is why the
 * assembly turns off test parallelization.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using Extensibility;
using Microsoft.Win32;
using OfficeHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZensaTro.Tests
{
    /// <summary>
    /// The add-in as Office loads it, through the host example (stubs/015_ZensaTro/OfficeHost).
    /// </summary>
    public class AddinTests : IDisposable
    {
        private const string WinIni = @"Software\QuavoTor Computing\QuavoTor\WinIni";
        /// <summary>
        /// Each test instance gets its own random folder for documents, input and zips.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly WordApplication word = new WordApplication();

        public AddinTests()
        {
            Directory.CreateDirectory(dir);
            // These defaults let each test start from a supported, paid state and change only what
            // it checks.
            InstalledVersion("a-20.1");
            StandInSetPaid(true);
        }

        public void Dispose()
        {
            StandInSetPaid(false);
            Environment.SetEnvironmentVariable("MIRATIA_DIALOG_INPUT", null);
            // Passing false means there is no exception if the key is already gone.
            Registry.CurrentUser.DeleteSubKeyTree(WinIni, false);
            Directory.Delete(dir, true);
        }

        // The libapi stand-in answers unpaid unless a test says otherwise.
        [DllImport("libapi64.dll")]
        private static extern void StandInSetPaid(bool paid);

        private static void InstalledVersion(string version)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(WinIni))
            {
                // Null removes the value, so the theory can check an installation with no version
                // recorded.
                if (version == null)
                    key.DeleteValue("win32_version", false);
                else
                    key.SetValue("win32_version", version);
            }
        }

        private void UserEnters(params string[] lines)
        {
            string input = Path.Combine(dir, "input.txt");
            // Each call overwrites the same input file, so a later call fully replaces the earlier
            // answers. The lines are key=value pairs.
            File.WriteAllLines(input, lines);
            Environment.SetEnvironmentVariable("MIRATIA_DIALOG_INPUT", input);
        }

        private WordApplication.Document OpenDocument(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return word.Open(path);
        }

        private static string[] ZipEntry(string zip, out string text)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                // Only the first entry's text is read, but the names of all entries are returned,
                // so the callers can also check that there is just one.
                using (StreamReader reader = new StreamReader(archive.Entries[0].Open()))
                    text = reader.ReadToEnd();
                return archive.Entries.Select(e => e.Name).ToArray();
            }
        }

        /// <summary>
        /// The accepted a-15.0 and a-30.9 sit next to the rejected a-14.2 and a-31.0. A version
        /// without the "a-" prefix and a missing value must also be rejected.
        /// </summary>
        [Theory]
        [InlineData("a-15.0", true)]
        [InlineData("a-30.9", true)]
        [InlineData("a-14.2", false)]
        [InlineData("a-31.0", false)]
        [InlineData("15.0", false)]
        [InlineData(null, false)]
        public void Addin_StartsOnlyBesideASupportedVersion(string version, bool starts)
        {
            InstalledVersion(version);
            OpenDocument("a.docx", "text");
            Connect addin = new Connect();
            Array custom = new object[0];

            // A Startup connection with an empty custom array, passed by ref, just as the host
            // would pass it.
            addin.OnConnection(word.Application, ext_ConnectMode.ext_cm_Startup, null, ref custom);

            // The add-in counts as started only when it returns ribbon markup for a Word document.
            Assert.Equal(starts, addin.GetCustomUI("Microsoft.Word.Document") != null);
            addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }

        [Fact]
        public void Zip_ZipsACopyOfTheSavedDocumentUnderTheChosenName()
        {
            WordApplication.Document doc = OpenDocument("report.docx", "saved text");
            // No folder is given, so the zip is expected next to the document, in the same temp
            // folder.
            UserEnters("name=chosen.zip");

            Assert.Equal(CommandResult.Done, Program.RunCommand(word, "zip"));

            string[] entries = ZipEntry(Path.Combine(dir, "chosen.zip"), out string text);
            // The entry is named after the open document, not after the chosen zip name.
            Assert.Equal(new[] { "report.docx" }, entries);
            Assert.Equal("saved text", text);
            // The hidden copy is closed again and the open document keeps its name.
            Assert.Equal(new[] { doc }, word.Documents);
            Assert.Equal(Path.Combine(dir, "report.docx"), doc.FullName);
        }

        [Fact]
        public void SaveAndZip_SavesThroughSaveAsThenZipsTheSavedFile()
        {
            WordApplication.Document doc = OpenDocument("draft.docx", "old");
            doc.Text = "edited";
            // Marking the document unsaved makes save-and-zip go through Save As before zipping.
            doc.Saved = false;
            // SaveAsChoice is the path the Save As dialog returns.
            word.SaveAsChoice = Path.Combine(dir, "final.docx");
            UserEnters("password=");

            Assert.Equal(CommandResult.Done, Program.RunCommand(word, "save-and-zip"));

            Assert.Equal(word.SaveAsChoice, doc.FullName);
            Assert.Equal("edited", File.ReadAllText(word.SaveAsChoice));
            // The zip name comes from the newly saved file name, final, not from the draft.
            string[] entries = ZipEntry(Path.Combine(dir, "final.zip"), out string text);
            Assert.Equal(new[] { "final.docx" }, entries);
            Assert.Equal("edited", text);
        }

        [Fact]
        public void SaveAndZip_CanceledSaveAs_ZipsNothing()
        {
            OpenDocument("draft.docx", "old");
            // A null Save As choice means the dialog was canceled, so the command stops before it
            // zips anything.
            word.SaveAsChoice = null;
            UserEnters("name=draft.zip");

            Assert.Equal(CommandResult.Canceled, Program.RunCommand(word, "save-and-zip"));
            Assert.False(File.Exists(Path.Combine(dir, "draft.zip")));
        }

        [Fact]
        public void Commands_Unregistered_AreRefusedByTheNagBeforeAnyDialog()
        {
            // This overrides the paid state from the constructor for this test only, and Dispose
            // resets it.
            StandInSetPaid(false);
            WordApplication.Document doc = OpenDocument("draft.docx", "old");
            doc.Saved = false;
            word.SaveAsChoice = Path.Combine(dir, "final.docx");
            UserEnters("name=chosen.zip");

            Assert.Equal(CommandResult.Refused, Program.RunCommand(word, "zip"));
            Assert.Equal(CommandResult.Refused, Program.RunCommand(word, "save-and-zip"));

            // The missing Save As file and the absence of any zip show that the refusal comes
            // before any dialog or save.
            Assert.False(File.Exists(word.SaveAsChoice));
            Assert.Empty(Directory.GetFiles(dir, "*.zip"));
        }

        [Fact]
        public void Zip_FailedZipIsToldApartFromACanceledDialog()
        {
            OpenDocument("report.docx", "saved text");
            // The folder does not exist, so the zip cannot be written and the result must be
            // Failed, not Canceled.
            UserEnters("folder=" + Path.Combine(dir, "no such folder"), "name=chosen.zip");
            Assert.Equal(CommandResult.Failed, Program.RunCommand(word, "zip"));

            // This replaces the earlier input, so only the cancel action is read.
            UserEnters("action=cancel");
            Assert.Equal(CommandResult.Canceled, Program.RunCommand(word, "zip"));
        }
    }
}
