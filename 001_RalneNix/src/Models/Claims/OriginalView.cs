/*
 * Claim model pairing a view type with its URL.
 */
using System;
namespace RalneNix.Models.Claims
{
    public class OriginalView
    {
        public String Type { get; set; }
        public String Url { get; set; }
    }
}
