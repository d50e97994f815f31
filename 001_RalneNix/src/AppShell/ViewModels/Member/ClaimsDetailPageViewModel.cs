/*
 * Backs the claim detail page, holding the selected claim and its original document view and
 * turning taps into navigation or a file download. The constructor wires three commands. The
 * claim-lines command sends the whole claim as escaped JSON in the route. The balances command
 * sends only the patient id. The EOB command downloads the document from OriginalView.Url into the
 * cache and opens it with the system launcher. Claim must be set before any command runs, and
 * OriginalView before the EOB command, since both are dereferenced without checks.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using RalneNix.Api;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.Navigation;
using RalneNix.AppShell.Services;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Models.Claims;
using RalneNix.Pages;
using RalneNix.Properties;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class ClaimsDetailPageViewModel : BaseViewModel
    {
        private ClaimHeader claim;
        private OriginalView originalView;
        private readonly MobileService claimsService;
        private readonly ClaimsApiManager claimsApiManager;
        private readonly IShellNavigationService navigationService;
        private ICommand claimLinesSelectedCommand;
        private ICommand deductibleSelectedCommand;
        private ICommand eobSelectedCommand;

        public ClaimHeader Claim
        {
            get => claim;
            set
            {
                if (Equals(claim, value)) return;
                claim = value;
                // PageTitle is computed from Claim, so it must be notified here too or a bound
                // title would keep showing the previous claim number.
                OnPropertyChanged(nameof(PageTitle));
                OnPropertyChanged(nameof(Claim));
            }
        }

        public OriginalView OriginalView
        {
            get => originalView;
            set
            {
                if (Equals(originalView, value)) return;
                originalView = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reads Claim.ClaimNum; blank until the claim is set.
        /// </summary>
        public string PageTitle => string.Format(HxResources.ClaimsTitle, Claim?.ClaimNum);

        public ICommand ClaimLinesSelectedCommand
        {
            get => claimLinesSelectedCommand;
            set
            {
                if (Equals(claimLinesSelectedCommand, value)) return;
                claimLinesSelectedCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand DeductibleSelectedCommand
        {
            get => deductibleSelectedCommand;
            set
            {
                if (Equals(deductibleSelectedCommand, value)) return;
                deductibleSelectedCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand EobSelectedCommand
        {
            get => eobSelectedCommand;
            set
            {
                if (Equals(eobSelectedCommand, value)) return;
                eobSelectedCommand = value;
                OnPropertyChanged();
            }
        }

        public bool ShowDeductibleButton
        {
            // Re-evaluated on every read and never raises a change notification, so a binding sees
            // whatever ServiceHelper reports at the moment it reads.
            get { return ServiceHelper.HasService(MobileServiceType.Accumulators); }
        }

        public ClaimsDetailPageViewModel(ClaimsApiManager claimsApiManager)
        {
            claimsService = ServiceHelper.GetService(MobileServiceType.Claims);
            this.claimsApiManager = claimsApiManager;

            // Resolved once at construction; every later navigation goes through this instance.
            navigationService = DependencyService.Get<IShellNavigationService>();
            ClaimLinesSelectedCommand = new Command(async () => await ViewClaimLines());
            DeductibleSelectedCommand = new Command(async () => await ViewBalances());
            // ViewEob is passed directly as a synchronous Action, while the other two commands
            // wrap awaited tasks in lambdas.
            EobSelectedCommand = new Command(ViewEob);
        }

        private async Task ViewClaimLines()
        {
            // Serializing and then escaping lets the full claim travel as a single route value;
            // for example a space in any field becomes %20, and the lines page must deserialize it
            // back into a ClaimHeader.
            await navigationService.GoToPageAsync(
                Routes.ClaimsLinesWithParams,
                Uri.EscapeDataString(Newtonsoft.Json.JsonConvert.SerializeObject(Claim)));
        }

        private async Task ViewBalances()
        {
            Analytics.TrackEvent("Claims.Detail.Accumulators.Link", Claim.AnalyticsProperties);

            // Unlike the lines page, the balances page receives only the patient id, not the
            // claim.
            await navigationService.GoToPageAsync(Routes.BalancesWithParams, Claim.IndPatientID);
        }

        /// <summary>
        /// Declared async void to fit Command's Action constructor, so the command cannot await it.
        /// </summary>
        private async void ViewEob()
        {
            Analytics.TrackEvent("Claims.Detail.EOB.Viewed", Claim.AnalyticsProperties);

            // The download and the launch both run inside the loader callback.
            await ErrorHandlingPage.ShowLoaderAsync(async () =>
            {
                var fileHelper = new FileDownloadHelper(FileSystem.CacheDirectory);

                // The file is named after the claim number, so claim 12345 is saved as 12345.pdf
                // in the cache directory; a later view of the same claim uses the same name.
                var success = fileHelper.SaveFileFromUrl(
                    OriginalView.Url,
                    Claim.ClaimNum + ".pdf",
                    out var localFilePath);

                // When the save reports failure, nothing is opened and no message is raised here.
                if (success)
                {
                    await Launcher.OpenAsync(new OpenFileRequest
                    {
                        Title = HxResources.OpenDocumentPrompt,
                        File = new ReadOnlyFile(localFilePath)
                    });
                }
            });
        }
    }
}
