/*
 * States of two-factor configuration. SELECT is 0, and values 1 to 4 match TwoFactorType.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Crashes;
using RalneNix.Models;
using RalneNix.Models.RoutingCards;
using Xamarin.Essentials;

namespace RalneNix.Pages
{
    public enum ConfigurationStateType
    {
        SELECT = 0,
        TOTP = 1,
        SMS = 2,
        EMAIL = 3,
        FIXED = 4
    }
}
