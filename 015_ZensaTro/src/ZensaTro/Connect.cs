using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Extensibility;
using Microsoft.Office.Core;
using MiraTia.API;
using Word = Microsoft.Office.Interop.Word;

namespace ZensaTro
{
  /// <summary>
  /// The class Office loads: it creates the application's add-in when QuavoTor is installed in a
  /// supported version, and runs its commands from the ribbon.
  /// </summary>
  [ComVisible(true), Guid("6E2A1F3C-8B7D-4C5E-9A41-2D3F5B6C7E80"), ProgId("ZensaTro.Connect"), ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class Connect : IDTExtensibility2, IRibbonExtensibility
  {
    const string RibbonXml =
      "<customUI xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\"><ribbon><tabs><tab idMso=\"TabHome\">" +
      "<group id=\"QuavoTorGroup\" label=\"QuavoTor\">" +
      "<button id=\"ZipDocument\" label=\"Zip\" onAction=\"OnZipDocument\"/>" +
      "<button id=\"SaveAndZipDocument\" label=\"Save and Zip\" onAction=\"OnSaveAndZipDocument\"/>" +
      "</group></tab></tabs></ribbon></customUI>";

    OfficeAddin addin;

    public void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
    {
      if (!QuavoTorRegistry.DoesQuavoTorRegister)
        return;
      UILanguage.Culture = QuavoTorRegistry.Language.InstalledUILanguage;
      Word._Application word = Application as Word._Application;
      if (word == null)
        return;
      WXFLibApi.Init("QuavoTor Express");
      addin = new WordAddin(word);
    }

    public void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
    {
      if (addin == null)
        return;
      addin = null;
      WXFLibApi.Deinit();
    }

    public void OnAddInsUpdate(ref Array custom)
    {
    }

    public void OnStartupComplete(ref Array custom)
    {
    }

    public void OnBeginShutdown(ref Array custom)
    {
    }

    /// <summary>
    /// No ribbon when the add-in did not start.
    /// </summary>
    public string GetCustomUI(string RibbonID)
    {
      return addin == null ? null : RibbonXml;
    }

    public CommandResult OnZipDocument(IRibbonControl control)
    {
      return addin.ZipDocument(Process.GetCurrentProcess().MainWindowHandle);
    }

    public CommandResult OnSaveAndZipDocument(IRibbonControl control)
    {
      return addin.SaveAndZipDocument(Process.GetCurrentProcess().MainWindowHandle);
    }
  }
}
