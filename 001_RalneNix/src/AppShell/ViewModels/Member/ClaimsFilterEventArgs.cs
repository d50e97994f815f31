/*
 * Carries a claims date range, StartDate to EndDate, and a Reset flag.
 */
using System;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class ClaimsFilterEventArgs
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool Reset { get; set; }
    }
}
