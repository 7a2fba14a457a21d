/*
 * Tests the update stub's helpers on a prepared machine. StubMachine, shared by every test through
 * IClassFixture, first wipes the folders and file-backed registry left by an earlier run. It then
 * writes registry values and an install folder whose dipus.xml points at a DipusServer serving the
 * app and component control files. The tests cover command-line filtering and /clean, loading
 * control files that contain comments, the DisableDIPUS policy, and the update check's steps in
 * order: app file download, component file download, version comparison and package address. The
 * assembly disables parallel runs because the tests share registry values, CommonUtil's static
 * flags and ServicePointManager's process-wide certificate callback.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.Win32;
using Stubs.Dipus;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SbkupStub.Tests
{
    /// <summary>
    /// The machine Sbkup64.exe finds: QuavoTor's registry values (file-backed under Mono, in this
    /// run's folder), an install folder with dipus.xml naming the stand-in DIPUS server on
    /// 127.0.0.1, and that server with the app and Sbkup component control files.
    /// </summary>
    public sealed class StubMachine : IDisposable
    {
        /// <summary>
        /// Read under LocalMachine by the policy test.
        /// </summary>
        public const string PoliciesKey = @"Software\QuavoTor Computing\QuavoTor\Policies";

        public StubMachine()
        {
            // The folder name is fixed rather than unique, so the cleanup below can find and
            // remove what an earlier run left behind.
            string run = Path.Combine(Path.GetTempPath(), "SbkupStub.Tests");
            // MONO_REGISTRY_PATH and the personal .mono folder hold the file-backed registry, so
            // deleting them starts each run with no values. An unset variable gives null, which
            // the check below skips.
            foreach (string dir in new[] { Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono"), Path.Combine(run, "install"), Path.Combine(run, "served") })
            {
                if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }

            Install = Directory.CreateDirectory(Path.Combine(run, "install")).FullName;
            Served = Directory.CreateDirectory(Path.Combine(run, "served")).FullName;
            // The server serves files from the Served folder and uses the certificate file copied
            // beside the test binaries.
            Server = new DipusServer(Served, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "loopback.pfx"));
            // Accepts only a certificate whose hash matches the server's. The callback is
            // process-wide, so it applies to every HTTPS request in this test process.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate.GetCertHashString() == Server.Certificate.GetCertHashString();

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\QuavoTor Computing\QuavoTor\QuavoTor"))
            {
                key.SetValue("ExeBits", "64");
                key.SetValue("Version", "25.0.100");
            }
            // The App Paths default value points at the executable inside the install folder.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\quavotor64.exe"))
                key.SetValue(null, Path.Combine(Install, "quavotor64.exe"));
            // Only creates the empty key under CurrentUser; the handle is closed straight away.
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\QuavoTor Computing").Close();

            // The process id makes the name distinct per run. Dispose removes the folder with this
            // name under CommonApplicationData.
            Parent = "SbkupStubTests" + Process.GetCurrentProcess().Id;
            // The app control address, the parent name and the package base path are all built on
            // the server's authority.
            File.WriteAllText(Path.Combine(Install, "dipus.xml"),
                "<dipus version=\"1\"><apppath>" + Server.Authority + "/dipus/QuavoTor_app.xml</apppath><parent>" + Parent + "</parent>" +
                "<pkgbasepath>" + Server.Authority + "/pkg</pkgbasepath></dipus>");
            Directory.CreateDirectory(Path.Combine(Served, "dipus"));
            Directory.CreateDirectory(Path.Combine(Served, "comp"));
            // The app control file lists two components and a check frequency of 7, the same
            // number CheckUpdate is given in the update test.
            File.WriteAllText(Path.Combine(Served, "dipus", "QuavoTor_app.xml"),
                "<dipus_app_ctrl version=\"1\" lang=\"en\"><version>25.1.200</version><updatecheckfrequency>7</updatecheckfrequency>" +
                "<compbasepath>" + Server.Authority + "/comp</compbasepath><components><sbkup url=\"Sbkup.xml\"/><quavotor url=\"QuavoTor.xml\"/></components></dipus_app_ctrl>");
            // The applet package address carries the %net%, %bits% and %lang% placeholders; the
            // other package is marked copy only.
            File.WriteAllText(Path.Combine(Served, "comp", "Sbkup.xml"),
                "<dipus_comp_ctrl version=\"1\"><component>Sbkup</component><version>2.1.300</version><updatewinzip>0</updatewinzip>" +
                "<packages><sbkup url=\"%net%/Sbkup%bits%_%lang%.pkg\" options=\"copy,install\"/><aspose url=\"aspose.pkg\" options=\"copy\"/></packages></dipus_comp_ctrl>");
        }

        public string Install { get; }

        public string Served { get; }

        public string Parent { get; }

        public DipusServer Server { get; }

        public void Dispose()
        {
            // The server is stopped first, then the parent folder created during the update check
            // is removed.
            Server.Dispose();
            string parentFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Parent);
            if (Directory.Exists(parentFolder))
                Directory.Delete(parentFolder, true);
        }
    }

    public class StubTests : IClassFixture<StubMachine>
    {
        private readonly StubMachine _machine;

        public StubTests(StubMachine machine)
        {
            _machine = machine;
        }

        [Fact]
        public void CommandLine_InternalSwitchesAreHandledAndNotForwarded()
        {
            // Everything from the first internal switch on stays with the stub.
            Assert.Equal("-open \"C:\\a b.sbk\" ", CmdlineUtil.FilterUnusedArguments("-open \"C:\\a b.sbk\" /stubdownload", false));
            // The trailing space left after "-open x" is part of the expected result, so the
            // comparison is exact.
            Assert.Equal("-open x ", CmdlineUtil.FilterUnusedArguments("-open x /restartstubdownload", false));
            // For the update helper the whole line becomes one quoted argument.
            Assert.Equal("\"-open \\\"C:\\a b.sbk\\\"\"", CmdlineUtil.FilterUnusedArguments("-open \"C:\\a b.sbk\"", true));

            // Created next to the install folder so /clean has a real folder to delete.
            string leftover = Directory.CreateDirectory(Path.Combine(_machine.Install, "..", "leftover")).FullName;
            // One call handles both switches: /restartstubdownload sets RestartStubDownload and
            // leaves StubDownload false, and the quoted /clean path is deleted.
            CommonUtil.PreProcessCmdline(new[] { "-open", "x", "/restartstubdownload", "/clean:\"" + leftover + "\"" });
            Assert.False(Directory.Exists(leftover));
            Assert.True(CommonUtil.RestartStubDownload);
            Assert.False(CommonUtil.StubDownload);
        }

        [Fact]
        public void CommandLine_CleanSwitchBeforeOtherArgumentsRemovesItsFolder()
        {
            string leftover = Directory.CreateDirectory(Path.Combine(_machine.Install, "..", "leftover-first")).FullName;
            // Here /clean comes before the other arguments and still removes its folder.
            CommonUtil.PreProcessCmdline(new[] { "/clean:\"" + leftover + "\"", "-open", "report.sbk" });
            Assert.False(Directory.Exists(leftover));
        }

        [Fact]
        public void ControlFiles_WithCommentsAmongTheirEntriesLoad()
        {
            string folder = Directory.CreateDirectory(Path.Combine(_machine.Install, "..", "commented")).FullName;
            string appXml = Path.Combine(folder, "QuavoTor_app.xml");
            File.WriteAllText(appXml,
                "<dipus_app_ctrl version=\"1\"><version>25.1.200</version><components><!-- applets --><sbkup url=\"Sbkup.xml\"/></components></dipus_app_ctrl>");
            AppInfo appInfo = new AppInfo();
            Assert.True(XmlUtil.LoadAppXml(appXml, ref appInfo));
            // Single fails if the comment node were read as a component.
            Assert.Equal(ComponentID.Sbkup, appInfo.components.Single().id);

            string compXml = Path.Combine(folder, "Sbkup.xml");
            File.WriteAllText(compXml,
                "<dipus_comp_ctrl version=\"1\"><component>Sbkup</component><version>2.1.300</version>" +
                "<packages><!-- applet --><sbkup url=\"Sbkup.pkg\" options=\"copy,install\"/><aspose url=\"aspose.pkg\" options=\"copy\"/></packages></dipus_comp_ctrl>");
            ComponentInfo componentInfo = new ComponentInfo();
            Assert.True(XmlUtil.LoadXml(compXml, ref componentInfo));
            // The file lists sbkup first, but loading puts aspose first.
            Assert.Equal(new[] { "aspose", "sbkup" }, componentInfo.packages.Select(p => p.packageName));
        }

        [Fact]
        public void Policy_DisableDIPUSTwoTurnsTheUpdateCheckOff()
        {
            // With no policy value, updates are enabled. The value is written as a string: "2"
            // turns the check off and "1" turns it back on.
            Assert.True(RegeditUtil.IsDIPUSUpdateEnabled());
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(StubMachine.PoliciesKey))
                key.SetValue("DisableDIPUS", "2");
            Assert.False(RegeditUtil.IsDIPUSUpdateEnabled());
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(StubMachine.PoliciesKey))
                key.SetValue("DisableDIPUS", "1");
            Assert.True(RegeditUtil.IsDIPUSUpdateEnabled());
        }

        /// <summary>
        /// The steps of Program.WorkThread (which names WPF types and so can't run under Mono), in
        /// its order, with its calls: app control file, Sbkup component file, version check,
        /// package address.
        /// </summary>
        [Fact]
        public void UpdateCheck_FetchesTheControlFilesAndFindsTheComponentOutOfDate()
        {
            // The download folder is the application's name plus "DIPUS" under
            // CommonApplicationData.
            string appBasePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CommonUtil.GetAppName()), "DIPUS");
            Directory.CreateDirectory(appBasePath);
            RegeditUtil.CreateDIPUSKeyTree();
            // The argument 7 matches updatecheckfrequency in the served app file.
            Assert.True(RegeditUtil.CheckUpdate(7));

            string downloadUrl = CommonUtil.GetAppdownloadUrl();
            // The comparison is exact, so the "Https" casing that GetAppdownloadUrl produces is
            // part of the expectation.
            Assert.Equal("Https://" + _machine.Server.Authority + "/dipus/QuavoTor_app.xml", downloadUrl);
            string xmlPath = Path.Combine(appBasePath, FileUtil.GetDownloadFileNameFromUrl(downloadUrl));
            // DownloadFile returns an empty string on success and a message on failure, as the
            // missing-file check below shows.
            Assert.Equal(string.Empty, HttpUtil.DownloadFile(downloadUrl, xmlPath));
            AppInfo appInfo = new AppInfo();
            Assert.True(XmlUtil.LoadAppXml(xmlPath, ref appInfo));

            // CurrentComponent picks the sbkup entry out of the two listed components.
            Component sbkup = appInfo.components.Single(c => c.id == CommonUtil.CurrentComponent);
            string compUpdateUrl = CommonUtil.GetCheckComponentUpdateUrl(appInfo, sbkup);
            string compPath = Path.Combine(appBasePath, FileUtil.GetDownloadFileNameFromUrl(compUpdateUrl));
            Assert.Equal(string.Empty, HttpUtil.DownloadFile(compUpdateUrl, compPath));
            // FindFile returns the name of the downloaded component file, which matches the
            // component name plus ".xml".
            Assert.Equal("Sbkup.xml", FileUtil.FindFile(appBasePath, CommonUtil.GetComponentName() + ".xml"));
            ComponentInfo componentInfo = new ComponentInfo();
            Assert.True(XmlUtil.LoadXml(compPath, ref componentInfo));

            // "2.1.299" against the served "2.1.300" gives -1 (older) and equal versions give 0.
            // This is how the component is found out of date.
            Assert.Equal(-1, FileUtil.CompareFullVersion("2.1.299", componentInfo.componentVersion));
            Assert.Equal(0, FileUtil.CompareFullVersion("2.1.300", componentInfo.componentVersion));
            // Non-applet packages first; the applet package's placeholders are filled in (no UI
            // language chosen in the registry: AllLangs).
            Assert.Equal(new[] { "aspose", "sbkup" }, componentInfo.packages.Select(p => p.packageName));
            // packages[1] is sbkup after the reordering, and its address becomes
            // "net46/Sbkup64_AllLangs.pkg" under the package base path.
            Assert.Equal("Https://" + _machine.Server.Authority + "/pkg/net46/Sbkup64_AllLangs.pkg", CommonUtil.GetDownloadPackageUrl(componentInfo.pkgBasePath, componentInfo.packages[1]));

            // A missing file is reported by the control file's extension, not written.
            string missing = Path.Combine(appBasePath, "missing.xml");
            Assert.Contains(".sbkctl", HttpUtil.DownloadFile("Https://" + _machine.Server.Authority + "/comp/missing.xml", missing));
            Assert.False(File.Exists(missing));

            // After ResetUpdate the same seven-day check is no longer due.
            RegeditUtil.ResetUpdate();
            Assert.False(RegeditUtil.CheckUpdate(7));
        }
    }
}
