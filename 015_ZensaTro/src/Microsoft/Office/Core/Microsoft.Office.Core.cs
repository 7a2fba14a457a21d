/*
 * Declares embedded Office core interop types; the GUID and name in each TypeIdentifier make it
 * type-equivalent to the same type from the Office type library.
 */
namespace Microsoft.Office.Core
{
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using System.Runtime.InteropServices.ComTypes;
  using System.Security.Permissions;

  [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core._CommandBarsEvents_OnUpdateEventHandler")]
  public delegate void _CommandBarsEvents_OnUpdateEventHandler();

  [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoTriState")]
  public enum MsoTriState
  {
    /// <summary>
    /// msoTrue is -1, the COM VARIANT_TRUE value, while msoCTrue carries 1.
    /// </summary>
    msoTrue = -1,
    msoFalse = 0,
    msoCTrue = 1,
    msoTriStateToggle = -3,
    msoTriStateMixed = -2,
  }
}
