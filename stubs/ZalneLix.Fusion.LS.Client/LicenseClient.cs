// Stand-in for the licence server's client (ZalneLix.Fusion.LS.Client), which cannot be had: it
// always refuses. No key is known to it, so no installation is ever registered or valid, offline
// registration fails, and the trial is reported expired.
using System;
using System.Reflection;

namespace ZalneLix.Fusion.LS.Client
{
    public class LicService
    {
        public enum InstallationStatus
        {
            notfound,
            pending,
            valid,
            Registered
        }
    }

    public class LicenseUtility
    {
        /// <summary>The licence server's address; the .example name never resolves.</summary>
        private const string ServerUrl = "https://licensing.zalnelix.example/";

        private readonly string _product;
        private readonly string _licenseKey;
        private readonly string _domain;

        public LicenseUtility(Assembly assembly, string licenseKey, string domain)
        {
            _product = assembly.GetName().Name;
            _licenseKey = licenseKey;
            _domain = domain;
        }

        public LicService.InstallationStatus GetInstallationStatus()
        {
            return LicService.InstallationStatus.notfound;
        }

        public bool OfflineRegistration(string offlineKey, string verifyKey, string licenseKey, string domain)
        {
            return false;
        }

        public bool InstallationIsValid()
        {
            return false;
        }

        public string GetApplicationDownloadUrl()
        {
            return ServerUrl + "download?product=" + Uri.EscapeDataString(_product) + "&key=" + Uri.EscapeDataString(_licenseKey ?? "");
        }

        public string GetApplicationRegistrationUrl()
        {
            return ServerUrl + "register?product=" + Uri.EscapeDataString(_product) + "&key=" + Uri.EscapeDataString(_licenseKey ?? "") + "&domain=" + Uri.EscapeDataString(_domain ?? "");
        }
    }

    public class TrialChecker
    {
        public TrialChecker(Assembly assembly, string host)
        {
        }

        public bool IsExpired { get; private set; }

        public TimeSpan ExpireTime { get; private set; }

        /// <summary>The evaluation is over: expired, with no time left.</summary>
        public void Check()
        {
            IsExpired = true;
            ExpireTime = TimeSpan.Zero;
        }
    }
}
