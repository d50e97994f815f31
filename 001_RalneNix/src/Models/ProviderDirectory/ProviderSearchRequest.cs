namespace RalneNix.Models.ProviderDirectory
{
    public class ProviderSearchRequest : SearchRequestBase
    {
        public ProviderSearchRequest()
        {
        }

        public SearchMode SearchMode { get; set; }

        public double Radius { get; set; }
    }

}
