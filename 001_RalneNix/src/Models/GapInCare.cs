using RalneNix.Properties;

namespace RalneNix.Models;

/// <summary>
/// A Gap in Care result from the API search.facets.gapsInCare.results.
/// </summary>
public class GapInCare
{

    /// <summary>
    /// Wire values for GapInCare.StatusCode. Complete and Completed are distinct codes with
    /// separate localized strings.
    /// </summary>
    public static class GapStatuses
    {
        public const string Overdue = "Overdue";
        public const string DueSoon = "DueSoon";
        public const string Complete = "Complete";
        public const string Completed = "Completed";
        public const string Needed = "Needed";
    }

    /// <summary>
    /// The gap in care specific type Id.
    /// </summary>
    public const string GapsInCareSpecificType = "GC";
    /// <summary>
    /// The display title of the gap in care.
    /// </summary>
    public string Title { get; set; } = default!;
    /// <summary>
    /// The description of the gap in care.
    /// </summary>
    public string? Description { get; set; }
    /// <summary>
    /// The code for the status of the gap in care.
    /// </summary>
    public string? StatusCode { get; set; }

    /// <summary>
    /// The localized string for the status.
    /// </summary>
    public string Status
    {
        get
        {
            // The match is exact and case-sensitive, so any other casing or a null code falls to
            // the unknown status text.
            switch (StatusCode)
            {
                case GapStatuses.Overdue:
                    return HxResources.GapsInCareOverdueStatus;
                case GapStatuses.DueSoon:
                    return HxResources.GapsInCareDueSoonStatus;
                case GapStatuses.Needed:
                    return HxResources.GapsInCareNeededStatus;
                case GapStatuses.Complete:
                    return HxResources.GapsInCareCompleteStatus;
                case GapStatuses.Completed:
                    return HxResources.GapsInCareCompletedStatus;
                default:
                    return HxResources.GapsInCareUnknownStatus;
            }
        }
    }
}
