namespace IMService
{
    /// <summary>
    /// Selected web exception states by their numeric values.
    /// </summary>
    internal enum WebExceptionStatusExtension : int
    {
        /// <summary>
        /// Numeric values only; they are compared against web exception status codes.
        /// </summary>
        NameResolutionFailure = 1,
        ReceiveFailure = 3,
        ConnectionClosed = 8,
        KeepAliveFailure = 12
    }
}
