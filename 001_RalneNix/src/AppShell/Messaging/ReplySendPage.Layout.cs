/*
 * Builds the reply page in code: a selector picks one of eight registered templates for each item
 * bound from "Form.Items", above a send button bound to "ReplyCommand".
 */
using RalneNix.AppShell.Components.ExrFieldCards;
using RalneNix.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging
{
  [XamlFilePath( "AppShell/Messaging/ReplySendPage.xaml" )]
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ReplySendPage : BaseShellPage
  {
    public ReplySendPage()
    {
      InitializeComponent();

      Title = HxResources.ReplySendPageTitle;
    }

    /// <summary>
    /// Both bindings are relative paths, so they resolve against whatever BindingContext the page
    /// has.
    /// </summary>
    private void InitializeComponent()
    {
      var nameScope = NameScope.GetNameScope( this ) ?? new NameScope();
      NameScope.SetNameScope( this, nameScope );
      nameScope.RegisterName( "ReplySend", this );
      ReplySend = this;

      Title = HxResources.ReplySendPageTitle;

      Resources.Add( "dropDownTemplate", new DataTemplate( LoadDropDownTemplate ) );
      Resources.Add( "textFieldTemplate", new DataTemplate( LoadTextFieldTemplate ) );
      Resources.Add( "textLabelTemplate", new DataTemplate( LoadTextLabelTemplate ) );
      Resources.Add( "linkLabelTemplate", new DataTemplate( LoadLinkLabelTemplate ) );
      Resources.Add( "checkBoxTemplate", new DataTemplate( LoadCheckBoxTemplate ) );
      Resources.Add( "radioBoxTemplate", new DataTemplate( LoadRadioBoxTemplate ) );
      Resources.Add( "textAreaTemplate", new DataTemplate( LoadTextAreaTemplate ) );
      Resources.Add( "hiddenTemplate", new DataTemplate( LoadHiddenTemplate ) );

      var exrDataTemplateSelector = new ExrDataTemplateSelector
      {
        DropDownTemplate = (DataTemplate)Resources["dropDownTemplate"],
        TextAreaTemplate = (DataTemplate)Resources["textAreaTemplate"],
        CheckBoxTemplate = (DataTemplate)Resources["checkBoxTemplate"],
        TextLabelTemplate = (DataTemplate)Resources["textLabelTemplate"],
        TextFieldTemplate = (DataTemplate)Resources["textFieldTemplate"],
        LinkLabelTemplate = (DataTemplate)Resources["linkLabelTemplate"],
        RadioButtonTemplate = (DataTemplate)Resources["radioBoxTemplate"],
        HiddenTemplate = (DataTemplate)Resources["hiddenTemplate"]
      };
      Resources.Add( "ExrDataTemplateSelector", exrDataTemplateSelector );

      var scrollView = new ScrollView
      {
        VerticalOptions = LayoutOptions.FillAndExpand,
        HorizontalOptions = LayoutOptions.FillAndExpand
      };

      var contentLayout = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        BackgroundColor = (Color)Application.Current.Resources["basicHeadingBackground"],
        Padding = (Thickness)Application.Current.Resources["PagePadding"],
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand
      };

      var fieldsLayout = new StackLayout
      {
        AutomationId = "ExrFieldsList",
        Orientation = StackOrientation.Vertical,
        Margin = new Thickness( 0, 5, 0, 0 )
      };
      fieldsLayout.SetBinding( BindableLayout.ItemsSourceProperty, "Form.Items" );
      BindableLayout.SetItemTemplateSelector( fieldsLayout, exrDataTemplateSelector );
      contentLayout.Children.Add( fieldsLayout );

      var sendButton = new Button
      {
        Style = (Style)Application.Current.Resources["PrimaryButton"],
        Text = HxResources.MessageSendButtonLabel,
        Margin = new Thickness( 0, 16, 0, 0 )
      };
      sendButton.SetBinding( Button.CommandProperty, "ReplyCommand" );
      contentLayout.Children.Add( sendButton );

      scrollView.Content = contentLayout;
      Content = scrollView;
    }
  }
}
