namespace GalroVel
{
    /// <summary>
    /// The file cleaner (temp, downloads, documents, pictures, recycle bin, quick access, cloud
    /// folders): the scan and notification of GalroVelEx.
    /// </summary>
    public class GalroVelFileCleaner : GalroVelEx
    {
        public GalroVelFileCleaner(string bgtFilename) : base(bgtFilename)
        {
        }
    }

    /// <summary>
    /// The duplicate finder: its virtual folder groups the listed files by size and content.
    /// </summary>
    public class GalroVelDeduplicator : GalroVelEx
    {
        public GalroVelDeduplicator(string bgtFilename) : base(bgtFilename)
        {
        }
    }

    /// <summary>
    /// The photo organizer: moves photos into dated folders under the destination folder.
    /// </summary>
    public class GalroVelOrganizer : GalroVelEx
    {
        public GalroVelOrganizer(string bgtFilename) : base(bgtFilename)
        {
        }
    }
}
