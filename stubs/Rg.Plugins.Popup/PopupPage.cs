// Stand-in for the Rg.Plugins.Popup package: PopupPage, a ContentPage shown over the current page
// by PopupNavigation rather than by the page's own navigation. A host shows the top of
// PopupNavigation.Instance.PopupStack; a tap outside the popup is SendBackgroundClick().
using System.Linq;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(
            nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(
            nameof(Animation), typeof(ScaleAnimation), typeof(PopupPage), null);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        /// <summary>How the popup moves in and out; a host without animations may ignore it.</summary>
        public ScaleAnimation Animation
        {
            get => (ScaleAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>
        /// For the host, on the main thread: a tap outside the popup. Closes it when
        /// CloseWhenBackgroundIsClicked is set, and tells whether it did.
        /// </summary>
        public bool SendBackgroundClick()
        {
            if (!CloseWhenBackgroundIsClicked || !PopupNavigation.Instance.PopupStack.Contains(this))
            {
                return false;
            }

            PopupNavigation.Instance.Remove(this, true);
            return true;
        }
    }
}
