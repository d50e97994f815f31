/*
 * Fetches the express-request processes for the message service and exposes them as a bindable
 * list of rows. Picking a row and running the command navigates to the message-send page for that
 * process. LoadData must run before the list has any content, and each call replaces the
 * collection instead of appending to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using RalneNix.Api;
using RalneNix.Models.Messaging;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.Services;
using RalneNix.AppShell.Navigation;

namespace RalneNix.AppShell.ViewModels.Messaging
{
	public class ExrListingViewModel : BaseViewModel
	{
		/// <summary>
		/// Supplies the listing through GetExpressRequestListing and is held for the life of the
		/// view model.
		/// </summary>
		private ExpressRequestApiManager expressRequestApiManager;

		#region Services
		private readonly IShellNavigationService navigationService;
		#endregion

		#region ViewBinding

		private RangedObservableCollection<ExrItemRow> exrProcesses = new RangedObservableCollection<ExrItemRow>();

		/// <summary>
		/// Holds the row the command navigates with; setting the same row again raises no change
		/// notification.
		/// </summary>
		public ExrItemRow SelectedProcess
		{
			get { return _selectedProcess; }
			set
			{
				if (Equals(_selectedProcess, value))
					return;

				_selectedProcess = value;

				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The setter raises PropertyChanged, so bound views rebind when ResetProcessData swaps in
		/// a new collection.
		/// </summary>
		public RangedObservableCollection<ExrItemRow> ExrProcesses
		{
			get { return exrProcesses; }
			set
			{
				if (Equals(exrProcesses, value))
					return;

				exrProcesses = value;

				OnPropertyChanged();
			}
		}

		private ExrItemRow _selectedProcess;
		public ICommand SelectedProcessChangedCommand
		{
			get { return _selectedProcessChangedCommand; }
			set
			{
				if (Equals(_selectedProcessChangedCommand, value))
					return;

				_selectedProcessChangedCommand = value;

				OnPropertyChanged();
			}
		}

		private ICommand _selectedProcessChangedCommand;

		#endregion

		#region Constructor
		public ExrListingViewModel(ExpressRequestApiManager expressRequestApiManager)
		{
			this.expressRequestApiManager = expressRequestApiManager;

			navigationService = DependencyService.Get<IShellNavigationService>();

			// The command reads SelectedProcess when it runs, so the selection has to be set
			// before the command is executed.
			SelectedProcessChangedCommand = new Command(async () => await OpenExrFormPage());
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// The list is emptied before the awaited fetch, so the view shows no rows until results
		/// arrive. MessageServiceId must have a value, because reading .Value on an empty nullable
		/// throws. Each result is mapped to a row holding only its Name and ProcessID and added in
		/// one AddRange call.
		/// </summary>
		public async Task LoadData()
		{
			ResetProcessData();

			ExrProcesses.AddRange((await expressRequestApiManager.GetExpressRequestListing(ServiceHelper.MessageServiceId.Value)).Select(exrProcess => new ExrItemRow { ProcessName = exrProcess.Name, ProcessId = exrProcess.ProcessID }).ToList());
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// This replaces the collection rather than clearing it, so anything holding the old
		/// instance keeps its old rows.
		/// </summary>
		private void ResetProcessData()
		{
			ExrProcesses = new RangedObservableCollection<ExrItemRow>();
		}

		private async Task OpenExrFormPage()
		{
			// If nothing is selected, the command returns without navigating.
			if (SelectedProcess == null)
				return;

            await navigationService.GoToPageAsync(Routes.MessageSendFullPathWithParams, SelectedProcess.ProcessId);
		}

		#endregion
	}
}
