/*
 * Exception that carries a display flag, a reference Guid, a severity level and a validity flag.
 */
using System;

namespace RalneNix.Models;

public class HxException : Exception
{
    public bool DisplayableMessage { get; set; }

    public Guid ReferenceNumber { get; set; }

    public ExceptionLevel ExceptionLevel { get; set; }

    public bool IsValid { get; set; }
}
