/*
 * Splits a member record's accumulator groups into plain accumulators and count-based limits,
 * filtered by the chosen coverage type and plan year. Changing SelectedCoverage or
 * SelectedPlanYear reruns OnCurrentRecordChanged, which rebuilds both lists from CurrentRecord.
 * Replacing AccumulatorGroups recomputes HasMemberData. RefreshViewDataFromModel runs the base
 * refresh first and then LoadCoverageTypes. LoadCoverageTypes sets the coverage and year, which
 * can trigger further rebuilds.
 */
using RalneNix.Models;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalneNix.AppShell.ViewModels.Member
{
	public class AccumulatorsViewModel : BaseMemberDrivenViewModel
	{
		/// <summary>
		/// Holds only groups with no positive met or required count; while it is empty,
		/// HasRequiredMemberData reports false.
		/// </summary>
		private IList<AccumulatorGroup> _accumulatorGroups = new List<AccumulatorGroup>();

		private IList<AccumulatorGroup> _limitsGroups = new List<AccumulatorGroup>();

		public IList<AccumulatorGroup> AccumulatorGroups
		{
			get
			{
				return _accumulatorGroups;
			}
			set
			{
				if (Equals(_accumulatorGroups, value))
				{
					return;
				}

				_accumulatorGroups = value;
				OnAccumulatorGroupsChanged();
				OnPropertyChanged(nameof(AccumulatorGroups));
			}
		}

		public IList<AccumulatorGroup> LimitsGroups
		{
			get
			{
				return _limitsGroups;
			}
			set
			{
				if (Equals(_limitsGroups, value))
				{
					return;
				}

				_limitsGroups = value;
				OnPropertyChanged(nameof(LimitsGroups));
			}
		}

		/// <summary>
		/// Starts true, so the year picker shows until LoadCoverageTypes finds a record that
		/// returns an explicit false.
		/// </summary>
		private bool _showYearDropDown = true;
		public bool ShowYearDropDown
		{
			get
			{
				return _showYearDropDown;
			}
			set
			{
				if (_showYearDropDown == value)
				{
					return;
				}

				_showYearDropDown = value;
				OnPropertyChanged(nameof(ShowYearDropDown));
			}
		}


		/// <summary>
		/// Starts with only "Medical"; LoadCoverageTypes replaces it with the record's own coverage
		/// types.
		/// </summary>
		private List<string> _coverageList = new List<string>() { "Medical" };
		public List<string> CoverageList
		{
			get
			{
				return _coverageList;
			}
			set
			{
				if (Equals(_coverageList, value))
				{
					return;
				}

				_coverageList = value;
				OnPropertyChanged(nameof(CoverageList));
			}
		}

		/// <summary>
		/// "All" maps to Accumulator.AllPlanYear and is passed as the plan-year filter. The keys are the
		/// strings bound to the picker, so SelectedPlanYear must always be one of them, or the
		/// lookup in OnCurrentRecordChanged throws.
		/// </summary>
		private static IDictionary<string, int> PlanYearPairs { get; } = new Dictionary<string, int>
		{
			{ "All", Accumulator.AllPlanYear },
			{ $"{Accumulator.CurrentPlanYear}", Accumulator.CurrentPlanYear },
			{ $"{Accumulator.PriorPlanYear}", Accumulator.PriorPlanYear }
		};

		/// <summary>
		/// Built from the PlanYearPairs keys, so every picker choice resolves in the lookup in
		/// OnCurrentRecordChanged.
		/// </summary>
		public IList<string> PlanYears { get; } = PlanYearPairs.Keys.ToList();

		/// <summary>
		/// Defaults to the current plan year's string, which is one of the PlanYearPairs keys.
		/// </summary>
		private string _selectedPlanYear = $"{Accumulator.CurrentPlanYear}";
		public string SelectedPlanYear
		{
			get
			{
				return _selectedPlanYear;
			}
			set
			{
				if (string.Equals(_selectedPlanYear, value, StringComparison.Ordinal))
				{
					return;
				}

				_selectedPlanYear = value;
				OnSelectedPlanYearChanged();
				OnPropertyChanged(nameof(SelectedPlanYear));
			}
		}

		/// <summary>
		/// Stays empty until LoadCoverageTypes picks "Medical" or "M"; it is passed unchanged as
		/// the coverage filter.
		/// </summary>
		private string _selectedCoverage = string.Empty;
		public string SelectedCoverage
		{
			get
			{
				return _selectedCoverage;
			}
			set
			{
				if (string.Equals(_selectedCoverage, value, StringComparison.Ordinal))
				{
					return;
				}

				_selectedCoverage = value;
				OnSelectedCoverageChanged();
				OnPropertyChanged(nameof(SelectedCoverage));
			}
		}

		protected override async Task RefreshViewDataFromModel(EligibilityRecord record)
		{
			Analytics.TrackEvent("Accumulators.List.Viewed", record.AnalyticsProperties);
			await base.RefreshViewDataFromModel(record);
			// Coverage and year choices are applied after the base refresh; each one that changes
			// reruns OnCurrentRecordChanged.
			LoadCoverageTypes();
		}

		protected override bool HasRequiredMemberData()
		{
			// A record that has only limit groups counts as having no member data.
			return base.HasRequiredMemberData() && AccumulatorGroups.Count > 0;
		}

		protected override void OnCurrentRecordChanged()
		{
			// When CurrentRecord is null there are no groups.
			var accumulatorGroups = CurrentRecord?.GetFilteredAccumulatorGroups(SelectedCoverage, null, null, PlanYearPairs[SelectedPlanYear]) ?? new List<AccumulatorGroup>();
			
			// A group goes into LimitsGroups when it has a positive met or required count;
			// otherwise it goes into AccumulatorGroups. Groups with no CountMet, or with both
			// counts at 0 or missing, count as accumulators. For example, CountMet 0 with
			// CountRequired 3 is a limit.
			bool IsLimit(AccumulatorGroup x) => x.CountMet > 0 || x.CountRequired > 0;
			AccumulatorGroups = accumulatorGroups
				.Where((x) => !IsLimit(x))
				.ToList();
			LimitsGroups = accumulatorGroups
				.Where(IsLimit)
				.ToList();
			
			// The base handler runs only after both lists have been replaced.
			base.OnCurrentRecordChanged();
		}

		private void LoadCoverageTypes()
		{
			CoverageList.Clear();
			CoverageList = CurrentRecord?.GetAccumulatorCoverageType();
			// Prefers "Medical", then "M"; when neither is listed, SelectedCoverage keeps its
			// earlier value.
			if (CoverageList.Any())
			{
				if(CoverageList.SingleOrDefault(x => x == "Medical") != null)
				{
					SelectedCoverage = "Medical";
				} else if(CoverageList.SingleOrDefault(x => x == "M") != null)
				{
					SelectedCoverage = "M";
				}					
			}

			// A null record gives null here and falls to the else branch, so the picker shows;
			// only an explicit false forces "All" and hides it.
			bool? showYearDropDown = CurrentRecord?.ShowYearDropDown();
			if (showYearDropDown.HasValue && !showYearDropDown.Value)
			{
				SelectedPlanYear = "All";
				ShowYearDropDown = false;
			} else
			{
				ShowYearDropDown = true; 
			}
			
		}

		private void OnAccumulatorGroupsChanged()
		{
			// Runs on every replacement of the group list, so HasMemberData follows the latest
			// filter result.
			HasMemberData = HasRequiredMemberData();
		}

		private void OnSelectedPlanYearChanged()
		{						
			OnCurrentRecordChanged();
		}

		private void OnSelectedCoverageChanged()
		{
			OnCurrentRecordChanged();
		}
	}
}
