/*
 * Tests the updater's command-line parsing, update checks, control-file loading, version
 * comparison and check policy on a staged machine. UpdaterMachine, shared as an xUnit class
 * fixture, wipes earlier runs' registry and folders and registers an installed 64-bit product at
 * one version. It also writes dipus.xml pointing at a local HTTPS server that serves an app
 * control file and a component control file offering a newer version. The UpdaterTests constructor
 * runs before every test and resets what tests change: it empties the control-file cache, restores
 * the installed version and removes any digest file a test planted. Parallel runs are off for the
 * assembly because the registry, the cache folder and the server's request log are shared.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.Win32;
using Stubs.Dipus;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DormeTix.Tests
{
    /// <summary>
    /// The machine WzUpdater finds: the product's registry values (file-backed under Mono, in this
    /// run's folder), an install folder with dipus.xml naming the stand-in DIPUS server on
    /// 127.0.0.1, and that server with the app and component control files.
    /// </summary>
    public sealed class UpdaterMachine : IDisposable
    {
        /// <summary>
        /// The offered version is newer by its minor number (0 against 1), so a lazy check at the
        /// installed version finds an update.
        /// </summary>
        public const string InstalledVersion = "25.0.100";
        public const string OfferedVersion = "25.1.200";
        private const string ProductKey = @"SOFTWARE\QuavoTor Computing\QuavoTor\QuavoTor";
        public const string UpdateCheckKey = @"SOFTWARE\QuavoTor Computing\QuavoTor\UpdateCheck";

        public UpdaterMachine()
        {
            string run = Path.Combine(Path.GetTempPath(), "DormeTix.Tests");
            // Removes the file-backed Mono registry (MONO_REGISTRY_PATH when set, and ~/.mono) and
            // earlier install and served folders, so no values or files from an earlier run
            // remain.
            foreach (string dir in new[] { Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono"), Path.Combine(run, "install"), Path.Combine(run, "served") })
            {
                // An unset variable yields null and is skipped, as is any folder that does not
                // exist.
                if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }

            Install = Directory.CreateDirectory(Path.Combine(run, "install")).FullName;
            Served = Directory.CreateDirectory(Path.Combine(run, "served")).FullName;
            // Serves the Served folder, using the pfx beside the test binaries, which comes back
            // below as Server.Certificate.
            Server = new DipusServer(Served, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "loopback.pfx"));
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate.GetCertHashString() == Server.Certificate.GetCertHashString();

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ProductKey))
            {
                // The 64-bit flag and the installed version the checks compare against.
                key.SetValue("ExeBits", "64");
                key.SetValue("Version", InstalledVersion);
            }
            // App Paths' default value is the executable's full path, here inside Install, the
            // folder that receives dipus.xml.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\quavotor64.exe"))
                key.SetValue(null, Path.Combine(Install, "quavotor64.exe"));
            // Created empty, so the update-check values can be read and written from the first
            // test on.
            Registry.CurrentUser.CreateSubKey(UpdateCheckKey).Close();

            // The process id gives this run its own ProgramData subfolder, which DipusFolder
            // builds on and Dispose deletes.
            Parent = "DormeTixTests" + Process.GetCurrentProcess().Id;
            // apppath gives the app control file as host and path without a scheme; parent names
            // the ProgramData subfolder.
            File.WriteAllText(Path.Combine(Install, "dipus.xml"),
                "<dipus version=\"1\"><apppath>" + Server.Authority + "/dipus/QuavoTor_app.xml</apppath><parent>" + Parent + "</parent></dipus>");
            Directory.CreateDirectory(Path.Combine(Served, "dipus"));
            Directory.CreateDirectory(Path.Combine(Served, "comp"));
            // Offers OfferedVersion, asks for a check every 7 days and lists two components whose
            // files sit under compbasepath.
            File.WriteAllText(Path.Combine(Served, "dipus", "QuavoTor_app.xml"),
                "<dipus_app_ctrl version=\"1\" lang=\"en\"><version>" + OfferedVersion + "</version><updatecheckfrequency>7</updatecheckfrequency>" +
                "<compbasepath>" + Server.Authority + "/comp</compbasepath><components><sbkup url=\"Sbkup.xml\"/><quavotor url=\"QuavoTor.xml\"/></components></dipus_app_ctrl>");
            // The package url keeps %lang% as written.
            File.WriteAllText(Path.Combine(Served, "comp", "QuavoTor.xml"),
                "<dipus_comp_ctrl version=\"1\"><component>QuavoTor</component><version>" + OfferedVersion + "</version>" +
                "<packages><quavotor url=\"QuavoTor64_%lang%.msi\" options=\"uninstall,install\"/></packages></dipus_comp_ctrl>");
        }

        public string Install { get; }

        public string Served { get; }

        public string Parent { get; }

        public DipusServer Server { get; }

        /// <summary>%ProgramData%\&lt;parent&gt;\DIPUS, where the updater keeps the control files.</summary>
        public string DipusFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Parent, "DIPUS");

        /// <summary>
        /// Runs before each test, so every check starts with no cached control files.
        /// </summary>
        public void ClearDipusFolder()
        {
            if (Directory.Exists(DipusFolder))
                Directory.Delete(DipusFolder, true);
        }

        /// <summary>
        /// Sets the Version value that the checks compare with the offered version.
        /// </summary>
        public void SetInstalledVersion(string version)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ProductKey))
                key.SetValue("Version", version);
        }

        public void Dispose()
        {
            // Stops the server before its folders go.
            Server.Dispose();
            // The parent of DIPUS is this run's own folder, so the whole tree is removed.
            string parentFolder = Path.GetDirectoryName(DipusFolder);
            if (Directory.Exists(parentFolder))
                Directory.Delete(parentFolder, true);
        }
    }

    public class UpdaterTests : IClassFixture<UpdaterMachine>
    {
        private readonly UpdaterMachine _machine;

        /// <summary>
        /// xUnit builds a new instance for each test, so these resets run before every test.
        /// </summary>
        public UpdaterTests(UpdaterMachine machine)
        {
            _machine = machine;
            _machine.ClearDipusFolder();
            _machine.SetInstalledVersion(UpdaterMachine.InstalledVersion);
            // A digest file planted by the rejection test would otherwise be served to later
            // tests' checks.
            string forgedDigest = Path.Combine(_machine.Served, "dipus", "QuavoTor_app.xml.sha256");
            if (File.Exists(forgedDigest))
                File.Delete(forgedDigest);
        }

        [Fact]
        public void CommandLine_SelectsTheJob()
        {
            var check = new ProcessCommand();
            // /onlycheck with /shownoupdate checks without updating and prompts even when no
            // update is found.
            Assert.True(check.ProcessCommandLine(new[] { "/onlycheck", "/shownoupdate" }));
            Assert.True(check.OnlyCheck && check.PromptUserIfNoUpdate && !check.Update);

            var lazy = new ProcessCommand();
            Assert.True(lazy.ProcessCommandLine(new[] { "/onlychecklazy" }));
            // The lazy flag is separate from OnlyCheck.
            Assert.True(lazy.OnlyCheckLazy && !lazy.OnlyCheck);

            var update = new ProcessCommand();
            Assert.True(update.ProcessCommandLine(new[] { "/update" }));
            Assert.True(update.Update && !update.ScheduleTask);

            var schedule = new ProcessCommand();
            Assert.True(schedule.ProcessCommandLine(new[] { "/schedule" }));
            Assert.True(schedule.ScheduleTask && !schedule.Update);

            // Without one of the four jobs the updater does nothing.
            Assert.False(new ProcessCommand().ProcessCommandLine(new[] { "/shownoupdate" }));
        }

        [Fact]
        public void Check_DownloadsTheAppControlFileFromTheServerInDipusXmlAndVerifiesIt()
        {
            string error = string.Empty;
            // Failures come back through error and the bool result rather than as exceptions.
            bool done = new ProcessCommand().DoCheckForUpdate(ref error);

            // The app control file is fetched first, then the .sha256 digest beside it.
            Assert.Equal(new[] { "/dipus/QuavoTor_app.xml", "/dipus/QuavoTor_app.xml.sha256" }, _machine.Server.Requests.Take(2));
            // The verified copy in the cache folder has the same text as the served file.
            Assert.Equal(File.ReadAllText(Path.Combine(_machine.Served, "dipus", "QuavoTor_app.xml")), File.ReadAllText(Path.Combine(_machine.DipusFolder, "QuavoTor_app.xml")));
            // Mono has no file ACLs: the check then stops where it grants BUILTIN\Users access to
            // the verified file (the message names it and carries the HRESULT); on Windows it goes on.
            Assert.True(done || error.Contains("HRESULT") && error.Contains(Path.Combine(_machine.DipusFolder, "QuavoTor_app.xml")), error);
            // A file the server lacks is reported by the control file's name.
            Assert.Contains("Application.Control.xml", HttpUtil.DownloadFile("https://" + _machine.Server.Authority + "/dipus/missing.xml", Path.Combine(_machine.DipusFolder, "missing.xml")));
        }

        [Fact]
        public void Check_RejectsAControlFileWhoseDigestDiffersAndTheLazyCheckFetchesItAgain()
        {
            // A digest in sha256sum form (64 hex characters, two spaces, the file name) that does
            // not match the served file.
            File.WriteAllText(Path.Combine(_machine.Served, "dipus", "QuavoTor_app.xml.sha256"), new string('0', 64) + "  QuavoTor_app.xml\n");

            string error = string.Empty;
            Assert.False(new ProcessCommand().DoCheckForUpdate(ref error));
            // The file came and its digest was fetched; the check ends there, before the ACL step.
            Assert.Equal(new[] { "/dipus/QuavoTor_app.xml", "/dipus/QuavoTor_app.xml.sha256" }, _machine.Server.Requests.Skip(_machine.Server.Requests.Count - 2));
            // The message names the rejected file.
            Assert.Contains(Path.Combine(_machine.DipusFolder, "QuavoTor_app.xml"), error);
            // No HRESULT shows that the failure came from the digest and not from the later ACL
            // step.
            Assert.DoesNotContain("HRESULT", error);

            // The rejected file is not kept: the lazy check fetches and checks it again, and rejects it.
            var lazy = new ProcessCommand();
            // The cache holds no accepted control file, so the lazy check downloads the pair
            // again.
            Assert.False(lazy.DoCheckForUpdateLazy(ref error));
            Assert.False(lazy.HasUpdate);
            Assert.Equal(new[] { "/dipus/QuavoTor_app.xml", "/dipus/QuavoTor_app.xml.sha256" }, _machine.Server.Requests.Skip(_machine.Server.Requests.Count - 2));
        }

        [Fact]
        public void LazyCheck_ComparesTheInstalledVersionWithTheCachedControlFiles()
        {
            // Puts the served control files straight into the cache, so they are fresh and the
            // lazy checks need no download.
            Directory.CreateDirectory(_machine.DipusFolder);
            File.Copy(Path.Combine(_machine.Served, "dipus", "QuavoTor_app.xml"), Path.Combine(_machine.DipusFolder, "QuavoTor_app.xml"));
            File.Copy(Path.Combine(_machine.Served, "comp", "QuavoTor.xml"), Path.Combine(_machine.DipusFolder, "QuavoTor.xml"));
            // Compared at the end to show that no further request reached the server.
            int requestsBefore = _machine.Server.Requests.Count;

            var older = new ProcessCommand();
            string error = string.Empty;
            // 25.0.100 installed against 25.1.200 offered: minor 0 is below 1, so an update is
            // found.
            Assert.True(older.DoCheckForUpdateLazy(ref error), error);
            Assert.True(older.HasUpdate);
            // The lazy check records the offered version under LastUpdateVer.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(UpdaterMachine.UpdateCheckKey))
                Assert.Equal(UpdaterMachine.OfferedVersion, key.GetValue("LastUpdateVer"));

            _machine.SetInstalledVersion(UpdaterMachine.OfferedVersion);
            var same = new ProcessCommand();
            Assert.True(same.DoCheckForUpdateLazy(ref error), error);
            // Equal versions: no update.
            Assert.False(same.HasUpdate);

            // Minor 10 is above 1 as numbers, so the installed version is newer and nothing is
            // offered.
            _machine.SetInstalledVersion("25.10.0");
            var newer = new ProcessCommand();
            Assert.True(newer.DoCheckForUpdateLazy(ref error), error);
            Assert.False(newer.HasUpdate);

            // Control files younger than updatecheckfrequency days are not fetched again.
            Assert.Equal(requestsBefore, _machine.Server.Requests.Count);
        }

        [Fact]
        public void ControlFiles_WithCommentsAmongTheirEntriesLoad()
        {
            Directory.CreateDirectory(_machine.DipusFolder);
            string appXml = Path.Combine(_machine.DipusFolder, "QuavoTor_app.xml");
            // An XML comment sits among the component entries and must not stop the file from
            // loading.
            File.WriteAllText(appXml,
                "<dipus_app_ctrl version=\"1\"><version>" + UpdaterMachine.OfferedVersion + "</version><components><!-- the product --><quavotor url=\"QuavoTor.xml\"/></components></dipus_app_ctrl>");
            AppInfo appInfo = new AppInfo();
            Assert.True(XmlUtil.LoadAppXml(appXml, ref appInfo));
            // The entry is found by its ComponentID and keeps its url as written.
            Assert.Equal("QuavoTor.xml", appInfo.components.Single(c => c.id == ComponentID.DormeTix).url);

            string compXml = Path.Combine(_machine.DipusFolder, "QuavoTor.xml");
            File.WriteAllText(compXml,
                "<dipus_comp_ctrl version=\"1\"><component>QuavoTor</component><version>" + UpdaterMachine.OfferedVersion + "</version>" +
                "<packages><!-- one msi --><quavotor url=\"QuavoTor64_%lang%.msi\" options=\"uninstall,install\"/></packages></dipus_comp_ctrl>");
            ComponentInfo componentInfo = new ComponentInfo();
            Assert.True(XmlUtil.LoadXml(compXml, ref componentInfo));
            // Single: the comment is not counted as a package.
            Assert.Equal("QuavoTor64_%lang%.msi", componentInfo.packages.Single().url);
        }

        [Fact]
        public void VersionComparison_GoesByMajorMinorBuildAsNumbers()
        {
            // Build numbers count only when major and minor tie: 25.0.100 is older than 25.1.2
            // because 0 < 1.
            Assert.Equal(-1, FileUtil.CompareFullVersion("25.0.100", "25.1.2"));
            // Parts compare as numbers: 10 > 9.
            Assert.Equal(1, FileUtil.CompareFullVersion("25.10.0", "25.9.900"));
            // A missing part counts as 0.
            Assert.Equal(0, FileUtil.CompareFullVersion("25.1", "25.1.0"));
            // An empty version sorts below any real one.
            Assert.Equal(-1, FileUtil.CompareFullVersion(string.Empty, "1.0.0"));
        }

        [Fact]
        public void Policy_NoUpdateCheckingAndTheSnoozeSkipTheCheck()
        {
            // The policy values are strings, with "1" turning the policy on.
            SetUpdateCheckValue("NoUpdateChecking", "1");
            Assert.True(RegeditUtil.GetNoUpdateChecking());
            SetUpdateCheckValue("NoUpdateChecking", "0");
            Assert.False(RegeditUtil.GetNoUpdateChecking());

            // The lazy check is skipped while the "update available" banner is snoozed: for a day,
            // or until QuavoTor has been used once more.
            SetUpdateCheckValue("LastSnoozeInfo", DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + ":0");
            // A snooze stamped today, in MM/dd/yyyy under the invariant culture with a ":0"
            // suffix, has not expired.
            Assert.False(RegeditUtil.NoSnoozeOrSnoozeExpired());
            SetUpdateCheckValue("LastSnoozeInfo", DateTime.Now.AddDays(-2).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + ":0");
            // Stamped two days back, the one-day snooze is over.
            Assert.True(RegeditUtil.NoSnoozeOrSnoozeExpired());
        }

        private static void SetUpdateCheckValue(string name, string value)
        {
            // CreateSubKey opens the key when it exists and creates it otherwise.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(UpdaterMachine.UpdateCheckKey))
                key.SetValue(name, value);
        }
    }
}
