/*
 * Wraps the private messaging client for one service: each public method builds an AuthQueryParams
 * from the connection info, the service id and HxContext.Current, awaits a single client call and
 * returns its result. Exceptions go to HandleApiException, and the method then returns a fallback
 * (null, 0 or false) instead of throwing. The four list methods first map a UI sort label to a
 * server sort field and direction, stored in ListSortField and ListSortDir. They then request a
 * fixed window of 100 items from index 1. Calls whose client result is not used report true once
 * the call completes.
 */
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Models.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace RalneNix.Api
{
    /// <summary>
    /// Has only the constructor that takes explicit connection info; unlike the other managers
    /// alongside it, there is no overload that falls back to
    /// HxContext.Current.ApiManagerConnectionInfo.
    /// </summary>
    public class MessagingApiManager : ApiManagerBase
    {
        /// <summary>
        /// Number of items asked for in every list request; threads past the first 100 in the
        /// chosen sort order are not requested by any method here.
        /// </summary>
        private const int ListFetchCount = 100;
        /// <summary>
        /// Start index sent with every list request; nothing in this class moves it, so each list
        /// call asks for the same leading window.
        /// </summary>
        private const int ListFetchStartIndex = 1;

        /// <summary>
        /// Overwritten by each list method just before its request and read only by that request,
        /// so a value left by an earlier call never decides a later one.
        /// </summary>
        private string ListSortField;
        /// <summary>
        /// Holds either "asc" or "desc", chosen from the same sort label that set ListSortField.
        /// </summary>
        private string ListSortDir;

        public MessagingApiManager(ApiManagerConnectionInfo connectionInfo, Action<HttpRequestException> exceptionCallback = null) : base(connectionInfo, exceptionCallback)
        {
        }

        /// <summary>
        /// The Inbox is where we deliver email and secure message records coming from
        /// external systems.  These are messages sent from staff external from the
        /// consumer organization and require rigorous review and a two-way conversation.
        /// </summary>
        /// <returns>a SearchResponse of MessageThreadSummary representing non-internal messages</returns>
        public async Task<SearchResponse<MessageThreadSummary>> GetInbox(Guid serviceId, string sortItem)
        {
            // Maps the UI label to the server's field name; any label other than "Status" or
            // "Read", including "Oldest first" and null, sorts by DateSent.
            if (sortItem == "Status")
            {
                ListSortField = "TextStatus";
            }
            else if (sortItem == "Read")
            {
                ListSortField = "NotificationViewed";
            }
            else
            {
                ListSortField = "DateSent";
            }

            // "Status", "Read" and "Oldest first" sort ascending and every other label sorts
            // descending. For example, "Read" gives NotificationViewed asc, "Oldest first" gives
            // DateSent asc, and an unrecognised label gives DateSent desc.
            ListSortDir = sortItem == "Oldest first" || sortItem == "Status" || sortItem == "Read" ? "asc" : "desc";

            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // The start index and count are fixed, so only the first ListFetchCount threads in
                // the requested order come back.
                return await GetPrivateApiClient().GetInbox(ListFetchStartIndex, ListFetchCount, ListSortField, ListSortDir, queryParams);
            }
            catch (Exception e)
            {
                // The failure is handled here rather than rethrown, so callers must treat a null
                // result as no data.
                HandleApiException(e);
                return null;
            }
        }

        /// <summary>
        /// The Inbox is where we deliver email and secure message records coming from
        /// external systems.  These are messages sent from staff external from the
        /// consumer organization and require rigorous review and a two-way conversation.
        /// </summary>
        /// <returns>a SearchResponse of MessageThreadUserMessageV3 representing non-internal messages</returns>
        public async Task<SearchResponse<MessageThreadUserMessageV3>> GetInboxV3(Guid serviceId, string sortItem)
        {
            // Uses the same labels as GetInbox but maps them to the V3 field names Status and
            // IsRead, so the two versions cannot share one mapping.
            if (sortItem == "Status")
            {
                ListSortField = "Status";
            }
            else if (sortItem == "Read")
            {
                ListSortField = "IsRead";
            }
            else
            {
                ListSortField = "DateSent";
            }

            // Follows the same direction rule as GetInbox: "Read" gives IsRead asc, "Status" gives
            // Status asc, and "Oldest first" gives DateSent asc.
            ListSortDir = sortItem == "Oldest first" || sortItem == "Status" || sortItem == "Read" ? "asc" : "desc";

            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().GetInboxV3(ListFetchStartIndex, ListFetchCount, ListSortField, ListSortDir, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<int> GetInboxCount(Guid serviceId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // A failure returns 0, so the value alone does not tell an error apart from an
                // empty inbox.
                return await GetPrivateApiClient().GetInboxCount(true, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return 0;
            }
        }

        public async Task<FolderCounts> GetFolderCountV3(Guid serviceId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Returns null on failure, unlike the 0 from GetInboxCount, so a caller can tell
                // an error apart from real counts.
                return await GetPrivateApiClient().GetFolderCountV3(true, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        /// <summary>
        /// The Sent box is where we deliver secure messages and emails initiated by ourselves and delivered to an external system.
        /// </summary>
        /// <returns>a SearchResponse of MessageThreadSummary representing non-internal messages</returns>
        public async Task<SearchResponse<MessageThreadSummary>> GetSent(Guid serviceId, string sortItem)
        {
            // In the sent box the "Read" label sorts by DateRead, where the inbox sorts by
            // NotificationViewed.
            if (sortItem == "Status")
            {
                ListSortField = "TextStatus";
            }
            else if (sortItem == "Read")
            {
                ListSortField = "DateRead";
            }
            else
            {
                ListSortField = "DateSent";
            }

            // Unlike the inbox, "Read" is not in the ascending set, so only "Status" and "Oldest
            // first" sort ascending. For example, "Read" gives DateRead desc and "Status" gives
            // TextStatus asc.
            ListSortDir = sortItem == "Oldest first" || sortItem == "Status" ? "asc" : "desc";
            
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().GetSent(ListFetchStartIndex, ListFetchCount, ListSortField, ListSortDir, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        /// <summary>
        /// The Sent box is where we deliver secure messages and emails initiated by ourselves and delivered to an external system.
        /// </summary>
        /// <returns>a SearchResponse of MessageThreadUserMessageV3 representing non-internal messages</returns>
        public async Task<SearchResponse<MessageThreadUserMessageV3>> GetSentV3(Guid serviceId, string sortItem)
        {
            // Uses the same mapping as GetSent, field names and directions included; only the
            // client call and the V3 result type differ.
            if (sortItem == "Status")
            {
                ListSortField = "TextStatus";
            }
            else if (sortItem == "Read")
            {
                ListSortField = "DateRead";
            }
            else
            {
                ListSortField = "DateSent";
            }

            ListSortDir = sortItem == "Oldest first" || sortItem == "Status" ? "asc" : "desc";

            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().GetSentV3(ListFetchStartIndex, ListFetchCount, ListSortField, ListSortDir, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<MessageThread> GetSecureMessagingThread(Guid serviceId, int trackingId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // The trackingId picks the thread; the result is null if the request throws.
                return await GetPrivateApiClient().GetSecureMessagingThread(trackingId, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<SearchResponse<MessageTransactionSummary>> GetThreadTransactionSummaries(Guid serviceId, int trackingId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Lists the transaction summaries of the thread named by trackingId, or returns
                // null on failure.
                return await GetPrivateApiClient().GetThreadTransactionSummaries(trackingId, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<MessageTransaction> GetTransaction(Guid serviceId, int trackingId, Guid transactionId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Addresses one transaction by both the thread's trackingId and its own
                // transactionId.
                return await GetPrivateApiClient().GetTransaction(trackingId, transactionId, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }
        /// <summary>
        /// Marks the Message Read
        /// </summary>
        public async Task<bool> MarkRead(Guid serviceId, int trackingId, Guid transactionId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Passes the client's own boolean through, so false can come either from the
                // server or from a caught exception.
                return await GetPrivateApiClient().MarkDateRead(trackingId, transactionId, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return false;
            }
        }

        /// <summary>
        /// Marks the Message as Read
        /// </summary>
        public async Task<bool> MarkMessageRead(Guid serviceId, Guid messageId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                await GetPrivateApiClient().MarkMessageRead(messageId, queryParams);
                // Any value from the client is ignored; success is reported whenever the call
                // completes without throwing.
                return true;
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return false;
            }
        }

        /// <summary>
        /// Marks multiple Messages Read/Unread
        /// </summary>
        public async Task<bool> MultipleMarkRead(Guid serviceId, bool read, List<Guid?> messageIds)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Builds the V1 request body, whose id property is MessageIdList. One read flag
                // applies to every id, so passing false marks them all unread.
                await GetPrivateApiClient().MarkMultipleMessageV1(new MultipleMarkRequestV1() { MessageIdList =  messageIds, IsRead = read }, queryParams);
                return true;
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return false;
            }
        }

        /// <summary>
        /// Marks multiple Messages Read/Unread
        /// </summary>
        public async Task<bool> MultipleMarkMessageRead(Guid serviceId, bool read, List<Guid?> messageIds)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Does the same job against the V3 request, whose property is MessageIds instead
                // of MessageIdList; the list is forwarded unchanged.
                await GetPrivateApiClient().MarkMultipleMessageV3(new MultipleMarkRequestV3 { MessageIds = messageIds, IsRead = read }, queryParams);
                return true;
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return false;
            }
        }

        /// <summary>
        /// Marks the notification viewed.
        /// </summary>
        public async Task<bool> MarkNotificationViewed(Guid serviceId, int trackingId, Guid transactionId, Guid? notificationId, bool viewed)
        {
            try
            {
                // Without a notification id no request is sent and false is returned, the same
                // value that a failed call gives.
                if (!notificationId.HasValue)
                {
                    return false;
                }

                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // The viewed flag lets this one call mark a notification either viewed or not
                // viewed.
                return await GetPrivateApiClient().MarkNotificationViewed(trackingId, transactionId, notificationId.Value, viewed, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return false;
            }
        }

        public async Task<ProcessStep> StartProcess(Guid serviceId, Guid processId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Returns the ProcessStep that the client gives for processId, or null on failure.
                return await GetPrivateApiClient().StartProcess(processId, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<Form> InitForm(Guid serviceId, Guid objectId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().InitForm(objectId, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<MessageTransaction> StartThread(Guid serviceId, Guid processId, MessageData data)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Returns the MessageTransaction that the client gives for the new thread under
                // processId, or null if the request throws.
                return await GetPrivateApiClient().StartThread(processId, data, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<Form> ThreadEdit(Guid serviceId, int trackingId, Guid lastTransactionId, string modifiers)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Forwards lastTransactionId and modifiers unchanged and returns the client's
                // Form, or null on failure.
                return await GetPrivateApiClient().ThreadEdit(trackingId, lastTransactionId, modifiers, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<bool> ThreadSubmit(Guid serviceId, int trackingId, Guid lastTransactionId, ThreadSubmitData data)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Any value from the client is ignored; true means only that the submit call
                // completed without an exception.
                await GetPrivateApiClient().ThreadSubmit(trackingId, lastTransactionId, data, queryParams);
                return true;
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return false;
            }
        }

        public async Task<bool> CreateMessage(Guid serviceId, int trackingId, string messageText)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Sends messageText as given, with no trimming or empty check in this method.
                await GetPrivateApiClient().CreateMessage(trackingId, messageText, queryParams);
                return true;
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return false;
            }
        }

        public async Task<ProcessStep> RetrieveThreadNextStep(Guid serviceId, int trackingId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Returns the next step for the thread, or null on failure.
                return await GetPrivateApiClient().RetrieveThreadNextStep(trackingId, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<MessageTransaction> ThreadTransactionReply(Guid serviceId, int trackingId, Guid objectId, Guid? transactionId, 
            MessageData data)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // The client takes transactionId before objectId, which is the reverse of this
                // method's parameter order, so keep that order when editing. A null transactionId
                // is passed through as null.
                return await GetPrivateApiClient().ThreadTransactionReply(trackingId, transactionId, objectId, data, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }
    }
}
