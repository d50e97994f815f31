using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Refit;
using RalneNix.Models;
using RalneNix.Models.Claims;
using RalneNix.Models.Messaging;
using RalneNix.Models.PlanDocuments;
using RalneNix.Models.Eligibility;
using RalneNix.Models.Profiles;
using RalneNix.Models.ProviderDirectory;
using RalneNix.Models.Flex;

namespace RalneNix.Api
{
    /// <summary>
    /// This is a Elvinia API Interface that covers all API Actions for the IXP.
    /// PLEASE MAKE ALL CALLS TO THIS INTERFACE ASYNCHRONOUS (this is to adhere to the nature of mobile apps where responses come from a server at some later
    /// point in the app when it returns) that is why the return types are always wrapped in a Task.
    /// </summary>
    public interface IElviniaApi
    {
        #region Public Endpoints 

        /// <summary>
        /// Gets the public services.
        /// </summary>
        /// <returns>The public services.</returns>
        /// <param name="siteId">The ID of the site, typically compiled on the backend.</param>
        [Get("/API/SitesV1/JSON/{siteId}/Services/Public")]
        Task<PublicServices> GetPublicServices(Guid siteId, PublicQueryParams publicQueryParams);

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <returns>The settings.</returns>
        /// <param name="siteId">The ID of the site, typically compiled on the backend.</param>
        [Get("/API/SitesV1/JSON/{siteId}/MobileSettings")]
        Task<List<Setting>> GetSettings(Guid siteId, PublicQueryParams publicQueryParams);

        /// <summary>
        /// Gets the public version of app runtime settings.
        /// </summary>
        /// <returns>The public version of app runtime settings.</returns>
        /// <param name="appId">Mobile device generated identifier.</param>
        [Get("/API/MobileConfigV1/JSON/Config/{appId}/RuntimeSettings")]
        Task<IList<MobileConfigSetting>> GetAppRuntimeSettings(long appId, PublicQueryParams publicQueryParams);

        #endregion

        #region System Endpoints - Require an X-PS-Session header
        /// <summary>
        /// Gets the system authentication services.
        /// </summary>
        /// <returns>The system authentication services.</returns>
        /// <param name="siteId">The ID of the site, typically compiled on the backend</param>
        [Get("/API/SitesV1/JSON/{siteId}/Services/System")]
        Task<SystemServices> GetSystemServices(Guid siteId, AuthQueryParams authQueryParams);

        /// <summary>
        /// Gets the authentication services.
        /// </summary>
        /// <returns>The authentication services.</returns>
        /// <param name="langCode">Language code for the current app</param>
        [Get("/API/ProgramV1/JSON/GetAppServices?langCode={langCode}")]
        Task<IList<MobileService>> GetAppServices(string langCode, AuthQueryParams authQueryParams);

        /// <summary>
        /// Logs a user into the Elvinia API platform.
        /// </summary>
        /// <returns>The result of the login attempt</returns>
        /// <param name="loginInfo">Login credentials.</param>
        [Post("/API/SessionV1/JSON/Login")]
        Task<LoginResult> Login([Body] LoginRequest loginInfo, PublicServiceQueryParams publicServiceQueryParams);

        /// <summary>
        /// Requests a code to be sent to a user to authenticate with a different mechanism.
        /// The nature of the code (e.g. multifactor or single factor) is generally set in
        /// the configuration of the backend.
        /// </summary>
        [Post("/API/SessionV1/JSON/SendCode")]
        Task SendCode([Body] SendCodeRequest sendCodeRequest, PublicServiceQueryParams publicServiceQueryParams);

        /// <summary>
        /// Logs out a user current user from the Elvinia API platform.
        /// </summary>
        /// <remarks>API call will always return true</remarks>
        /// <returns>A Success or Failure message</returns>
        [Post("/API/SessionV1/JSON/Logout")]
        Task Logout([Query] AuthQueryParams authQueryParams);

        /// <summary>
        /// Creates the login token.
        /// </summary>
        /// <returns>The login token.</returns>
        [Get("/API/SessionV1/Json/LoginToken")]
        Task<LoginToken> CreateLoginToken(AuthQueryParams authQueryParams);

        /// <summary>
        /// Gets the user nav; this is a list of programs that the user can access and facilitates the underlying
        /// data structure behind the sidebar navigation of a member.
        /// </summary>
        /// <returns>The user nav.</returns>
        [Get("/API/UserV1/JSON/GetUserNav?absoluteUrls=true")]
        Task<IList<ProgramNavItem>> GetUserNav(AuthQueryParams authQueryParams);

        /// <summary>
        /// Gets the current user object from the backend.
        /// </summary>
        /// <returns>Current user data</returns>
        [Get("/API/UserV1/JSON/GetUser")]
        Task<User> GetUser(AuthQueryParams authQueryParams);

        /// <summary>
        /// Gets the service information.
        /// </summary>
        /// <returns>The service information.</returns>
        /// <param name="url">URL.</param>
        [Get("/API/ServiceV1/JSON/GetService?url={url}")]
        Task<ServiceInfo> GetServiceInfo(string url, PublicQueryParams publicQueryParams);

        #endregion

        #region Provider Directory

        /// <summary>
        /// Gets the specialty options.
        /// </summary>
        /// <returns>The specialty options.</returns>
        /// <param name="request">Request.</param>
        [Post("/API/ProviderDirectoryV1/JSON/specialty/Option/Get")]
        Task<IList<ListItem>> ProviderDirectoryGetSpecialtyOptions([Body]FilterSearchRequest request, PublicServiceQueryParams publicServiceQueryParams);

        /// <summary>
        /// Gets the type options.
        /// </summary>
        /// <returns>The type options.</returns>
        /// <param name="request">Request.</param>
        [Post("/API/ProviderDirectoryV1/JSON/providertype/Option/Get")]
        Task<IList<ListItem>> ProviderDirectoryGetTypeOptions([Body]FilterSearchRequest request, PublicServiceQueryParams publicServiceQueryParams);

        /// <summary>
        /// Gets the network options.
        /// </summary>
        /// <returns>The network options.</returns>
        /// <param name="request">Request.</param>
        [Post("/API/ProviderDirectoryV1/JSON/Network/Option/Get")]
        Task<IList<ListItem>> ProviderDirectoryGetNetworkOptions([Body]FilterSearchRequest request, PublicServiceQueryParams publicServiceQueryParams);

        /// <summary>
        /// Gets all the provider directory options.
        /// </summary>
        /// <returns>All provider directory options.</returns>
        /// <param name="request">Request.</param>
        [Post("/API/ProviderDirectoryV1/JSON/AllOptions/Get")]
        Task<List<KeyValuePair<string, ListItem[]>>> ProviderDirectoryGetAllOptions([Body] FilterSearchRequest request, PublicServiceQueryParams publicServiceQueryParams);

        /// <summary>
        /// Searchs for practitioners.
        /// </summary>
        /// <returns>The practitioner search results.</returns>
        /// <param name="request">Request.</param>
        [Post("/API/ProviderDirectoryV1/JSON/Practitioners/Search")]
        Task<SearchResponse<PractitionerRecord>> ProviderDirectoryPractitionersSearch([Body]ProviderSearchRequest request, PublicServiceQueryParams publicServiceQueryParams);

        /// <summary>
        /// Searchs for facilities.
        /// </summary>
        /// <returns>The facilities search results.</returns>
        /// <param name="request">Request.</param>
        [Post("/API/ProviderDirectoryV1/JSON/Facilities/Search")]
        Task<SearchResponse<FacilityRecord>> ProviderDirectoryFacilitiesSearch([Body]ProviderSearchRequest request, PublicServiceQueryParams publicServiceQueryParams);

        /// <summary>
        /// Gets the address coordinates from Google Maps
        /// </summary>
        /// <returns>The geocode with cache.</returns>
        /// <param name="request">Request.</param>
        [Post("/API/ProviderDirectoryV1/JSON/GeocodeWithCache")]
        Task<GeocodeWithCacheResponse> ProviderDirectoryGeocodeWithCache([Body]GeocodeWithCacheRequest request, PublicServiceQueryParams publicServiceQueryParams);
        #endregion

        #region Claims 

        /// <summary>
        /// Gets Claims by Date
        /// </summary>
        /// <returns>Medical Claims or EOBs</returns>
        [Post("/API/ClaimsV1/JSON/Search/Date")]
        Task<SearchResponse<ClaimHeader>> GetClaims([Body]ClaimsSearchRequest searchRequest, AuthQueryParams authQueryParams);

        #endregion Claims

        #region PlanDocuments

        /// <summary>
        /// Gets the plan documents.
        /// </summary>
        /// <returns>The plan documents.</returns>
        /// <param name="searchRequest">Document search request.</param>
        /// <param name="authQueryParams">Auth query parameters.</param>
        [Post("/API/DocumentV1/JSON/Search")]
        Task<List<DocumentItem>> GetPlanDocuments([Body]DocumentSearchRequest searchRequest, AuthQueryParams authQueryParams);

        #endregion PlanDocuments

        #region Original Documents

        /// <summary>
        /// The claim number is a path segment, not a query value. Refit URL-encodes it when it
        /// builds the request path.
        /// </summary>
        [Get("/API/ClaimsV1/JSON/Member/OriginalViewLink/{claimNum}")]
        Task<OriginalView> GetOriginalView(string claimNum, AuthQueryParams authQueryParams);
        #endregion

        #region Member Persona Profile
        /// <summary>
        /// Retrieves the user profiles.
        /// </summary>
        /// <returns>Member Profiles</returns>
        [Get("/API/GlobalDetailsV1/json/RetrieveUserProfiles")]
        Task<IList<UserPersonaDetail>> RetrieveUserProfiles(AuthQueryParams authQueryParams);

        /// <summary>
        /// Changes the profile.
        /// </summary>
        /// <returns>true for sucess, fail for not</returns>
        [Post("/API/SessionV1/JSON/Profile/Change")]
        Task<bool> ChangeUserProfile([Body]PersonaChangeRequest changeRequest, AuthQueryParams authQueryParams);

        /// <summary>
        /// Gets the current responsible party for the given subscriber. This is an administrative function.
        /// </summary>
        /// <returns>The responsible party.</returns>
        /// <param name="authQueryParams">Auth query parameters.</param>
        [Get("/API/EligibilityV1/json/ResponsibleParty/Get")]
        Task<ResponsiblePartyDetail> RetrieveResponsibleParty(AuthQueryParams authQueryParams);

        /// <summary>
        /// Changes the selected responsible party for the given subscriber. This is an administrative function.
        /// </summary>
        /// <returns>Task with void return type if the API was successfully accessed</returns>
        [Post("/API/EligibilityV1/JSON/ResponsibleParty/Set")]
        Task ChangeResponsibleParty([Body]ResponsiblePartyChangeRequest changeRequest, AuthQueryParams authQueryParams);
        #endregion

        #region Member Family Profiles (t-dee-vee-duh)
        /// <summary>
        /// Gets information about a memebers family
        /// </summary>
        /// <returns>All of the elements for family members</returns>
        [Get("/API/EligibilityV1/json/GetFamily")]
        Task<IList<EligibilityRecord>> GetFamilyEligibility(AuthQueryParams authQueryParams);

        /// <summary>
        /// Returns the link as a raw string rather than a model. The request options travel in the
        /// JSON body, and the session parameters go on the query.
        /// </summary>
        [Post("/API/EligibilityV1/JSON/MemberIDCardLink")]
        Task<string> GetMemberIdCardLink([Body]IDCardLinkRequest options, AuthQueryParams authQueryParams);

        /// <summary>
        /// Requests that an ID card for the user is sent to an email address, if possible.
        /// </summary>
        /// <param name="request">Request.</param>
        [Post("/API/EligibilityV1/JSON/EmailIDCard")]
        Task EmailIDCard([Body]EmailIdCardRequest request, AuthQueryParams authQueryParams);
        #endregion

        #region Messaging (Full and Optional)

        #region Indentifying and General Messaging Functions (Required)
        /// <summary>
        /// Get the Inbox Messaging Data
        /// ** Current X-PS-SESSION is required and must be valid or the endpoint will throw an Unauthorized Exception !!
        /// </summary>
        /// <returns>An Object containing a List of Messages, StartIndex, PageSize, and TotalPages</returns>
        [Get("/API/MessagingV1/JSON/Inbox?startindex={startIndex}&count={count}&sortfield={sortField}&sortdir={sortDir}")]
        Task<SearchResponse<MessageThreadSummary>> GetInbox(int startIndex, int count, string sortField, string sortDir, AuthQueryParams authQueryParams);

        /// <summary>
        /// Get the Inbox Messaging Data for Messaging Endpoint V3
        /// </summary>
        /// <param name="startIndex">Start index.</param>
        /// <param name="count">Count.</param>
        /// <param name="sortField">Field Name to sort.. Subject, SentAt, From.</param>
        /// <param name="sortDir">Sord direction, should be ASC or DESC</param>
        /// <returns>The search response for thread user message.</returns>
        [Get("/API/MessagingV3/JSON/Inbox?startindex={startIndex}&count={count}&sortfield={sortField}&sortdir={sortDir}")]
        Task<SearchResponse<MessageThreadUserMessageV3>> GetInboxV3(int startIndex, int count, string sortField, string sortDir, AuthQueryParams authQueryParams);

        /// <summary>
        /// Gets the secure messaging thread V3.
        /// </summary>
        /// <returns>The secure messaging thread V3.</returns>
        /// <param name="trackingId">Tracking identifier.</param>
        /// <param name="authQueryParams">Auth query parameters.</param>
        [Get("/API/MessagingV3/JSON/Thread/{trackingid}/GetSecureMessagingThread")]
        Task<MessageThread> GetSecureMessagingThread(int trackingId, AuthQueryParams authQueryParams);

        /// <summary>
        /// Gets the inbox count.
        /// ** Current X-PS-SESSION is required and must be valid or the endpoint will throw an Unauthorized Exception !!
        /// </summary>
        /// <param name="excludeViewed">If set to <c>true</c> exclude viewed messages from the count.</param>
        [Get("/API/MessagingV1/JSON/Inbox/Count?excludeViewed={excludeViewed}")]
        Task<int> GetInboxCount(bool excludeViewed, AuthQueryParams authQueryParams);

        /// <summary>
        /// Gets the folder unread counts
        /// </summary>
        /// <returns>The folder count V3.</returns>
        /// <param name="excludeViewed">If set to <c>true</c> exclude viewed.</param>
        /// <param name="authQueryParams">Auth query parameters.</param>
        [Get("/API/MessagingV3/JSON/Folders/Counts?excludeInboxViewed={excludeViewed}")]
        Task<FolderCounts> GetFolderCountV3(bool excludeViewed, AuthQueryParams authQueryParams);

        /// <summary>
        /// Gets the Sent Messages from the Current User
        /// ** Current X-PS-SESSION is required and must be valid or the endpoint will throw an Unauthorized Exception !!
        /// </summary>
        [Get("/API/MessagingV1/JSON/Sent?startindex={startIndex}&count={count}&sortfield={sortField}&sortdir={sortDir}")]
        Task<SearchResponse<MessageThreadSummary>> GetSent(int startIndex, int count, string sortField, string sortDir, AuthQueryParams authQueryParams);

        /// <summary>
        /// Gets the Sent Messages from the Current User with Messaging Endpoint V3
        /// </summary>
        /// <param name="startIndex">Start index.</param>
        /// <param name="count">Count.</param>
        /// <param name="sortField">Sort field.</param>
        /// <param name="sortDir">Sort dir.</param>
        /// <param name="authQueryParams">Auth query parameters.</param>
        [Get("/API/MessagingV3/JSON/Sent?startindex={startIndex}&count={count}&sortfield={sortField}&sortdir={sortDir}")]
        Task<SearchResponse<MessageThreadUserMessageV3>> GetSentV3(int startIndex, int count, string sortField, string sortDir, AuthQueryParams authQueryParams);
        /// <summary>
        /// Gets the Message Summaries for a single conversation
        /// </summary>
        [Get("/API/MessagingV1/JSON/Thread/{trackingid}/TransactionSummaries")]
        Task<SearchResponse<MessageTransactionSummary>> GetThreadTransactionSummaries(int trackingId, AuthQueryParams authQueryParams);
        #endregion Identifying and General Messaging Functions (Required)

        #region Messaging (Optional)
        /// <summary>
        /// Gets a specific transaction and its data
        /// </summary>
        /// <param name="trackingId">The Id of the Conversation in which the transaction belongs to</param>
        /// <param name="transactionId">The Id of the transaction to get data for</param>
        [Get("/API/MessagingV1/json/thread/{trackingId}/transaction/{transactionId}")]
        Task<MessageTransaction> GetTransaction(int trackingId, Guid transactionId, AuthQueryParams authQueryParams);

        
        /// <summary>
        /// Marks the date read.
        /// </summary>
        /// <returns>The date read.</returns>
        /// <param name="trackingId">Tracking id.</param>
        /// <param name="transactionId">Transaction id.</param>
        [Post("/API/MessagingV1/JSON/Thread/{trackingid}/Transaction/{transactionid}/read")]
        Task<bool> MarkDateRead(int trackingId, Guid transactionId, [Query] AuthQueryParams authQueryParams);


        /// <summary>
        /// Marks the message read.
        /// </summary>
        /// <returns>The message read.</returns>
        /// <param name="messageId">Message id.</param>
        [Post("/API/MessagingV3/json/Inbox/Message/{messageId}/Read/true")]
        Task MarkMessageRead(Guid messageId, [Query] AuthQueryParams authQueryParams);

        /// <summary>
        /// Marks multiple message read/unread for id V3.
        /// </summary>
        /// <returns>The message v3.</returns>
        /// <param name="request">Request.</param>
        /// <param name="authQueryParams">Auth query parameters.</param>
        [Post("/API/MessagingV3/json/Inbox/Read")]
        Task MarkMultipleMessageV3([Body]MultipleMarkRequestV3 request, [Query] AuthQueryParams authQueryParams);

        /// <summary>
        /// Marks the notification viewed.
        /// </summary>
        /// <returns>true if the notification was successfully marked as viewed, false if anything prevented the success.</returns>
        /// <param name="trackingId">The Id of the Conversation in which the notification belongs to.</param>
        /// <param name="transactionId">The Id of the transaction which the notification belongs to.</param>
        /// <param name="notificationId">The Id of the notification.</param>
        /// <param name="viewed">If set to <c>true</c> viewed.</param>
        [Post("/API/MessagingV1/JSON/Thread/{trackingid}/Transaction/{transactionid}/notification/{notificationid}/viewed/{viewed}")]
        Task<bool> MarkNotificationViewed(int trackingId, Guid transactionId, Guid notificationId, bool viewed, [Query] AuthQueryParams authQueryParams);

        /// <summary>
        /// Marks multiple message read status in one call
        /// </summary>
        /// <returns>The message v1.</returns>
        /// <param name="request">Request.</param>
        [Post("/API/MessagingV1/JSON/SetMessagesReadUnread")]
        Task MarkMultipleMessageV1([Body]MultipleMarkRequestV1 request, [Query] AuthQueryParams authQueryParams);
        #endregion Messaging (Optional)

        #region Threads and Message Creation (Required)
        /// <summary>
        /// Gets the routing information for a process.  Use this API call if you need to know where a process
        /// should take the user.  Note that this call will return "trackingId" and "objectId" if the process
        /// is initialized by a user and via admin controls and "redirectUrl" from other user initialized
        /// processes.  Therefore, an "unknown" type should be sent back to the server.
        /// </summary>
        /// <param name="processId">The ProcessId that can be obtained from Elvinia API responses</param>
        /// <returns>The routing info if initialized OR a redirect url</returns>
        [Get("/API/MessagingV1/JSON/process/{processId}/start")]
        Task<ProcessStep> StartProcess(Guid processId, AuthQueryParams authQueryParams);

        /// <summary>
        /// Gets a Form's (an Asset based object) information from its object guid
        /// </summary>
        /// <param name="objectId">The object ID for the form</param>
        /// <returns>A Form object that can be used to render a form</returns>
        [Get("/API/MessagingV1/JSON/form/{objectId}")]
        Task<Form> InitForm(Guid objectId, AuthQueryParams authQueryParams);

        /// <summary>
        /// Starts a message thread
        /// </summary>
        /// <param name="processId">The Process in which to start the thread</param>
        /// <returns>MessageTransaction that will contain valid TrackingID, and TransactionID for further use in the future</returns>
        [Post("/API/MessagingV1/JSON/thread/start/{processId}")]
        Task<MessageTransaction> StartThread(Guid processId, [Body]MessageData data, AuthQueryParams authQueryParams);

        /// <summary>
        /// Gets the thread edit V3.
        /// </summary>
        /// <returns>The edit V3.</returns>
        /// <param name="trackingId">Tracking identifier.</param>
        /// <param name="lastTransactionId">Last transaction identifier.</param>
        /// <param name="modifiers">Modifiers.</param>
        /// <param name="authQueryParams">Auth query parameters.</param>
        [Get("/API/MessagingV3/JSON/thread/{trackingId}/edit/{lastTransactionId}?modifiers={modifiers}")]
        Task<Form> ThreadEdit(int trackingId, Guid lastTransactionId, string modifiers, AuthQueryParams authQueryParams);

        /// <summary>
        /// Threads the submit V3.
        /// </summary>
        /// <returns>The submit V3.</returns>
        /// <param name="trackingId">Tracking identifier.</param>
        /// <param name="lastTransactionId">Last transaction identifier.</param>
        /// <param name="data">Data.</param>
        /// <param name="authQueryParams">Auth query parameters.</param>
        [Post("/API/MessagingV3/JSON/thread/{trackingId}/submit/{lastTransactionId}")]
        Task ThreadSubmit(int trackingId, Guid lastTransactionId, [Body] ThreadSubmitData data, AuthQueryParams authQueryParams);

        /// <summary>
        /// Gets the list of all processes that can be used by the user.
        /// </summary>
        /// <returns>All processes that the logged in user is able to access.</returns>
        [Get("/API/MessagingV1/JSON/GetAllExrProcesses")]
        Task<List<ExrProcess>> GetAllExrProcesses(AuthQueryParams authQueryParams);

        /// <summary>
        /// Gets the form fields that can be used to render a form
        /// </summary>
        /// <param name="processID">The Process in which to start the thread</param>
        /// <returns>Returns the form data from the latest version of the Asset/Script used.</returns>
        [Get("/API/MessagingV3/JSON/GetExrForm")]
        Task<Form> GetExrFormFields(AuthQueryParams authQueryParams, [Query]string processID);
        #endregion Threads and Message Creation (Required)

        #endregion Messaging (Full and Optional)

        #region Profile Endpoints
        /// <summary>
        /// Gets the profile basic.
        /// </summary>
        /// <returns>The profile basic.</returns>
        [Get("/API/ProfileV1/JSON/Profile/Basic")]
        Task<Profile> GetProfileBasic(AuthQueryParams authQueryParams);

        /// <summary>
        /// Updates the profile basic
        /// </summary>
        /// <returns>void on return</returns>
        [Post("/API/ProfileV1/JSON/Profile/Basic")]
        Task UpdateProfileBasic(AuthQueryParams authQueryParams, [Body] RalneNix.Models.Settings.ProfileUpdateRequest profileToUpdate);

        /// <summary>
        /// Gets the contact profile.
        /// </summary>
        /// <returns>The contact profile.</returns>
        [Get("/API/ProfileV1/JSON/Contact")]
        Task<ContactProfile> GetContactProfile(AuthQueryParams authQueryParams);

        /// <summary>
        /// Updates the contact profile and returns updated profile as a result.
        /// </summary>
        /// <returns>A modified version of the original contactProfileToUpdate with any changes the backend may have made..</returns>
        [Post("/API/ProfileV1/JSON/Contact/Update")]
        Task<ContactProfile> UpdateContactProfile(AuthQueryParams authQueryParams, [Body] RalneNix.Models.Settings.ContactProfileUpdateRequest contactProfileToUpdate);

        /// <summary>
        /// Gets the security questions for the user's profile
        /// </summary>
        /// <returns>A list of security questions</returns>
        [Get("/API/ProfileV1/JSON/Profile/Security")]
        Task<List<RalneNix.Models.Settings.SecurityQuestion>> GetProfileSecurity(AuthQueryParams authQueryParams);

        /// <summary>
        /// Gets security questions with an allowed answer history
        /// </summary>
        /// <returns>List of security questions from the backend</returns>
        [Get("/API/ProfileV1/JSON/Profile/Security/Answered")]
        Task<List<RalneNix.Models.Settings.SecurityQuestion>> GetProfileSecurityAnswered(AuthQueryParams authQueryParams);

        /// <summary>
        /// Modifies any combinations of answers to security questions in a variadic fashion
        /// </summary>
        /// <returns>void on return</returns>
        [Post("/API/ProfileV1/JSON/Security/Update")]
        Task<string> SecurityUpdate(AuthQueryParams authQueryParams, [Body] RalneNix.Models.Settings.SecurityUpdateRequest updateRequest);
        #endregion

        #region Flexible Spending Account Endpoints
        /// <summary>
        /// Performs a flexible account search; used to retrieve a list of possible flexible
        /// accounts given a set of query parameters.  Used, for example, to pull #1 Flex Account
        /// data etc.
        /// </summary>
        [Post("/API/FlexV1/JSON/Search")]
        Task<SearchResponse<FlexAccount>> SearchFlex(AuthQueryParams authQueryParams, [Body] FlexSearchRequest flexSearchRequest);

        /// <summary>
        /// Retrieves details about a flexible account under the hood.
        /// </summary>
        [Post("/API/FlexV1/JSON/GetFlexAccount")]
        Task<FlexAccount> GetFlexAccount(AuthQueryParams authQueryParams, [Body] FlexAccountLookup flexAccountLookup);
        #endregion

        #region Multi-Factor Authentication Endpoints
        /// <summary>
        /// Given some form of destination type, attempts to set the two-factor configuration
        /// for the current user using a unique identifier such as an email address or phone
        /// number.
        /// </summary>
        /// <returns>The two factor config.</returns>
        /// <param name="configureRequest">The two-factor setup request.</param>
        [Post("/API/SessionV1/JSON/SetTwoFactorConfig")]
        Task<Authenticate2FAConfigureResponse> SetTwoFactorConfig(AuthQueryParams authQueryParams, [Body] Authenticate2FAConfigureRequest configureRequest);

        /// <summary>
        /// Performs a variant of MFA authentication where the user must confirm an authentication
        /// code sent to a particular endpoint (either email or phone number).
        /// </summary>
        /// <returns>The two factor.</returns>
        /// <param name="verifyRequest">Verify request.</param>
        [Post("/API/SessionV1/JSON/VerifyTwoFactor")]
        Task<Authenticate2FAConfigureResponse> VerifyTwoFactor(AuthQueryParams authQueryParams, [Body] Authenticate2FAConfigureVerifyRequest verifyRequest);
        #endregion MultiFactorAuthentication

        #region Message Center V3 Endpoints
        /// <summary>
        /// Creates the message.
        /// </summary>
        /// <returns>true if the message was successfully created</returns>
        /// <param name="trackingId">Tracking identifier.</param>
        /// <param name="messageText">Message text object, which is an XPathObject that takes a single</param>
        [Post("/API/MessagingV3/JSON/Thread/{trackingid}/CreateMessage")]
        Task<bool> CreateMessage(int trackingId, [Body] string messageText, AuthQueryParams queryParams);

        /// <summary>
        /// Retrieves the next step for an in-progress thread specified by a tracking ID.
        /// </summary>
        /// <returns>The thread next step.</returns>
        /// <param name="trackingId">Tracking identifier.</param>
        /// <param name="queryParams">Query parameters.</param>
        [Get("/API/MessagingV1/JSON/Thread/{trackingid}/Next")]
        Task<ProcessStep> RetrieveThreadNextStep(int trackingId, AuthQueryParams queryParams);

        /// <summary>
        /// Sends a reply for an in-progress thread.
        /// </summary>
        /// <returns>The transaction reply.</returns>
        /// <param name="trackingId">Tracking identifier.</param>
        /// <param name="transactionId">Transaction identifier.</param>
        /// <param name="objectId">Object identifier.</param>
        /// <param name="data">Data.</param>
        [Post("/API/MessagingV1/JSON/Thread/{trackingid}/Reply/{transactionid}")]
        Task<MessageTransaction> ThreadTransactionReply(int trackingId, Guid? transactionId, 
                                                        Guid objectId, [Body]MessageData data, AuthQueryParams queryParams);

        #endregion
    }    
}
