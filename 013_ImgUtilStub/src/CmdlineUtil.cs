/*
 * Builds and launches a child process that runs either the component's binary from the install
 * folder or the stub updater. The constructor calls Load, which picks the executable and derives
 * arguments from the current process's raw command line through FilterUnusedArguments.
 * ResetArguments and ResetLaunchApp can then rewrite the shared ProcessStartInfo before
 * StartProcess runs it. In non-update mode StartProcess blocks until the child exits; in update
 * mode it returns at once and WaitForExit can wait later.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ImgUtilStub
{
    public class CmdlineUtil
    {
        /// <summary>
        /// Set by StartProcess and null until a start succeeds; WaitForExit copes with that through
        /// the null-conditional call.
        /// </summary>
        private Process _process;
        /// <summary>
        /// Shared start settings that Load, ResetArguments, ResetLaunchApp and StartProcess each
        /// change in place, so the order of calls decides what finally runs.
        /// </summary>
        private ProcessStartInfo _info;

        /// <summary>
        /// Update mode decides the executable in Load, the quoting in FilterUnusedArguments and
        /// whether StartProcess waits.
        /// </summary>
        private bool _needUpdate;

        public string[] _cmds;

        /// <summary>
        /// Load is not called here and FileName stays unset, so a launch path must be set before
        /// StartProcess or its File.Exists check skips the start.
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
                _info.FileName = CommonUtil.StubUpdateExeName;
            }
            else
            {
                // With shell execution off, the file is started directly rather than through a
                // file association, which matters because the name ends in .bin.
                _info.UseShellExecute = false;
                _info.FileName = Path.Combine(RegeditUtil.GetInstallFolder(), CommonUtil.GetComponentName().MakeBinFileNameWithBits());
            }

            _info.Arguments = FilterUnusedArguments(NativeMethods.GetArgv(), _needUpdate);
            // FilterUnusedArguments returns empty only when a stripped switch starts the line,
            // since its quoting branch yields at least two quote characters; for example
            // "/clean:x" gives "" and the placeholder is used.
            if (_needUpdate && String.IsNullOrEmpty(_info.Arguments))
            {
                _info.Arguments = "\"null\"";
            }                
        }

        /// <summary>
        /// Embeds the arguments Load prepared after -args, so Load must run first. A second call
        /// would nest the earlier option line inside -args.
        /// </summary>
        public void ResetArguments(string sourceFolder, string destFolder, bool restart, string options, string packageName)
        {
            // A verb takes effect only with shell execution, which Load turns off in non-update
            // mode.
            _info.Verb = "runas";

            string arguments = _info.Arguments;
            // For example, blank arguments give -args "null".
            if (String.IsNullOrEmpty(_info.Arguments) || String.IsNullOrWhiteSpace(_info.Arguments))
            {
                arguments = "\"null\"";
            }

            // For example, folders C:\a and C:\b, package P, options O and arguments "x" give:
            // -sourceFolder "C:\a" -destFolder "C:\b" -componentName ImgUtil -packageName P -args
            // "x" -options O.
            _info.Arguments = String.Format("-sourceFolder \"{0}\" -destFolder \"{1}\" -componentName {2} -packageName {3} -args {4} -options {5}",
                                            sourceFolder, destFolder, CommonUtil.GetComponentName(), packageName, arguments, options);
            if (restart)
            {
                // Adds this process's id, for example " /restart 4321".
                _info.Arguments = _info.Arguments + String.Format(" /restart {0}", Process.GetCurrentProcess().Id);
            }
        }

        /// <summary>
        /// Changes only the executable; the arguments and verb set earlier stay.
        /// </summary>
        public void ResetLaunchApp(string path)
        {
            _info.FileName = path;
        }

        /// <summary>
        /// Returns false only when starting or waiting throws; a missing file skips the launch and
        /// still returns true.
        /// </summary>
        public bool StartProcess()
        {
            try
            {
                if (File.Exists(_info.FileName))
                {
                    // Process.Start can return null when the shell hands the request to an
                    // existing process, hence the null-conditional wait.
                    _process = Process.Start(_info);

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

        public void WaitForExit()
        {
            _process?.WaitForExit();
        }

        /// <summary>
        /// Checks the three switches case-insensitively, in this order, and keeps only the text
        /// before the first match. The switch and everything after it are dropped, and the result
        /// is not quoted even in update mode; for example "a.exe x /clean:C:\t" gives "a.exe x ".
        /// "/restartstubdownload" does not contain "/stubdownload", so it reaches its own branch.
        /// Otherwise update mode escapes every quote and wraps the whole line, so a "b" becomes "a
        /// \"b\"". args must not be null.
        /// </summary>
        public static string FilterUnusedArguments(string args, bool needUpdate)
        {
            if (args.ToLower().Contains("/clean") == true)
            {
                int index = args.ToLower().IndexOf("/clean");
                return args.Substring(0, index);
            }
            if (args.ToLower().Contains("/stubdownload") == true)
            {
                int index = args.ToLower().IndexOf("/stubdownload");
                return args.Substring(0, index);
            }
            if (args.ToLower().Contains("/restartstubdownload") == true)
            {
                int index = args.ToLower().IndexOf("/restartstubdownload");
                return args.Substring(0, index);
            }
            if (needUpdate == false)
            {
                return args;
            }
            
            return "\"" + args.Replace("\"", "\\\"") + "\"";
        }
    }
}
