/*
 * Chooses the list template for a menu entry. Top-level NavItems get MainMenuTemplate and all
 * others get SubMenuTemplate. An item that is not a NavItem makes the cast throw.
 */
using RalneNix.Models;
using Xamarin.Forms;

namespace RalneNix.Views
{
    public class MenuItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MainMenuTemplate { get; set; }
        public DataTemplate SubMenuTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var navItem = (NavItem)item;

            if (!navItem.TopLevel)
                return SubMenuTemplate;
            else
                return MainMenuTemplate;
        }
    }
}
