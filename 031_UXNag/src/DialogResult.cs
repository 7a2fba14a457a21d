namespace UXNag
{
    /// <summary>
    /// Results the banner hands to IWpfCallback.OnHideUXNagBanner. TrialRemind ("remind me later")
    /// hides the banner for now, so it carries the host's hide-banner command id, the same value
    /// the trial banner's Dismiss passes.
    /// </summary>
    public enum DialogResult
    {
        TrialRemind = MessageId.ID_HIDE_UXNAG_BANNER
    }
}
