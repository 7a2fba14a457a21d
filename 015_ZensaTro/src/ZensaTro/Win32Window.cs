/*
 * Wraps a raw window handle so it can be used wherever WinForms expects an IWin32Window.
 */
using System;
using System.Windows.Forms;

namespace ZensaTro
{
  class Win32Window : IWin32Window
  {
    IntPtr handle;

    public Win32Window(IntPtr handle)
    {
      this.handle = handle;
    }

    public IntPtr Handle 
    {
      get { return this.handle; }
    }
  }
}
