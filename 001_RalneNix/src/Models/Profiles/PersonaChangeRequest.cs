/*
 * Asks to switch to a persona by id, optionally making it the default.
 */
using System;

namespace RalneNix.Models.Profiles
{
    public class PersonaChangeRequest
    {
        public Guid personaID { get; set; }
        public bool setDefault { get; set; }
    }

}
