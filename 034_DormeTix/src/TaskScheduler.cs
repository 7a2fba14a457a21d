/*
 * Creates, finds and deletes a per-user Windows scheduled task through the
 * Microsoft.Win32.TaskScheduler wrapper. The task runs this program's executable with /onlycheck.
 * Every method builds the name the same way, the fixed base name plus " - " and the user name, so
 * all of them address one task. CreateTask reads the prompt and frequency settings through
 * RegeditUtil and maps the frequency to a daily, weekly or monthly trigger. It registers the task
 * to run as the current user without elevation.
 */
using Microsoft.Win32.TaskScheduler;
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Principal;
using System.Diagnostics;
using System.Resources;
using System.Threading;
using Win=System.Windows;
using System.IO.Packaging;
using System.IO.Pipes;
using System.IO.MemoryMappedFiles;

namespace DormeTix
{
	internal class TaskScheduler
	{
		private static readonly string TaskName = "QuavoTor Updater";
		private static TaskService _service;

		/// <summary>
		/// The TaskService is created on first use and shared by every method afterwards.
		/// </summary>
		public static TaskService TaskService
		{
			get
			{
				if (_service == null)
					_service = new TaskService();
				return _service;
			}
		}

		public static Task GetTask()
		{
			string taskName = TaskName + " - " + Environment.UserName;
			// The true argument searches all folders; FindTask returns null when no task has this
			// name.
			return TaskService.FindTask(taskName, true);
		}

		public static void DeleteTask()
		{
			string taskName = TaskName + " - " + Environment.UserName;
			// The false argument makes deletion quiet when the task does not exist.
			TaskService.RootFolder.DeleteTask(taskName, false);
		}

		public static Task CreateTask()
		{
			TaskItem item = GetUpdateTaskSetting();

			TaskDefinition task = TaskService.NewTask();
			Trigger trigger;
			switch (item.frequency)
			{
				case TaskFrequency.Daily:
					trigger = new DailyTrigger((short)1);
					break;
				// The day is clamped to 28 so that it exists in every month; a task created on the
				// 31st runs on the 28th.
				case TaskFrequency.Monthly:
					// every day of month
					trigger = new MonthlyTrigger(
						DateTime.Now.Day > 28 ? 28 : DateTime.Now.Day, MonthsOfTheYear.AllMonths
						);
					break;
				case TaskFrequency.Weekly:
				default:
					// Today's weekday is converted by name into DaysOfTheWeek, and the task
					// repeats every week on that day.
					trigger = new WeeklyTrigger(
						(DaysOfTheWeek)Enum.Parse(typeof(DaysOfTheWeek),
						DateTime.Now.DayOfWeek.ToString()), (short)1
						);
					break;
			}
			Random rad = new Random();
			DateTime start = DateTime.Today.AddHours(9);
			// Next(60) gives 0 to 59 minutes, so the first run falls between 09:00 and 09:59
			// today.
			DateTime end = start.AddMinutes(rad.Next(60));
			trigger.StartBoundary = end;
			task.Triggers.Add(trigger);
			string exePath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), FileUtil.MakeExeFileName(CommonUtil.DormeTixExeName));
			string args = "/onlycheck";
			task.Actions.Add(new ExecAction("\"" + exePath + "\"", args));
			// A start that was missed, for example while the machine was off, runs as soon as
			// possible afterwards.
			task.Settings.StartWhenAvailable = true;
			task.RegistrationInfo.Author = WindowsIdentity.GetCurrent().Name;
			task.Principal.UserId = WindowsIdentity.GetCurrent().Name;
			task.Principal.RunLevel = TaskRunLevel.LUA;
			// LUA runs the task without elevation, and InteractiveToken runs it only while the
			// user is logged on.
			task.Principal.LogonType = TaskLogonType.InteractiveToken;
			string taskName = TaskName + " - " + Environment.UserName;
			var principal = TaskService.RootFolder.RegisterTaskDefinition(taskName, task);
			try
			{
				var account = WindowsIdentity.GetCurrent().User;
				TaskSecurity taskSecurity = principal.GetAccessControl();
				// Gives the current user full control in the registered task's access list.
				taskSecurity.AddAccessRule(new TaskAccessRule(account, TaskRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
				principal.SetAccessControl(taskSecurity);
			}
			catch (Exception ex)
			{
				throw ex;
			}

			return principal;
		}

		public static TaskItem GetUpdateTaskSetting()
		{
			string taskName = TaskName + " - " + Environment.UserName;
			TaskItem item = new TaskItem()
			{
				name = taskName,
				promptUser = RegeditUtil.GetWzUpdatePrompt(),
				frequency = RegeditUtil.GetWzUpdateFrequency()
			};
			return item;
		}
	}
}
