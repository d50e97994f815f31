/*
 * Keeps the picker's view model and the control's CurrentSelection in step, while telling the
 * user's picks apart from selections set in code. CurrentSelection can be set by the page, by a
 * binding or by another selector's message; that goes through ShowSelection, which raises
 * _showingSelection so the view model's change is not handled as a pick. A real pick reaches
 * ViewModel_PropertyChanged with the flag down. It is written back to CurrentSelection, passed to
 * OnMemberSelected and then broadcast. The member list is built in the constructor and rebuilt
 * whenever IncludeFamily or FamilyDisplayName changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Core;
using RalneNix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Components
{
    /// <summary>
    /// A picker over the family's eligibility records (HxContext.UserEligibilityRecords), with a
    /// "Family" entry when IncludeFamily is set and the plan keeps family accumulators. A member
    /// the user picks goes to OnMemberSelected (the page's view model) and, unless it is the
    /// family entry, to every member screen through MemberSelectorViewModel's
    /// "MemberSelectedEvent"; the selectors of the other screens show it too.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberSelector : ContentView
    {
        /// <summary>
        /// The callback is copied straight to the view model, because ViewModel_PropertyChanged
        /// reads it from there.
        /// </summary>
        public static readonly BindableProperty OnMemberSelectedProperty =
            BindableProperty.Create(nameof(OnMemberSelected), typeof(Func<EligibilityRecord, Task>), typeof(MemberSelector), null,
                propertyChanged: (bindable, oldValue, newValue) => ((MemberSelector)bindable)._viewModel.OnMemberSelected = (Func<EligibilityRecord, Task>)newValue);

        /// <summary>
        /// Whether the family entry is added depends on this value, so the whole list is rebuilt
        /// when it changes.
        /// </summary>
        public static readonly BindableProperty IncludeFamilyProperty =
            BindableProperty.Create(nameof(IncludeFamily), typeof(bool), typeof(MemberSelector), false,
                propertyChanged: (bindable, oldValue, newValue) => ((MemberSelector)bindable).LoadMembers());

        public static readonly BindableProperty FamilyDisplayNameProperty =
            BindableProperty.Create(nameof(FamilyDisplayName), typeof(string), typeof(MemberSelector), null,
                propertyChanged: (bindable, oldValue, newValue) => ((MemberSelector)bindable).LoadMembers());

        /// <summary>
        /// Because the binding is TwoWay, a pick written back to CurrentSelection in
        /// ViewModel_PropertyChanged also reaches a bound page property.
        /// </summary>
        public static readonly BindableProperty CurrentSelectionProperty =
            BindableProperty.Create(nameof(CurrentSelection), typeof(EligibilityRecord), typeof(MemberSelector), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((MemberSelector)bindable).ShowSelection((EligibilityRecord)newValue));

        private readonly MemberSelectorViewModel _viewModel = new MemberSelectorViewModel();

        /// <summary>
        /// While set, ViewModel_PropertyChanged ignores changes. This stops CurrentSelection and
        /// SelectedMember from setting each other in a loop.
        /// </summary>
        private bool _showingSelection;

        public Func<EligibilityRecord, Task> OnMemberSelected
        {
            get => (Func<EligibilityRecord, Task>)GetValue(OnMemberSelectedProperty);
            set => SetValue(OnMemberSelectedProperty, value);
        }

        public bool IncludeFamily
        {
            get => (bool)GetValue(IncludeFamilyProperty);
            set => SetValue(IncludeFamilyProperty, value);
        }

        public string FamilyDisplayName
        {
            get => (string)GetValue(FamilyDisplayNameProperty);
            set => SetValue(FamilyDisplayNameProperty, value);
        }

        /// <summary>
        /// The member shown. Setting it shows the member without loading anything.
        /// </summary>
        public EligibilityRecord CurrentSelection
        {
            get => (EligibilityRecord)GetValue(CurrentSelectionProperty);
            set => SetValue(CurrentSelectionProperty, value);
        }

        public MemberSelector()
        {
            InitializeComponent();

            SelectorLayout.BindingContext = _viewModel;
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            LoadMembers();

            // A message from this instance's own view model is skipped, since that selector
            // already shows the pick. For any other sender, setting CurrentSelection only shows
            // the record: the flag stops OnMemberSelected and a second broadcast.
            MessagingCenter.Subscribe<MemberSelectorViewModel, EligibilityRecord>(this, MemberSelectorViewModel.MemberSelectedEvent, (sender, record) =>
            {
                if (sender != _viewModel)
                {
                    CurrentSelection = record;
                }
            });
        }

        private void LoadMembers()
        {
            // The records are put into a new list, so adding the family entry leaves HxContext's
            // records as they are.
            var members = HxContext.Current.UserEligibilityRecords.ToList();
            var userRecord = members.FirstOrDefault(x => x.IsCurrentUser) ?? members.FirstOrDefault();

            if (IncludeFamily && userRecord != null && userRecord.HasFamilyAccumulators)
            {
                // The family entry holds the records of every member shown: the family's balances and all the gaps in care.
                var familyRecord = userRecord.GetFamilyRecord(FamilyDisplayName);
                // Only members with IsAuthorizedToView add their accumulators, and a null list
                // counts as empty. For example, authorized members with 3 and 2 accumulators give
                // the family entry 5.
                familyRecord.Accumulators = members.Where(x => x.IsAuthorizedToView).SelectMany(x => x.Accumulators ?? Enumerable.Empty<Accumulator>()).ToList();
                members.Add(familyRecord);
            }

            _viewModel.Members = members;
            // One member leaves nothing to choose.
            IsVisible = members.Count > 1;
            // The current selection is applied again, so a rebuilt list keeps showing the chosen
            // member.
            ShowSelection(CurrentSelection);
        }

        private void ShowSelection(EligibilityRecord record)
        {
            _showingSelection = true;
            _viewModel.SelectedMember = record;
            _showingSelection = false;
        }

        private async void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(MemberSelectorViewModel.SelectedMember) || _showingSelection)
            {
                return;
            }

            var record = _viewModel.SelectedMember;
            if (record == null)
            {
                return;
            }

            // The flag is raised so that setting CurrentSelection does not come back here as a
            // second pick.
            _showingSelection = true;
            CurrentSelection = record;
            _showingSelection = false;

            // The callback is awaited before the broadcast, so this page's view model starts
            // loading before other screens receive the member.
            if (_viewModel.OnMemberSelected != null)
            {
                await _viewModel.OnMemberSelected(record);
            }

            // The family entry stays with this selector; other screens receive only single
            // members.
            if (!record.IsFamily)
            {
                _viewModel.SendMessage();
            }
        }
    }
}
