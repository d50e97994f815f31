/*
 * Builds the claim detail screen in code as one scrolling FlexLayout that wraps its children into
 * rows. Each child is given a full-width or half-width basis, so headings, amount rows and buttons
 * take a whole row and caption/value pairs share one. Text, visibility and button commands are
 * bound by path to the page's binding context, mostly under Claim. Styles, padding and converters
 * are looked up on the page first and then in the application resources.
 */
using System;
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Models;
using RalneNix.Models.Claims;
using RalneNix.Properties;
using Refit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Claims
{
  public partial class ClaimsDetailPage : BaseShellPage
  {
    /// <summary>
    /// A relative basis of 1 fills a wrapped row by itself, and 0.5 lets two children sit side by
    /// side.
    /// </summary>
    private static readonly FlexBasis FullWidth = new FlexBasis (1f, true);
    private static readonly FlexBasis HalfWidth = new FlexBasis (0.5f, true);

    private void InitializeComponent()
    {
      this.SetBinding (TitleProperty, "PageTitle");

      var layout = new FlexLayout
      {
        JustifyContent = FlexJustify.Start,
        AlignItems = FlexAlignItems.Start,
        AlignContent = FlexAlignContent.Start,
        Wrap = FlexWrap.Wrap,
        Padding = (Thickness) GetResource ("PagePadding")
      };

      var statusLabel = new Label
      {
        FontAttributes = FontAttributes.Bold,
        FontSize = NamedFontSize (NamedSize.Title)
      };
      statusLabel.SetBinding (Label.TextProperty, "Claim.SystemClaimStatusDesc");
      FlexLayout.SetBasis (statusLabel, FullWidth);
      layout.Children.Add (statusLabel);

      layout.Children.Add (CreateHeadingLabel (HxResources.ClaimsPatientLabel, "Claim.PTName"));

      AddField (layout, HxResources.ClaimsNumLabel, "Claim.ClaimNum", null);
      AddField (layout, HxResources.ClaimsDateOfServiceLabel, "Claim.DOSEnd", "{0:MM/dd/yyyy}");
      AddField (layout, HxResources.ClaimsDateReceivedLabel, "Claim.ClaimReceivedDate", "{0:MM/dd/yyyy}");
      AddField (layout, HxResources.ClaimsDatePaidLabel, "Claim.PayorPDDT", "{0:MM/dd/yyyy}");

      layout.Children.Add (CreateHeadingLabel (HxResources.ClaimsProviderLabel, "Claim.ProvName"));

      var responsibilityCaption = new Label
      {
        Text = HxResources.ClaimsEmployeeResponsibilityLabel,
        FontSize = NamedFontSize (NamedSize.Large),
        FontAttributes = FontAttributes.Bold,
        HorizontalOptions = LayoutOptions.StartAndExpand
      };
      FlexLayout.SetGrow (responsibilityCaption, 1f);

      var responsibilityAmount = new Label
      {
        FontSize = NamedFontSize (NamedSize.Large),
        FontAttributes = FontAttributes.Bold,
        HorizontalOptions = LayoutOptions.End
      };
      responsibilityAmount.SetBinding (Label.TextProperty, new Binding ("Claim.EERespOn", stringFormat: "{0:C2}"));

      var responsibilityFrame = new Frame
      {
        BorderColor = Color.Black,
        HasShadow = false,
        Content = new StackLayout
        {
          Orientation = StackOrientation.Horizontal,
          Children = { responsibilityCaption, responsibilityAmount }
        }
      };
      FlexLayout.SetBasis (responsibilityFrame, FullWidth);
      layout.Children.Add (responsibilityFrame);

      var chargeDetailLabel = new Label
      {
        Text = HxResources.ClaimsChargeDetailSectionLabel,
        FontSize = NamedFontSize (NamedSize.Large),
        Margin = new Thickness (0, 20),
        FontAttributes = FontAttributes.Bold
      };
      FlexLayout.SetBasis (chargeDetailLabel, FullWidth);
      layout.Children.Add (chargeDetailLabel);

      layout.Children.Add (CreateAmountGrid (HxResources.ClaimsTotalChargesLabel, "Claim.TotalChg", new Thickness (0)));

      var claimLinesButton = CreatePrimaryButton (HxResources.ClaimsLinesButton, "ClaimLinesSelectedCommand", 10);
      claimLinesButton.SetBinding (VisualElement.IsVisibleProperty,
        new Binding ("Claim.Lines", converter: (IValueConverter) GetResource ("IsNotEmpty")));
      layout.Children.Add (claimLinesButton);

      layout.Children.Add (CreateAmountGrid (HxResources.ClaimsAllowedChargesLabel, "Claim.AllwChg", new Thickness (0, 10, 0, 0)));
      layout.Children.Add (CreateDescriptionLabel (HxResources.ClaimsAllowedChargesDescriptionLabel));

      layout.Children.Add (CreateAmountGrid (HxResources.ClaimsCopayLabel, "Claim.CoPay", new Thickness (0, 10, 0, 0)));
      layout.Children.Add (CreateDescriptionLabel (HxResources.ClaimsCopayDescriptionLabel));

      layout.Children.Add (CreateAmountGrid (HxResources.ClaimsDeductibleLabel, "Claim.Ded", new Thickness (0, 10, 0, 0)));

      var deductibleButton = CreatePrimaryButton (HxResources.ClaimsDeductibleButton, "DeductibleSelectedCommand", 10);
      deductibleButton.SetBinding (VisualElement.IsVisibleProperty, "ShowDeductibleButton");
      layout.Children.Add (deductibleButton);

      layout.Children.Add (CreateAmountGrid (HxResources.ClaimsPayorPaidLabel, "Claim.PayorPaid", new Thickness (0, 10, 0, 0)));

      var eobButton = CreatePrimaryButton (HxResources.ClaimsExplanationOfBenefitsButton, "EobSelectedCommand", 20);
      eobButton.SetBinding (VisualElement.IsVisibleProperty,
        new Binding ("OriginalView", converter: (IValueConverter) GetResource ("IsNotEmpty")));
      layout.Children.Add (eobButton);

      Content = new ScrollView
      {
        AutomationId = "ClaimsDetailScroll",
        Content = layout
      };
    }

    private static double NamedFontSize (NamedSize size)
    {
      return Device.GetNamedSize (size, typeof (Label));
    }

    private object GetResource (string key)
    {
      // Page-level entries take precedence, and the application dictionary is the fallback.
      if (Resources != null && Resources.TryGetValue (key, out var value))
        return value;
      return Application.Current.Resources[key];
    }

    private static Label CreateHeadingLabel (string caption, string valuePath)
    {
      // Only this span is bound, so the label reads as the caption, a space, then the bound value.
      var valueSpan = new Span();
      valueSpan.SetBinding (Span.TextProperty, valuePath);

      var text = new FormattedString();
      text.Spans.Add (new Span { Text = caption });
      text.Spans.Add (new Span { Text = " " });
      text.Spans.Add (valueSpan);

      var label = new Label
      {
        FontSize = NamedFontSize (NamedSize.Body),
        FontAttributes = FontAttributes.Bold,
        Margin = new Thickness (0, 15),
        FormattedText = text
      };
      FlexLayout.SetBasis (label, FullWidth);
      return label;
    }

    /// <summary>
    /// Both children are half width and are added in order, so each call fills exactly one row. A
    /// lone half-width child added elsewhere would shift every later pair.
    /// </summary>
    private static void AddField (FlexLayout layout, string caption, string valuePath, string stringFormat)
    {
      var captionLabel = new Label { Text = caption };
      FlexLayout.SetBasis (captionLabel, HalfWidth);
      layout.Children.Add (captionLabel);

      var valueLabel = new Label();
      // With a null format the value is shown as is, while "{0:MM/dd/yyyy}" shows a date as
      // month/day/year.
      valueLabel.SetBinding (Label.TextProperty, new Binding (valuePath, stringFormat: stringFormat));
      FlexLayout.SetBasis (valueLabel, HalfWidth);
      layout.Children.Add (valueLabel);
    }

    private static Grid CreateAmountGrid (string caption, string amountPath, Thickness margin)
    {
      // The star column takes the remaining width and the auto column fits the amount, which
      // NoWrap keeps on one line.
      var grid = new Grid
      {
        Margin = margin,
        RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
        ColumnDefinitions =
        {
          new ColumnDefinition { Width = GridLength.Star },
          new ColumnDefinition { Width = GridLength.Auto }
        }
      };

      var captionLabel = new Label
      {
        Text = caption,
        FontSize = NamedFontSize (NamedSize.Body),
        FontAttributes = FontAttributes.Bold
      };

      var amountLabel = new Label
      {
        FontSize = NamedFontSize (NamedSize.Body),
        FontAttributes = FontAttributes.Bold,
        LineBreakMode = LineBreakMode.NoWrap
      };
      // C2 formats as currency with two decimals, so 12.5 shows as $12.50 under a US culture.
      amountLabel.SetBinding (Label.TextProperty, new Binding (amountPath, stringFormat: "{0:C2}"));

      grid.Children.Add (captionLabel, 0, 0);
      grid.Children.Add (amountLabel, 1, 0);
      FlexLayout.SetBasis (grid, FullWidth);
      return grid;
    }

    private static Label CreateDescriptionLabel (string text)
    {
      var label = new Label
      {
        Text = text,
        FontSize = NamedFontSize (NamedSize.Caption)
      };
      FlexLayout.SetBasis (label, FullWidth);
      return label;
    }

    private Button CreatePrimaryButton (string text, string commandPath, double verticalMargin)
    {
      // verticalMargin is applied above and below the button, with no horizontal margin.
      var button = new Button
      {
        Text = text,
        Margin = new Thickness (0, verticalMargin),
        Style = (Style) GetResource ("PrimaryButton")
      };
      button.SetBinding (Button.CommandProperty, commandPath);
      FlexLayout.SetBasis (button, FullWidth);
      return button;
    }
  }
}
