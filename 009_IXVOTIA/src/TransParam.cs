namespace IXVOTIA
{
    /// <summary>
    /// What Transform hands to a converter: the path of the file to write.
    /// </summary>
    public class TransParam
    {
        public string OutputFile { get; set; } = string.Empty;
    }
}
