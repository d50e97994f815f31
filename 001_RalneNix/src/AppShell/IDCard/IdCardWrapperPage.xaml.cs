/*
 * Loads the page's view model from the app's ID card service. LoadDataAsync builds a configured
 * view model through InitView only when both an ID card service and an eligibility service id
 * exist, and otherwise binds an empty one. In both cases the result becomes the page's
 * BindingContext.
 */
using System;
using System.Threading.Tasks;
using RalneNix.AppShell.ViewModels;
using RalneNix.AppShell.Helpers;
using RalneNix.Api;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalneNix.Models;

namespace RalneNix.AppShell.IDCard
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class IdCardWrapperPage : BaseShellPage
    {
        IdCardWrapperViewModel _viewModel;
        IdCardWrapperViewModel ViewModel
        {
            get => _viewModel;
            // Skipping equal values means OnPropertyChanged fires only on a real change.
            set
            {
                if (Equals (_viewModel, value))
                    return;

                _viewModel = value;
                OnPropertyChanged ();
            }
        }

        public IdCardWrapperPage ()
        {
            InitializeComponent ();
        }

        protected override Task LoadDataAsync ()
        {
            // The null-conditional yields null when no ID card service is found.
            var idCardService = ServiceHelper.GetService (MobileServiceType.IDCard)?.Service;

            // Both checks are needed because InitView throws without EligServiceId and reads its
            // Value.
            if (idCardService != null && ServiceHelper.EligServiceId != null) {
                InitView (idCardService);
            } else {

                // The fallback still gives the bindings a non-null context.
                ViewModel = new IdCardWrapperViewModel ();
                BindingContext = ViewModel;
            }
            // Completes synchronously, since no work here awaits.
            return Task.FromResult (ViewModel);
        }
        void InitView (Models.Service idCardService)
        {
            // Guards direct calls so they fail with an ArgumentException rather than on Value.
            if (ServiceHelper.EligServiceId == null) {
                throw new ArgumentException ("Requires eligibility service id");
            }

            // A missing setting yields null, so IsElviniaCard is false and the server-rendered card
            // is shown.
            var idCardType = Models.Setting.GetStringOrNull (idCardService.Settings, "GD_ID_CARD_TYPE");

            ViewModel = new IdCardWrapperViewModel
            {
                IdCardService = idCardService,
                EligibilityApiManager = ApiManager.Eligibility,
                IsElviniaCard = idCardType?.ToLower () == "",
                EligibilityServiceId = ServiceHelper.EligServiceId.Value,
            };
            BindingContext = ViewModel;
        }
    }
}
