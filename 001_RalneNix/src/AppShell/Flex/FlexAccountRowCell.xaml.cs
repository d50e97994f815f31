/*
 * FlexLayout row cell whose children come from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace RalneNix.AppShell.Flex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlexAccountRowCell : FlexLayout
	{
		public FlexAccountRowCell ()
		{
			// Without this call, the XAML-declared children are never created.
			InitializeComponent ();
		}
	}
}
