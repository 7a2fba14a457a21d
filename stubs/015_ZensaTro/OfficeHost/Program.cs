// The host example: plays Office's part for the add-in. It opens a document in the Word stand-in,
// loads the add-in through its entry class as Office does (OnConnection, GetCustomUI), runs one
// ribbon command and unloads it.
//   mono OfficeHost.exe <document> [zip|save-and-zip] [save-as-path]
// The zip dialog's answers come from MIRATIA_DIALOG_INPUT (see stubs/010_MiraTia/libapi.c).
using System;
using Extensibility;
using ZensaTro;

namespace OfficeHost
{
  public static class Program
  {
    public static int Main(string[] args)
    {
      if (args.Length < 1)
      {
        Console.Error.WriteLine("usage: OfficeHost <document> [zip|save-and-zip] [save-as-path]");
        return 2;
      }
      WordApplication word = new WordApplication();
      word.Open(args[0]);
      word.SaveAsChoice = args.Length > 2 ? args[2] : null;
      CommandResult? result = RunCommand(word, args.Length > 1 ? args[1] : "zip");
      Console.WriteLine(result == null ? "add-in not started: no supported QuavoTor installation"
        : result == CommandResult.Done ? "done"
        : result == CommandResult.Canceled ? "canceled"
        : result == CommandResult.Failed ? "zip failed"
        : "refused by the licence check (not registered)");
      return result == CommandResult.Done ? 0 : 1;
    }

    /// <summary>
    /// Loads the add-in into word, runs the ribbon command and unloads it; null when the add-in
    /// did not start (no ribbon).
    /// </summary>
    public static CommandResult? RunCommand(WordApplication word, string command)
    {
      Connect addin = new Connect();
      Array custom = new object[0];
      addin.OnConnection(word.Application, ext_ConnectMode.ext_cm_Startup, null, ref custom);
      try
      {
        if (addin.GetCustomUI("Microsoft.Word.Document") == null)
          return null;
        return command == "save-and-zip" ? addin.OnSaveAndZipDocument(null) : addin.OnZipDocument(null);
      }
      finally
      {
        addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
      }
    }
  }
}
