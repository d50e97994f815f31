/*
 * Request body for changing the password and security answers. JsonProperty maps old, new and
 * confirmed passwords to oldpass, newpass and confpass, and each answer pairs a question id with
 * its text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalneNix.Models.Settings;

public class SecurityUpdateRequest
{
    [JsonProperty("oldpass")]
    public string? OldPassword { get; set; }

    [JsonProperty("newpass")]
    public string? NewPassword { get; set; }

    [JsonProperty("confpass")]
    public string? NewPasswordConfirmed { get; set; }

    [JsonProperty("answers")]
    public List<UserAnswer>? SecurityQuestionAnswers { get; set; }
}

public class UserAnswer
{
    public Guid QuestionId { get; set; }
    public string? Answer { get; set; }
}
