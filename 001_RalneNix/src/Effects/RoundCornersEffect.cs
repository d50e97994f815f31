/*
 * Attached CornerRadius property that adds or removes a routing effect on a view, with the
 * platform effect resolved by a namespaced id.
 */
using System.Linq;
using Xamarin.Forms;

namespace RalneNix.Effects
{
    public class RoundCornersEffect : RoutingEffect
    {
        public const string EffectNamespace = "com.elvinia.mobile.effects";

        /// <summary>
        /// Default is 0, meaning no effect is attached.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.CreateAttached("CornerRadius", typeof(int), typeof(RoundCornersEffect), 0, propertyChanged: OnCornerRadiusChanged);
        public static int GetCornerRadius(BindableObject view) => (int)view.GetValue(CornerRadiusProperty);
        public static void SetCornerRadius(BindableObject view, int value) => view.SetValue(CornerRadiusProperty, value);
        /// <summary>
        /// A positive radius adds one effect only if none exists yet; 0 removes it. A negative
        /// radius changes nothing, and a radius change on a view that already has the effect does
        /// not re-add it.
        /// </summary>
        private static void OnCornerRadiusChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as View;
            if (view == null)
                return;

            var radius = (int)newValue;

            var effect = view.Effects.OfType<RoundCornersEffect>().FirstOrDefault();

            if (radius > 0 && effect == null)
                view.Effects.Add(new RoundCornersEffect());

            if (radius == 0 && effect != null)
                view.Effects.Remove(effect);
        }

        /// <summary>
        /// The resolved id is EffectNamespace plus ".RoundCornersEffect".
        /// </summary>
        public RoundCornersEffect() : base(EffectNamespace + "." + nameof(RoundCornersEffect))
        {

        }
    }
}
