/*
 * Temporarily switches the current thread's UI culture to the shared static Culture. Constructing
 * an instance saves the thread's culture and applies Culture, and Dispose puts the saved one back,
 * so instances belong in a using block on one thread. While Culture is null, the constructor
 * changes nothing and Dispose has nothing to restore.
 */
using System;
using System.Globalization;
using System.Threading;

namespace ZensaTro
{
  public sealed class UILanguage : IDisposable
  {
    static CultureInfo cultureInfo = null;
    CultureInfo oldCultureInfo = null;

    public static CultureInfo Culture
    {
      get
      {
        return cultureInfo;
      }
      set
      {
        cultureInfo = value;
      }
    }

    public static string LanguageName
    {
      get
      {
        if (cultureInfo != null)
          return cultureInfo.Name;
        else
          return Thread.CurrentThread.CurrentUICulture.Name;
      }
    }

    public UILanguage()
    {
      if (cultureInfo != null)
      {
        oldCultureInfo = Thread.CurrentThread.CurrentUICulture;
        try
        {
          Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }
        catch
        { }
      }
    }

    ~UILanguage()
    {
      Dispose(false);
    }

    private void Dispose(bool disposing)
    {
      if (oldCultureInfo != null)
      {
        try
        {
          Thread.CurrentThread.CurrentUICulture = oldCultureInfo;
        }
        catch
        { }
        // Clearing the saved culture makes a second Dispose, or the finalizer, do nothing.
        oldCultureInfo = null;
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
