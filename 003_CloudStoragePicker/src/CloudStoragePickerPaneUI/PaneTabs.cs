using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI
{
    public static class PaneTabs
    {
        /// <summary>
        /// The tab whose frame shows a page with the view model; null when none does.
        /// </summary>
        public static TTab RelatedTab<TTab>(IEnumerable<TTab> tabs, Func<TTab, Frame> frameOf, object pageViewModel) where TTab : class
        {
            foreach (var tab in tabs)
            {
                var frame = frameOf(tab);
                var page = frame == null ? null : frame.Content as FrameworkElement;
                if (page != null && page.DataContext == pageViewModel)
                    return tab;
            }
            return null;
        }
    }
}
