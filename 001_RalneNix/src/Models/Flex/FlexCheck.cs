namespace RalneNix.Models.Flex
{
    /// <summary>
    /// A check issued for a flex transaction.
    /// </summary>
    public class FlexCheck
    {
        public string CheckNumber { get; set; }

        public string CheckPaidTo { get; set; }
    }
}
