/*
 * Code-behind for a reply-send page that builds its XAML layout, binds it to a new
 * ReplySendPageViewModel, and animates a tapped chevron layout.
 */
using RalneNix.AppShell.ViewModels.Messaging;
using RalneNix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI.Dialogs;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplySendPage : BaseShellPage
    {
        public ReplySendPage()
        {
            InitializeComponent();
            // Assigned after InitializeComponent so the bindings declared in the XAML resolve
            // against this view model.
            this.BindingContext = new ReplySendPageViewModel();
        }
        //Funcs:Events

        async void ChevronButtonTapped(object sender, System.EventArgs e)
        {
            var chevron = (sender as StackLayout);
            chevron.AnimateView();
        }

    }
}
