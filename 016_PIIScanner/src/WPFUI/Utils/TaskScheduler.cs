/*
 * Registers and removes Windows scheduled tasks through the Task Scheduler managed wrapper,
 * opening a new TaskService connection for each call. Both operations catch every exception and
 * report it only as a false return, so callers have to check the result.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32.TaskScheduler;
using PIIScanner.WPFUI.Model;

namespace PIIScanner.WPFUI.Utils
{
    /// <summary>
    /// Keeps one Windows scheduled task per scheduled scan, named after the scan. The task runs
    /// the scanner beside this program on the scan's saved definition (.pis) every Frequency days
    /// from the start date at the scan time.
    /// </summary>
    internal static class TaskScheduler
    {
        private const string TaskNamePrefix = "PIIScanner ";

        public static string GetTaskName(string scanName)
        {
            return TaskNamePrefix + scanName;
        }

        public static bool TrySaveScheduledScanToTask(ScheduledScanItem item, IntPtr owner)
        {
            try
            {
                using (TaskService service = new TaskService())
                {
                    TaskDefinition definition = service.NewTask();
                    definition.RegistrationInfo.Description = item.Name;
                    definition.Settings.Enabled = item.IsEnabled;
                    // StartWhenAvailable lets a run that was missed while the machine was off
                    // happen as soon as possible afterwards.
                    definition.Settings.StartWhenAvailable = true;
                    // A Frequency below 1 becomes 1, a daily run. The start joins the day of
                    // StartDate with the time of day of ScanTime, so a start date at 15:20 and a
                    // scan time of 09:00 give 09:00 on that day.
                    definition.Triggers.Add(new DailyTrigger((short)Math.Max(1, item.Frequency))
                    {
                        StartBoundary = item.StartDate.Date + item.ScanTime.TimeOfDay
                    });

                    string programFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                    // The scan file path is quoted so a path with spaces stays one argument, and
                    // the scanner runs with the program folder as its working folder.
                    definition.Actions.Add(new ExecAction(Path.Combine(programFolder, "WzScanner.exe"),
                        "/schedule \"" + item.ScanFileName + "\"", programFolder));

                    // The task is stored in the root task folder under the prefixed scan name, the
                    // same name TryDeleteTask builds.
                    service.RootFolder.RegisterTaskDefinition(GetTaskName(item.Name), definition);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool TryDeleteTask(string scanName)
        {
            try
            {
                using (TaskService service = new TaskService())
                {
                    // The false argument keeps a missing task from throwing, so deleting a scan
                    // that never had a task still returns true.
                    service.RootFolder.DeleteTask(GetTaskName(scanName), false);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
