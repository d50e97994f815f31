using Android.Graphics;
using Android.Widget;
using RalneNix.Droid.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(UnderlineEffect), nameof(UnderlineEffect))]
namespace RalneNix.Droid.Effects
{
    /// <summary>
    /// Underlines the text of a text view (Label, Button, Entry); other controls are left as they are.
    /// </summary>
    public class UnderlineEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            if (Control is TextView textView)
            {
                textView.PaintFlags |= PaintFlags.UnderlineText;
            }
        }

        protected override void OnDetached()
        {
            if (Control is TextView textView)
            {
                textView.PaintFlags &= ~PaintFlags.UnderlineText;
            }
        }
    }
}
