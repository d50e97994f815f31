/*
 * Code-behind for a StackLayout card whose child views are declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Components.IdCards
{
       [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServerRenderedCard : StackLayout
    {

        public ServerRenderedCard()
        {
            // Builds the XAML-declared children into this layout when the card is constructed.
            InitializeComponent();
        }
    }
}
