/*
 * Builds one ID card view model for each ID card service and binds them to the page, with the
 * first card selected. Services with no card type setting become client-rendered cards built from
 * image and pharmacy settings; all others become server-rendered cards. The chevron button and the
 * card picker keep each other's state in step, and changing the selected card shows or hides the
 * no-data label.
 */
using System;
using System.Linq;
using RalneNix.AppShell.Components.IdCards;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.IDCard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IdCardPage : BaseMemberShellPage
    {
        protected override Components.MemberSelector MemberSelectorComponent => MemberSelector;

        public IdCardPage()
        {
            // The binding context is set before the XAML is built, so the XAML elements are
            // created with their context already present.
            InitViewModel();
            InitializeComponent();
        }

        private void InitViewModel()
        {
            // First throws if this returns no ID card services, so the page needs at least one.
            var idCardViewModels = ServiceHelper.GetServices(MobileServiceType.IDCard)
                .Select(mobileService => BuildIdCardViewModel(mobileService.Service)).ToList();

            BindingContext = new IdCardPageViewModel()
            {
                IdCardViewModels = idCardViewModels,
                SelectedCardViewModel = idCardViewModels.First()
            };
        }

        private static IIdCardViewModel BuildIdCardViewModel(Models.Service idCardService)
        {
            // A missing setting becomes an empty string, so it takes the client-rendered branch
            // below.
            var cardType = idCardService.Settings.GetStringOrNull("ID_CARD_TYPE") ?? "";
            if (cardType.ToLower().Equals("")) //client-rendered
            {
                return new ClientRenderedCardViewModel
                {
                    IdCardName = GetIdCardName(idCardService),
                    TopImageUrl = idCardService.Settings.GetStringOrNull("MOBILE_ID_CARD_TOP_IMAGE")?.Trim(),
                    BackImageUrl = idCardService.Settings.GetStringOrNull("MOBILE_ID_CARD_BACK_IMAGE")?.Trim(),
                    RxBin = idCardService.Settings.GetStringOrNull("MOBILE_ID_CARD_RX_BIN")?.Trim(),
                    RxPcn = idCardService.Settings.GetStringOrNull("MOBILE_ID_CARD_RX_PCN")?.Trim(),
                    RxGrp = idCardService.Settings.GetStringOrNull("MOBILE_ID_CARD_RX_GRP")?.Trim()
                };
            }
            else //server-rendered
            {
                var isPdfCard = (idCardService.Settings.GetBoolOrNull("IS_PDF_ID_CARD") ?? false);
                // This card type always forces image display, even when IS_PDF_ID_CARD is true;
                // the lowercase comparison matches any casing, such as "ElviniaIdCardAsImage".
                if (cardType.ToLower().Equals("elviniaidcardasimage")) { isPdfCard = false; }

                return new ServerRenderedCardViewModel()
                {
                    IdCardName = GetIdCardName(idCardService),
                    CardType = cardType,
                    IsPdfCard = isPdfCard,
                    IdCardService = idCardService
                };
            }
        }

        private static string GetIdCardName(Models.Service idCardService)
        {
            // A null, empty or whitespace-only display name falls back to the resource
            // placeholder.
            if (string.IsNullOrWhiteSpace(idCardService.DisplayName))
            {
                return HxResources.IdCardSelectorPlaceholder;
            }

            return idCardService.DisplayName;
        }

        private void IdCardChevronButton_Clicked(object sender, EventArgs e)
        {
            // If the picker is null, null == false is false, so nothing happens.
            if (IdCardSelectorPicker?.IsFocused == false)
            {
                IdCardSelectorPicker?.Focus();
            }
        }

        private void IdCardSelectorPicker_Focused(object sender, FocusEventArgs e)
        {
            // While the picker is open, the chevron points the other way and is disabled, so it
            // can't focus the picker again; unfocusing undoes both.
            IdCardChevronButton.Rotation = 270;
            IdCardChevronButton.IsEnabled = false;
        }

        private void IdCardSelectorPicker_Unfocused(object sender, FocusEventArgs e)
        {
            IdCardChevronButton.Rotation = 90;
            IdCardChevronButton.IsEnabled = true;
        }

        private void IdCardSelectorPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            IdCardPageViewModel idCardPageViewModel = BindingContext as IdCardPageViewModel;

            // Client-rendered cards never show the no-data label.
            if (idCardPageViewModel?.SelectedCardViewModel is ClientRenderedCardViewModel)
            {
                IdCardNoData.IsVisible = false;
                return;
            }

            var serverRenderedViewModel = idCardPageViewModel?.SelectedCardViewModel as ServerRenderedCardViewModel;
            // The label shows when the link is null or empty; if the selection is neither card
            // type, visibility is left unchanged.
            if (serverRenderedViewModel != null)
                IdCardNoData.IsVisible = string.IsNullOrEmpty(serverRenderedViewModel?.IdCardLink);
        }
    }
}
