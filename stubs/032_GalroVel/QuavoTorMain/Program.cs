// Stand-in for the main program (quavotor64.exe) as the background tools drive it: it carries out
// the command lines GalroVel builds (Utils.CreateWzBGTCommand) on the files of the JSON item list
// they name: delete, recycle, wipe, move, zip, schedule for deletion and organize photos by date,
// then writes the per-item results and the space saved back into the list. ShowAction opens the
// tool's action window as the real program's bridge does (unlicensed). /toolsetting, /signin and
// /selectpicker only open windows in the real program; here they are logged. /pickers, called in a
// background tool's own process, registers the cloud providers the program offers (the cloud
// picker host example's Host.Start).
// Every command line received is appended to the file named by QUAVOTOR_STANDIN_LOG, if set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using GalroVel;

namespace QuavoTorMain
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string log = Environment.GetEnvironmentVariable("QUAVOTOR_STANDIN_LOG");
            if (!string.IsNullOrEmpty(log))
            {
                File.AppendAllText(log, string.Join(" ", args) + Environment.NewLine);
            }

            Dictionary<string, string> options = ParseArgs(args);
            if (options.ContainsKey("/pickers"))
            {
                // Run in a background tool's process (GalroVel's Utils.LoadAllPickers): registers
                // the cloud providers the main program offers with the picker core there.
                CloudPickerHostExample.Host.Start();
                return 0;
            }
            string guidText, list, cmdText;
            if (!options.TryGetValue("/bgt", out guidText) || !options.TryGetValue("/cmd", out cmdText) || !options.TryGetValue("/list", out list))
            {
                // /toolsetting, /signin, /selectpicker: windows of the real program.
                return options.Count > 0 ? 0 : 1;
            }

            Guid guid = Guid.Parse(guidText);
            WzBGTCommand cmd = (WzBGTCommand)int.Parse(cmdText, CultureInfo.InvariantCulture);
            if ((cmd & WzBGTCommand.ShowAction) != 0)
            {
                return ShowActions(guid, list, options);
            }
            if ((cmd & (WzBGTCommand.Disable | WzBGTCommand.Track | WzBGTCommand.Track_Zero)) != 0)
            {
                // Schedule and tracking settings of the real program; no file is touched.
                return 0;
            }
            ItemList items = Utils.AnalysisJson(list);
            if (items == null)
            {
                return 2;
            }

            BGToolConfigData config = new BGToolConfigData { GUID = guid };
            bool haveConfig = Utils.LoadConfig(null, ref config);
            FileActions actions = new FileActions(config, haveConfig, options);
            int failed = actions.Run(cmd, items);
            items.spaceSaving = Utils.FormatBytes(actions.SpaceSaved);
            Utils.CreateJsonTempFileWithFileList(items, list);
            return failed == 0 ? 0 : 3;
        }

        /// <summary>
        /// A notification's "take action": the real program opens the tool's action window through
        /// its bridge (GalroVelEx.ShowActions). This stand-in holds no licence, so it opens it for a
        /// user without Pro and with no upgrade page. Where WPF is missing the window cannot open.
        /// </summary>
        private static int ShowActions(Guid guid, string list, Dictionary<string, string> options)
        {
            string hwnd;
            IntPtr parent = options.TryGetValue("/hwnd", out hwnd) ? new IntPtr(long.Parse(hwnd, CultureInfo.InvariantCulture)) : IntPtr.Zero;
            try
            {
                return OpenActionWindow(guid, list, parent) ? 0 : 4;
            }
            catch (Exception e) when (e is TypeLoadException || e is FileNotFoundException)
            {
                Console.Error.WriteLine("The action window needs WPF: " + e.Message);
                return 5;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool OpenActionWindow(Guid guid, string list, IntPtr parent)
        {
            return new GalroVelEx(guid).ShowActions("&" + list, parent, false, string.Empty);
        }

        private static readonly HashSet<string> ValueSwitches = new HashSet<string> { "/bgt", "/cmd", "/list", "/session", "/hwnd", "/days", "/timeout" };

        private static Dictionary<string, string> ParseArgs(string[] args)
        {
            var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("/"))
                {
                    continue;
                }
                bool hasValue = i + 1 < args.Length && ValueSwitches.Contains(args[i].ToLowerInvariant());
                options[args[i]] = hasValue ? args[++i] : string.Empty;
            }
            return options;
        }
    }
}
