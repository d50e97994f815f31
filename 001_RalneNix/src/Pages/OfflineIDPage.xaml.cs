/*
 * Shows a stored ID card image filling its container, and recolors the shared navigation bar from
 * the app's resources.
 */
using Xamarin.Forms;
using RalneNix.Core;

using Xamarin.Forms.Xaml;
using RalneNix.Properties;
using RalneNix.Effects;

namespace RalneNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfflineIDPage : ContentPage
	{
        /// <summary>
        /// Supplies the location of the stored card image; each page instance creates its own
        /// helper.
        /// </summary>
        IdCardHelper idCardHelper = new IdCardHelper();
        public OfflineIDPage ()
		{
			// After the XAML loads, the main page must be a NavigationPage, or the cast below
			// throws.
			InitializeComponent ();
            ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex(Application.Current.Resources["navBarBackgroundColor"].ToString());

            // The image source is read once, when the page is built.
            var imageToShow = new Image { Source = idCardHelper.IdCardLocation, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            IdCardContainer.Content = imageToShow;

        }
    }
}
