/*
 * Names the authorization record to change to by its id.
 */
using System;

namespace RalneNix.Models.Profiles
{
    public class ResponsiblePartyChangeRequest
    {
        public Guid authRecId { get; set; }
    }

}
