using System;
using System.IO;
using MiraTia.API;
using MiraTia.Utils;

namespace ZensaTro
{
  /// <summary>
  /// The add-in's commands. Each runs on the document that is active when the user picks it; the
  /// application's add-in gives that document through GetOfficeDoc.
  /// </summary>
  abstract class OfficeAddin
  {
    protected abstract OfficeDocument GetOfficeDoc();

    /// <summary>
    /// Zips a copy of the document (of its saved file; a new document as it is now) under the
    /// name and options chosen in the save-as-zip dialog, leaving the open document as it is.
    /// False when the user cancels or zipping fails.
    /// </summary>
    public bool ZipDocument(IntPtr owner)
    {
      using (OfficeDocument doc = GetOfficeDoc())
      {
        return Zip(owner, doc, delegate (string folder)
        {
          string copy = Path.Combine(folder, Path.GetFileName(doc.FullName));
          doc.SaveCopyAs(copy);
          return copy;
        });
      }
    }

    /// <summary>
    /// Saves the document through the application's Save As dialog first, then zips the saved
    /// file. False when the user cancels either dialog or zipping fails.
    /// </summary>
    public bool SaveAndZipDocument(IntPtr owner)
    {
      using (OfficeDocument doc = GetOfficeDoc())
      {
        if (!doc.Save())
          return false;
        return Zip(owner, doc, delegate { return doc.FullName; });
      }
    }

    static bool Zip(IntPtr owner, OfficeDocument doc, Func<string, string> source)
    {
      string folder = doc.IsNew ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : Path.GetDirectoryName(doc.FullName);
      string file = Path.GetFileNameWithoutExtension(doc.FullName) + ".zip";
      string password;
      Compression compression = Compression.DEFLATE;
      Encryption encryption = Encryption.CRYPT_NONE;
      ConversionFlag conversion = ConversionFlag.NONE;
      if (!SaveZipDialog.Show(owner, ref folder, ref file, out password, ref compression, ref encryption, ref conversion))
        return false;

      using (TempDirectory temp = new TempDirectory(true))
      using (Zipping zip = new Zipping())
      {
        zip.SetZipName(Path.Combine(folder, file));
        zip.SetTempFolder(temp.Folder);
        zip.SetCompression(compression);
        if (!String.IsNullOrEmpty(password))
        {
          zip.SetEncrypt(encryption);
          zip.SetPassword(password);
        }
        zip.AddFile(source(temp.Folder));
        return zip.Zip(owner);
      }
    }
  }
}
