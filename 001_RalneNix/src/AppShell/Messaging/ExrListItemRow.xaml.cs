/*
 * Code-behind for a FlexLayout row; its constructor only loads the XAML-defined content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging
{
	public partial class ExrListItemRow : FlexLayout
	{
		public ExrListItemRow()
		{
			InitializeComponent();
		}
	}
}
