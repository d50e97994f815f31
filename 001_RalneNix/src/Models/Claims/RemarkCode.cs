/*
 * Claim model holding a remark code with its description; the constructor sets both together.
 */
using System;
namespace RalneNix.Models.Claims
{
    public class RemarkCode
    {
        public String Description { get; set; }
        public String Code { get; set; }
        public RemarkCode(String description, String code)
        {
            Description = description;
            Code = code;
        }
    }
}
