/*
 * Wraps kernel32 calls that create temp file names and convert paths to 8.3 short form.
 */
using System.Runtime.InteropServices;
using System;
using System.Text;

namespace ZensaTro
{
  internal static class NativeMethods
  {
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
    internal static extern uint GetTempFileName(string lpPathName, string lpPrefixString, uint uUnique, [System.Runtime.InteropServices.Out] StringBuilder lpTempFileName);

    [DllImport("kernel32.dll", CharSet = CharSet.Auto, BestFitMapping = false)]
    static extern int GetShortPathName(string path, StringBuilder shortPath, int shortPathLength);

    internal static string GetShortPathName(String longPath)
    {
      // Only paths of 260 or more characters, or paths containing a space, are shortened. A path
      // under C:\Program Files is converted, while C:\Tools\a.xls is returned unchanged. Any path
      // is also returned unchanged when the API returns 0.
      if ((longPath.Length >= 260) || longPath.Contains(" "))
      {
         StringBuilder sb = new StringBuilder(260);
         if (GetShortPathName(longPath, sb, sb.Capacity) != 0)
            return sb.ToString();
      }
      return longPath;
    }
  }
}
