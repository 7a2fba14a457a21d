/*
 * Builds an install folder and registry entries, then goes through CommonUtil, RegeditUtil and
 * XmlUtil to check update state, component XML loading, command-line cleanup and the library
 * check. The constructor empties the registry folders and this suite's temp folder, then creates
 * install. It records ExeBits 64 in the program key, points App Paths for quavotor64.exe into
 * install, creates the company key under the current user and writes dipus.xml naming the parent
 * ImgUtilTests. Tests then write further files into install.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using SbkupStub;
using Xunit;

namespace ImgUtilStub.Tests
{
    /// <summary>
    /// 013 runs 007's RegeditUtil, XmlUtil and model with its own CommonUtil, CmdlineUtil and
    /// FileUtil: these tests go through that join.
    /// </summary>
    public class ImgUtilStubTests : IDisposable
    {
        private readonly string _install;

        public ImgUtilStubTests()
        {
            string run = Path.Combine(Path.GetTempPath(), "ImgUtilStub.Tests");
            // Every listed folder that exists is deleted, so registry values and files from
            // earlier tests are gone before each test.
            foreach (string dir in new[] { Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono"), run })
            {
                if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
            _install = Directory.CreateDirectory(Path.Combine(run, "install")).FullName;
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\QuavoTor Computing\QuavoTor\QuavoTor"))
                key.SetValue("ExeBits", "64");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\quavotor64.exe"))
                key.SetValue(null, Path.Combine(_install, "quavotor64.exe"));
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\QuavoTor Computing").Close();
            // The parent element gives the DIPUS subkey that the update state is kept under,
            // ImgUtilTests in the path checked below.
            File.WriteAllText(Path.Combine(_install, "dipus.xml"), "<dipus><apppath>127.0.0.1/app.xml</apppath><parent>ImgUtilTests</parent></dipus>");
        }

        public void Dispose()
        {
            // Only install is removed here; the constructor clears the rest before the next test.
            Directory.Delete(_install, true);
        }

        [Fact]
        public void UpdateState_IsKeptUnderTheImgUtilComponent()
        {
            Assert.Equal("ImgUtil64.exe", CommonUtil.GetComponentName().MakeExeFileNameWithBits());
            RegeditUtil.CreateDIPUSKeyTree();
            // With no last check recorded, CheckUpdate(7) is true; once ResetUpdate stores
            // LastUpdateCheck, the same call is false.
            Assert.True(RegeditUtil.CheckUpdate(7));
            RegeditUtil.ResetUpdate();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\QuavoTor Computing\DIPUS\ImgUtilTests\ImgUtil"))
                Assert.NotNull(key.GetValue("LastUpdateCheck"));
            Assert.False(RegeditUtil.CheckUpdate(7));

            // 007's XmlUtil asks 013's CommonUtil which packages are the applet's.
            string compXml = Path.Combine(_install, "ImgUtil.xml");
            File.WriteAllText(compXml, "<dipus_comp_ctrl><version>3.0.1</version><packages><imgutil url=\"i.pkg\"/><asposelibs url=\"a.pkg\"/></packages></dipus_comp_ctrl>");
            ComponentInfo info = new ComponentInfo();
            Assert.True(XmlUtil.LoadXml(compXml, ref info));
            // The packages come back with asposelibs first, though the XML lists imgutil first,
            // and the second one is marked as the applet's.
            Assert.Equal("asposelibs", info.packages[0].packageName);
            Assert.True(info.packages[1].isAppletPackage);
        }

        [Fact]
        public void CommandLine_CleanSwitchBeforeOtherArgumentsRemovesItsFolder()
        {
            string leftover = Directory.CreateDirectory(Path.Combine(_install, "leftover")).FullName;
            // The /clean switch, with its quoted folder, comes before the other arguments and must
            // delete that folder.
            CommonUtil.PreProcessCmdline(new[] { "/clean:\"" + leftover + "\"", "-open", "photo.png" });
            Assert.False(Directory.Exists(leftover));
        }

        [Fact]
        public void AsposeLibraries_CountOnlyWhenAllSevenArePresent()
        {
            string[] libs = { "aspose.cells.dll", "aspose.imaging.dll", "aspose.pdf.dll", "aspose.psd.dll", "aspose.slides.dll", "aspose.words.dll", "groupdocs.metadata.dll" };
            // All but the last of the seven files are created, so the check fails until
            // groupdocs.metadata.dll is added too.
            for (int i = 0; i < libs.Length - 1; i++)
                File.WriteAllText(Path.Combine(_install, libs[i]), string.Empty);
            Assert.False(CommonUtil.CheckAsposeLibsExist());
            File.WriteAllText(Path.Combine(_install, libs[libs.Length - 1]), string.Empty);
            Assert.True(CommonUtil.CheckAsposeLibsExist());
        }
    }
}
