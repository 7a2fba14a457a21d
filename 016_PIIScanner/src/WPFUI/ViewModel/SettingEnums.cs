using System;

namespace PIIScanner.WPFUI.ViewModel
{
    /// <summary>
    /// PII categories a scan looks for; saved by name in Settings.CategoriesSetting.
    /// </summary>
    [Flags]
    public enum InfomationCategories
    {
        None = 0,
        Personal = 1,
        Financial = 2,
        Government = 4,
        All = Personal | Financial | Government,
    }

    /// <summary>
    /// File types a scan takes; saved by name in Settings.FileTypeSetting.
    /// </summary>
    [Flags]
    public enum ScanFileType
    {
        None = 0,
        TextDoc = 1,
        Word = 2,
        PDF = 4,
        Excel = 8,
        Images = 16,
        All = TextDoc | Word | PDF | Excel | Images,
    }

    public enum TabId
    {
        ScanTab,
        ResultTab,
        SettingTab,
    }

    /// <summary>
    /// Indexes of the preview zoom combo box: 16 presets, then actual size (ONE_HUNDRED_NYMERIC),
    /// then size to fit.
    /// </summary>
    public enum ZoomInOutOptions
    {
        TEN,
        TWENTY_FIVE,
        FIFTY,
        SEVENTY_FIVE,
        ONE_HUNDRED,
        ONE_HUNDRED_TEN,
        ONE_HUNDRED_TWENTY_FIVE,
        ONE_HUNDRED_FIFTY,
        ONE_HUNDRED_SEVENTY_FIVE,
        TWO_HUNDRED,
        TWO_HUNDRED_FIFTY,
        THREE_HUNDRED,
        THREE_HUNDRED_FIFTY,
        FOUR_HUNDRED,
        FIVE_HUNDRED,
        SIX_HUNDRED,
        ONE_HUNDRED_NYMERIC,
        SIZE_TO_FIT,
    }
}
