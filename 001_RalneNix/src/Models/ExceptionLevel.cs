/*
 * Logging severities, numbered from Fatal (0) to Trace (5), most to least severe.
 */
using System.ComponentModel;

namespace RalneNix.Models
{
    /// <summary>
    /// Types of logging levels to use
    /// </summary>
    public enum ExceptionLevel
    {
        /// <summary>
        /// Each member's Description text matches its own name.
        /// </summary>
        [Description("Fatal")]
        Fatal,
        [Description("Error")]
        Error,
        [Description("Warn")]
        Warn,
        [Description("Info")]
        Info,
        [Description("Debug")]
        Debug,
        [Description("Trace")]
        Trace,
    }
}
