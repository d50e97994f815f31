/*
 * Defines the id and the list and menu texts that each selectable profile kind must supply.
 */
using RalneNix.Core;
using System;
using System.Text;

namespace RalneNix.Models.Profiles
{
    public abstract class ProfileDisplayItem
    {
        public abstract Guid Id { get; }

        public abstract string ListTitle { get; }

        public abstract string ListDescription { get; }

        public abstract string MenuTitle { get; }

        public abstract string MenuDescription { get; }

        /// <summary>
        /// Read on each access, so the key follows the current responsible-party site setting.
        /// </summary>
        public string ButtonText => HxContext.Current.SiteSettings.ResponsiblePartyEnabled ? App.GetString("ResponsiblePartySelectorButtonText") : App.GetString("ProfileSelectorButtonText");
    }
}
