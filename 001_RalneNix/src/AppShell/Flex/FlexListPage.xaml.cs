/*
 * Builds the flex list page from compiled XAML and binds it to a FlexPageViewModel created from
 * ApiManager.Flex.
 */
using RalneNix.AppShell.Components;
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Models.Flex;
using RalneNix.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Flex {
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class FlexListPage : BaseMemberShellPage {
    /// <summary>
    /// Returns null, so this page supplies no member selector component.
    /// </summary>
    protected override MemberSelector MemberSelectorComponent => null;

    public FlexListPage() {
      InitializeComponent();
      BindingContext = new FlexPageViewModel(ApiManager.Flex);
    }
  }
}
