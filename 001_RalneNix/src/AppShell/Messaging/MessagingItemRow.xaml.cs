/*
 * Defines a row, built on a Grid, whose layout is declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using RalneNix.AppShell.ViewModels.Messaging;
using XF.Material.Forms.UI;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagingItemRow : Grid
    {
        public MessagingItemRow()
        {
            // Creates the children declared in the XAML; without this call the row shows nothing.
            InitializeComponent();
        }
    }
}
