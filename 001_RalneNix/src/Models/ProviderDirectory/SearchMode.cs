/*
 * How a provider search is located: current location or an entered address.
 */
namespace RalneNix.Models.ProviderDirectory
{
    public enum SearchMode
    {
        CurrentLocation = 0,
        Address = 1
    }
}
