using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CloudPickerHostExample;
using CloudStoragePicker;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// Starts the host example on a registry root of its own, and puts the browser stand-in where
    /// the pickers look for the user's browser (xdg-open on the PATH).
    /// </summary>
    static class TestHost
    {
        static bool _started;

        public static void Start()
        {
            if (_started)
                return;
            _started = true;
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\CloudPickerHostExampleTests", false);
            Host.Start(Registry.CurrentUser.CreateSubKey(@"Software\CloudPickerHostExampleTests\Auth"));

            var dir = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "browser")).FullName;
            var script = Path.Combine(dir, "xdg-open");
            // The host example as built, beside its libraries (not the runner's shadow copy).
            File.WriteAllText(script, "#!/bin/sh\nexec mono \"" + new Uri(typeof(Host).Assembly.CodeBase).LocalPath + "\" browse \"$1\"\n");
            Environment.SetEnvironmentVariable("PATH", dir + ":" + Environment.GetEnvironmentVariable("PATH"));
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static T Wait<T>(System.Threading.Tasks.Task<T> task)
        {
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), "timed out");
            return task.Result;
        }

        public static void Wait(System.Threading.Tasks.Task task)
        {
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), "timed out");
        }
    }
}
