/*
 * Routing effect whose platform implementation is looked up by EffectNamespace plus
 * ".UnderlineEffect".
 */
using Xamarin.Forms;

namespace RalneNix.Effects
{
    public class UnderlineEffect : RoutingEffect
    {
        public const string EffectNamespace = "com.elvinia.mobile.effects";

        public UnderlineEffect() : base(EffectNamespace + "." + nameof(UnderlineEffect))
        {

        }
    }
}
