/*
 * Names a few network failure statuses with numbers matching the framework's status values, so a
 * cast converts either way.
 */
namespace RecipientService
{
    // https://msdn.microsoft.com/en-us/library/system.net.webexceptionstatus(v=vs.110).aspx
    // System.Net.WebExceptionStatus.*
    public enum WebExceptionStatusExtension
    {
        NameResolutionFailure = 1,
        ReceiveFailure = 3,
        ConnectionClosed = 8,
        KeepAliveFailure = 12,
        Timeout = 14,
    }
}
