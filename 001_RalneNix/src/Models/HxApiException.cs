/*
 * Holds the warnings and errors of an API result, and joins each list into one message body
 * separated by CRLF.
 */
using System.Collections.Generic;

namespace RalneNix.Models;

public class HxApiException
{
    public string? Name { get; set; }

    public IList<string> Warnings { get; } = new List<string>();

    public IList<string> Errors { get; } = new List<string>();

    public bool IsValid { get; set; }

    /// <summary>
    /// An empty list yields an empty string.
    /// </summary>
    public string ErrorMessageBody => string.Join("\r\n", Errors);

    public string WarningMessageBody => string.Join("\r\n", Warnings);
}
