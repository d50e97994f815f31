/*
 * A FlexLayout row cell whose markup is compiled, and whose constructor only builds the view
 * declared in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.PlanDocuments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanDocumentsRowCell : FlexLayout
	{
		public PlanDocumentsRowCell()
		{
			InitializeComponent();
		}
	}
}
