/*
 * A FlexLayout row whose child views come from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ThreadMessageSummaryRow : FlexLayout
	{
		public ThreadMessageSummaryRow()
		{
			// Without this call the row has no XAML-declared children.
			InitializeComponent();
		}
	}
}
