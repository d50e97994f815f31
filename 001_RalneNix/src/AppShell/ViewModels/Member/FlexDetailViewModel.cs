/*
 * Builds a read-only detail model from a flex account and handles navigation to its transaction
 * list. The constructor copies the plan dates, amounts and balance, builds a title, picks which
 * member identifier to show from a service setting and joins the non-blank name parts. The
 * transactions command wraps the account id and transactions in a FlexTransactionListViewModel. It
 * serializes that model to JSON, URI-escapes it and hands it to the shell navigation service as
 * the route parameter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using RalneNix.AppShell.Navigation;
using RalneNix.AppShell.Services;
using RalneNix.Models;
using RalneNix.Models.Flex;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class FlexDetailViewModel : BaseViewModel
    {
        private readonly IShellNavigationService _navigationService;

        public string PageTitle { get; }
        public string FullMemberName { get; }
        public string MemberIdentifier { get; }
        public DateTime? PlanBeginDate { get; }
        public DateTime? PlanEndDate { get; }
        public decimal? ElectionAmount { get; }
        public decimal? ContributionAmount { get; }
        public decimal? PaidAmount { get; }
        public int? PlanYear { get; }
        public decimal? Balance { get; }
        /// <summary>
        /// The null-conditional makes this false both when Transactions is null and when it is
        /// empty.
        /// </summary>
        public bool HasTransactions => Transactions?.Count > 0;

        public ICommand TransactionsClicked { get; }

        private Guid FlexAccountId { get; }

        private IList<FlexTransaction> Transactions { get; } = new List<FlexTransaction>();

        public FlexDetailViewModel(MobileService flexService, FlexAccount flexAccount)
        {
            // A null account leaves every property at its default: the command and the navigation
            // service stay null, and Transactions keeps its empty list.
            if (flexAccount == null)
            {
                return;
            }

            // Example: a FlexTypeDesc of "Dependent Care" with a null PlanYear gives just
            // "Dependent Care", and a non-null PlanYear appends " - " and the year.
            PageTitle = flexAccount.PlanYear != null ? $"{flexAccount.FlexTypeDesc} - {flexAccount.PlanYear}" : flexAccount.FlexTypeDesc;
            MemberIdentifier = GetFlexIdentifier(flexAccount, flexService.Service);
            FullMemberName = GetFullMemberName(flexAccount);
            PlanBeginDate = flexAccount.PlanPeriodBeginDate;
            PlanEndDate = flexAccount.PlanPeriodEndDate;
            ElectionAmount = flexAccount.MaxContributionAmount;
            ContributionAmount = flexAccount.YTDContributionAmt;
            PaidAmount = flexAccount.YTDPayment;
            PlanYear = flexAccount.PlanYear;
            Balance = flexAccount.BalanceRemaining;
            _navigationService = DependencyService.Get<IShellNavigationService>();
            FlexAccountId = flexAccount.FlexAccountID;
            TransactionsClicked = new Command(async () => await ViewFlexTransactions());
            // This replaces the initial empty list and may be null; HasTransactions and the list
            // model's constructor both accept null.
            Transactions = flexAccount.Transactions;
        }

        private string GetFlexIdentifier(FlexAccount flexAccount, Service service)
        {
            if (flexAccount == null)
            {
                return "";
            }
            // ToUpper makes the match case-insensitive, so "ssn" selects SSN. A null or
            // unrecognised setting falls through to MemberID.
            switch (service.GetMemberIdentifierSetting()?.ToUpper())
            {
                case "SSN":
                    return flexAccount.SSN;
                case "ALTMEMBERID":
                    return flexAccount.AltMemberID;
                case "MEMBERID":
                default:
                    return flexAccount.MemberID;
            }
        }

        private string GetFullMemberName(FlexAccount flexAccount)
        {
            // Blank or whitespace parts are skipped so no double spaces appear. Example: "X", " ",
            // "Y" gives "X Y", and all blank parts give an empty string.
            var nameParts = new List<string>();
            if(!string.IsNullOrWhiteSpace(flexAccount.FirstName)) nameParts.Add(flexAccount.FirstName);
            if(!string.IsNullOrWhiteSpace(flexAccount.MiddleName)) nameParts.Add(flexAccount.MiddleName);
            if(!string.IsNullOrWhiteSpace(flexAccount.LastName)) nameParts.Add(flexAccount.LastName);

            return string.Join(" ", nameParts);
        }

        private Task ViewFlexTransactions()
        {
            var flexTransactions = new FlexTransactionListViewModel(FlexAccountId, Transactions);
            // The URI escaping lets the JSON travel as a route value. The receiving side depends
            // on FlexTransactionListViewModel being deserializable.
            return _navigationService.GoToPageAsync(Routes.FlexTransactionsWithParams, Uri.EscapeDataString(JsonConvert.SerializeObject(flexTransactions)));
        }
    }
}
