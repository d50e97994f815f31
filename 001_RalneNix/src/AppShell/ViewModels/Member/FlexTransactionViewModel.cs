/*
 * Maps a FlexTransaction into a flat view model that Newtonsoft.Json can serialize. The
 * [JsonProperty] attributes let the serializer fill the private setters, and the empty constructor
 * gives it a way to create instances.
 */
using RalneNix.Models.Flex;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class FlexTransactionViewModel
    {
        [JsonProperty]
        public string TransactionNumber { get; private set; }

        [JsonProperty]
        public DateTime? DateProcessed { get; private set; }

        [JsonProperty]
        public string TransactionType { get; private set; }

        [JsonProperty]
        public decimal TotalAmount { get; private set; }

        [JsonProperty]
        public decimal? IneligibleAmount { get; private set; }

        [JsonProperty]
        public decimal? PaidAmount { get; private set; }

        [JsonProperty]
        public string CheckNumber { get; private set; }
        [JsonProperty]
        public string CheckPaidTo { get; private set; }
        public FlexTransactionViewModel()
        {

        }
        public FlexTransactionViewModel(FlexTransaction flexTransaction)
        {
            TransactionNumber = flexTransaction.TransactionNumber;
            DateProcessed = flexTransaction.ProcessedDate;
            TransactionType = flexTransaction.FlexRecordTypeDesc;
            // A missing TransactionAmount becomes 0. IneligibleAmount and PaidAmount stay
            // nullable.
            TotalAmount = flexTransaction.TransactionAmount.GetValueOrDefault();
            IneligibleAmount = flexTransaction.IneligibleAmount;
            PaidAmount = flexTransaction.TotalAmountPaid;
            // Only the first check is kept. With an empty Checks list, both CheckNumber and
            // CheckPaidTo become empty strings instead of null.
            CheckNumber = flexTransaction?.Checks.Count > 0 ? flexTransaction.Checks[0].CheckNumber : "";
            CheckPaidTo = flexTransaction?.Checks.Count > 0 ? flexTransaction.Checks[0].CheckPaidTo : "";
        }
    }
}
