/*
 * Backs a member picker that holds a list of eligibility records and the chosen one. SendMessage
 * broadcasts the current selection through Xamarin.Forms MessagingCenter under the name
 * MemberSelectedEvent, with this view model as the sender. A subscriber must register for both
 * that name and this sender type to receive it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalneNix.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class MemberSelectorViewModel : BaseViewModel
    {
        public const string MemberSelectedEvent = nameof(MemberSelectedEvent);

        private IList<EligibilityRecord> _members;

        
        private EligibilityRecord _selectedMember;

        private Func<EligibilityRecord, Task> _onMemberSelected;


        public IList<EligibilityRecord> Members 
        { 
            get => _members; 
            set
            {
                // Equals here is reference equality unless the list type overrides it. Changing
                // items inside the same list instance therefore raises no notification.
                if (Equals(_members, value))
                    return;
                _members = value;
                OnMembersChanged();
                OnPropertyChanged();
            }
        }

        public EligibilityRecord SelectedMember 
        { 
            get => _selectedMember; 
            set
            {
                if (Equals(_selectedMember, value))
                    return;
                _selectedMember = value;
                OnPropertyChanged();
            }
        }

        public Func<EligibilityRecord, Task> OnMemberSelected
        {
            get => _onMemberSelected;
            set
            {
                if (Equals(_onMemberSelected, value))
                    return;
                _onMemberSelected = value;
                OnPropertyChanged();
            }
        }

        public void SendMessage()
        {
            // SelectedMember is sent exactly as it is, null included.
            MessagingCenter.Send(this, MemberSelectedEvent, SelectedMember);
        }

        protected void OnMembersChanged() {
            // The notification uses the method's own name, "OnMembersChanged", not "Members". A
            // listener has to match that string.
            OnPropertyChanged(nameof(OnMembersChanged));
        }
    }
}
