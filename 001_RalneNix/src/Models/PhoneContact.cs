/*
 * Read-only snapshot of a provider's facility name, address and phone, taken once when
 * constructed. Later changes to the provider view model do not reach it.
 */
using RalneNix.AppShell.ViewModels;

namespace RalneNix.Models;

public class PhoneContact
{
    public PhoneContact(BaseProviderViewModel provider)
    {
        Name = provider.FacilityName;
        Address1 = provider.Address1;
        Address2 = provider.Address2;
        City = provider.City;
        State = provider.State;
        Zip = provider.Zip;
        Phone = provider.Phone;
    }

    public string? Name { get; }
    public string? Address1 { get; }
    public string? Address2 { get; }
    public string? City { get; }
    public string? State { get; }
    public string? Zip { get; }
    public string? Phone { get; }
}
