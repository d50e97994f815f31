/*
 * User profile holding name, username, email and postal address. FullAddress builds a multi-line
 * display string, and JsonIgnore keeps that string out of JSON.
 */
using Newtonsoft.Json;

namespace RalneNix.Models;

public class Profile
{
    public string FirstName { get; set; }

    public string Username { get; set; }

    public string LastName { get; set; }

    public string EmailAddress { get; set; }

    public string Address1 { get; set; }

    public string Address2 { get; set; }

    public string City { get; set; }

    public string State { get; set; }

    public string ZipCode { get; set; }

    [JsonIgnore]
    public string FullAddress
    {
        get
        {
            var address = $"{Address1}\r\n";
            if (!string.IsNullOrWhiteSpace(Address2))
            {
                address += $"{Address2}\r\n";
            }
            // The leading CRLF always adds a blank line before the city line; e.g. Address1 "A",
            // no Address2, City "C", State "S", ZipCode "Z" gives "A\r\n\r\nC, S Z".
            address += $"\r\n{City}, {State} {ZipCode}";

            return address;
        }
    }
}
