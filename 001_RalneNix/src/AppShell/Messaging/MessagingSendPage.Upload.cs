/*
 * Page code-behind where the user picks a recipient for a process and then moves on to a sender
 * list. The constructor gives the page a new view model. The upload handler either shows the
 * process's invalid-text alert or passes the auth details, the selections and the file path to the
 * next page as Shell navigation parameters. A row template built in code binds each row's
 * visibility, checkbox, required marker and label colour to item properties, and tapping a row
 * selects its checkbox through CheckBoxTapped.
 */
using RalneNix.AppShell.Components;
using RalneNix.AppShell.ViewModels.Messaging;
using System;
using System.Collections.Generic;
using RalneNix.Core;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI;
using XF.Material.Forms.UI.Dialogs;

namespace RalneNix.AppShell.Messaging
{
    [QueryProperty("qpSelectedProcess", "processdetail")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagingSendPage : BaseShellPage
    {
        public MessagingSendPage()
        {
            InitializeComponent();

            BindingContext = new MessagingSendPageViewModel();

        }
        private async void UploadButton_Clicked(object sender, EventArgs e)
        {

            var vm = (BindingContext as MessagingSendPageViewModel);
            // Zero in both ids means neither a department nor a provider was chosen; a nonzero
            // value in either one lets navigation go ahead.
            if (vm.SelectedDepartmentId == 0 && vm.SelectedProviderId == 0)
            {
                // The assignment inside the call also stores the alert text in
                // AppVariables.Instance.UserMessage; when Invalid is null, the literal "Message"
                // is shown and stored.
                await MaterialDialog.Instance.AlertAsync(
                    AppVariables.Instance.UserMessage = vm.SelectedProcess.Invalid ?? "Message", "Message", AppVariables.Instance.TextOk);

            }
            else
            {
                // Keys come from nameof, so renaming those view model properties changes the
                // parameter names the target page receives.
                var parameters = new Dictionary<string, object>
            {
                { "AuthToken", AppVariables.Instance.User.AuthToken },
                { "UserId", AppVariables.Instance.User.UserId },
                { nameof(MessagingSendPageViewModel.SelectedProviderId), vm.SelectedProviderId },
                { nameof(MessagingSendPageViewModel.SelectedProcessId), vm.SelectedProcessId },
                { nameof(MessagingSendPageViewModel.SelectedDepartmentId), vm.SelectedDepartmentId },
                { nameof(MessagingSenderListPageViewModel.FilePath), vm.FilePath },
            };

                await Shell.Current.GoToAsync($"{nameof(MessagingSenderListPage)}", parameters);
            }

        }

        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync($"{nameof(MessagingPage)}");
        }

        private void CheckBoxTapped(object sender, EventArgs e)
        {

            // Taps from any sender other than a StackLayout are ignored.
            if (sender is StackLayout)
            {
                StackLayout messagingSendBgDiv = (StackLayout)sender;

                View firstChild = messagingSendBgDiv.Children[0];
                // The row's first child is either the checkbox itself or a RadioButtonView whose
                // first child is the checkbox; any other child type makes the cast throw.
                MaterialCheckbox messagingCheckBox = firstChild as MaterialCheckbox
                    ?? (MaterialCheckbox)((RadioButtonView)firstChild).Children[0];
                // The row tap only ever selects and never clears; through the two-way binding this
                // also sets the item's Checked.
                messagingCheckBox.IsSelected = true;

            }

           
        }

        private object FindStaticResource(string key)
        {
            // Page-level resources win over application ones with the same key; a key found in
            // neither dictionary makes the application indexer throw.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

        private static Thickness PlatformMargin(Thickness iOS, Thickness android)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                return iOS;
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                return android;
            }

            // Platforms other than iOS and Android get a zero margin.
            return default(Thickness);
        }

        private DataTemplate CreateFieldTemplate()
        {
            return new DataTemplate(() =>
            {
                var fieldRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = (Thickness)FindStaticResource("RowPadding")
                };
                // The IntToBool converter turns the item's integer ViewVisible into the row's
                // visibility.
                fieldRow.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("ViewVisible", converter: (IValueConverter)FindStaticResource("IntToBool")));

                var rowTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // Every row built from this template has its own recognizer, so a tap anywhere on
                // the row reaches CheckBoxTapped with the row as sender.
                rowTap.Tapped += CheckBoxTapped;
                fieldRow.GestureRecognizers.Add(rowTap);

                // Both colours come from the same resource, so only the check mark tells the two
                // states apart.
                var fieldCheckBox = new MaterialCheckbox
                {
                    SelectedColor = (Color)FindStaticResource("radioButtonColor"),
                    UnselectedColor = (Color)FindStaticResource("radioButtonColor")
                };
                fieldCheckBox.SetBinding(MaterialCheckbox.IsSelectedProperty, new Binding("Checked", BindingMode.TwoWay));
                fieldRow.Children.Add(fieldCheckBox);

                var labelRow = new StackLayout { Orientation = StackOrientation.Horizontal };

                var requiredLabel = new Label
                {
                    Text = "*",
                    TextColor = Color.Red,
                    Margin = PlatformMargin(new Thickness(-15, 12, 0, 0), new Thickness(0, 12, 0, 0))
                };
                requiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Required"));
                labelRow.Children.Add(requiredLabel);

                var fieldLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    Margin = PlatformMargin(new Thickness(-5, 12, 0, 0), new Thickness(0, 12, 0, 0))
                };
                fieldLabel.SetBinding(Label.TextProperty, new Binding("Label"));

                // The label turns red while the item's IsValid is false and goes back to its
                // default colour otherwise.
                var invalidTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsValid"),
                    Value = "False"
                };
                invalidTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Red });
                fieldLabel.Triggers.Add(invalidTrigger);
                labelRow.Children.Add(fieldLabel);

                fieldRow.Children.Add(labelRow);

                return fieldRow;
            });
        }
    }
}
