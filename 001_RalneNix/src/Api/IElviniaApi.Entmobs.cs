/*
 * Declares, as a Refit interface, the HTTP calls made to the Elvinia back end. Refit generates the
 * implementation, so each method is only a verb, a route and a parameter list. Every call under a
 * /public or /Public route takes a PublicQueryParams or PublicServiceQueryParams object. Every
 * call under /protected or /Protected takes AuthQueryParams, so the route tells a caller which
 * object to supply. Messaging calls share keys: an int trackingId names a thread and a Guid
 * transactionId a transaction inside it, and that pair recurs across reads, marks, edits and
 * replies.
 */
using RalneNix.Services;
using System;
using System.Collections.Generic;
using RalneNix.Models;
using System.Threading.Tasks;
using RalneNix.Models.ProviderDirectory;
using Refit;
using RalneNix.Models.Profiles;
using RalneNix.Models.Claims;
using RalneNix.Models.PlanDocuments;
using RalneNix.Models.Messaging;
using RalneNix.Models.Settings;
using RalneNix.Models.Eligibility;
using RalneNix.Models.Flex;

namespace RalneNix.Api
{
    /// <summary>
    /// Refit contract for the Elvinia back end. Each method's attribute gives the verb and route,
    /// and each {name} in a route is filled from the method parameter of the same name. Renaming a
    /// parameter therefore changes the request unless the route is changed with it.
    /// </summary>
    public interface IElviniaApi
    {
        /// <summary>
        /// Only the site id is a path segment; the aliased query object supplies the rest of what
        /// this request sends.
        /// </summary>
        [Get("/public/services/{siteId}")]
        Task<PublicServices> GetPublicServices(Guid siteId, [AliasAs("$")] PublicQueryParams publicQueryParams);

        /// <summary>
        /// This query object carries no AliasAs attribute, unlike those of the other calls, so
        /// Refit gives it its default treatment. Aliasing is set per parameter, so changing it here
        /// affects no other method.
        /// </summary>
        [Get("/public/settings/{siteId}")]
        Task<List<Setting>> GetSettings(Guid siteId, PublicQueryParams publicQueryParams);

        [Get("/public/Runtime/{appId}")]
        Task<IList<MobileConfigSetting>> GetAppRuntimeSettings(long appId, [AliasAs("$")] PublicQueryParams publicQueryParams);

        /// <summary>
        /// Takes the same siteId as GetPublicServices but pairs it with the auth query object,
        /// making it the protected counterpart of that call.
        /// </summary>
        [Get("/protected/services/{siteId}")]
        Task<SystemServices> GetSystemServices(Guid siteId, [AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// The language code fills the final path segment, so an empty string leaves that segment
        /// blank.
        /// </summary>
        [Get("/Protected/Entmobs/Programs/{langCode}")]
        Task<IList<MobileService>> GetAppServices(string langCode, [AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// Credentials go explicitly in the request body rather than the URL. The query object is
        /// the public service kind, the same one SendCode takes.
        /// </summary>
        [Post("/Public/Login/Login")]
        Task<LoginResult> Login([Body] LoginRequest loginInfo, [AliasAs("$")] PublicServiceQueryParams publicServiceQueryParams);

        [Post("/Public/Login/SendCode")]
        Task SendCode([Body] SendCodeRequest sendCodeRequest, [AliasAs("$")] PublicServiceQueryParams publicServiceQueryParams);

        /// <summary>
        /// Has no body and returns a plain Task. Success is therefore only the absence of an
        /// exception when the call is awaited, since Refit throws on a non-success status.
        /// </summary>
        [Post("/Protected/Login/Logout")]
        Task Logout([AliasAs("$")] AuthQueryParams authQueryParams);

        [Get("/Protected/Login/CreateLoginToken")]
        Task<LoginToken> CreateLoginToken([AliasAs("$")] AuthQueryParams authQueryParams);

        [Get("/Protected/User/GetUserNav/")]
        Task<IList<ProgramNavItem>> GetUserNav([AliasAs("$")] AuthQueryParams authQueryParams);

        [Get("/Protected/User/GetUser/")]
        Task<User> GetUser([AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// The url value is placed into the query string by the route template itself. Refit
        /// escapes substituted values, so a full address containing its own query characters can be
        /// passed.
        /// </summary>
        [Get("/public/GetSiteNameAndElviniaIcon?url={url}")]
        Task<ServiceInfo> GetServiceInfo(string url, [AliasAs("$")] PublicQueryParams publicQueryParams);

        [Post("/Public/Entmobs/ProviderDirectoryGetSpecialtyOptions")]
        Task<IList<ListItem>> ProviderDirectoryGetSpecialtyOptions(FilterSearchRequest request, [AliasAs("$")] PublicServiceQueryParams publicServiceQueryParams);

        [Post("/Public/Entmobs/ProviderDirectoryGetTypeOptions")]
        Task<IList<ListItem>> ProviderDirectoryGetTypeOptions(FilterSearchRequest request, [AliasAs("$")] PublicServiceQueryParams publicServiceQueryParams);

        [Post("/Public/Entmobs/ProviderDirectoryGetNetworkOptions")]
        Task<IList<ListItem>> ProviderDirectoryGetNetworkOptions(FilterSearchRequest request, [AliasAs("$")] PublicServiceQueryParams publicServiceQueryParams);

        /// <summary>
        /// Each option group comes back as a string key with an array of items. Because the result
        /// is a list rather than a dictionary, the server's order is kept and a repeated key is not
        /// rejected.
        /// </summary>
        [Post("/Public/Entmobs/ProviderDirectoryGetAllOptions")]
        Task<List<KeyValuePair<string, ListItem[]>>> ProviderDirectoryGetAllOptions(FilterSearchRequest request, [AliasAs("$")] PublicServiceQueryParams publicServiceQueryParams);

        /// <summary>
        /// Practitioner and facility searches take the same ProviderSearchRequest and differ only
        /// in route and in the record type inside SearchResponse.
        /// </summary>
        [Post("/Public/Entmobs/ProviderDirectoryPractitionersSearch")]
        Task<SearchResponse<PractitionerRecord>> ProviderDirectoryPractitionersSearch(ProviderSearchRequest request, [AliasAs("$")] PublicServiceQueryParams publicServiceQueryParams);

        [Post("/Public/Entmobs/ProviderDirectoryFacilitiesSearch")]
        Task<SearchResponse<FacilityRecord>> ProviderDirectoryFacilitiesSearch(ProviderSearchRequest request, [AliasAs("$")] PublicServiceQueryParams publicServiceQueryParams);

        [Post("/Public/Entmobs/ProviderDirectoryGeocodeWithCache")]
        Task<GeocodeWithCacheResponse> ProviderDirectoryGeocodeWithCache(GeocodeWithCacheRequest request, [AliasAs("$")] PublicServiceQueryParams publicServiceQueryParams);

        /// <summary>
        /// Results come in SearchResponse, the generic paged wrapper that the provider, messaging
        /// and flex searches also use.
        /// </summary>
        [Post("/protected/Entmobs/Claims/GetClaims")]
        Task<SearchResponse<ClaimHeader>> GetClaims(ClaimsSearchRequest searchRequest, [AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// The verb is GET and the request has no Body attribute, so Refit sends the search
        /// request's values as query parameters, not as a body.
        /// </summary>
        [Get("/Protected/Entmobs/GetSbcDocuments/")]
        Task<List<DocumentItem>> GetPlanDocuments(DocumentSearchRequest searchRequest, [AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// The claim number is a string path segment, so any characters in it are escaped into the
        /// path.
        /// </summary>
        [Get("/Protected/Entmobs/Claims/GetOriginalView/{claimNum}")]
        Task<OriginalView> GetOriginalView(string claimNum, [AliasAs("$")] AuthQueryParams authQueryParams);

        [Get("/protected/Entmobs/Profiles/RetrieveUserProfiles/")]
        Task<IList<UserPersonaDetail>> RetrieveUserProfiles([AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// Reports the outcome as a bool. A false result arrives as ordinary data and must be
        /// checked by the caller, while a failing HTTP status still surfaces as an exception.
        /// </summary>
        [Post("/Protected/Entmobs/Profiles/ChangeUserProfile/")]
        Task<bool> ChangeUserProfile(PersonaChangeRequest changeRequest, [AliasAs("$")] AuthQueryParams authQueryParams);

        [Get("/Protected/Entmobs/Profiles/RetrieveResponsibleParty/")]
        Task<ResponsiblePartyDetail> RetrieveResponsibleParty([AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// Write side of RetrieveResponsibleParty; it returns no data, so a caller wanting the new
        /// state must read it again.
        /// </summary>
        [Post("/Protected/Entmobs/Profiles/ChangeResponsibleParty/")]
        Task ChangeResponsibleParty(ResponsiblePartyChangeRequest changeRequest, [AliasAs("$")] AuthQueryParams authQueryParams);

        [Get("/Protected/Entmobs/Eligibility/GetFamilyEligibility/")]
        Task<IList<EligibilityRecord>> GetFamilyEligibility([AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// The link comes back as a raw string, not as a model object.
        /// </summary>
        [Post("/Protected/Entmobs/Eligibility/GetMemberIdCardLink/")]
        Task<string> GetMemberIdCardLink([Body] IDCardLinkRequest options, [AliasAs("$")] AuthQueryParams authQueryParams);

        [Post("/Protected/Entmobs/Eligibility/EmailIDCard/")]
        Task EmailIDCard([Body] EmailIdCardRequest request, [AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// Paging and sorting are all path segments. For example, startIndex 0 and count 20 fill
        /// the first two segments, and an empty sortField or sortDir leaves its segment blank.
        /// </summary>
        [Get("/Protected/Entmobs/Messaging/GetInbox/{startIndex}/{count}/{sortField}/{sortDir}/")]
        Task<SearchResponse<MessageThreadSummary>> GetInbox(int startIndex, int count, string sortField, string sortDir, [AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// Takes the same four paging values as GetInbox but returns V3 thread items; the two calls
        /// are not interchangeable for callers that read item fields.
        /// </summary>
        [Get("/Protected/Entmobs/Messaging/GetInboxV3/{startIndex}/{count}/{sortField}/{sortDir}/")]
        Task<SearchResponse<MessageThreadUserMessageV3>> GetInboxV3(int startIndex, int count, string sortField, string sortDir, [AliasAs("$")] AuthQueryParams authQueryParams);

        [Get("/Protected/Entmobs/Messaging/GetSecureMessagingThread/{trackingId}/")]
        Task<MessageThread> GetSecureMessagingThread(int trackingId, [AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// Returns a single total, while GetFolderCountV3 takes the same flag and returns
        /// per-folder counts.
        /// </summary>
        [Get("/Protected/Entmobs/Messaging/GetInboxCount/{excludeViewed}/")]
        Task<int> GetInboxCount(bool excludeViewed, [AliasAs("$")] AuthQueryParams authQueryParams);

        [Get("/Protected/Entmobs/Messaging/GetFolderCountV3/{excludeViewed}/")]
        Task<FolderCounts> GetFolderCountV3(bool excludeViewed, [AliasAs("$")] AuthQueryParams authQueryParams);

        [Get("/Protected/Entmobs/Messaging/GetSent/{startIndex}/{count}/{sortField}/{sortDir}/")]
        Task<SearchResponse<MessageThreadSummary>> GetSent(int startIndex, int count, string sortField, string sortDir, [AliasAs("$")] AuthQueryParams authQueryParams);

        [Get("/Protected/Entmobs/Messaging/GetSentV3/{startIndex}/{count}/{sortField}/{sortDir}/")]
        Task<SearchResponse<MessageThreadUserMessageV3>> GetSentV3(int startIndex, int count, string sortField, string sortDir, [AliasAs("$")] AuthQueryParams authQueryParams);

        [Get("/Protected/Entmobs/Messaging/GetThreadTransactionSummaries/{trackingId}/")]
        Task<SearchResponse<MessageTransactionSummary>> GetThreadTransactionSummaries(int trackingId, [AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// Needs both the thread's trackingId and the transaction's Guid; neither alone identifies
        /// the transaction in this route.
        /// </summary>
        [Get("/Protected/Entmobs/Messaging/GetTransaction/{trackingId}/{transactionId}/")]
        Task<MessageTransaction> GetTransaction(int trackingId, Guid transactionId, [AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// Returns a bool result, whereas MarkMessageRead returns nothing and identifies its target
        /// by a single message Guid.
        /// </summary>
        [Post("/Protected/Entmobs/Messaging/MarkDateRead/{trackingId}/{transactionId}/")]
        Task<bool> MarkDateRead(int trackingId, Guid transactionId, [AliasAs("$")] AuthQueryParams authQueryParams);

        [Post("/Protected/Entmobs/Messaging/MarkMessageRead/{messageId}/")]
        Task MarkMessageRead(Guid messageId, [AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// The V3 and V1 bulk marks take different request types, so a request built for one cannot
        /// be sent through the other.
        /// </summary>
        [Post("/Protected/Entmobs/Messaging/MarkMultipleMessageV3/")]
        Task MarkMultipleMessageV3([Body] MultipleMarkRequestV3 request, [AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// The viewed flag is itself a path value, so the same route serves both true and false.
        /// </summary>
        [Post("/Protected/Entmobs/Messaging/MarkNotificationViewed/{trackingId}/{transactionId}/{notificationId}/{viewed}/")]
        Task<bool> MarkNotificationViewed(int trackingId, Guid transactionId, Guid notificationId, bool viewed, [AliasAs("$")] AuthQueryParams authQueryParams);

        [Post("/Protected/Entmobs/Messaging/MarkMultipleMessageV1/")]
        Task MarkMultipleMessageV1([Body] MultipleMarkRequestV1 request, [AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// Returns a ProcessStep, the same type RetrieveThreadNextStep returns for a thread already
        /// in progress.
        /// </summary>
        [Get("/Protected/Entmobs/Messaging/StartProcess/{processId}/")]
        Task<ProcessStep> StartProcess(Guid processId, [AliasAs("$")] AuthQueryParams authQueryParams);

        [Get("/Protected/Entmobs/Messaging/InitForm/{objectId}/")]
        Task<Form> InitForm(Guid objectId, [AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// Returns a MessageTransaction, the same type GetTransaction and ThreadTransactionReply
        /// return, so its ids can feed those calls.
        /// </summary>
        [Post("/Protected/Entmobs/Messaging/StartThread/{processId}/")]
        Task<MessageTransaction> StartThread(Guid processId, [Body] MessageData data, [AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// ThreadEdit and ThreadSubmit both address a thread by trackingId plus lastTransactionId.
        /// modifiers has no route placeholder, so it is not placed in the path.
        /// </summary>
        [Post("/Protected/Entmobs/Messaging/ThreadEdit/{trackingId}/{lastTransactionId}/")]
        Task<Form> ThreadEdit(int trackingId, Guid lastTransactionId, string modifiers, [AliasAs("$")] AuthQueryParams authQueryParams);

        [Post("/Protected/Entmobs/Messaging/ThreadSubmit/{trackingId}/{lastTransactionId}/")]
        Task ThreadSubmit(int trackingId, Guid lastTransactionId, ThreadSubmitData data, [AliasAs("$")] AuthQueryParams authQueryParams);

        [Get("/Protected/Entmobs/Messaging/GetAllExrProcesses/")]
        Task<List<ExrProcess>> GetAllExrProcesses([AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// The query object comes before processID here, but Refit binds the {processID}
        /// placeholder by parameter name, so parameter order does not affect the route.
        /// </summary>
        [Get("/Protected/Entmobs/Messaging/GetExrFormFields/{processID}/")]
        Task<Form> GetExrFormFields([AliasAs("$")] AuthQueryParams authQueryParams, string processID);

        /// <summary>
        /// Qualified through Models so the type resolves to RalneNix.Models rather than to a
        /// same-named type in the other imported namespaces.
        /// </summary>
        [Get("/Protected/Entmobs/Profiles/GetProfileBasic/")]
        Task<Models.Profile> GetProfileBasic([AliasAs("$")] AuthQueryParams authQueryParams);

        [Post("/Protected/Entmobs/Profiles/UpdateProfileBasic/")]
        Task UpdateProfileBasic([AliasAs("$")]  AuthQueryParams authQueryParams, ProfileUpdateRequest profileToUpdate);

        [Get("/Protected/Entmobs/ContactProfile/GetContactProfile/")]
        Task<Models.ContactProfile> GetContactProfile([AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// Returns the contact profile as the server holds it after the update, so callers can
        /// replace their copy instead of keeping the one they sent.
        /// </summary>
        [Post("/Protected/Entmobs/ContactProfile/UpdateContactProfile/")]
        Task<Models.ContactProfile> UpdateContactProfile([AliasAs("$")] AuthQueryParams authQueryParams, ContactProfileUpdateRequest contactProfileToUpdate);

        [Get("/Protected/Entmobs/Profiles/GetProfileSecurity/")]
        Task<List<SecurityQuestion>> GetProfileSecurity([AliasAs("$")] AuthQueryParams authQueryParams);

        [Get("/Protected/Entmobs/Profiles/GetProfileSecurityAnswered/")]
        Task<List<SecurityQuestion>> GetProfileSecurityAnswered([AliasAs("$")] AuthQueryParams authQueryParams);

        /// <summary>
        /// Returns its result as a raw string rather than a model object.
        /// </summary>
        [Post("/Protected/Entmobs/Profiles/SecurityUpdate/")]
        Task<string> SecurityUpdate([AliasAs("$")] AuthQueryParams authQueryParams, SecurityUpdateRequest updateRequest);

        /// <summary>
        /// SearchFlex returns a paged list of accounts, while GetFlexAccount takes a lookup and
        /// returns one account.
        /// </summary>
        [Post("/Protected/Entmobs/Eligibility/SearchFlex/")]
        Task<SearchResponse<FlexAccount>> SearchFlex([AliasAs("$")] AuthQueryParams authQueryParams, FlexSearchRequest flexSearchRequest);

        [Post("/Protected/Entmobs/Eligibility/GetFlexAccount/")]
        Task<FlexAccount> GetFlexAccount([AliasAs("$")] AuthQueryParams authQueryParams, FlexAccountLookup flexAccountLookup);

        [Post("/Protected/Entmobs/Login/SetTwoFactorConfig/")]
        Task<Authenticate2FAConfigureResponse> SetTwoFactorConfig([AliasAs("$")] AuthQueryParams authQueryParams, Authenticate2FAConfigureRequest configureRequest);

        /// <summary>
        /// Returns the same response type as SetTwoFactorConfig, so both steps of two-factor setup
        /// can be handled by one result path.
        /// </summary>
        [Post("/Protected/Entmobs/Login/VerifyTwoFactor/")]
        Task<Authenticate2FAConfigureResponse> VerifyTwoFactor([AliasAs("$")] AuthQueryParams authQueryParams, Authenticate2FAConfigureVerifyRequest verifyRequest);
        /// <summary>
        /// Only trackingId is in the route; the message text has no placeholder and is not placed
        /// in the path.
        /// </summary>
        [Post("/Protected/Entmobs/Messaging/CreateMessage/{trackingId}/")]
        Task<bool> CreateMessage(int trackingId, string messageText, [AliasAs("$")] AuthQueryParams queryParams);

        [Get("/Protected/Entmobs/Messaging/RetrieveThreadNextStep/{trackingId}/")]
        Task<ProcessStep> RetrieveThreadNextStep(int trackingId, [AliasAs("$")] AuthQueryParams queryParams);

        /// <summary>
        /// transactionId is nullable while objectId is not. Both fill path segments, so a null
        /// transactionId leaves its segment without a value.
        /// </summary>
        [Post("/Protected/Entmobs/Messaging/ThreadTransactionReply/{trackingId}/{transactionId}/{objectId}/")]
        Task<MessageTransaction> ThreadTransactionReply(int trackingId, Guid? transactionId, Guid objectId, [Body] MessageData data, [AliasAs("$")] AuthQueryParams queryParams);
    }
}
