/*
 * Runs the MiraTia dialogs with the user's answers read from a file. UserEnters writes key=value
 * lines to input.txt in a per-test temp folder and names that file in MIRATIA_DIALOG_INPUT; each
 * test then calls a Show method and checks its result and its ref and out arguments. The cases
 * cover ManualZipDialog, SaveZipDialog and its local and cloud picker, SelectLargeFileDialog and
 * SelectPDFsFileDialog, including cancel, a null folder, a missing file and files that are not
 * PDFs. The variable is process-wide, which is why tests do not run in parallel, and Dispose
 * clears it before deleting the folder.
 */
using System;
using System.IO;
using MiraTia.API;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiraTia.Tests
{
    /// <summary>
    /// The dialogs run against the native stand-in (stubs/010_MiraTia/libapi.c), which reads what
    /// the user enters from the file named by MIRATIA_DIALOG_INPUT.
    /// </summary>
    public class DialogTests : IDisposable
    {
        /// <summary>
        /// GetRandomFileName gives each test instance its own folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public DialogTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Cleared so that no later test sees this test's input path.
            Environment.SetEnvironmentVariable("MIRATIA_DIALOG_INPUT", null);
            Directory.Delete(dir, true);
        }

        private void UserEnters(params string[] lines)
        {
            string input = Path.Combine(dir, "input.txt");
            // The file is rewritten on each call, so a second UserEnters in a test replaces the
            // first answers.
            File.WriteAllLines(input, lines);
            Environment.SetEnvironmentVariable("MIRATIA_DIALOG_INPUT", input);
        }

        private string NewFile(string name)
        {
            string path = Path.Combine(dir, name);
            // Each file holds its own name, so it exists and is not empty.
            File.WriteAllText(path, name);
            return path;
        }

        [Fact]
        public void ManualZipDialog_ReturnsZipPasswordFolderFilesAndOptions()
        {
            // encryption=0, namefromdate=1 and compression=-1 turn the passed true, false and
            // DEFLATE into false, true and BEST.
            UserEnters("zip=out.zip", "password=secret", "file=a.txt", "file=b.txt",
                       "encryption=0", "namefromdate=1", "compression=-1");
            string path = dir;
            bool encryption = true, nameFromDate = false;
            Compression compression = Compression.DEFLATE;

            Assert.True(ManualZipDialog.Show(IntPtr.Zero, ref path, ".zip", out string zip, out string password, out string[] files,
                                             ref encryption, ref nameFromDate, ref compression));

            // The zip name and each file name come back joined to the dialog's folder, while path
            // keeps dir.
            Assert.Equal(Path.Combine(dir, "out.zip"), zip);
            Assert.Equal("secret", password);
            Assert.Equal(dir, path);
            Assert.Equal(new[] { Path.Combine(dir, "a.txt"), Path.Combine(dir, "b.txt") }, files);
            Assert.False(encryption);
            Assert.True(nameFromDate);
            Assert.Equal(Compression.BEST, compression);
        }

        [Fact]
        public void ManualZipDialog_Cancel_KeepsPathAndGivesNothing()
        {
            UserEnters("action=cancel");
            string path = dir;
            bool encryption = true, nameFromDate = false;
            Compression compression = Compression.DEFLATE;

            Assert.False(ManualZipDialog.Show(IntPtr.Zero, ref path, ".zip", out string zip, out string password, out string[] files,
                                              ref encryption, ref nameFromDate, ref compression));
            Assert.Equal(dir, path);
            Assert.Null(zip);
            Assert.Null(files);
            Assert.True(encryption);
        }

        [Fact]
        public void SaveZipDialog_SplitsChosenPathAndReturnsPasswordAndOptions()
        {
            string other = Directory.CreateDirectory(Path.Combine(dir, "other")).FullName;
            // The chosen folder replaces dir and the name replaces doc.zip; encryption=2 is read
            // back as CRYPT_AES128.
            UserEnters("folder=" + other, "name=report.zip", "password=pw", "encryption=2", "compression=-1");
            string folder = dir, file = "doc.zip";
            Compression compression = Compression.DEFLATE;
            Encryption encryption = Encryption.CRYPT_NONE;
            ConversionFlag flag = ConversionFlag.NONE;

            Assert.True(SaveZipDialog.Show(IntPtr.Zero, ref folder, ref file, out string password, ref compression, ref encryption, ref flag));

            Assert.Equal(other, folder);
            Assert.Equal("report.zip", file);
            Assert.Equal("pw", password);
            Assert.Equal(Encryption.CRYPT_AES128, encryption);
            Assert.Equal(Compression.BEST, compression);
        }

        [Fact]
        public void SaveZipDialog_ConversionWithoutOptions_IsDropped()
        {
            // The dialog asks the caller's check whether the PDF conversion's options are set; no
            // provider is installed, so the check says no and the conversion comes back unchosen.
            UserEnters("conversion=1");
            string folder = dir, file = "doc.zip";
            Compression compression = Compression.DEFLATE;
            Encryption encryption = Encryption.CRYPT_NONE;
            ConversionFlag flag = ConversionFlag.NONE;

            Assert.True(SaveZipDialog.Show(IntPtr.Zero, ref folder, ref file, out string password, ref compression, ref encryption, ref flag));

            // The input names no folder or file, so both keep what was passed in.
            Assert.Equal(ConversionFlag.NONE, flag);
            Assert.Equal(dir, folder);
            Assert.Equal("doc.zip", file);
        }

        [Fact]
        public void SaveZipDialog_NoFolder_IsRefused()
        {
            UserEnters("name=report.zip");
            // A null folder makes both Show and ShowLocalAndCloudPicker throw
            // ArgumentNullException.
            string folder = null, file = "doc.zip";
            Compression compression = Compression.DEFLATE;
            Encryption encryption = Encryption.CRYPT_NONE;
            ConversionFlag flag = ConversionFlag.NONE;

            Assert.Throws<ArgumentNullException>(() =>
                SaveZipDialog.Show(IntPtr.Zero, ref folder, ref file, out string password, ref compression, ref encryption, ref flag));
            WzCloudItem4 item = new WzCloudItem4();
            string values = null;
            Assert.Throws<ArgumentNullException>(() =>
                SaveZipDialog.ShowLocalAndCloudPicker(IntPtr.Zero, ref folder, ref file, "", ref values, ref item, "Save", "*.zip"));
        }

        [Fact]
        public void SaveZipDialog_Cancel_KeepsFolderAndFile()
        {
            UserEnters("action=cancel");
            string folder = dir, file = "doc.zip";
            Compression compression = Compression.DEFLATE;
            Encryption encryption = Encryption.CRYPT_NONE;
            ConversionFlag flag = ConversionFlag.NONE;

            Assert.False(SaveZipDialog.Show(IntPtr.Zero, ref folder, ref file, out string password, ref compression, ref encryption, ref flag));
            Assert.Equal(dir, folder);
            Assert.Equal("doc.zip", file);
            // password is an out argument, and on cancel it comes back null.
            Assert.Null(password);
        }

        [Fact]
        public void LocalAndCloudPicker_ReturnsFolderFileAndExtensionValues()
        {
            string other = Directory.CreateDirectory(Path.Combine(dir, "other")).FullName;
            // Everything after controls= becomes the extension values and replaces old.
            UserEnters("folder=" + other, "name=mail.zip", "controls=encrypt=1");
            string folder = dir, file = "doc.zip", values = "old";
            WzCloudItem4 item = new WzCloudItem4();
            WXFLibApi.Init("Tests");

            Assert.True(SaveZipDialog.ShowLocalAndCloudPicker(IntPtr.Zero, ref folder, ref file, "<ext/>", ref values, ref item, "Save", "*.zip"));

            Assert.Equal(other, folder);
            Assert.Equal("mail.zip", file);
            Assert.Equal("encrypt=1", values);
            // The item's path is the chosen folder joined with the chosen name.
            Assert.Equal(Path.Combine(other, "mail.zip"), item.path);
        }

        [Fact]
        public void SelectLargeFileDialog_ReturnsTheChosenExistingFile()
        {
            string big = NewFile("big.bin");
            // missing.bin has no file in dir, so it is left out of the result.
            UserEnters("file=big.bin", "file=missing.bin");

            Assert.True(SelectLargeFileDialog.Show(IntPtr.Zero, dir, out string[] files));
            Assert.Equal(new[] { big }, files);

            UserEnters("action=cancel");
            // Reusing files shows that cancel sets the out array to null.
            Assert.False(SelectLargeFileDialog.Show(IntPtr.Zero, dir, out files));
            Assert.Null(files);
        }

        [Fact]
        public void SelectPDFsFileDialog_ReturnsOnlyThePDFsChosen()
        {
            string a = NewFile("a.pdf"), c = NewFile("c.PDF");
            NewFile("b.txt");
            // b.txt is chosen but dropped; the extension check ignores case, so c.PDF stays.
            UserEnters("file=a.pdf", "file=b.txt", "file=c.PDF");

            Assert.True(SelectPDFsFileDialog.Show(IntPtr.Zero, dir, out string[] files));
            Assert.Equal(new[] { a, c }, files);
        }
    }
}
