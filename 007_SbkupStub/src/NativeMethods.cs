using System;

namespace SbkupStub
{
    /// <summary>
    /// The Win32 declarations are the updater's (DormeTix.NativeMethods, inherited), and the
    /// registry and command-line helpers called here through NativeMethods are the updater's
    /// RegeditUtil.GetRegKey* and CmdlineUtil.GetArgv.
    /// </summary>
    internal class NativeMethods : DormeTix.NativeMethods
    {
        public static readonly UIntPtr HKEY_LOCAL_MACHINE = DormeTix.RegeditUtil.HKEY_LOCAL_MACHINE;

        public static readonly UIntPtr HKEY_CURRENT_USER = DormeTix.RegeditUtil.HKEY_CURRENT_USER;

        public static string GetRegKey64(UIntPtr inHive, string inKeyName, string inPropertyName)
        {
            return DormeTix.RegeditUtil.GetRegKey64(inHive, inKeyName, inPropertyName);
        }

        public static string GetRegKey32(UIntPtr inHive, string inKeyName, string inPropertyName)
        {
            return DormeTix.RegeditUtil.GetRegKey32(inHive, inKeyName, inPropertyName);
        }

        public static string GetArgv()
        {
            return DormeTix.CmdlineUtil.GetArgv();
        }
    }
}
