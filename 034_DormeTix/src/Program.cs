/*
 * Entry point of the updater: Main runs the work on a separate STA thread and blocks until that
 * thread signals or the Windows session ends. WorkThread sets the UI culture, builds a
 * ProcessCommand from the arguments and runs one mode. The mode is scheduling the task, a lazy or
 * full update check whose result is stored, or an update. The update installs directly for an
 * administrator or relaunches the updater elevated. Each return from WorkThread sets
 * ExitEventWaitHandle, either directly or through its finally block, which also releases the
 * updater mutex and enables the parent window again.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using DormeTix.WPFUI;
using Microsoft.Win32;
using System.Threading;
using System.Security.Principal;
using System.Globalization;
using System.Reflection;
using DormeTix.Properties;

namespace DormeTix
{
    class Program
    {
        private const string DormeTixProgId = "QuavoTor.DormeTix";
        /// <summary>
        /// Auto-reset event that Main waits on; WorkThread or the session-ending handler sets it so
        /// Main can return.
        /// </summary>
        private static EventWaitHandle ExitEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

        [STAThread]
        static void Main(string[] args)
        {
            NativeMethods.SetCurrentProcessExplicitAppUserModelID(DormeTixProgId);
            Thread workThread = new Thread(WorkThread);
            workThread.SetApartmentState(ApartmentState.STA);
            // Because the worker is a background thread, it ends when Main returns, for example
            // when the session ends in the middle of an update.
            workThread.IsBackground = true;
            workThread.Start(args);
            SystemEvents.SessionEnding += new SessionEndingEventHandler(SystemEvents_SessionEnding);
            ExitEventWaitHandle.WaitOne();
            SystemEvents.SessionEnding -= new SessionEndingEventHandler(SystemEvents_SessionEnding);
        }

        static void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            ExitEventWaitHandle.Set();
            // The session end is never blocked.
            e.Cancel = false;
        }

        static void WorkThread(object data)
        {
            int langId = RegeditUtil.GetQuavoTorInstalledUILangID();
            // The culture is switched before App.InitApp, so localized resources used later follow
            // the installed language.
            if (langId != Thread.CurrentThread.CurrentUICulture.LCID)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(langId);
            }
            App.InitApp();
            IntPtr mutexHandle = IntPtr.Zero;
            string[] argsStr = (string[])data;
            ProcessCommand pc = new ProcessCommand();
            // False means no recognised mode switch was given, so the process exits without doing
            // any work.
            if (!pc.ProcessCommandLine(argsStr))
            {
                ExitEventWaitHandle.Set();
                return;
            }
            if (RegeditUtil.GetNoUpdateChecking())
            {
                ExitEventWaitHandle.Set();
                return;
            }
            try
            {
                // Nothing runs when the process token is owned by LocalSystem; the finally block
                // still signals exit.
                using (var windowsIdentity = WindowsIdentity.GetCurrent())
                {
                    var systemSid = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
                    if (windowsIdentity.Owner == systemSid)
                    {
                        return;
                    }
                }
                // Branches are tested in this order, so with /onlycheck placed before /update on
                // the command line, the check branch runs instead of the update.
                if (pc.ScheduleTask)
                {
                    pc.DoScheduleTask();
                }
                else if (pc.OnlyCheckLazy)
                {
                    // While a snooze is active, the lazy result is stored as false without
                    // checking.
                    if (!RegeditUtil.NoSnoozeOrSnoozeExpired())
                    {
                        RegeditUtil.SetLastCheckResultLazy(false);
                        return;
                    }
                    string errorMsg = string.Empty;
                    if (pc.DoCheckForUpdateLazy(ref errorMsg))
                    {
                        RegeditUtil.SetLastCheckResultLazy(pc.HasUpdate ? true : false);
                    }
                    else
                    {
                        RegeditUtil.SetLastCheckResultLazy(false);
                    }
                }
                else if (pc.OnlyCheck)
                {
                    if (!CommonUtil.DoQuavoTorLicense())
                    {
                        ExitEventWaitHandle.Set();
                        return;
                    }
                    string errorMsg = string.Empty;
                    if (pc.DoCheckForUpdate(ref errorMsg))
                    {
                        RegeditUtil.SetLastCheckResult(pc.HasUpdate ? true : false);
                        if (pc.PromptUserIfNoUpdate && (!pc.HasUpdate))
                        {
                            CommonUtil.DisplayInformationMessage(CommonUtil.QuavoTorHandle, Resources.QUAVOTOR_UP_TO_DATE);
                        }
                    }
                    else
                    {
                        if (pc.PromptUserIfNoUpdate && !string.IsNullOrEmpty(errorMsg))
                        {
                            CommonUtil.DisplayWarningMessage(CommonUtil.QuavoTorHandle, errorMsg);
                        }
                    }
                }
                else if (pc.Update)
                {
                    if (!CommonUtil.DoQuavoTorLicense())
                    {
                        ExitEventWaitHandle.Set();
                        return;
                    }

                    // An update runs only if an earlier full or lazy check recorded an available
                    // update.
                    if(!RegeditUtil.GetLastCheckResult() && !RegeditUtil.GetLastCheckResultLazy())
                    {
                        ExitEventWaitHandle.Set();
                        return;
                    }

                    // If the updater mutex exists and a process with this assembly's name is
                    // running, the user is warned that an update is in progress and nothing else
                    // is done.
                    IntPtr handle = NativeMethods.OpenMutex(1, false, Resources.QUAVOTOR_UPDATER_NAME);
                    if (handle != IntPtr.Zero)
                    {
                        if(CommonUtil.FindRunningProcess(Assembly.GetExecutingAssembly().GetName().Name))
                        {
                            CommonUtil.DisplayWarningMessage(CommonUtil.QuavoTorHandle, string.Format(Resources.COMPONENT_UPDATING, Resources.COMPONENT_NAME));
                            return;
                        }
                        else
                        {
                            NativeMethods.ReleaseMutex(handle);
                        }
                    }

                    bool isUserAdmin;
                    using (var windowsIdentity = WindowsIdentity.GetCurrent())
                    {
                        var principal = new WindowsPrincipal(windowsIdentity);
                        isUserAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
                    }
                    if (isUserAdmin)
                    {
                        // The mutex is held until the finally block, so another instance that
                        // checks for it will find it.
                        mutexHandle = NativeMethods.CreateMutex(IntPtr.Zero, false, Resources.QUAVOTOR_UPDATER_NAME);
                        if (!CommonUtil.WaitRunningQuavoTorClose())
                        {
                            return;
                        }
                        string errorMsg = string.Empty;
                        
                        string packageUrl = string.Empty;
                        // A fresh full check is made instead of relying on the stored result;
                        // without a package URL, nothing is installed.
                        if(pc.DoCheckForUpdate(ref errorMsg) && pc.HasUpdate)
                        {
                            packageUrl = pc.GetMsiPackageDownloadUrl();
                        }
                        if(string.IsNullOrEmpty(packageUrl))
                        {
                            return;
                        }

                        if (!pc.DoUpdate(packageUrl, ref errorMsg))
                        {
                            if(!string.IsNullOrEmpty(errorMsg))
                            {
                                CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, errorMsg);
                            }
                            return;
                        }
                        else
                        {
                            // Both stored results are cleared, so later /update runs do nothing
                            // until a new check finds an update.
                            RegeditUtil.SetLastCheckResult(false);
                            RegeditUtil.SetLastCheckResultLazy(false);
                        }
                    }
                    else
                    {
                        // A non-admin user gets an elevated copy started in /update mode, which
                        // repeats these steps as administrator.
                        pc.RunAdminForUpdate();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are shown only in modes where the user expects feedback: /update, or
                // /onlycheck together with /shownoupdate.
                if (pc.Update || (pc.OnlyCheck && pc.PromptUserIfNoUpdate))
                {
                    CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, string.Format("HRESULT: {0}. {1}", Marshal.GetHRForException(e), e.Message));
                }
            }
            finally
            {
                if (mutexHandle != IntPtr.Zero)
                {
                    NativeMethods.ReleaseMutex(mutexHandle);
                }
                // Undoes the EnableWindow(false) call made in ProcessCommandLine.
                if (CommonUtil.QuavoTorHandle != IntPtr.Zero)
                {
                    NativeMethods.EnableWindow(CommonUtil.QuavoTorHandle, true);
                }
                ExitEventWaitHandle.Set();
            }
        }
    }
}
