using System;
using System.Globalization;
using RalneNix.Models;
using RalneNix.Properties;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : PageBase
	{
		private enum LoginPageViewType
		{
			Login,
			SelectTwoFactor,
			SubmitTwoFactor,
			AutoLogin
		}

		// Item layout of the two-factor selection list.
		private DataTemplate CreateTwoFactorItemTemplate()
		{
			return new DataTemplate(() =>
			{
				Label label = new Label
				{
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Center,
					Margin = new Thickness(5, 0, 0, 0)
				};
				// Path "." hands the whole list item to the converter rather than one of its
				// properties.
				label.SetBinding(Label.TextProperty,
					new Binding(".", converter: new TwoFactorConfigurationLabelConverter()));

				StackLayout layout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(0, 5, 0, 0)
				};
				layout.Children.Add(label);

				return new ViewCell { View = layout };
			});
		}
	}

	public class TwoFactorConfigurationLabelConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			// A null item shows as empty text.
			if (value == null) return "";

			// Non-null values must be a TwoFactorConfiguration, because the cast below gives null
			// for any other type.
			TwoFactorConfiguration tfc = value as TwoFactorConfiguration;
			switch (tfc.Type)
			{
				// Authenticator entries get a fixed description, while other types read as type
				// name, a space, then the masked channel.
				case TwoFactorType.TOTP:
					return HxResources.TwoFactorSelectAuthenticatorDescription;
				default:
					return tfc.TypeName + " " + tfc.MaskedChannel;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
