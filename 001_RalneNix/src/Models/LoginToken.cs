/*
 * Pairs a login token string with the DateTime at which it expires.
 */
using System;

namespace RalneNix.Models;

public class LoginToken
{
    public string Token { get; set; }

    public DateTime Expiration { get; set; }
}
