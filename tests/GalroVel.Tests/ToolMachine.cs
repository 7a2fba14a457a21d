using System;
using System.IO;
using System.Reflection;
using GalroVel;
using LordeZa;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalroVel.Tests
{
    /// <summary>
    /// The machine the tools find: the main program (its stand-in, quavotor64.exe beside the tests)
    /// in App Paths, and a folder of this run for configs, files and the stand-ins' logs (their
    /// environment comes from mono-registry.runsettings). Paths are lower case, since LordeZa lower-cases its arguments.
    /// </summary>
    public sealed class ToolMachine
    {
        public ToolMachine()
        {
            string run = Path.Combine(Path.GetTempPath(), "galrovel.tests");
            foreach (string dir in new[] { Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono"), Root })
            {
                // Only this run's folders (mono-registry.runsettings) are emptied.
                if (!string.IsNullOrEmpty(dir) && dir.StartsWith(run) && Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
            Directory.CreateDirectory(Root);
            string mainProgram = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "quavotor64.exe");
            foreach (string exe in new[] { "quavotor32.exe", "quavotor64.exe" })
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + exe))
                {
                    key.SetValue(null, mainProgram);
                }
            }
            // A manual run (LordeZa's isRunNow) shows "no files" notices instead of waiting.
            GalroVelEx._showNoFile = true;
        }

        public static string Root => Path.Combine(Path.GetTempPath(), "galrovel.tests", "run");

        public static string NewFolder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8))).FullName;
        }

        public static string MakeFile(string folder, string name, string content, int accessedDaysAgo = 0)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, content);
            File.SetLastAccessTime(path, DateTime.Now.AddDays(-accessedDaysAgo));
            return path;
        }

        /// <summary>
        /// Writes a .bgt tool config; props are the tool property bits carried in its iid.
        /// </summary>
        public static string WriteConfig(Guid guid, string type, string category, string body, bool automate = false, int props = 0x2)
        {
            string iid = "{" + guid.ToString().Substring(0, 28) + (0x7A350000 | props).ToString("X8") + "}";
            string path = Path.Combine(Root, guid.ToString("N") + ".bgt");
            File.WriteAllText(path,
                "<bgtool version=\"2\" guid=\"" + guid.ToString("B") + "\" iid=\"" + iid + "\" type=\"" + type + "\" class=\"Canned\" category=\"" + category +
                "\" name=\"WzBGT" + type + "\" folderDisplayName=\"" + type + "\" toolDisplayName=\"" + type + " tool\" recurse=\"true\" automate=\"" + automate.ToString().ToLower() + "\">" +
                body + "</bgtool>");
            return path;
        }

        /// <summary>
        /// Starts LordeZa as the scheduler or the main program does: its Main with these arguments.
        /// </summary>
        public static void RunLordeZa(params string[] args)
        {
            MethodInfo main = typeof(ToolManager).Assembly.GetType("LordeZa.LordeZa").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            main.Invoke(null, new object[] { args });
        }

        public static string ReadLog(string name)
        {
            string path = Path.Combine(Root, name);
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }
    }
}
