/*
 * A StackLayout card whose content comes from its XAML markup, compiled at build time, with no
 * logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using RalneNix.Models;
using FFImageLoading.Forms;
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Properties;

namespace RalneNix.AppShell.Components.IdCards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientRenderedCard : StackLayout
    {
        public ClientRenderedCard()
        {
            // Builds the children declared in the XAML; without this call the card would be an
            // empty stack.
            InitializeComponent();
        }
    }
}
