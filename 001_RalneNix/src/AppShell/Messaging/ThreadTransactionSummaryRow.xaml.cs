/*
 * Code-behind for a FlexLayout row whose content is declared in XAML compiled at build time.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThreadTransactionSummaryRow : FlexLayout
    {
        public ThreadTransactionSummaryRow ()
        {
            // Creates the children declared in the XAML; named elements stay null until this runs.
            InitializeComponent ();
        }
    }
}
