/*
 * Declares value-only enumerations for wizard page positions, wizard command identifiers, flat
 * control kinds and UI colour elements, with no behaviour of their own.
 */
using System.Windows.Forms;


namespace IMClient
{
    #region wz97 enums
	enum WzWizardPageTypes
	{
		WPT_NOT_USED        = 0,
		WPT_FIRST_PAGE      = 1,
		WPT_MID_PAGE        = 2,
		WPT_LAST_PAGE       = 3,
		WPT_ONLY_PAGE       = 4
	}


	enum WzOptionsDlgCommandIDs
	{
		ODCID_NOT_USED      = 0,
		ODCID_CANCEL        = 1,
		ODCID_NEXT          = 2,
		ODCID_BACK          = 3
	}
    #endregion

    #region FlatUIObjects user controls
    /// <summary>
    /// Members after the first count up by one, so FLAT_PWD is 12, and inserting a member renumbers
    /// every later one.
    /// </summary>
    enum WzCustomControlType
    {
        FLAT_BTN = 0,
        FLAT_BLUEBTN,
        FLAT_SETTINGSBTN,
        FLAT_SPLITBTN,
        FLAT_DROPBTN,
        FLAT_RADIO,
        FLAT_CHECKBOX,
        FLAT_TOGGLEBTN,
        FLAT_STATICTEXT,
        FLAT_EDIT,
        FLAT_PROGRESSBAR,
        FLAT_COMBOBOX,
        FLAT_PWD
    }

    /// <summary>
    /// Numbered implicitly from zero, so SIDEBAR_BG is 0 and GENERIC_LTGRAY is 10.
    /// </summary>
    enum UI_ELEMENT
    {
        SIDEBAR_BG,
        WIDE_PANE_BG,
        ZIP_PANE_BG,
        FOCAL_ITEM,
        HOVER_BG,
        HOVER_OUTLINE,
        SEL_BG,
        SEL_OUTLINE,
        GENERIC_DKGRAY,
        GENERIC_MEDGRAY,
        GENERIC_LTGRAY
    }
    #endregion
}
