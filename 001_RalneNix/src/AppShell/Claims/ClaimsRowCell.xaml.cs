/*
 * Code-behind for a FlexLayout whose child views are defined in XAML compiled at build time.
 */
using RalneNix.Models.Claims;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Claims
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClaimsRowCell : FlexLayout
    {
        public ClaimsRowCell ()
        {
            // Builds the children from the compiled XAML; without this call the layout stays
            // empty.
            InitializeComponent ();
        }
    }
}
