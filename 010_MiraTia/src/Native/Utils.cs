using System;
using System.IO;

namespace MiraTia.Utils
{
    public delegate void ComAction();

    public delegate T ComAction<T>();

    public delegate void ReinitAction();

    /// <summary>
    /// How ConversionProgressBar runs the transforms: one file at a time, or the pre/post/final
    /// passes over the whole list.
    /// </summary>
    public enum ConvertType
    {
        StdConvert,
        InitialConvert,
        PostConvert,
        FinalConvert,
    }

    /// <summary>
    /// A new empty folder under the user's temp folder; with autoDelete it is removed with its
    /// content on Dispose.
    /// </summary>
    public sealed class TempDirectory : IDisposable
    {
        private readonly bool autoDelete;

        public TempDirectory(bool autoDelete)
        {
            this.autoDelete = autoDelete;
            Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Folder);
        }

        public string Folder { get; private set; }

        public void Dispose()
        {
            if (autoDelete && Directory.Exists(Folder))
            {
                try
                {
                    Directory.Delete(Folder, true);
                }
                catch (IOException)
                {
                }
            }
        }
    }

    /// <summary>
    /// The library's own strings.
    /// </summary>
    internal static class Resource
    {
        internal const string APP_TITLE = "QuavoTor";
        internal const string PROGRESSBAR_COMPLETE = "Conversion complete.";
        internal const string PROGRESSBAR_CANCEL = "Canceling...";
    }
}
