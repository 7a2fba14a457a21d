using System;
using System.IO;
using MiraTia.API;
using MiraTia.Utils;

namespace ZensaTro
{
  /// <summary>
  /// How a command ended, as far as the calls it makes tell.
  /// </summary>
  public enum CommandResult
  {
    Done,
    /// <summary>The user canceled a dialog.</summary>
    Canceled,
    /// <summary>The zip library could not write the zip.</summary>
    Failed,
    /// <summary>The licence check (the nag, or the Pro check) stopped the command.</summary>
    Refused,
  }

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
    /// </summary>
    public CommandResult ZipDocument(IntPtr owner)
    {
      if (!MayRun(owner))
        return CommandResult.Refused;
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
    /// file.
    /// </summary>
    public CommandResult SaveAndZipDocument(IntPtr owner)
    {
      if (!MayRun(owner))
        return CommandResult.Refused;
      using (OfficeDocument doc = GetOfficeDoc())
      {
        if (!doc.Save())
          return CommandResult.Canceled;
        return Zip(owner, doc, delegate { return doc.FullName; });
      }
    }

    /// <summary>
    /// The licence check before a command: an unregistered copy shows the nag and goes on only
    /// when the nag lets it and the evaluation has not expired; then the command must pass the
    /// Pro check.
    /// </summary>
    static bool MayRun(IntPtr owner)
    {
      if (!Misc.IsRegistered() && (!Misc.Nag(owner) || Misc.IsEvalExpired()))
        return false;
      return Misc.CheckRequirePro(owner);
    }

    static CommandResult Zip(IntPtr owner, OfficeDocument doc, Func<string, string> source)
    {
      string folder = doc.IsNew ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : Path.GetDirectoryName(doc.FullName);
      string file = Path.GetFileNameWithoutExtension(doc.FullName) + ".zip";
      string password;
      Compression compression = Compression.DEFLATE;
      Encryption encryption = Encryption.CRYPT_NONE;
      ConversionFlag conversion = ConversionFlag.NONE;
      if (!SaveZipDialog.Show(owner, ref folder, ref file, out password, ref compression, ref encryption, ref conversion))
        return CommandResult.Canceled;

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
        if (!zip.Zip(owner))
          return CommandResult.Failed;
        // The library shows the results nag when it is due (once a day).
        zip.ResultsNag(owner);
        return CommandResult.Done;
      }
    }
  }
}
