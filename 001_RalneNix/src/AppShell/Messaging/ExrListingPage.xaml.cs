/*
 * Shows a listing page bound to an ExrListingViewModel that is built over
 * ApiManager.ExpressRequest and loaded through the base page's data hook.
 */
using RalneNix.AppShell.ViewModels.Messaging;
using Xamarin.Forms;
using System.Threading.Tasks;
using System;
using FFImageLoading.Forms;

namespace RalneNix.AppShell.Messaging
{
	public partial class ExrListingPage : BaseShellPage
	{
		private readonly ExrListingViewModel viewModel;

		public ExrListingPage()
		{
			InitializeComponent();

			viewModel = new ExrListingViewModel(ApiManager.ExpressRequest);
			
			BindingContext = viewModel;
		}

		/// <summary>
		/// Only awaits the view model's LoadData, so any exception it raises passes to the caller.
		/// </summary>
		protected override async Task LoadDataAsync()
        {
            await viewModel.LoadData();
        }
	}
}
