/*
 * Backs the claim lines page, holding the claim passed to it and deriving the page title from its
 * number.
 */
using RalneNix.AppShell.Services;
using RalneNix.Models;
using RalneNix.Models.Claims;
using RalneNix.Properties;
using Xamarin.Forms;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class ClaimsLinesPageViewModel : BaseViewModel
    {
        private ClaimHeader claim;
        private readonly IShellNavigationService _navigationService;

        public ClaimHeader Claim
        {
            get => claim;
            set
            {
                if (Equals(claim, value))
                    return;

                claim = value;
                // The title depends on Claim, so it is notified alongside it.
                OnPropertyChanged(nameof(PageTitle));
                OnPropertyChanged(nameof(Claim));
            }
        }

        /// <summary>
        /// Reads Claim.ClaimNum; blank until the claim is set.
        /// </summary>
        public string PageTitle => string.Format(HxResources.ClaimLinesTitle, Claim?.ClaimNum);

        public ClaimsLinesPageViewModel()
        { 
            // Resolved at construction but not used by any member of this class.
            _navigationService = DependencyService.Get<IShellNavigationService>();
        }
    }
}
