/*
 * Builds the claim detail screen in code. Nine labels show fields read through the Claim property
 * of the page's binding context. A list shows the claim's lines, two buttons run view-model
 * commands, and a content view takes its binding context from OriginalView. Every piece is stacked
 * vertically inside one scrolling layout, which becomes the page's Content.
 */
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Common;
using RalneNix.Common.Controls;
using RalneNix.Constants;
using RalneNix.Models.Claims;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Claims
{
    public partial class ClaimsDetailPage : BaseShellPage
    {
        /// <summary>
        /// Creates each control, then assigns Content once at the end. Calling it again builds
        /// fresh controls and replaces the old tree. Bindings use string paths, so a misspelled or
        /// renamed view-model property is not a compile error.
        /// </summary>
        private void BuildClaimDetailLayout()
        {
            // The title is bound like the rest, so it follows the page's binding context rather
            // than being fixed here.
            this.SetBinding(TitleProperty, "PageTitle");

            var statusLabel = new Label();
            // No converter or StringFormat is set on any label, so dates and amounts appear
            // however their bound values turn into text.
            statusLabel.SetBinding(Label.TextProperty, "Claim.SystemClaimStatusDesc");

            var patientLabel = new Label();
            patientLabel.SetBinding(Label.TextProperty, "Claim.PTName");

            var claimNumberLabel = new Label();
            claimNumberLabel.SetBinding(Label.TextProperty, "Claim.ClaimNum");

            var serviceEndLabel = new Label();
            serviceEndLabel.SetBinding(Label.TextProperty, "Claim.DOSEnd");

            var receivedLabel = new Label();
            receivedLabel.SetBinding(Label.TextProperty, "Claim.ClaimReceivedDate");

            var paidDateLabel = new Label();
            paidDateLabel.SetBinding(Label.TextProperty, "Claim.PayorPDDT");

            var providerLabel = new Label();
            providerLabel.SetBinding(Label.TextProperty, "Claim.ProvName");

            var responsibilityLabel = new Label();
            responsibilityLabel.SetBinding(Label.TextProperty, "Claim.EERespOn");

            var totalChargeLabel = new Label();
            totalChargeLabel.SetBinding(Label.TextProperty, "Claim.TotalChg");

            // Single selection is needed for SelectionChangedCommand to run at all. The selection is
            // cleared after each change, so tapping the same line again raises a new change; the
            // command run by the clearing asks for the same route again, which navigation ignores.
            var linesView = new CollectionView { SelectionMode = SelectionMode.Single };
            linesView.SelectionChanged += (sender, e) => linesView.SelectedItem = null;
            linesView.SetBinding(SelectableItemsView.SelectionChangedCommandProperty, "ClaimLinesSelectedCommand");
            // No ItemTemplate is set, so each line is shown as its default text form.
            linesView.SetBinding(ItemsView.ItemsSourceProperty, "Claim.Lines");

            var allowedLabel = new Label();
            allowedLabel.SetBinding(Label.TextProperty, "Claim.AllwChg");

            var coPayLabel = new Label();
            coPayLabel.SetBinding(Label.TextProperty, "Claim.CoPay");

            var deductibleLabel = new Label();
            deductibleLabel.SetBinding(Label.TextProperty, "Claim.Ded");

            var deductibleButton = new Button { Text = "Deductible" };
            // Visibility and the command are bound separately, so the button is shown only while
            // ShowDeductibleButton is true.
            deductibleButton.SetBinding(IsVisibleProperty, "ShowDeductibleButton");
            deductibleButton.SetBinding(Button.CommandProperty, "DeductibleSelectedCommand");

            var payorPaidLabel = new Label();
            payorPaidLabel.SetBinding(Label.TextProperty, "Claim.PayorPaid");

            var eobButton = new Button { Text = "EOB" };
            eobButton.SetBinding(Button.CommandProperty, "EobSelectedCommand");

            var originalView = new ContentView();
            // Only its binding context is bound; this method gives it no Content or template.
            originalView.SetBinding(BindingContextProperty, "OriginalView");

            // Children are laid out top to bottom in this order. Reordering the list moves the
            // fields on screen.
            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        statusLabel,
                        patientLabel,
                        claimNumberLabel,
                        serviceEndLabel,
                        receivedLabel,
                        paidDateLabel,
                        providerLabel,
                        responsibilityLabel,
                        totalChargeLabel,
                        linesView,
                        allowedLabel,
                        coPayLabel,
                        deductibleLabel,
                        deductibleButton,
                        payorPaidLabel,
                        eobButton,
                        originalView
                    }
                }
            };
        }
    }
}
