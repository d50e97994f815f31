/*
 * Shows one facility row in the provider directory and opens that facility's detail page when its
 * grid is tapped, passing the facility's provider id to the shared navigation service.
 */
using RalneNix.AppShell.Services;
using RalneNix.AppShell.Navigation;
using RalneNix.AppShell.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.ProviderDirectory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FacilityResultsRowCell : StackLayout
    {
        private readonly IShellNavigationService _navigationService;

        public FacilityResultsRowCell()
        {
            _navigationService = DependencyService.Get<IShellNavigationService>();
            // Must run before FacilityGrid is used, because named XAML elements are only assigned
            // while the layout loads.
            InitializeComponent();
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnGridTapped;
            FacilityGrid.GestureRecognizers.Add(tapGestureRecognizer);
        }

        //Directs flow to facility detail view
        protected async void OnGridTapped(object sender, EventArgs args)
        {        
            try
            {
                var facility = (FacilitySummaryViewModel)((FacilityResultsRowCell)sender).BindingContext;
                // The row's bound facility supplies OrgProviderId as the detail route's parameter.
                await _navigationService.GoToPageAsync(Routes.FacilityDetailWithParams, facility.OrgProviderId);
            }

            catch (InvalidCastException)
            {
                throw;
            }        
        }
    }
}
