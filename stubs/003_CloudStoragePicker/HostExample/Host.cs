// Stands in for the native host program: it registers the cloud providers it offers (ids,
// registry keys) with the picker core, as the host does at start, and signs accounts in. It also
// stands in for the user's browser during sign-in (BrowserStandIn).
using System;
using System.Linq;
using System.Net;
using CloudStoragePicker;
using CloudStoragePicker.Box;
using CloudStoragePicker.CloudMe;
using CloudStoragePicker.FTP;
using CloudStoragePicker.GoogleDrive;
using CloudStoragePicker.MediaFire;
using CloudStoragePicker.OneDrive;
using CloudStoragePicker.SFTP;
using CloudStoragePicker.TeamsSharePoint;
using CloudStoragePicker.ZenlaRo;
using Microsoft.Win32;

namespace CloudPickerHostExample
{
    public static class Host
    {
        public const int NasCloudId = 24;
        public const int GoogleDriveId = 7;
        public const int SftpId = 12;
        public const int CloudMeId = 2;
        public const int MediaFireId = 23;
        public const int ZenlaRoId = 41;
        public const int BoxId = 1;
        public const int FtpId = 18;
        public const int OneDriveId = 25;
        public const int TeamsSharePointId = 35;
        public const int MaxIdLength = 64;
        public const ulong Caps = 0;
        public const string AuthRootKeyPath = @"Software\CloudPickerHostExample\Auth";
        public const string GlobalKeyPath = @"Software\CloudPickerHostExample\Global";

        /// <summary>
        /// Registers the providers under the given authorization root (the host's own key by default).
        /// </summary>
        public static void Start(RegistryKey authRootKey = null)
        {
            authRootKey = authRootKey ?? Registry.CurrentUser.CreateSubKey(AuthRootKeyPath);
            PickerManager.Instance.AddPickerCreator(new CloudStoragePicker.NASCloud.NASCloudPickerCreator(authRootKey, NasCloudId, MaxIdLength, Caps));
            PickerManager.Instance.AddPickerCreator(new GoogleDrivePickerCreator(authRootKey, GoogleDriveId, MaxIdLength, Caps));
            PickerManager.Instance.AddPickerCreator(new SFTPPickerCreator(authRootKey, SftpId, MaxIdLength, Caps));
            PickerManager.Instance.AddPickerCreator(new CloudMePickerCreator(authRootKey, CloudMeId, MaxIdLength, Caps));
            PickerManager.Instance.AddPickerCreator(new MediaFirePickerCreator(authRootKey, MediaFireId, MaxIdLength, Caps));
            PickerManager.Instance.AddPickerCreator(new ZenlaRoPickerCreator(authRootKey, ZenlaRoId, MaxIdLength, Caps));
            PickerManager.Instance.AddPickerCreator(new BoxPickerCreator(authRootKey, BoxId, MaxIdLength, Caps));
            PickerManager.Instance.AddPickerCreator(new FTPPickerCreator(authRootKey, FtpId, MaxIdLength, Caps));
            PickerManager.Instance.AddPickerCreator(new OneDrivePickerCreator(authRootKey, OneDriveId, MaxIdLength, Caps));
            PickerManager.Instance.AddPickerCreator(new TeamsSharePointPickerCreator(authRootKey, TeamsSharePointId, MaxIdLength, Caps));
        }

        /// <summary>
        /// The RALMETIA host's way: the provider's factory makes the picker of an account key, handed
        /// the host's callback and its global key.
        /// </summary>
        public static CloudStoragePicker.RALMETIA.Picker CreateGoogleDrivePicker(RegistryKey accountKey)
        {
            return CloudStoragePicker.RALMETIA.GoogleDrive.PickerFactory.Create(accountKey, Registry.CurrentUser.CreateSubKey(GlobalKeyPath),
                new HostCallback(), GoogleDriveId, "GOOGLEDRIVE", MaxIdLength, false, Caps);
        }

        public static CloudStoragePicker.RALMETIA.Picker CreateCloudMePicker(RegistryKey accountKey)
        {
            return CloudStoragePicker.RALMETIA.CloudMe.PickerFactory.Create(accountKey, Registry.CurrentUser.CreateSubKey(GlobalKeyPath),
                new HostCallback(), CloudMeId, "CLOUDME", MaxIdLength, false, Caps);
        }

        public static CloudStoragePicker.RALMETIA.Picker CreateMediaFirePicker(RegistryKey accountKey)
        {
            return CloudStoragePicker.RALMETIA.MediaFire.PickerFactory.Create(accountKey, Registry.CurrentUser.CreateSubKey(GlobalKeyPath),
                new HostCallback(), MediaFireId, "MEDIAFIRE", MaxIdLength, false, Caps);
        }

        class HostCallback : IPickerCallback
        {
        }

        static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "browse")
                return BrowserStandIn.Follow(args[1]) ? 0 : 1;
            Start();
            if (args.Length == 2 && args[0] == "signin")
            {
                var signIn = PickerManager.Instance.CreateNewAccount(int.Parse(args[1]));
                try { signIn.Wait(); }
                catch (AggregateException ex)
                {
                    Console.WriteLine("Not signed in: {0}", ex.InnerException.Message);
                    return 1;
                }
                var picker = signIn.Result;
                var info = picker.Service.GetAccountInfo().Result;
                Console.WriteLine("Signed in: {0} {1} ({2})", picker.ShortDesc, string.IsNullOrEmpty(info.email) ? info.userName : info.email, picker.PickerAuthId);
                return 0;
            }
            foreach (var creator in PickerManager.Instance.GetPickerCreators())
            {
                Console.WriteLine("{0} {1} {2}", creator.Id, creator.Name, creator.ShortDesc);
                foreach (var picker in creator.GetPickers().Where(p => p.IsAuthorized))
                    Console.WriteLine("  account {0}", picker.PickerAuthId);
            }
            return 0;
        }
    }

    /// <summary>
    /// Stands in for the user's browser: it opens the sign-in address and follows each redirect,
    /// as a browser does after the user agrees, until a page answers.
    /// </summary>
    public static class BrowserStandIn
    {
        public static bool Follow(string url)
        {
            for (int hops = 0; hops < 10; hops++)
            {
                var req = (HttpWebRequest)WebRequest.Create(url);
                req.AllowAutoRedirect = false;
                HttpWebResponse resp;
                try { resp = (HttpWebResponse)req.GetResponse(); }
                catch (WebException ex) when (ex.Response != null) { resp = (HttpWebResponse)ex.Response; }
                catch (WebException) { return false; }
                using (resp)
                {
                    int status = (int)resp.StatusCode;
                    if (status < 300 || status >= 400)
                        return status < 400;
                    var next = new Uri(new Uri(url), resp.Headers["Location"]);
                    // The address the sign-in sends the browser back to at last is a page of
                    // the application's own site, off this computer, which is not visited.
                    if (!next.IsLoopback)
                        return true;
                    url = next.AbsoluteUri;
                }
            }
            return false;
        }
    }
}
