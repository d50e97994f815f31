/*
 * Replaces the root of the detail page's navigation stack. For example, stack [A,B,C] becomes
 * [N,A,B,C] after the insert, then [N] after popping to root.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RalneNix.Core;
using RalneNix.Droid.ViewRenderers;
using Xamarin.Forms;

[assembly: Dependency(typeof(RalneNix.Droid.Core.NavigationService))]
namespace RalneNix.Droid.Core
{
    public class NavigationService: INavigationService
    {
        public NavigationService()
        {
        }

        public async Task SetRootNavigationPageAsync(MasterDetailPage masterPage, Xamarin.Forms.Page newPage)
        {
            // First() throws if the detail stack is empty.
            masterPage.Detail.Navigation.InsertPageBefore(newPage, masterPage.Detail.Navigation.NavigationStack.First());
            await masterPage.Detail.Navigation.PopToRootAsync();
        }
    }
    
}
