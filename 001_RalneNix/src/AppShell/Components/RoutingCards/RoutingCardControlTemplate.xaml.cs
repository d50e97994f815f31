/*
 * Builds the card control template from its compiled XAML markup when it is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Components.RoutingCards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoutingCardControlTemplate : ControlTemplate
    {
        public RoutingCardControlTemplate()
        {
            InitializeComponent();
        }
    }
}
