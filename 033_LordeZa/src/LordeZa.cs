/*
 * Runs a background tool described by a /tool= configuration argument, or otherwise treats the
 * first argument as a one-shot command. Main parses the arguments into BGToolConfigData, starts a
 * setup watcher thread and an STA work thread, then blocks on the shared auto-reset
 * ExitEventWaitHandle. One of three things sets that handle: the tool finishing, the named setup
 * event being signaled, or the user session ending. Main then releases providers and uninitializes
 * before returning, and the background threads do not keep the process alive after that.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using GalroVel;
using WzUtils = GalroVel.WzUtils;

namespace LordeZa
{
    class LordeZa
    {
        /// <summary>
        /// Named event in the Local namespace, so it is shared within the current session, and
        /// setting it from any process there makes this one exit.
        /// </summary>
        const string QuavoTorSetupEvent = "Local\\QuavoTorSetupEvent";
        /// <summary>
        /// Auto-reset, so a single Set releases the one WaitOne in Main; the work thread, the setup
        /// watcher and the session-ending handler all set it.
        /// </summary>
        static EventWaitHandle ExitEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
        /// <summary>
        /// Set by an "isRunNow" argument and copied into GalroVelEx._showNoFile before the tool
        /// starts.
        /// </summary>
        static bool isRunNow = false;

        static void Main(string[] args)
        {
            BGToolConfigData configData = new BGToolConfigData();
            configData.ToolType = BGToolType.UnDefined;
            // Falls back to command handling when any argument fails to load or no argument yields
            // a tool type. For example, "/s" passes ConvertToConfigData but leaves ToolType
            // UnDefined, so it reaches HandleCMDArgs.
            if (!HandleConfigCMD(args, ref configData))
            {
                HandleCMDArgs(args);
                return;
            }

            if (isRunNow)
                GalroVelEx._showNoFile = true;
            else
                GalroVelEx._showNoFile = false;

            RunTools(configData);

            // Subscribed after the threads have started; the handler only sets the exit handle.
            SystemEvents.SessionEnding += new SessionEndingEventHandler(SystemEvents_SessionEnding);

            // Blocks until the tool finishes, setup is signaled or the session ends.
            ExitEventWaitHandle.WaitOne();

            Utils.ReleaseProviders();
            WzUtils.QuavotorMethods.NecessaryUnInit();

            SystemEvents.SessionEnding -= new SessionEndingEventHandler(SystemEvents_SessionEnding);
        }

        /// <summary>
        /// Runs the command named by the first argument, ignoring case and any further arguments.
        /// An unknown command does nothing and still returns true, and Main ignores the return
        /// value.
        /// </summary>
        static bool HandleCMDArgs(string[] args)
        {
            if (args.Length == 0)
            {
                return false;
            }

            // /s and /store both store, and /u and /restore both restore, through the same
            // StoreLAReg call with a different first flag.
            if (string.Compare(args[0], "/s", true) == 0)
            {
                InstallBGTool();
            }
            else if (string.Compare(args[0], "/u", true) == 0)
            {
                UninstallBGTool();
            }
            else if (string.Compare(args[0], "/store", true) == 0)
            {
                LARegUtil.StoreLAReg(true, false);
            }
            else if (string.Compare(args[0], "/restore", true) == 0)
            {
                LARegUtil.StoreLAReg(false, false);
            }
            else if (string.Compare(args[0], "/toolsetting", true) == 0)
            {
                // The setting UI is launched as a separate process and not waited on; if the
                // executable is missing, nothing starts.
                string quavotorName = Utils.GetQuavoTorExecutePath();
                if (!File.Exists(quavotorName))
                {
                    return false;
                }
                Process.Start(quavotorName, "/toolsetting");
            }

            return true;
        }

        /// <summary>
        /// Feeds every argument, lowercased, through ConvertToConfigData and stops at the first
        /// failure. It succeeds only if some argument set a defined ToolType.
        /// </summary>
        static bool HandleConfigCMD(string[] args, ref BGToolConfigData configData)
        {
            
            for (int i = 0; i < args.Length; i++)
            {
                if (!ConvertToConfigData(args[i].ToLower(), ref configData))
                {
                    return false;
                }
            }


            return configData.ToolType != BGToolType.UnDefined;
        }

        static bool ConvertToConfigData(string arg, ref BGToolConfigData configData)
        {
            if (string.Compare(arg, "isRunNow", true) == 0)
                isRunNow = true;

            // The caller lowercased the whole argument, so the path after the first '=' reaches
            // LoadConfig in lowercase; any exception from loading counts as failure.
            if (arg.Contains("/tool="))
            {
                try
                {
                    if (!Utils.LoadConfig(arg.Substring(arg.IndexOf("=")+1), ref configData))
                    {
                        return false;
                    }
                }
                catch(Exception)
                {
                    return false;
                }
            }
            return true;
        }

        static void InstallBGTool()
        {
            LARegUtil.StoreLAReg(true, false);
        }

        static void UninstallBGTool()
        {
            LARegUtil.StoreLAReg(false, false);
        }

        static void RunTools(BGToolConfigData configData)
        {
            // Both threads are background threads, so neither keeps the process running after Main
            // returns.
            Thread quavotorSetupWatcherRoubineThread = new Thread(QuavoTorSetupWatcherRoutine);
            quavotorSetupWatcherRoubineThread.IsBackground = true;
            quavotorSetupWatcherRoubineThread.Start();

            Thread workThread = new Thread(WorkThread);
            // The tool runs entirely on this thread, which is why it is STA and gets its UI
            // culture set below.
            workThread.SetApartmentState(ApartmentState.STA);
            workThread.IsBackground = true;
            workThread.Start(configData);
        }

        static void WorkThread(object data)
        {
            int quavotorUILangId = RegeditOperation.GetQuavoTorInstalledUILangID();
            // Switches the UI culture to the installed language ID only when it differs from the
            // current one.
            if (quavotorUILangId != Thread.CurrentThread.CurrentUICulture.LCID)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(quavotorUILangId);
            }
            ToolManager toolManager = new ToolManager();
            BGToolConfigData conData = (BGToolConfigData)data;
            toolManager.RunTool(conData);
            // Signals Main to clean up once the tool returns.
            ExitEventWaitHandle.Set();
        }
        
        static void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            ExitEventWaitHandle.Set();
            // Lets the session end instead of blocking it.
            e.Cancel = false;
        }

        static void QuavoTorSetupWatcherRoutine()
        {
            // Creates or opens the named manual-reset event, initially unsignaled; once any holder
            // sets it, this thread wakes and tells Main to exit.
            EventWaitHandle setupEvent = new EventWaitHandle(false, EventResetMode.ManualReset, QuavoTorSetupEvent);
            setupEvent.WaitOne();
            ExitEventWaitHandle.Set();
        }
    }
}
