/*
 * Builds one ProcessStartInfo that starts either the update executable or the installed component
 * binary with the current command line, minus stub-only switches. Load sets the target and
 * arguments, ResetArguments and ResetLaunchApp may rewrite them, and StartProcess runs the result.
 * ResetArguments embeds whatever arguments Load left, so Load must come first.
 */
using System.Diagnostics;
using System.IO;

namespace SbkupStub
{
    public class CmdlineUtil
    {
        Process _process;
        ProcessStartInfo _info;
        bool _needUpdate;
        public string[] _cmds;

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
        
        
        /// <summary>
        /// In update mode the bare StubUpdate name keeps the default shell-execute setting, which
        /// the runas verb from ResetArguments needs. Otherwise the bitness-suffixed .bin in the
        /// install folder is started directly.
        /// </summary>
        public void Load()
        {
            if (_needUpdate)
            {
                _info.FileName = CommonUtil.StubUpdateExeName;
                
            }
            else
            {
                _info.UseShellExecute = false;
                _info.FileName = Path.Combine(RegeditUtil.GetInstallFolder(), FileUtil.MakeBinFileNameWithBits(CommonUtil.GetComponentName()));
            }
           
            _info.Arguments = FilterUnusedArguments(NativeMethods.GetArgv(), _needUpdate);
            // Quoting never yields an empty string, so this only happens when filtering cut the
            // command line at position 0.
            if (_needUpdate && string.IsNullOrEmpty(_info.Arguments))
                _info.Arguments = "\"null\"";

        }

        public void ResetArguments(string sourceFolder, string destFolder, bool restart, string options, string packageName)
        {
            _info.Verb = "runas";
            _info.Arguments =  "-sourceFolder \"" + sourceFolder+"\"" + " -destFolder \"" +
                destFolder + "\"" + " -componentName " + CommonUtil.GetComponentName() +
                " -packageName " + packageName + " -args " + _info.Arguments + " -options " + options;

            if (restart)
            {
                 _info.Arguments += string.Format(" /restart {0}", Process.GetCurrentProcess().Id);
            }
        }
        
        public void ResetLaunchApp(string path)
        {
            _info.FileName = path;
        }
        
        public bool StartProcess()
        {
            try
            {
                // A missing file starts nothing yet still returns true; false comes only from an
                // exception in Start or the wait.
                if (File.Exists(_info.FileName))
                {
                    _process = Process.Start(_info);
                    
                    if (!_needUpdate) _process?.WaitForExit();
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
        /// Returns the prefix before the first /clean, else /stubdownload, else
        /// /restartstubdownload, matched case-insensitively and left unquoted, e.g. a.txt /clean:x
        /// gives "a.txt ". With no switch and needUpdate set, inner quotes are escaped and the
        /// whole is wrapped, so a "b" becomes "a \"b\"".
        /// </summary>
        public static string FilterUnusedArguments(string args, bool needUpdate)
        {
            

            if (args.ToLower().Contains("/clean")){
                    int index = args.ToLower().IndexOf("/clean");
                    return args.Substring(0, index);
            }
            else if(args.ToLower().Contains("/stubdownload"))
            {
                int index = args.ToLower().IndexOf("/stubdownload");
                    return args.Substring(0, index);
            }
            else if(args.ToLower().Contains("/restartstubdownload"))
            {   
                int index = args.ToLower().IndexOf("/restartstubdownload");
                    return args.Substring(0, index);
            }    
               
            if (!needUpdate)
                return args;

            // replace " with \"
            return "\""+args.Replace("\"", "\\\"")+"\"";

        }
        
    }
}
