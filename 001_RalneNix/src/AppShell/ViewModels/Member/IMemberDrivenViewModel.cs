using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalneNix.Models;

namespace RalneNix.AppShell.ViewModels.Member
{
    /// <summary>
    /// Names the two member-driven screen states. The numeric values follow declaration order
    /// (PLANINFO = 0, COVERAGE = 1), so inserting a member before them shifts both values.
    /// </summary>
    public enum TabStateType
    {
        PLANINFO,
        COVERAGE
    }

    /// <summary>
    /// Contract for screens driven by a selected eligibility record. IsAuthorized, HasMemberData
    /// and CanDisplay are separate flags. A view model can be authorized yet have no member data,
    /// so neither flag implies the other.
    /// </summary>
    public interface IMemberDrivenViewModel
    {
        /// <summary>
        /// Invoked when the member is selected.
        /// </summary>
        Func<EligibilityRecord, Task> OnMemberSelected { get; set; }

        /// <summary>
        /// Message to display if no records are available.
        /// </summary>
        string EmptyRecordsMessage { get; set; }

        /// <summary>
        /// Ensures that the member is properly refreshed, including placing the "Member Overlay"
        /// on top of the current screen.  Supports deep linking.
        /// </summary>
        /// <param name="record">The record to load.</param>
        /// <param name="disableLoadingOverlay">True to override the loading overlay, false otherwise.</param>
        /// <returns>Async Task</returns>
        Task RefreshWithLoadingOverlay(EligibilityRecord record, bool disableLoadingOverlay);

        /// <summary>
        /// Retrieves the current record.
        /// </summary>
        EligibilityRecord CurrentRecord { get; set; }

        /// <summary>
        /// Indicates whether this user is currently logged in and authenticated; does not indicate
        /// whether or not there is valid member data attached, only that this object has allowed
        /// any checks to proceed.
        /// </summary>
        bool IsAuthorized { get; set; }

        /// <summary>
        /// Indicates whether or not there is any valid member data attached.  This may be false
        /// even if this view model is currently authorized for the signed-in user; this is 
        /// becausePS supports a mode where our user may not be enrolled in an active plan,
        /// yet still not have "No Active Plan" data; it may have something like "You are not
        /// currently covered with an active plan; contact your admin for more information",
        /// for example.  This is effectively 'No non-null member data', and facilitates reusuability
        /// of this view model across a wider set of views.
        /// </summary>
        bool HasMemberData { get; set; }

        /// <summary>
        /// Indicates that this object has loaded all data is currently able to display.
        /// </summary>
        bool CanDisplay { get; set; }

        /// <summary>
        /// Retrieves all family members for this object.
        /// </summary>
        IList<EligibilityRecord> Family { get; set; }

        /// <summary>
        /// Invokes the NoDataView
        /// </summary>
        void ShowNoDataMessage();
    }
}
