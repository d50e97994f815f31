/*
 * Adapts a persona detail to the profile display contract, taking its list and menu texts from the
 * eligibility name and group.
 */
using System;

namespace RalneNix.Models.Profiles
{
    public class PersonaDisplayItem : ProfileDisplayItem
    {
        private UserPersonaDetail detail;

        public PersonaDisplayItem(UserPersonaDetail personaDetails)
        {
            this.detail = personaDetails;
        }

        public override Guid Id => detail.PersonaID;

        public override string ListTitle => detail.Eligibility.Group;

        /// <summary>
        /// Starts with the eligibility name, marks it as primary subscriber when any dependents
        /// exist, then adds one line per dependent. Example: name A with one dependent B gives "A
        /// (primary subscriber)\nB (dependent)".
        /// </summary>
        public override string ListDescription
        {
            get
            {
                var description = "";
                
                description += detail.Eligibility.Name;

                if (detail.Eligibility.Dependents.Count > 0)
                {
                    description += " (primary subscriber)";
                }

                foreach (var dependent in detail.Eligibility.Dependents)
                {
                    description += $"\n{dependent.Name} (dependent)";
                }
                
                return description;
            }
        }

        public override string MenuTitle => detail.Eligibility.Name;

        public override string MenuDescription => detail.Eligibility.Group;
    }
}
