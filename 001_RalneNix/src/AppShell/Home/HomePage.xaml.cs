namespace RalneNix.AppShell.Home
{
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	using Microsoft.AppCenter.Analytics;
	using Newtonsoft.Json;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	using RalneNix.AppShell.Helpers;
	using RalneNix.AppShell.ViewModels;
	using RalneNix.Core;
	using RalneNix.Models;
	using RalneNix.Models.RoutingCards;
	using RalneNix.Properties;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : BaseShellPage
	{
		/// <summary>
		/// The name of a key in the service's <see cref="Setting"/> map that holds the 
		/// definition of the cards that can be presented on the mobile home page. The 
		/// format of the value associated with this key is defined in the 
		/// <see cref="RoutingCardJsonConverter"/> converter.
		/// </summary>
		public const string MOBILE_ROUTING_SETTING = "MOBILE_ROUTING_CARDS";

		public HomePage()
		{
			this.InitializeComponent();
		}

		protected override Task LoadDataAsync()
		{
			Analytics.TrackEvent("Home.Main.Viewed");

			// Falls back to an empty string when the service or setting is absent; JsonConvert
			// returns null for that, which the next statement replaces with an empty list.
			var json = ServiceHelper.GetService(MobileServiceType.Home)?.Service?.Settings.GetStringOrNull(MOBILE_ROUTING_SETTING) ?? "";

			var cards = JsonConvert.DeserializeObject<List<RoutingCard>>(json,
					new RoutingCardJsonConverter()) ?? new List<RoutingCard>();

			// some card types should be excluded based on context
			if (!HxContext.Current.HasGapsInCareRecords)
			{
				// Filtering runs before the view model is built, so excluded cards never reach the
				// bound lists.
				cards.RemoveAll(x => x.Type == RoutingCardTypes.GapsInCare);
			}
			if (!HxContext.Current.HasBalanceTab)
			{
				cards.RemoveAll(x => x.Type == RoutingCardTypes.Accumulators);
			}

			var viewModel = new HomeViewModel { FullRoutingCardList = cards };
			// Binds only the inner StackLayout, whose x:DataType is HomeViewModel, rather than the
			// page.
			this.RoutingCardListView.BindingContext = viewModel;

			// No awaited work here, so the completed task is returned directly.
			return Task.FromResult(viewModel);
		}
	}
}
