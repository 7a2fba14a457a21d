/*
 * Chooses how notifications are shown and runs the command the user picks. On Windows 10 or later
 * it loads a notification class from a separate assembly by reflection. When that is not possible,
 * it falls back to a modal NotificationWindow. Both receive TakeAction, which maps the chosen
 * button to an argument of the notification's command line and passes that argument to the
 * QuavoTor executable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using System.Text;
using Microsoft.Win32.SafeHandles;
using GalroVel.Model;

namespace GalroVel.Notifications
{
	public class NotificationHandler
	{
		private const string Win10DllName = "DormeVio.dll";
		private const string Win10ClassName = "GalroVel.Notifications.Win10Notification";
		private const int CSIDL_COMMON_PROGRAMS = 0x17;
		private const int MAX_PATH = 260;

		[DllImport("shell32.dll", EntryPoint = "SHGetSpecialFolderPath")]
		private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] StringBuilder lpszPath, int nFolder, bool fCreate);

		public static INotificationCallback GetNotificationCallBack()
		{
			INotificationCallback notifiaction = null;
			if (System.Environment.OSVersion.Version.Major >= 10)
			{
				notifiaction = GetWin10Notifiaction(TakeAction);
			}
			if (notifiaction == null)
			{
				notifiaction = new NormalNotification(TakeAction);
			}
			return notifiaction;
		}

		/// <summary>
		/// Any failure, from loading the assembly to a type that does not implement the interface,
		/// yields null and so leads to the fallback.
		/// </summary>
		private static INotificationCallback GetWin10Notifiaction(Action<int, string> takeAction)
		{
			try
			{
				Assembly win10Notification = Utils.GetAssembly(Win10DllName);
				Type t = win10Notification.GetType(Win10ClassName);
				object o = Activator.CreateInstance(t, takeAction);
				return o as INotificationCallback;
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// ret is the numeric value of the chosen result and serves as an index into the parsed
		/// command line. An index past its end runs nothing.
		/// </summary>
		private static void TakeAction(int ret, string cmd) 
		{
			string[] argList = RegeditOperation.GetCommandLine(cmd);
			if (ret < argList.Length)
			{
				RunQuavoTor(argList[ret]);
			}
		}

		/// <summary>
		/// Does nothing when the command is empty or the QuavoTor executable is not at the path
		/// Utils reports. The process is started without waiting for it.
		/// </summary>
		public static void RunQuavoTor(string cmd)
		{
			if (string.IsNullOrEmpty(cmd))
				return;
			string quavoTorPath = Utils.GetQuavoTorExecutePath();
			if (!File.Exists(quavoTorPath))
				return;
			Process.Start(quavoTorPath, cmd);
		}
	}

	class NormalNotification : INotificationCallback
	{
		private Action<int, string> _takeAction;
		private NotificationData _data = null;

		public NormalNotification(Action<int, string> takeAction)
		{
			_takeAction = takeAction;
		}

		public void SetNotificationData(NotificationData data)
		{
			_data = data;
		}

		/// <summary>
		/// Returns false when there is no data or on any exception. Otherwise it returns false only
		/// when the user picks Ignore, and true for other choices or when the window closes with no
		/// choice.
		/// </summary>
		public bool ShowNotification(string guid)
		{
			if (_data == null)
				return false;

			var showAction = new Func<bool>(() =>
			{
				var notification = new NotificationWindow(_data);
				notification.ShowDialog();
				if (notification.Result.HasValue && notification.Result.Value != NotificationResult.Unknown)
				{
					int ret = Convert.ToInt32(notification.Result);
					if (null != _takeAction)
						_takeAction(ret, _data.CommandLine);
					return notification.Result.Value != NotificationResult.Ignore;
				}

				return true;
			});

			try
			{
				// When the notification names an existing file, that file is opened with no
				// sharing for as long as the dialog is open, so other processes cannot open it
				// meanwhile. If the file cannot be opened, the exception makes the method return
				// false without showing anything.
				if (!_data.NoFile && null != _data.FileName && File.Exists(_data.FileName))
				{
					using (new FileStream(_data.FileName, FileMode.Open, FileAccess.Read, FileShare.None))
					{
						return showAction();
					}
				}
				else
				{
					return showAction();
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void RevokeNotification(string guid)
		{
		}
	}
}
