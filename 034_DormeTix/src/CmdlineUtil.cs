/*
 * Starts a child process that either relaunches the component's installed binary or hands off to
 * an update stub, passing on this process's own raw command-line arguments. The two-argument
 * constructor stores the update flag and argument array, then calls Load. Load picks the
 * executable and builds the argument string from GetArgv, trimmed or quoted by
 * FilterUnusedArguments. ResetArguments and ResetLaunchApp rewrite that shared ProcessStartInfo,
 * so they must run after Load and before StartProcess. PreProcessCmdline works separately, on the
 * last stored argument.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace DormeTix
{
    public class CmdlineUtil
    {
        private Process _process;
        private ProcessStartInfo _info;
        /// <summary>
        /// Selects the update-stub path in three places: which file Load starts, how the arguments
        /// are quoted, and whether StartProcess blocks.
        /// </summary>
        private bool _needUpdate;
        public string[] _cmds;
        /// <summary>
        /// Leaves _needUpdate false and _cmds null, so PreProcessCmdline needs _cmds assigned
        /// before it is called.
        /// </summary>
        public CmdlineUtil()
        {
            _info = new ProcessStartInfo();
        }

        public CmdlineUtil(string[] cmds, bool needUpdate)
        {
            _info = new ProcessStartInfo();
            _needUpdate = needUpdate;
            _cmds = cmds;

            Load();
        }

        public void Load()
        {
            if (_needUpdate)
            {
                // A bare name with no folder or extension; StartProcess's File.Exists check
                // resolves it against the current working directory.
                _info.FileName = CommonUtil.StubUpdateExeName;
            }
            else
            {
                // Starting the file directly rather than through the shell means the .bin
                // extension is not looked up as a file association.
                _info.UseShellExecute = false;
                // Builds a path such as <install folder>\QuavoTor plus the bits suffix plus
                // ".bin", following MakeBinFileNameWithBits.
                _info.FileName = Path.Combine(RegeditUtil.GetInstallFolder(), FileUtil.MakeBinFileNameWithBits(CommonUtil.GetComponentName()));
            }
            
            _info.Arguments = FilterUnusedArguments(GetArgv(), _needUpdate);
            // Update mode otherwise always wraps the arguments in quotes, so even empty input
            // becomes two quote characters. Empty output happens only when /clean starts the
            // arguments, and then the stub receives a quoted literal null instead of nothing.
            if (_needUpdate && string.IsNullOrEmpty(_info.Arguments))
            {
                _info.Arguments = "\"null\"";
            }
        }

        /// <summary>
        /// Returns the raw text that follows the program path, keeping the caller's original
        /// quoting instead of rejoining the parsed pieces.
        /// </summary>
        public static string GetArgv()
        {
            string cmdline = Marshal.PtrToStringUni(NativeMethods.GetCommandLine());
            string[] argv = CommandLineToArgs(cmdline);
            if (argv.Length > 0)
            {
                // Trace: the command line "C:\A B\x.exe" /update parses to argv[0] C:\A B\x.exe at
                // index 1. The rest starts with a closing quote that is stripped, which leaves "
                // /update", and the trim gives "/update".
                int index = cmdline.IndexOf(argv[0]);
                string rest = cmdline.Substring(index + argv[0].Length);
                if (index > 0 && cmdline[index - 1] == '"' && rest.StartsWith("\""))
                {
                    rest = rest.Substring(1);
                }
                return rest.TrimStart(' ');
            }
            return string.Empty;
        }

        /// <summary>
        /// CommandLineToArgvW returns a single block holding a pointer array and its strings; every
        /// string is copied into managed memory before the block is freed.
        /// </summary>
        public static string[] CommandLineToArgs(string commandLine)
        {
            int argc;
            var argv = NativeMethods.CommandLineToArgvW(commandLine, out argc);
            // A zero pointer means the parse failed; the parameterless Win32Exception picks up the
            // last Win32 error code.
            if (argv == IntPtr.Zero)
                throw new Win32Exception();           
            try
            {
                var args = new string[argc];
                for (var i = 0; i < args.Length; i++)
                {
                    // Element i sits at byte offset i times the pointer size, for example 8 bytes
                    // per entry in a 64-bit process.
                    var p = Marshal.ReadIntPtr(argv, i * IntPtr.Size);
                    args[i] = Marshal.PtrToStringUni(p);
                }

                return args;
            }
            finally
            {
                Marshal.FreeHGlobal(argv);
            }
        }

        /// <summary>
        /// The runas verb asks the shell to start the target elevated. It only takes effect where
        /// shell execution is used, and Load turns that off only on the non-update path.
        /// </summary>
        public void ResetArguments(string sourceFolder, string destFolder, bool restart, string options, string packageName)
        {
            _info.Verb = "runas";
            // Embeds the existing _info.Arguments after -args, so Load must already have filled
            // them in. Calling this twice would nest the first result inside the second.
            _info.Arguments = "-sourceFolder \"" + sourceFolder + "\" -destFolder \"" +
                destFolder + "\" -componentName " + CommonUtil.GetComponentName() +
                " -packageName " + packageName + 
                " -args " + _info.Arguments +
                " -options " + options;
            if (restart)
            {
                _info.Arguments += string.Format(" /restart {0}", Process.GetCurrentProcess().Id);
            }
        }

        public void ResetLaunchApp(string path)
        {
            _info.FileName = path;
        }

        /// <summary>
        /// Returns false only when starting or waiting throws. If the file does not exist, nothing
        /// is started and the result is still true.
        /// </summary>
        public bool StartProcess()
        {
            try
            {
                if (File.Exists(_info.FileName))
                {
                    _process = Process.Start(_info);
                    // A non-update launch blocks until the child exits. An update-stub launch
                    // returns at once, and WaitForExit can be called later.
                    if (!_needUpdate)
                    {
                        _process?.WaitForExit();
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing if StartProcess never created a process.
        /// </summary>
        public void WaitForExit()
        {
            _process?.WaitForExit();
        }

        /// <summary>
        /// Looks only at the last stored argument. For example, /clean:"C:\tmp\x" skips the six
        /// characters of "/clean", then trims colons and quotes from both ends, leaving C:\tmp\x.
        /// Deletion is recursive, and any failure is silently ignored.
        /// </summary>
        public void PreProcessCmdline()
        {
            int count = _cmds.Length;
            if (count > 0 && _cmds[count - 1].ToLower().Contains("/clean"))
            {
                int index = _cmds[count - 1].ToLower().IndexOf("/clean");
                string dir = _cmds[count - 1].Substring(index + 6).Trim('"', ':');
                try
                {
                    if (Directory.Exists(dir))
                    {
                        Directory.Delete(dir, true);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// There are three outcomes. Text from /clean onward is cut off, unquoted, even in update
        /// mode, so "/update /clean:C:\x" gives "/update ". Outside update mode the text is
        /// returned unchanged. In update mode inner quotes are backslash-escaped and the whole text
        /// is wrapped in quotes.
        /// </summary>
        public string FilterUnusedArguments(string args, bool needUpdate)
        {
            if (args.ToLower().Contains("/clean"))
            {
                int index = args.ToLower().IndexOf("/clean");
                return args.Substring(0, index);
            }
            else if (!needUpdate)
            {
                return args;
            }
            return "\"" + args.Replace("\"", "\\\"") + "\"";
        }
    }
}
