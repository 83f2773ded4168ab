// Stand-in for the licence server's client (ZalneLix.Fusion.LS.Client), which cannot be had:
// it always refuses. No installation is ever registered or valid, offline registration fails,
// and the trial is reported expired.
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
        public LicenseUtility(Assembly assembly, string licenseKey, string domain)
        {
        }

        public LicService.InstallationStatus GetInstallationStatus()
        {
            throw new NotImplementedException();
        }

        public bool OfflineRegistration(string offlineKey, string verifyKey, string licenseKey, string domain)
        {
            throw new NotImplementedException();
        }

        public bool InstallationIsValid()
        {
            throw new NotImplementedException();
        }

        public string GetApplicationDownloadUrl()
        {
            throw new NotImplementedException();
        }

        public string GetApplicationRegistrationUrl()
        {
            throw new NotImplementedException();
        }
    }

    public class TrialChecker
    {
        public TrialChecker(Assembly assembly, string host)
        {
        }

        public bool IsExpired { get; private set; }

        public TimeSpan ExpireTime { get; private set; }

        public void Check()
        {
            throw new NotImplementedException();
        }
    }
}
