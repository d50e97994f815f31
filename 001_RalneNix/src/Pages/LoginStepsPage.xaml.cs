/*
 * Builds a XAML-compiled page, shown without a navigation bar, that calls Browser.Load with
 * ApiManager each time it appears.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using RalneNix.Properties;
using RalneNix.Models;
using RalneNix.Views;
using System.Runtime.CompilerServices;
using System.Net.Http;

namespace RalneNix.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginStepsPage : PageBase
	{
		public LoginStepsPage()
		{
			// The page binds to itself, so XAML bindings resolve against its own members.
			BindingContext = this;
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
		}

		protected override async void OnAppearing()
		{
			// This runs on every appearance, so the load repeats whenever the page is shown again.
			await Browser.Load(ApiManager);
		}
	}
}
