/*
 * Base page giving derived pages shared services from the current HxContext and lookups of
 * localized strings.
 */
using RalneNix.Api;
using RalneNix.Core;
using RalneNix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.Pages
{
    public partial class PageBase : ErrorHandlingPage
    {
        protected PublicServices PublicServices;
        /// <summary>
        /// Read from the context on every access, unlike PublicServices.
        /// </summary>
        public ApiManager ApiManager => HxContext.Current.ApiManager;
        NavigationController NavigationController => NavigationController.Current;
        protected string GetString(string resourceKey) => App.GetString(resourceKey);


        public PageBase()
        {
            // Captured once per page at construction.
            PublicServices = HxContext.Current.PublicServices;
        }
    }
}
