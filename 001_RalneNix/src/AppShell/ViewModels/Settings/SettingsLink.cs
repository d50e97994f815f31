/*
 * Describes one settings navigation entry and hides itself when a suppression setting names its
 * type. The setting value is a list of conditions separated by '~', each written as type^flag.
 * DetermineVisiblity must be called after Type and VisibilitySetting are set, and it only ever
 * turns visibility off.
 */
using RalneNix.AppShell.Services;
using RalneNix.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RalneNix.AppShell.ViewModels.Settings
{
	public class SettingsLink
	{
		#region Fields

		private readonly IShellNavigationService _navigationService;

		#endregion

		#region Properties

		public SettingsLinkType? Type { get; set; }

		public string Title { get; set; }

		public string Route { get; set; }

		public string IconGlyph { get; set; }

		public bool IsVisible { get; set; } = true;

		public Setting VisibilitySetting { get; set; }

		#endregion

		#region Commands

		public Command SettingsPageNav { get; }

		#endregion

		public SettingsLink(IShellNavigationService navigationService)
		{
			_navigationService = navigationService;

			// The command takes its route from the command parameter, not from the Route property.
			SettingsPageNav = new Command<string>(async route => await GoToSettingsPage(route));
		}

		#region Private Methods

		private async Task GoToSettingsPage(string route)
		{
			await _navigationService.GoToPageAsync(route);
		}

		#endregion

		/// <summary>
		/// Example: for the value "3^true~5^false", a link whose Type casts to 3 is hidden, and the
		/// second condition is skipped because its flag is not "true". Conditions not made of
		/// exactly two parts are skipped. A type part that is not an integer makes int.Parse throw,
		/// and a null Type throws when it is cast.
		/// </summary>
		public void DetermineVisiblity()
		{
			if (VisibilitySetting == null) return;

			var conditions = VisibilitySetting.Value.Split('~');

			foreach (var condition in conditions)
			{
				var comparison = condition.Split('^');

				if (comparison.Length != 2 || comparison[1] != "true")
					continue;

				var type = comparison[0];

				if ((int) Type != int.Parse(type))
					continue;

				IsVisible = false;
			}
		}
	}
}
