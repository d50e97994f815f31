/*
 * Shell page whose constructor builds its compiled XAML; Shell navigation assigns the
 * "processdetail" query value to qpSelectedProcess.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI;

namespace RalneNix.AppShell.Messaging
{
	[QueryProperty("qpSelectedProcess", "processdetail")]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MessagingSendPage : BaseShellPage
	{
		public MessagingSendPage()
		{
			// Must run first: named XAML elements stay null until this call.
			InitializeComponent();
		}
	}
}
