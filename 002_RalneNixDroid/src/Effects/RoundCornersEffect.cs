/*
 * Rounds an Android view's corners by giving it an outline provider that draws a rounded
 * rectangle, then clipping the view to that outline. OnAttached, and any later change to the
 * shared CornerRadius attached property, both run UpdateCornerRadius. That method converts the
 * radius from dp to pixels and installs a new CornerOutlineProvider. OnDetached gives the view
 * back its background-based outline and stops the clipping.
 */
using Android.Graphics;
using Android.Views;
using RalneNix.Droid.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

// The group is declared once for the assembly; UnderlineEffect shares it.
[assembly: ResolutionGroupName(RalneNix.Effects.RoundCornersEffect.EffectNamespace)]
[assembly: ExportEffect(typeof(RoundCornersEffect), nameof(RoundCornersEffect))]
namespace RalneNix.Droid.Effects
{
    /// <summary>
    /// Clips the view to a rounded rectangle whose radius (in dp) is the attached CornerRadius of
    /// RalneNix.Effects.RoundCornersEffect.
    /// </summary>
    public class RoundCornersEffect : PlatformEffect
    {
        /// <summary>
        /// This is Container when it is set, otherwise Control; attaching, updating and detaching
        /// all work on this same view.
        /// </summary>
        Android.Views.View View => Container ?? Control;

        protected override void OnAttached()
        {
            UpdateCornerRadius();
        }

        protected override void OnDetached()
        {
            // This puts back Android's default, where the outline comes from the background
            // drawable.
            View.OutlineProvider = ViewOutlineProvider.Background;
            View.ClipToOutline = false;
        }

        protected override void OnElementPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);
            if (args.PropertyName == RalneNix.Effects.RoundCornersEffect.CornerRadiusProperty.PropertyName)
            {
                UpdateCornerRadius();
            }
        }

        void UpdateCornerRadius()
        {
            // ToPixels scales dp by the screen density. For example, 8 dp on a screen with density
            // 2.5 gives 20 pixels.
            var radius = View.Context.ToPixels(RalneNix.Effects.RoundCornersEffect.GetCornerRadius(Element));
            View.OutlineProvider = new CornerOutlineProvider(radius);
            View.ClipToOutline = true;
        }

        class CornerOutlineProvider : ViewOutlineProvider
        {
            readonly float radius;

            public CornerOutlineProvider(float radius)
            {
                this.radius = radius;
            }

            public override void GetOutline(Android.Views.View view, Outline outline)
            {
                // The width and height are read each time the outline is requested, so the rounded
                // shape follows resizes without a new provider.
                outline.SetRoundRect(0, 0, view.Width, view.Height, radius);
            }
        }
    }
}
