/*
 * Supplies the nag view's bindings and builds the address of the nag page. The constructor records
 * the network state and builds DetailsUri once from registry values and callback data. The view
 * navigates to that address after WebView2 loads. GetDefaultHTML returns local HTML for the view
 * to show when that navigation fails. IsWebViewControlVisible combines three flags, and each of
 * their setters re-raises it.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime;
using UXNag.Utils;

namespace UXNag.UXNagDialogs.WPFUI.ViewModel
{
    public class UXNagViewModel : ViewModelBase
    {
        private bool _isHostPageInited;
        private bool _isNetworkConnected;
        private IWpfCallback _callback;
        private TrialPeriodMode _trialPeriod;
        private int _trialDaysRemaining;
        private Uri _detailsUri;

        /// <summary>
        /// The placeholders are filled positionally in CreateNagUrl: {0} language, {1} installDate,
        /// {2} nagAttributeStr, {3} cpuId, {4} daysInstalled, {5} times opened, {6} OS bits, {7}
        /// versionStr, {8} placeId, {9} DPI and {10} trial days remaining.
        /// </summary>
        private static readonly string NagUrlBase = ServiceEndpoints.NagServer + "/shownag.cgi?prod=WNZP&lang={0}&vid={1}&reg=EVAL&ver={2}&mah={3}&days={4}&opened={5}&osbits={6}&reg=EVAL&wzbits=64&x-at={7}&nid={8}&win=628x340&dpi={9}&trialexpires={10}";

        private bool _isShowTrialRemainDays = true;
        /// <summary>
        /// Evaluated when the object is created, before the constructor body runs; the view clears
        /// it later if WebView2 fails to initialise.
        /// </summary>
        private bool _isWebViewInstall = WebView2Service.IsInstallWebview2();

        public UXNagViewModel(IWpfCallback callback, TrialPeriodMode trialPeriod, int remainDays)
        {
            _callback = callback;
            _trialPeriod = trialPeriod;
            _trialDaysRemaining = remainDays;
            // A snapshot taken at construction; it is not refreshed unless the setter is called.
            _isNetworkConnected = NetworkInterface.GetIsNetworkAvailable();
            _detailsUri = CreateNagUrl();
        }

        #region [Data Binding Properties]

        public bool IsShowTrialRemainDays
        {
            get { return _isShowTrialRemainDays; }
            set
            {
                if (_isShowTrialRemainDays != value)
                {
                    _isShowTrialRemainDays = value;
                    Notify("IsShowTrialRemainDays");
                }
            }
        }


        public bool IsWebViewInstall
        {
            get { return _isWebViewInstall; }
            set
            {
                if (_isWebViewInstall != value)
                {
                    _isWebViewInstall = value;
                    Notify("IsWebViewControlVisible");
                }
            }
        }

        public bool IsHostPageInited
        {
            get { return _isHostPageInited; }
            set
            {
                if (_isHostPageInited != value)
                {
                    _isHostPageInited = value;
                    Notify("IsHostPageInited");
                    Notify("IsWebViewControlVisible");
                }
            }
        }

        public bool IsNetworkConnected
        {
            get { return _isNetworkConnected; }
            set
            {
                if (_isNetworkConnected != value)
                {
                    _isNetworkConnected = value;
                    Notify("IsWebViewControlVisible");
                }
            }
        }

        /// <summary>
        /// All three must be true; for example, a missing network keeps the control hidden even
        /// after the host page is ready.
        /// </summary>
        public bool IsWebViewControlVisible => IsWebViewInstall && IsNetworkConnected && IsHostPageInited;

        public Uri DetailsUri
        {
            get { return _detailsUri; }
            set
            {
                if (_detailsUri != value)
                {
                    _detailsUri = value;
                }
            }
        }

        #endregion [Data Binding Properties]


        #region [PrivateMethods]

        private Uri CreateNagUrl()
        {
            // Registry.GetValue returns null when the key is missing and the "" default when the
            // value is missing; both lead to the branch below.
            var nagAttributeStr = Registry.GetValue(@"HKEY_CURRENT_USER\Software\QuavoTor Computing\QuavoTor\rrs\hns", "nagvn", "") as string;
            string installDate = string.Empty;
            string versionStr = string.Empty;

            if (nagAttributeStr == null || nagAttributeStr.Length == 0)
            {
                // "nagvn" 键为空，需要从 wzprodinfo.dll 获取
                RegeditOperationForWPF.GetInfoFromWzProdInfo(out nagAttributeStr, out installDate, out versionStr);
            }
            else
            {
                // With a stored attribute, installDate and versionStr both get the same marker,
                // chosen by subscription state.
                if (NativeMethods.IsSubscription64())
                {
                    installDate = versionStr = "subs";
                }
                else
                {
                    installDate = versionStr = "nkln";
                }
            }

            string currentLang = string.Empty;
            _callback.GetLang(out currentLang);

            string cpuId = string.Empty;
            _callback.GetHardwareId(out cpuId);

            int daysInstalled = _callback.GetDaysInstalled();
            int times = _callback.GetOpend();
            int osbits = Environment.Is64BitOperatingSystem ? 64 : 32;
            string placeId;
            // Unlisted modes get the same identifier as green.
            switch (_trialPeriod)
            {
                case TrialPeriodMode.GreenTrialPeriod:
                    placeId = "1017Nag1but4";
                    break;
                case TrialPeriodMode.OrangeTrialPeriod:
                    placeId = "1017Nag1but5";
                    break;
                case TrialPeriodMode.RedTrialPeriod:
                    placeId = "1017Nag1but6";
                    break;
                default:
                    placeId = "1017Nag1but4";
                    break;
            }

            string fallback = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\QuadaLia\QuavoTor", "NagFile", "");
            if (!string.IsNullOrEmpty(fallback))
            {
                return new Uri("file://" + fallback);
            }

            int dpi = _callback.GetDPI();
            return new Uri(String.Format(NagUrlBase, currentLang, installDate, nagAttributeStr, cpuId,
                daysInstalled, times, osbits, versionStr, placeId, dpi, _trialDaysRemaining));
        }

        public string GetDefaultHTML()
        {
            string currentLang = RegeditOperationForWPF.LangIDToShortName();
            // The mode's underlying value is shifted by one, so a value of 0 with language en
            // names the file NAG1-en.html.
            int nagMode = (int)_trialPeriod + 1;

            string fileName = string.Format("NAG{0}-{1}.html", nagMode, currentLang);
            string dllFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName);
            // A file beside the executing assembly takes precedence over the embedded resource
            // with the same page.
            if (File.Exists(dllFilePath))
            {
                var content = File.ReadAllText(dllFilePath);
                // Replacement runs only when the first occurrence lies after index 0; Replace then
                // substitutes every occurrence.
                if (content.IndexOf("{trial-days-remaining}") > 0)
                {
                    content = content.Replace("{trial-days-remaining}", _trialDaysRemaining.ToString());
                }
                return content;
            }

            string manifestFileName = string.Format("UXNag.UXNagDialogs.Resources.{0}.NAG{1}-{2}.html", currentLang, nagMode, currentLang);
            // If no resource has this name, GetManifestResourceStream returns null and the
            // StreamReader constructor throws.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(manifestFileName))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    string content = reader.ReadToEnd();
                    if (content.IndexOf("{trial-days-remaining}") > 0)
                    {
                        content = content.Replace("{trial-days-remaining}", _trialDaysRemaining.ToString());
                    }

                    return content;
                }
            }
        }
        #endregion
    } // class
}
