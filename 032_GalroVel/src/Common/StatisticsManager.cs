using System;
using System.Globalization;
using Microsoft.Win32;

namespace GalroVel
{
    /// <summary>
    /// A tool's usage statistics in its registry key: how often its notification was used or
    /// dismissed, when the counts were last captured, and the last run and its duration.
    /// </summary>
    public class StatisticsManager
    {
        private const string UsedCount = "UsedCount";
        private const string DismissedCount = "DismissedCount";
        private const string AutomateCount = "AutomateCount";
        private const string CapturedTime = "CapturedTime";
        private const string LastRunTime = "LastRunTime";
        private const string ElapsedTime = "ElapsedTime";
        private const string NotificationPending = "NotificationPending";

        private readonly RegistryKey _key;

        public StatisticsManager(RegistryKey key)
        {
            _key = key;
        }

        public int GetUsedCount() => GetInt(UsedCount);

        public int GetDismissedCount() => GetInt(DismissedCount);

        public DateTime GetCapturedTime() => GetTime(CapturedTime);

        /// <summary>
        /// Marks now as the time the counts were read by the main program.
        /// </summary>
        public void SetCaptured() => SetTime(CapturedTime, DateTime.Now);

        public void SetLastRunTime(DateTime time) => SetTime(LastRunTime, time);

        public void SetElapsedTime(TimeSpan elapsed) => _key.SetValue(ElapsedTime, elapsed.Ticks, RegistryValueKind.QWord);

        /// <summary>
        /// A notification was shown. If the one before was never acted on, it counts as dismissed.
        /// </summary>
        public void SetStartShowNotification()
        {
            if (GetInt(NotificationPending) != 0)
            {
                SetInt(DismissedCount, GetDismissedCount() + 1);
            }
            SetInt(NotificationPending, 1);
        }

        /// <summary>
        /// The user acted on the notification (the action window was opened).
        /// </summary>
        public void TakeAction()
        {
            SetInt(UsedCount, GetUsedCount() + 1);
            SetInt(NotificationPending, 0);
        }

        /// <summary>
        /// An automated run acted on the files without a notification.
        /// </summary>
        public void TakeAutomateAction()
        {
            SetInt(AutomateCount, GetInt(AutomateCount) + 1);
            SetInt(UsedCount, GetUsedCount() + 1);
        }

        public void ResetStatistics()
        {
            SetInt(UsedCount, 0);
            SetInt(DismissedCount, 0);
            SetInt(AutomateCount, 0);
            SetInt(NotificationPending, 0);
            SetTime(CapturedTime, DateTime.Now);
        }

        private int GetInt(string name) => _key.GetValue(name) is int value ? value : 0;

        private void SetInt(string name, int value) => _key.SetValue(name, value, RegistryValueKind.DWord);

        private DateTime GetTime(string name)
        {
            string text = _key.GetValue(name) as string;
            DateTime time;
            return text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time) ? time : DateTime.FromBinary(0);
        }

        private void SetTime(string name, DateTime time) => _key.SetValue(name, time.ToString("o", CultureInfo.InvariantCulture));
    }
}
