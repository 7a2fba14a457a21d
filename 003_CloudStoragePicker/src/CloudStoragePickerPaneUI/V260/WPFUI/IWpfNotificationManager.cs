using System;
using System.Collections.Generic;
using CloudStoragePicker;
using System.Windows.Media;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    /// <summary>
    /// Provides access to social media and instant message providers for sharing.
    /// </summary>
    public interface IWpfNotificationManager : V250.WPFUI.IWpfNotificationManager
    {
        // (the providers, their share and IM calls: V250's manager, the same members)

        /// <summary>
        /// On failure, errorMessage receives the reason.
        /// </summary>
        Boolean IMLogin(Int32 providerId, ref String errorMessage);
    }
}
