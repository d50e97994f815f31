/*
 * Converts an account id and its raw transactions into a JSON-serializable list of transaction
 * view models. The JsonProperty attributes on the private setters let Json.NET restore both
 * properties through the parameterless constructor.
 */
using System;
using RalneNix.Models.Flex;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class FlexTransactionListViewModel
    {
        [JsonProperty]
        public Guid FlexAccountId { get; private set; }
        [JsonProperty]
        public IList<FlexTransactionViewModel> Transactions { get; private set; } = new List<FlexTransactionViewModel>();
        /// <summary>
        /// This dictionary is rebuilt on every read. The "B" format writes the id in braces with
        /// hyphens.
        /// </summary>
        public IDictionary<string, string> AnalyticsProperties => new Dictionary<string, string>
        {
            { nameof(FlexAccountId), FlexAccountId.ToString("B") }
        };

        /// <summary>
        /// Required for deserializing Json
        /// </summary>
        public FlexTransactionListViewModel()
        {
        }

        public FlexTransactionListViewModel(Guid flexAccountId, IEnumerable<FlexTransaction> flexTransactions)
        {
            FlexAccountId = flexAccountId;
            // Null input still yields an empty list rather than a null one.
            if (flexTransactions == null)
            {
                return;
            }
            foreach (var flexTransaction in flexTransactions)
            {
                Transactions.Add(new FlexTransactionViewModel(flexTransaction));
            }
        }
    }
}
