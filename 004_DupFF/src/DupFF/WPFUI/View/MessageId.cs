namespace DupFF.WPFUI.View
{
    /// <summary>
    ///  Windows Message Id enum class
    /// </summary>
    public enum MessageId
    {
        /// <summary>
        /// Windows message id for ID_REFRESH_UXNAG_BANNER
        /// </summary>
        ID_REFRESH_UXNAG_BANNER                     = 13022
        
    }
}
