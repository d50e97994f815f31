/*
 * Loads the plan documents for the current eligibility record and exposes them as row view models.
 * Each refresh logs analytics, lets the base class switch to the record, fetches that record's
 * documents, and then recomputes HasMemberData. The page shows content only when at least one
 * document came back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RalneNix.Api;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Models.PlanDocuments;
using Microsoft.AppCenter.Analytics;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class PlanDocumentsPageViewModel : BaseMemberDrivenViewModel
    {
        public RangedObservableCollection<PlanDocumentsRowCellViewModel> Documents { get; } = new RangedObservableCollection<PlanDocumentsRowCellViewModel>();

        private readonly DocumentApiManager _documentApiManager;

        private MobileService PlanDocumentsService { get; }

        public PlanDocumentsPageViewModel(MobileService planDocumentsService, DocumentApiManager documentApiManager)
        {
            PlanDocumentsService = planDocumentsService;
            _documentApiManager = documentApiManager;
        }

        protected override async Task RefreshViewDataFromModel(EligibilityRecord record)
        {
            Analytics.TrackEvent("PlanDocuments.List.Viewed", record.AnalyticsProperties);

            await base.RefreshViewDataFromModel(record);
            // The base refresh must finish first, so that CurrentRecord points at the new record
            // before documents are requested.
            await LoadPlanDocuments();
            // HasMemberData is recomputed here because the base refresh ran before any documents
            // were loaded.
            OnDocumentsChanged();
        }

        protected override bool HasRequiredMemberData()
            => base.HasRequiredMemberData() && Documents.Count > 0;

        private void OnDocumentsChanged() => HasMemberData = HasRequiredMemberData();

        private async Task LoadPlanDocuments()
        {
            // With no record, the method returns before clearing, so the previous list stays in
            // place.
            if (CurrentRecord == null)
                return;

            // The list is cleared before the authorization check. An unauthorized member therefore
            // sees an empty list, not the previous member's documents.
            Documents.Clear();

            if (!IsAuthorized)
                return;

            var searchRequest = new DocumentSearchRequest
            {
                SearchId = CurrentRecord.EligId.ToString("B"),
                SearchType = "EligId"
            };

            // For a dependent, the search ID is the member ID followed directly by the dependent
            // ID, both in "B" format. DependentEligId must have a value here, or .Value throws.
            if (CurrentRecord.IsDependent)
                searchRequest.SearchId = CurrentRecord.EligId.ToString("B") + CurrentRecord.DependentEligId.Value.ToString("B");

            var documents = await _documentApiManager.GetPlanDocumentsAsync(PlanDocumentsService.Service.ServiceID, searchRequest);

            // A null or empty result leaves Documents empty. Otherwise all rows are added in a
            // single AddRange call.
            if (documents != null && documents.Count > 0)
            {
                Documents.AddRange(documents.Select(documentItem => new PlanDocumentsRowCellViewModel
                {
                    Title = documentItem.Title,
                    DownloadUrl = documentItem.DownloadUrl,
                    MimeType = documentItem.MimeType,
                }));
            }
        }
    }
}
