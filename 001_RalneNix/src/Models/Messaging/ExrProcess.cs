/*
 * Holds the settings of one process as plain settable properties: its name, owner and category,
 * e-mail subjects and bodies for each kind of notice, duplicate-prevention and attachment rules,
 * and connector options. No member has logic, so every value is whatever the caller or a
 * deserializer assigns, and unset strings stay null.
 */
using System;

namespace RalneNix.Models.Messaging
{
    public class ExrProcess
    {
        public string AcceptedAttachmentFileTypes { get; set; }

        public bool Active { get; set; }

        /// <summary>
        /// Nullable, so an absent add time stays distinct from the default date value.
        /// </summary>
        public DateTime? AddDateTime { get; set; }

        public string Category { get; set; }

        public bool DisableSecureMessaging { get; set; }

        public string DuplicatePreventionFields { get; set; }

        public string DuplicatePreventionMessage { get; set; }

        /// <summary>
        /// Nullable, so a missing value stays distinct from zero; this class sets no unit for it.
        /// </summary>
        public int? DuplicatePreventionTime { get; set; }

        public string EmailAdminBody { get; set; }

        public string EmailAdminSubj { get; set; }

        public bool EmailConf { get; set; }

        public string EmailConfBody { get; set; }

        public string EmailConfSubj { get; set; }

        public string EmailRejectionBody { get; set; }

        public string EmailRejectionSubj { get; set; }

        public string EmailResponseBody { get; set; }

        public string EmailResponseSubj { get; set; }

        public bool EnableSalesforceConnector { get; set; }

        public bool EnableSecureMessageNotification { get; set; }

        public string ExportFieldSetID { get; set; }

        /// <summary>
        /// Typed as object, so it accepts any value shape; code that reads it must check the
        /// runtime type before use.
        /// </summary>
        public object FieldListID { get; set; }
        public DateTime? ModDateTime { get; set; }
        public string ModHxUserID { get; set; }

        public string ModHxUserName { get; set; }

        public string Name { get; set; }

        public bool NoCancel { get; set; }

        public bool NoReject { get; set; }

        public string NotifyOptions { get; set; }

        public string Owner { get; set; }

        public string ProcessID { get; set; }

        public object ResponseEmailFrom { get; set; }

        /// <summary>
        /// Not nullable, unlike DuplicatePreventionTime, so an absent value reads as zero.
        /// </summary>
        public int ResponseTime { get; set; }

        public bool RestrictAttachmentsByFileType { get; set; }

        public string SalesforceQueueName { get; set; }

        public string SalesforceSubject { get; set; }

        public string SearchFields { get; set; }

        public string SecureMessageEmailBodyEndUser { get; set; }

        public string SecureMessageEmailBodyOwner { get; set; }

        public string SecureMessageEmailSubjectEndUser { get; set; }

        public string SecureMessageEmailSubjectOwner { get; set; }

        public string TagFields { get; set; }

        public int Type { get; set; }
    }
}
