using System;
using System.Collections.Generic;
using GalroVel.Model;

namespace GalroVel
{
    /// <summary>
    /// A background tool as its hosts drive it: LordeZa (Init, SetConfigData, Run, Deinit) and the
    /// native bridge (tool flags, names, statistics, the action window).
    /// </summary>
    public interface IGalroVelBase
    {
        bool Init();
        void Deinit();
        bool Run();
        void SetConfigData(BGToolConfigData configData);
        BGToolConfigData GetConfigData();
        bool SaveXML();
        bool InitOK();
        bool IsCanned();
        int GetID();
        Guid GetGuid();
        string GetInternalName();
        string GetToolDisplayName();
        string GetDescription();
        bool RequiresPro();
        bool SupportsDateFilter();
        bool SupportsFileNameFilter();
        bool SupportsExcludedFolders();
        bool UserModifiableDateFilter();
        bool UserModifiableFileNameFilter();
        bool IsConfigLocked();
        bool IsLocked();
        bool UsesLastAccessTimestamp();
        bool ShowActions(string tmpFile, IntPtr parentWnd, bool isProOrEvalProPhaseOrEnterprise, string upgradeOrBuyUri);
        bool GetStatistics(out int usedCount, out int dismissedCount, out DateTime time, bool setCapturedTime = false);
        bool ResetStatistics();
        void TakeAction();
        void TakeAutomateAction();
    }

    /// <summary>
    /// What the action window and its view models read from the tool.
    /// </summary>
    public interface IGalroVelInfo
    {
        BaseBGTFolder CurrentFolder { get; }
        Guid GetGuid();
        BGToolType GetBGToolType();
        BGTUICategory GetToolUICategory();
        string GetSessionDataPath();
        string GetWindowTitle();
        DlgTemplate GetDlgTemplate();
        BGTDestFolder GetDestFolder();
        int GetMinAccessDays();
        int GetMaxAccessDays();
        string GetPrimaryMessage(out bool isShowToolTip, out string labelToolTip);
        string GetOrganizerMessage();
        string GetSecondaryMessage();
        string GetFileListName();
        bool PrimaryMessageNeedTooltip { get; }
    }

    /// <summary>
    /// A row of the action list: a file or a folder.
    /// </summary>
    public interface IBGTEntry
    {
        string Name { get; set; }
        string FullPath { get; set; }
        BaseBGTFolder Parent { get; set; }
        bool Ignored { get; set; }
        bool Filtered { get; set; }
        bool IsSelected { get; set; }
    }

    /// <summary>
    /// A row of the ignored-files database.
    /// </summary>
    public interface IIgnoredFile
    {
        int Id { get; set; }
        string Hash { get; set; }
        string FullPath { get; set; }
        DateTime? LastAccessDate { get; set; }
    }
}

namespace GalroVel.Notifications
{
    /// <summary>
    /// Shows the notification of a tool run (toast or the WPF notification window).
    /// </summary>
    public interface INotificationCallback
    {
        void SetNotificationData(NotificationData notificationData);
        bool ShowNotification(string guid);
        void RevokeNotification(string guid);
    }
}
