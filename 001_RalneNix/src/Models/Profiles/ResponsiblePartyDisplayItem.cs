/*
 * Adapts a responsible-party member detail to the profile display contract, using first and last
 * name as both titles.
 */
using System;

namespace RalneNix.Models.Profiles
{
    public class ResponsiblePartyDisplayItem : ProfileDisplayItem
    {
        private ResponsiblePartyMemberDetail detail;

        public ResponsiblePartyDisplayItem(ResponsiblePartyMemberDetail memberDetail)
        {
            this.detail = memberDetail;
        }

        public override Guid Id => detail.id;

        public override string ListTitle => $"{detail.firstName} {detail.lastName}";

        /// <summary>
        /// Shows Member when a persona id is present and Responsible Party otherwise; both labels
        /// are fixed English text, not resources.
        /// </summary>
        public override string ListDescription => detail.personaId != null ? "Member" : "Responsible Party";

        public override string MenuTitle => $"{detail.firstName} {detail.lastName}";

        public override string MenuDescription => detail.personaId != null ? "Member" : "Responsible Party";
    }
}
