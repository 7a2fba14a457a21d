/*
 * Turns on NTFS last-access time updates by setting NtfsDisableLastAccessUpdate under the machine
 * FileSystem key to 0. Before that it saves the previous value under a per-user key so the value
 * can be written back later. StoreLAReg is the entry point: it does nothing below Windows 7
 * (version 6.1) and writes the registry directly when the process already runs as an
 * administrator. Otherwise, only if needUAC is set, it launches a helper executable next to the
 * main program through an elevation prompt with /store or /restore. Store and restore share state
 * only through the saved per-user value.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;

namespace GalroVel
{
    public class LARegUtil
    {
        private static string DisableUpdateValue = "NtfsDisableLastAccessUpdate";
        private static string DisableUpdateKey = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\FileSystem";
        private static string DisableUpdateTempKey = "HKEY_CURRENT_USER\\Software\\QuavoTor Computing\\QuavoTor\\Tools";

        private static bool RunAsProcessInfo(string executePath, string arg)
        {
            ProcessStartInfo info = new ProcessStartInfo(executePath);
            if (arg != null)
            {
                info.Arguments = arg;
            }
            // The "runas" verb with shell execute asks for elevation. Declining the prompt makes
            // Process.Start throw, which returns false here.
            info.Verb = "runas";
            info.UseShellExecute = true;

            try
            {
                // Blocks until the helper exits and returns true whatever its exit code was.
                Process.Start(info).WaitForExit();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static bool IsAdministrative()
        {
            WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();
            WindowsPrincipal currentPrincipal = new WindowsPrincipal(currentIdentity);
            return currentPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private static bool IsGreatThanWin7()
        {
            return Environment.OSVersion.Version >= new Version(6, 1);
        }

        private static bool StoreRegAsAdmin(bool isStore)
        {
            string exePath = Path.Combine(Path.GetDirectoryName(Utils.GetQuavoTorExecutePath()),
                IntPtr.Size == 4 ? "LordeZa32.exe" : "LordeZa64.exe");
            if (!File.Exists(exePath))
            {
                return false;
            }

            return RunAsProcessInfo(exePath, isStore ? "/store" : "/restore");
        }

        private static bool RestoreReg()
        {
            try
            {
                // If nothing was stored before, the value is null and nothing is written, yet the
                // call still reports success.
                var val = Registry.GetValue(DisableUpdateTempKey, DisableUpdateValue, null);
                if (val != null)
                {
                    // The cast throws for a non-integer value, and the catch below turns that into
                    // false.
                    Registry.SetValue(DisableUpdateKey, DisableUpdateValue, (int)val, RegistryValueKind.DWord);
                }
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }

        private static bool StoreReg()
        {
            try
            {
                var val = Registry.GetValue(DisableUpdateKey, DisableUpdateValue, null);
                if (val != null)
                {
                    // The original value is saved first, so a failure on the next write still
                    // leaves a copy for RestoreReg.
                    Registry.SetValue(DisableUpdateTempKey, DisableUpdateValue, (int)val, RegistryValueKind.DWord);
                    // Zero means last-access updates are not disabled. A missing machine value is
                    // left alone and not created.
                    Registry.SetValue(DisableUpdateKey, DisableUpdateValue, 0, RegistryValueKind.DWord);
                }
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }

        public static bool StoreLAReg(bool isStore, bool needUAC = false)
        {
            if (!IsGreatThanWin7())
            {
                return false;
            }
            if (IsAdministrative())
            {
                if (isStore)
                {
                    return StoreReg();
                }
                else
                {
                    return RestoreReg();
                }
            }
            if (!needUAC)
            {
                return false;
            }
            return StoreRegAsAdmin(isStore);
        }
    }
}
