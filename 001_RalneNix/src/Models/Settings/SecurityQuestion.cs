/*
 * Security question with its text; the JSON name QuestionID maps to the id.
 */
using System;
using Newtonsoft.Json;

namespace RalneNix.Models.Settings;

public class SecurityQuestion
{
    [JsonProperty("QuestionID")]
    public Guid QuestionId { get; set; }
    public string? QuestionText { get; set; }
}
