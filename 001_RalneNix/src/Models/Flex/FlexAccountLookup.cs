using System;

namespace RalneNix.Models.Flex
{
    /// <summary>
    /// Names the flex account whose details are wanted.
    /// </summary>
    public class FlexAccountLookup
    {
        public Guid FlexAccountID { get; set; }
    }
}
