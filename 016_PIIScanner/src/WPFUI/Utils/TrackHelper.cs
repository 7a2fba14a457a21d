using System;

namespace PIIScanner.WPFUI.Utils
{
    /// <summary>
    /// Actions taken on the Results tab, as logged by TrackHelper.
    /// </summary>
    public enum ResultsTabAction
    {
        Dismiss,
        Preview,
        RemoveFromZip,
        DismissAll,
    }

    /// <summary>
    /// Usage log of the scanner, sent through the shared services' feature-event log in its
    /// "key=value|key=value" form.
    /// </summary>
    internal static class TrackHelper
    {
        public static void LogScanFileEvent(int fileCount, int categories, string fileTypes)
        {
            string strParams = string.Format("count={0}|categories={1}|filetypes={2}", fileCount, categories, fileTypes);
            LogFeatureEvent("feature.piiscanner-scan", strParams);
        }

        public static void LogActionAfterScanEvent(ResultsTabAction action)
        {
            string strParams = string.Format("action={0}", action.ToString().ToLowerInvariant());
            LogFeatureEvent("feature.piiscanner-action", strParams);
        }

        /// <summary>
        /// The usage log is best effort: a missing or failing shared-services library does not
        /// stop the scan or the action being logged.
        /// </summary>
        private static void LogFeatureEvent(string eventName, string strParams)
        {
            try
            {
                QuavoTorMethods.LogAppletFeatureEvent(eventName, strParams);
            }
            catch (Exception)
            {
            }
        }
    }
}
