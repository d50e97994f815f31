/*
 * Popup page for choosing how messages are sorted, bound to a sort view model. The chevron button
 * opens the sort picker, and the picker's focus events turn the chevron and lock it while the
 * picker is open.
 */
using System;
using RalneNix.AppShell.ViewModels;
using RalneNix.AppShell.ViewModels.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesSortPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public MessagesSortPopup(MessagesSortPopupViewModel viewModel)
        {
            // The binding context is set before the XAML loads, so bindings resolve against the
            // view model as soon as they are created.
            BindingContext = viewModel;

            InitializeComponent();
        }

        private void Picker_Focused(object sender, FocusEventArgs e)
        {
            // While the picker has focus the chevron points at 270 degrees and cannot be tapped.
            this.SortItemChevronButton.Rotation = 270;
            this.SortItemChevronButton.IsEnabled = false;
        }

        private void Picker_Unfocused(object sender, FocusEventArgs e)
        {
            this.SortItemChevronButton.Rotation = 90;
            this.SortItemChevronButton.IsEnabled = true;
        }

        private void SortItemChevronButton_Clicked(object sender, EventArgs e)
        {
            // If the picker is null, the comparison is false, so no focus call happens.
            if (this.SortItemsPicker?.IsFocused == false)
                this.SortItemsPicker?.Focus();
        }
    }
}
