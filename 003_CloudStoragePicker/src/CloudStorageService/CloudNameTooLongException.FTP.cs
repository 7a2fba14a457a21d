namespace RecipientService
{
    /// <summary>
    /// The form the FTP entries throw on a name beyond the server's limit, with no message.
    /// </summary>
    public partial class CloudNameTooLongException
    {
        public CloudNameTooLongException() : base()
        {
        }
    }
}
