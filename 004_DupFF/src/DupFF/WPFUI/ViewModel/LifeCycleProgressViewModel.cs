namespace DupFF.WPFUI.ViewModel
{

    /// <summary>
    ///  Grace Period Mode Enum Class
    /// </summary>
    public enum GracePeriodMode
    { 
        /// <summary>
        /// Blue Grace Period
        /// </summary>
        BlueGracePeriod,

        /// <summary>
        /// Orange Grace Period
        /// </summary>
        OrangeGracePeriod,

        /// <summary>
        /// Red Grace Period
        /// </summary>
        RedGracePeriod,

        /// <summary>
        /// Blue Login
        /// </summary>
        BlueLogin
    }
	
    /// <summary>
    ///  Trial Period Mode 
    /// </summary>
    public enum TrialPeriodMode
    { 
        /// <summary>
        /// Green Period
        /// </summary>
        GreenTrialPeriod,

        /// <summary>
        /// Orange Period
        /// </summary>
        OrangeTrialPeriod,

        /// <summary>
        /// Red Period
        /// </summary>
        RedTrialPeriod,

        /// <summary>
        /// Blue Period
        /// </summary>
        BlueSubscribe
    }
}
