using System;
using RalneNix.AppShell.Navigation;
using RalneNix.AppShell.Services;
using RalneNix.AppShell.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.ProviderDirectory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    /// <summary>
    /// Represents a <see cref="Listview"/> cell used in the Practitioner results view.
    /// </summary>
    /// <seealso cref="Xamarin.Forms.StackLayout" />
    public partial class PractitionerResultsRowCell : StackLayout
    {
        /// <summary>
        /// The navigation service
        /// </summary>
        private readonly IShellNavigationService _navigationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="PractitionerResultsRowCell"/> class.
        /// </summary>
        public PractitionerResultsRowCell()
        {
            _navigationService = DependencyService.Get<IShellNavigationService>();

            InitializeComponent();

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnCellTapped;
            // The recognizer is on the root, so a tap anywhere on the row opens the detail page.
            PractitionerGrid.GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// Handles any tap action to the cell which will forward the user to the
        /// Practitioner Details page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected async void OnCellTapped(object sender, EventArgs args)
        {
            try
            {
                // PractitionerGrid is the root of this layout, so the sender is this row. The XAML
                // binds against BaseProviderViewModel, but this line needs a
                // PractitionerSummaryViewModel and throws InvalidCastException for any other
                // context.
                var practSummary = (PractitionerSummaryViewModel)((PractitionerResultsRowCell)sender).BindingContext;

                await _navigationService.GoToPageAsync(Routes.PractitionerDetailWithParams, practSummary.OrgProviderId);
            }
            catch (InvalidCastException)
            {
                // Because this handler is async void, a rethrown exception cannot reach the caller
                // and goes to the synchronization context instead.
                throw;
            }
        }
    }
}
