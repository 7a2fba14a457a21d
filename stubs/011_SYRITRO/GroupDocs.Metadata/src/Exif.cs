// Stand-in for GroupDocs.Metadata's EXIF types (IExif, ExifPackage with its Exif IFD and GPS parts, TiffTag,
// TiffTagID), kept in a Magick.NET ExifProfile; an emptied value is removed from the profile.
using System.Linq;
using ImageMagick;

namespace GroupDocs.Metadata.Standards.Exif
{
    public interface IExif
    {
        ExifPackage ExifPackage { get; set; }
    }

    public enum TiffTagID
    {
        Orientation = 274,
        XPComment = 0x9C9C,
        XPSubject = 0x9C9F,
    }

    public class TiffTag
    {
        internal TiffTag(TiffTagID id, object value)
        {
            TagID = id;
            Value = value;
        }

        public TiffTagID TagID { get; }

        internal object Value { get; }
    }

    public class ExifPackage
    {
        internal readonly ExifProfile Profile;

        public ExifPackage() : this(new ExifProfile())
        {
        }

        internal ExifPackage(ExifProfile profile)
        {
            Profile = profile;
            ExifIfdPackage = new ExifIfdPackage(this);
            GpsPackage = new ExifGpsPackage(this);
        }

        internal string Get(ExifTag<string> tag)
        {
            return Profile.GetValue(tag)?.Value;
        }

        internal void Set(ExifTag<string> tag, string value)
        {
            if (string.IsNullOrEmpty(value))
                Profile.RemoveValue(tag);
            else
                Profile.SetValue(tag, value);
        }

        public string Artist { get { return Get(ExifTag.Artist); } set { Set(ExifTag.Artist, value); } }
        public string Copyright { get { return Get(ExifTag.Copyright); } set { Set(ExifTag.Copyright, value); } }
        public string DateTime { get { return Get(ExifTag.DateTime); } set { Set(ExifTag.DateTime, value); } }
        public string ImageDescription { get { return Get(ExifTag.ImageDescription); } set { Set(ExifTag.ImageDescription, value); } }
        public string Make { get { return Get(ExifTag.Make); } set { Set(ExifTag.Make, value); } }
        public string Model { get { return Get(ExifTag.Model); } set { Set(ExifTag.Model, value); } }
        public string Software { get { return Get(ExifTag.Software); } set { Set(ExifTag.Software, value); } }

        public ExifIfdPackage ExifIfdPackage { get; }

        public ExifGpsPackage GpsPackage { get; }

        public TiffTag this[TiffTagID id]
        {
            get
            {
                object value = null;
                switch (id)
                {
                    case TiffTagID.Orientation:
                        value = Profile.GetValue(ExifTag.Orientation)?.Value;
                        break;
                    case TiffTagID.XPComment:
                        value = Profile.GetValue(ExifTag.XPComment)?.Value;
                        break;
                    case TiffTagID.XPSubject:
                        value = Profile.GetValue(ExifTag.XPSubject)?.Value;
                        break;
                }
                return value == null ? null : new TiffTag(id, value);
            }
        }

        public void Set(TiffTag tag)
        {
            // Any other tag ID is ignored here, and the indexer gives null for it, whereas the
            // library's ExifPackage reads and writes any TIFF tag.
            switch (tag.TagID)
            {
                case TiffTagID.Orientation:
                    Profile.SetValue(ExifTag.Orientation, (ushort)tag.Value);
                    break;
                case TiffTagID.XPComment:
                    Profile.SetValue(ExifTag.XPComment, (byte[])tag.Value);
                    break;
                case TiffTagID.XPSubject:
                    Profile.SetValue(ExifTag.XPSubject, (byte[])tag.Value);
                    break;
            }
        }

        public bool Remove(TiffTagID id)
        {
            switch (id)
            {
                case TiffTagID.Orientation:
                    return Profile.RemoveValue(ExifTag.Orientation);
                case TiffTagID.XPComment:
                    return Profile.RemoveValue(ExifTag.XPComment);
                case TiffTagID.XPSubject:
                    return Profile.RemoveValue(ExifTag.XPSubject);
            }
            return false;
        }
    }

    public class ExifIfdPackage
    {
        private readonly ExifPackage owner;

        internal ExifIfdPackage(ExifPackage owner)
        {
            this.owner = owner;
        }

        public string BodySerialNumber { get { return owner.Get(ExifTag.SerialNumber); } set { owner.Set(ExifTag.SerialNumber, value); } }

        public string CameraOwnerName { get { return owner.Get(ExifTag.OwnerName); } set { owner.Set(ExifTag.OwnerName, value); } }

        /// <summary>The raw comment (character-code prefix and text); null removes it.</summary>
        public byte[] UserComment
        {
            get { return owner.Profile.GetValue(ExifTag.UserComment)?.Value; }
            set
            {
                if (value == null)
                    owner.Profile.RemoveValue(ExifTag.UserComment);
                else
                    owner.Profile.SetValue(ExifTag.UserComment, value);
            }
        }
    }

    public class ExifGpsPackage
    {
        private readonly ExifPackage owner;

        internal ExifGpsPackage(ExifPackage owner)
        {
            this.owner = owner;
        }

        /// <summary>Removes every GPS value.</summary>
        public void Sanitize()
        {
            foreach (var value in owner.Profile.Values.Where(v => v.Tag.ToString().StartsWith("GPS")).ToList())
                owner.Profile.RemoveValue(value.Tag);
        }
    }
}
