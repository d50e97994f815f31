using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalneNix.Api;
using RalneNix.Models.Profiles;

namespace RalneNix.Core
{
    /// <summary>
    /// The profiles a user can switch between: personas with the profile selector, or the
    /// members of a responsible party when that is turned on in the site settings.
    /// </summary>
    public class ProfileManager
    {
        private readonly UserApiManager userApiManager;

        private bool ResponsiblePartyEnabled => HxContext.Current.SiteSettings?.ResponsiblePartyEnabled ?? false;

        public ProfileManager(UserApiManager userApiManager)
        {
            this.userApiManager = userApiManager;
        }

        public bool UseProfileSelector => (HxContext.Current.SiteSettings?.ProfileSelectorEnabled ?? false) || ResponsiblePartyEnabled;

        public IEnumerable<ProfileDisplayItem> DisplayItems { get; private set; } = new List<ProfileDisplayItem>();

        public ProfileDisplayItem CurrentDisplayItem { get; private set; }

        /// <summary>
        /// Reads the user's profiles from the server; the selected one becomes the current one.
        /// </summary>
        public async Task LoadAsync()
        {
            if (ResponsiblePartyEnabled)
            {
                var detail = await userApiManager.RetrieveResponsibleParty();
                var members = detail?.Members ?? new List<Models.ResponsiblePartyMemberDetail>();
                DisplayItems = members.Select(x => new ResponsiblePartyDisplayItem(x)).ToList();
                var selected = members.FirstOrDefault(x => x.isSelected);
                CurrentDisplayItem = DisplayItems.FirstOrDefault(x => x.Id == selected?.id);
            }
            else
            {
                var personas = await userApiManager.RetrievePersonas() ?? new List<Models.UserPersonaDetail>();
                DisplayItems = personas.Select(x => new PersonaDisplayItem(x)).ToList();
                CurrentDisplayItem = CurrentDisplayItem == null ? null : DisplayItems.FirstOrDefault(x => x.Id == CurrentDisplayItem.Id);
            }
        }

        /// <summary>
        /// Switches the session to the profile on the server and makes it the current one.
        /// </summary>
        public async Task SelectProfile(Guid profileId)
        {
            if (ResponsiblePartyEnabled)
            {
                await userApiManager.ChangeResponsibleParty(new ResponsiblePartyChangeRequest { authRecId = profileId });
            }
            else if (!await userApiManager.ChangePersona(new PersonaChangeRequest { personaID = profileId }))
            {
                return;
            }

            CurrentDisplayItem = DisplayItems.FirstOrDefault(x => x.Id == profileId);
        }
    }
}
