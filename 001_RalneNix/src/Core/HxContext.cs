using System;
using System.Collections.Generic;
using System.Linq;
using RalneNix.Api;
using RalneNix.Models;

namespace RalneNix.Core
{
    /// <summary>
    /// The state of the running app: the connection, the services and settings loaded at start
    /// and after sign-in, and the flags the pages share.
    /// </summary>
    public class HxContext
    {
        public static HxContext Current { get; } = new HxContext();

        public ApplicationState ApplicationState { get; set; }

        public ApiManagerConnectionInfo ApiManagerConnectionInfo { get; set; }

        public ApiManager ApiManager { get; set; }

        public SiteSettings SiteSettings { get; set; }

        public PublicServices PublicServices { get; set; }

        public SystemServices SystemServices { get; set; }

        public IList<MobileConfigSetting> AppSettings { get; set; }

        public IEnumerable<MobileService> MobileServices { get; set; } = new List<MobileService>();

        public IList<EligibilityRecord> UserEligibilityRecords { get; set; } = new List<EligibilityRecord>();

        public ProfileManager ProfileManager { get; set; }

        /// <summary>
        /// The signed-in user name; the biometric settings are stored under it.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Set once the user has logged out, so the login page no longer asks for the fingerprint
        /// by itself.
        /// </summary>
        public bool FirstLogoutCompleted { get; set; }

        public bool BiometricUserSettingsEnabled { get; set; }

        public bool RemoveBiometricSetting { get; set; }

        /// <summary>
        /// Set when the user has chosen a profile, so the next login goes on to the main page.
        /// </summary>
        public bool ProfileSelectionMode { get; set; }

        public bool IsImitatedLogin => ApiManagerConnectionInfo?.LoginResult?.ImitateSessionID != null;

        public bool MobileXEnabled => AppSettings.GetBoolOrNull(MobileConfigSetting.EnableMobileX) ?? false;

        public bool BiometricAuthEnabled => AppSettings.GetBoolOrNull(MobileConfigSetting.EnableBiometricLogin) ?? false;

        public Guid? MobileExrProcess => AppSettings.GetGuidOrNull(MobileConfigSetting.ExrProcessId);

        public ServiceInfo DefaultPublicService => PublicServices?.Login;

        public ServiceInfo DefaultPrivateService => SystemServices?.Home;

        public bool HasGapsInCareRecords => UserEligibilityRecords.Any(x => x.IsAuthorizedToView && x.GapsInCare?.Count > 0);

        public bool HasBalanceTab => MobileServices.Any(x => x.ServiceType == MobileServiceType.Accumulators);

        /// <summary>
        /// Coverage tab titles: the display name the site gives the service. A tab whose service has
        /// none keeps the app's own title (IsEditable*).
        /// </summary>
        public string TabIDCard => ServiceDisplayName(MobileServiceType.IDCard);
        public string TabClaims => ServiceDisplayName(MobileServiceType.Claims);
        public string TabEligibility => ServiceDisplayName(MobileServiceType.Eligibility);
        public string TabBalance => ServiceDisplayName(MobileServiceType.Accumulators);
        public string TabFlex => ServiceDisplayName(MobileServiceType.Flex);

        /// <summary>
        /// Gaps in care has no service of its own, so its tab always keeps the app's title.
        /// </summary>
        public string TabGapsInCare => null;

        public bool IsEditableIDCard => string.IsNullOrWhiteSpace(TabIDCard);
        public bool IsEditableClaims => string.IsNullOrWhiteSpace(TabClaims);
        public bool IsEditableEligibility => string.IsNullOrWhiteSpace(TabEligibility);
        public bool IsEditableBalance => string.IsNullOrWhiteSpace(TabBalance);
        public bool IsEditableGapsInCare => string.IsNullOrWhiteSpace(TabGapsInCare);
        public bool IsEditableFlex => string.IsNullOrWhiteSpace(TabFlex);

        private string ServiceDisplayName(MobileServiceType serviceType)
            => MobileServices.FirstOrDefault(x => x.ServiceType == serviceType)?.Service?.DisplayName;

        /// <summary>
        /// Drops what was loaded from the server; the flags kept on the device stay.
        /// </summary>
        public void Reset()
        {
            ApplicationState = ApplicationState.Uninitialized;
            ApiManagerConnectionInfo = null;
            ApiManager = null;
            SiteSettings = null;
            PublicServices = null;
            SystemServices = null;
            AppSettings = null;
            MobileServices = new List<MobileService>();
            UserEligibilityRecords = new List<EligibilityRecord>();
            ProfileManager = null;
            Username = null;
            ProfileSelectionMode = false;
        }
    }
}
