using System;

namespace CloudStoragePicker
{
    /// <summary>
    /// The host's record of one recent archive: the "xd" value beside its path in the recent
    /// archives key. Either the fields are split by the GUID token (creator id, account id,
    /// nickname, contained files, legacy picker type, "zipped:unzipped" sizes, name, id, and from
    /// V240 on the folder the archive is in), or, in the oldest form, by '|' (creator id,
    /// contained files, legacy picker type, sizes, name, id).
    /// </summary>
    public static class CloudRecentFile
    {
        private const string FieldSeparator = "{35ec3dcb-22e0-4fad-b941-06e0f37873fe}";

        /// <summary>
        /// The form without the folder (the 2.25/2.30 panes).
        /// </summary>
        public static bool TryGetContainsFilesInfo(string fileInfo, out string containsFiles, out long unZipedSize, out long zipedSize,
            out string fileID, out int pickerCreatorId, out string pickerAuthId, out string authNickName, out string fileName)
        {
            string folderPath;
            return TryGetContainsFilesInfo(fileInfo, out containsFiles, out unZipedSize, out zipedSize, out fileID, out pickerCreatorId,
                out pickerAuthId, out authNickName, out fileName, out folderPath);
        }

        /// <summary>
        /// False, with every value empty or zero, when the record has another field count or a
        /// number does not parse. Contained-file names are stored colon-separated and given
        /// comma-separated ("a.txt:b.txt" gives "a.txt, b.txt").
        /// </summary>
        public static bool TryGetContainsFilesInfo(string fileInfo, out string containsFiles, out long unZipedSize, out long zipedSize,
            out string fileID, out int pickerCreatorId, out string pickerAuthId, out string authNickName, out string fileName, out string folderPath)
        {
            containsFiles = fileID = pickerAuthId = authNickName = fileName = folderPath = string.Empty;
            unZipedSize = zipedSize = 0L;
            pickerCreatorId = 0;
            if (string.IsNullOrEmpty(fileInfo))
                return false;

            bool guidForm = fileInfo.Contains(FieldSeparator);
            string[] fields = guidForm ? fileInfo.Split(new[] { FieldSeparator }, StringSplitOptions.None) : fileInfo.Split('|');
            if (guidForm ? fields.Length != 8 && fields.Length != 9 : fields.Length != 6)
                return false;
            // The fields after the creator id, in the order of the record's form.
            int files = guidForm ? 3 : 1, sizes = guidForm ? 5 : 3;
            string[] size = fields[sizes].Split(':');
            long zipped, unzipped;
            int creatorId;
            if (!int.TryParse(fields[0], out creatorId) || size.Length != 2 || !long.TryParse(size[0], out zipped) || !long.TryParse(size[1], out unzipped))
                return false;
            pickerCreatorId = creatorId;
            zipedSize = zipped;
            unZipedSize = unzipped;
            containsFiles = fields[files].Replace(":", ", ");
            fileName = fields[sizes + 1];
            fileID = fields[sizes + 2];
            if (guidForm)
            {
                pickerAuthId = fields[1];
                authNickName = fields[2];
                if (fields.Length == 9)
                    folderPath = fields[8];
            }
            return true;
        }
    }
}
