using System;

namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// Where a messaging process goes next: the form object to fill in.
    /// </summary>
    public class ProcessStep
    {
        /// <summary>
        /// The id of the form to load with InitForm.
        /// </summary>
        public Guid ObjectID { get; set; }
    }
}
