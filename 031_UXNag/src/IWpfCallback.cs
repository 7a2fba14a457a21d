/*
 * Declares the contract a host implements so the WPF UI can report pane tab-stop moves, activation
 * and sign-in actions, and read language, licence, grace-period, DPI and hardware data. It also
 * defines the numeric message and parameter ids the two sides exchange.
 */
using System;

namespace UXNag
{
    public interface IWpfCallback
    {
        void OnPaneTabStops(int wparam, int lparam);

        void OnShowWhereRegInfoDlg(IntPtr lparam);
        
        /// <summary>
        /// The outcome comes back only through errorCode, since the method returns nothing.
        /// </summary>
        void OnActivateByRegCode(IntPtr lparam, string authEmail, string authCode, out int errorCode);

        void OnCheckAuthInClipboard(out string authEmail, out string authCode);

        void OnHideUXNagBanner(int wparam);

        void GetLang(out string lang);

        int GetDaysInstalled();
        
        int GetOpend();

        int GetDPI();

        void GetHardwareId(out string hardwareId);
        
        void GetGraceBannerInfo(out int graceMode, out int remainDays, out string emailAddress);
        
        int GetRegActLibLicenseType();

        void ShowOldStyleNag();

        void GetQuavoTorSuite(out string suite);
        
        bool RocIsSignedIn();
        
        void RocSignIn(IntPtr lparam);

        void RocSwitchAccounts();

        void RocSignOut();

        void RocGetUserEmail(out string userEmail);

        void RocGetUserName(out string userName);
    }

	/// <summary>
	/// Tab-stop ids are decimal, while the banner ids are consecutive hex values starting at
	/// 0x32DE.
	/// </summary>
	public enum MessageId
	{
		ID_WPFPANE_CHANGE_TABSTOP = 9951,
		ID_WPFPANE_BEGIN_TABSTOP = 9952,
        
		ID_REFRESH_UXNAG_BANNER = 0x32DE,
		ID_HIDE_UXNAG_BANNER = 0x32DF,
		ID_REFRESH_AVATAR_BANNER_TO_SIGNED_IN = 0x32E0,
        ID_REFRESH_AVATAR_BANNER_TO_SIGNED_OUT = 0x32E1,
        ID_SHOW_UPDATE_BANNER = 0x32E2
	}
    
	/// <summary>
	/// The first two values show whether Shift was held when a tab stop changed.
	/// </summary>
	public enum MessageParamId
    {
	    ID_WPFPANE_WITHOUTSHIFT_LPATAM = 0,
	    ID_WPFPANE_WITHSHIFT_LPATAM = 1,
	    ID_WPFUXNAGPANE = 8
    }
}
