/*
 * Defines the app's Shell route names and a lookup from route strings to routing table entries.
 * Full paths are joined from segment constants in static initializers, and the ...WithParams
 * variants add a query key with a {0} placeholder that NormalizeRoute fills through string.Format.
 * StandardizeRoute reduces any incoming URI to a bare key by dropping leading slashes, anything
 * before the last "main/" and the query string. The RoutingTable tree is flattened into
 * RoutingTableLookup once, when the class initializes. GetRoutingTableEntry standardizes a URI the
 * same way before the lookup, so stored keys and queries meet in one form.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;
using RalneNix.AppShell.Navigation;
using FFImageLoading.Forms;
using System.Linq;
using Xamarin.Forms;
using RalneNix.Core;

namespace RalneNix.AppShell.Navigation
{
	public static class Routes
	{
		/// <summary>
		/// Query-string keys that the ...WithParams routes below place before their {0}
		/// placeholder.
		/// </summary>
		public const string SearchRequestParam = "searchrequest";
		public const string MessageDetailParam = "messagedetail";
		public const string ClaimDetailParam = "claimdetail";
		public const string FlexDetailParam = "flexdetail";
		public const string FlexTransactionsParam = "flextransactions";
		public const string SelectedMemberParam = "member";
		public const string ProcessDetailParam = "processdetail";
		public const string ReplySendParam = "replysend";

		/// <summary>
		/// Single route segments; Tabs uses the sub-paths as Shell routes, and the full paths below
		/// are joined from them with '/'.
		/// </summary>
		public const string InitPath = "init";
		public const string MainPath = "main";
		public const string LandingSubPath = "landing";
		public const string HomeSubPath = "home";
	    private const string LogoutSubPath = "logout";

		public const string CoverageSubPath = "coverage";
		public const string FindCareSubPath = "findcare";
		public const string MessagingSubPath = "messaging";
		public const string SettingsSubPath = "settings";

        public const string BenefitsSubPath = "benefits";
		public const string IdCardSubPath = "card";
		public const string ClaimsSubPath = "claims";
		public const string ClaimsDetailSubPath = "claims-detail";
		public const string FlexSubPath = "flex";
		public const string FlexDetailSubPath = "flex-detail";
		public const string FlexTransactionsSubPath = "flex-transactions";
		public const string PlanDocumentsSubPath = "plan-documents";
		public const string ClaimsLinesSubPath = "claims-lines";
		public const string BalancesSubPath = "balances";
		public const string GapsInCareSubPath = "gaps-in-care";

		public const string PractitionerSearchSubPath = "practitioner-search";
		public const string FacilitySearchSubPath = "facility-search";
		public const string PractitionerResultsSubPath = "practitioner-results";
		public const string FacilityResultsSubPath = "facility-results";
		public const string PractitionerDetailSubPath = "practitioner-details";
		public const string FacilityDetailSubPath = "facility-details";

		public const string InboxSubPath = "inbox";
		public const string SentSubPath = "sent";
		public const string MessageDetailSubPath = "message-detail";
		public const string SendSubPath = "send";
		public const string ExrSubPath = "exr";
		public const string ReplySubPath = "reply";

		public const string AccountInfoSubPath = "account-info";
		public const string ContactOptionsSubPath = "contact-options";
		public const string SecuritySubPath = "security";
		public const string ProfileSubPath = "profile";

	    /// <summary>
	    /// These top-level full paths are literals rather than joins of the segment constants, so
	    /// they must stay equal to "main" plus the matching sub-paths by hand.
	    /// </summary>
	    public static readonly string LandingFullPath = "main/home/landing";
		public static readonly string LogoutFullPath = "main/home/logout";

		private static readonly string CoverageFullPath = "main/coverage";
		private static readonly string FindCareFullPath = "main/findcare";
		public static readonly string MessagingFullPath = "main/messaging";
		public static readonly string SettingsFullPath = "main/settings";

		/// <summary>
		/// Static initializers run in textual order, so any path used here must be declared above
		/// it. If CoverageFullPath were moved below, it would still be null at this point, and
		/// BenefitsFullPath would become "/benefits".
		/// </summary>
		public static readonly string BenefitsFullPath = CoverageFullPath + '/' + BenefitsSubPath;
		public static readonly string IdCardFullPath = CoverageFullPath + '/' + IdCardSubPath;
		public static readonly string ClaimsFullPath = CoverageFullPath + '/' + ClaimsSubPath;
		public static readonly string ClaimsDetailFullPath = ClaimsFullPath + '/' + ClaimsDetailSubPath;
		/// <summary>
		/// In an interpolated string {{0}} yields a literal {0}, so this is
		/// "main/coverage/claims/claims-detail?claimdetail={0}", a format string for
		/// NormalizeRoute.
		/// </summary>
		public static readonly string ClaimsDetailWithParams = ClaimsDetailFullPath + $"?{ClaimDetailParam}={{0}}";
		public static readonly string FlexFullPath = CoverageFullPath + '/' + FlexSubPath;
		public static readonly string FlexDetailFullPath = FlexFullPath + '/' + FlexDetailSubPath;

		public static readonly string FlexDetailWithParams = FlexDetailFullPath + $"?{FlexDetailParam}={{0}}";
		public static readonly string FlexTransactionsFullPath = FlexFullPath + '/' + FlexTransactionsSubPath;
		/// <summary>
		/// Built from FlexFullPath plus the segment, so it equals FlexTransactionsFullPath followed
		/// by "?flextransactions={0}".
		/// </summary>
		public static readonly string FlexTransactionsWithParams = FlexFullPath + '/' + FlexTransactionsSubPath + $"?{FlexTransactionsParam}={{0}}";
		public static readonly string PlanDocumentsFullPath = CoverageFullPath + '/' + PlanDocumentsSubPath;
		public static readonly string ClaimsLinesFullPath = ClaimsFullPath + '/' + ClaimsLinesSubPath;
		public static readonly string ClaimsLinesWithParams = ClaimsLinesFullPath + $"?{ClaimDetailParam}={{0}}";
		public static readonly string BalancesFullPath = CoverageFullPath + '/' + BalancesSubPath;
		public static readonly string BalancesWithParams = BalancesFullPath + $"?{SelectedMemberParam}={{0}}";
		public static readonly string GapsInCareFullPath = CoverageFullPath + '/' + GapsInCareSubPath;

		public static readonly string PractitionerSearchFullPath = FindCareFullPath + '/' + PractitionerSearchSubPath;
		public static readonly string PractitionerResultsFullPath = PractitionerSearchFullPath + '/' + PractitionerResultsSubPath;
		public static readonly string PractitionerResultsWithParams = PractitionerResultsFullPath + $"?{SearchRequestParam}={{0}}";
		public static readonly string PractitionerDetailFullPath = PractitionerSearchFullPath + '/' + PractitionerDetailSubPath;
		/// <summary>
		/// The query key here is the literal practitionerId, not one of the Param constants;
		/// FacilityDetailWithParams does the same with facilityId.
		/// </summary>
		public static readonly string PractitionerDetailWithParams = PractitionerDetailFullPath + "?practitionerId={0}";
		public static readonly string FacilitySearchFullPath = FindCareFullPath + '/' + FacilitySearchSubPath;
		public static readonly string FacilityResultsFullPath = FacilitySearchFullPath + '/' + FacilityResultsSubPath;
		public static readonly string FacilityResultsWithParams = FacilityResultsFullPath + $"?{SearchRequestParam}={{0}}";
		public static readonly string FacilityDetailFullPath = FacilitySearchFullPath + '/' + FacilityDetailSubPath;
		public static readonly string FacilityDetailWithParams = FacilityDetailFullPath + "?facilityId={0}";


		public static readonly string MessagingInboxFullPath = MessagingFullPath + '/' + InboxSubPath;
		public static readonly string MessagingSentFullPath = MessagingFullPath + '/' + SentSubPath;
		public static readonly string MessageDetailFullPath = MessagingFullPath + '/' + MessageDetailSubPath;
		public static readonly string MessageDetailWithParams = MessagingFullPath + '/' + MessageDetailSubPath + $"?{MessageDetailParam}={{0}}";
		/// <summary>
		/// Only the bare segment "send", with no main/messaging prefix; the routing table still
		/// reaches it as "main/messaging/send" through the parent-prefixed variant.
		/// </summary>
		public static readonly string MessageSendFullPath = $"{SendSubPath}";
		public static readonly string MessageSendFullPathWithParams = MessageSendFullPath + $"?{ProcessDetailParam}={{0}}";
		public static readonly string ExpressRequestFullPath = MessagingFullPath + '/' + ExrSubPath;
		public static readonly string ExpressReplyFullPath = MessagingFullPath + '/' + ReplySubPath;
		public static readonly string ExpressReplyWithParams = ExpressReplyFullPath + $"?{ReplySendParam}={{0}}";

		public static readonly string AccountInfoFullPath = SettingsFullPath + '/' + AccountInfoSubPath;
		public static readonly string ContactOptionsFullPath = SettingsFullPath + '/' + ContactOptionsSubPath;
		public static readonly string SecurityFullPath = SettingsFullPath + '/' + SecuritySubPath;
		public static readonly string ProfileFullPath = SettingsFullPath + '/' + ProfileSubPath;

		/// <summary>
		/// Matches a composite-format placeholder such as {0} or {12}; NormalizeRoute formats only
		/// when one is present.
		/// </summary>
		private static readonly Regex IsParameterized = new Regex("{[0-9]+}");

		/// <summary>
		/// Returns an absolute Shell route: leading slashes are trimmed and exactly two are put in
		/// front, and a null route gives an empty string. Arguments are applied only when at least
		/// one is passed and the route holds a placeholder; otherwise they are ignored and any {0}
		/// stays in place. Example: NormalizeRoute(ClaimsDetailWithParams, 42) gives
		/// "//main/coverage/claims/claims-detail?claimdetail=42".
		/// </summary>
		public static string NormalizeRoute(string route, params object[] args)
		{
			var result = route != null ? $"//{route.TrimStart('/')}" : "";

			if(args.Length > 0 && IsParameterized.IsMatch(result))
			{
				result = string.Format(result, args);
			}

			return result;
		}

		/// <summary>
		/// Reduces a URI to the key form used in RoutingTableLookup; null, empty or whitespace
		/// input comes back unchanged. Example: "//app/main/messaging/inbox?x=1" becomes
		/// "main/messaging/inbox", and "send?processdetail=3" becomes "send" because it has no
		/// "main/".
		/// </summary>
		public static string StandardizeRoute(string uriToStandardize)
		{
			if (string.IsNullOrWhiteSpace(uriToStandardize))
				return uriToStandardize;
			
			uriToStandardize = uriToStandardize.TrimStart('/');

			// With ordinal LastIndexOf, a doubled prefix keeps only its last part, e.g.
			// "main/coverage/main/coverage/claims" becomes "main/coverage/claims". An index of 0
			// or -1 leaves the string as it is.
			var mainIndex = uriToStandardize.LastIndexOf("main/", StringComparison.Ordinal);
			if (mainIndex > 0)
				uriToStandardize = uriToStandardize.Substring(mainIndex);

			return StripQueryString(uriToStandardize);
		}

		private static string StripQueryString(string uriToStrip)
		{
			// Cuts at the first '?', so a URI without one is returned whole.
			var indexOfQueryStringChar = uriToStrip.IndexOf('?');
			return indexOfQueryStringChar > -1 ? uriToStrip.Substring(0, indexOfQueryStringChar) : uriToStrip;
		}

		/// <summary>
		/// Tree of known routes. Each entry holds its full path rather than a segment relative to
		/// its parent, and the second constructor argument sets IsGlobalRoute, which is set here
		/// for logout, send, exr and every settings route.
		/// </summary>
		private static readonly IList<RoutingTableEntry> RoutingTable = new List<RoutingTableEntry>
		{
			new RoutingTableEntry(LandingFullPath),
			new RoutingTableEntry(LogoutFullPath, true),
            new RoutingTableEntry(CoverageFullPath)
            {
                ChildRoutes = new List<RoutingTableEntry>
                {
                    new RoutingTableEntry(BenefitsFullPath),
                    new RoutingTableEntry(ClaimsFullPath)
                    {
                        ChildRoutes = new List<RoutingTableEntry>
                        {
                            new RoutingTableEntry(ClaimsDetailFullPath),
                            new RoutingTableEntry(ClaimsLinesFullPath)
                        }
                    },
                    new RoutingTableEntry(FlexFullPath)
                    {
                        ChildRoutes = new List<RoutingTableEntry>
                        {
                            new RoutingTableEntry(FlexDetailFullPath),
							new RoutingTableEntry(FlexTransactionsFullPath),
                        }
                    },
                    new RoutingTableEntry(GapsInCareFullPath),
                    new RoutingTableEntry(IdCardFullPath),
                    new RoutingTableEntry(BalancesFullPath),
                    new RoutingTableEntry(PlanDocumentsFullPath)
                }
            },
			new RoutingTableEntry(FindCareFullPath)
			{
				ChildRoutes = new List<RoutingTableEntry>
				{
					new RoutingTableEntry(PractitionerSearchFullPath)
					{
						ChildRoutes = new List<RoutingTableEntry>
						{
							new RoutingTableEntry(PractitionerResultsFullPath),
							new RoutingTableEntry(PractitionerDetailFullPath)
						}
					},
					new RoutingTableEntry(FacilitySearchFullPath)
					{
						ChildRoutes = new List<RoutingTableEntry>
						{
							new RoutingTableEntry(FacilityResultsFullPath),
							new RoutingTableEntry(FacilityDetailFullPath)
						}
					}
				}
			},
            new RoutingTableEntry(MessagingFullPath)
            {
                ChildRoutes = new List<RoutingTableEntry>
                {
                    new RoutingTableEntry(MessagingInboxFullPath),
                    new RoutingTableEntry(MessagingSentFullPath),
                    new RoutingTableEntry(MessageDetailFullPath),
                    new RoutingTableEntry(MessageSendFullPath, true),
                    new RoutingTableEntry(ExpressRequestFullPath, true),
                    new RoutingTableEntry(ExpressReplyFullPath)
                }
            },
			new RoutingTableEntry(SettingsFullPath, true)
			{
				ChildRoutes = new List<RoutingTableEntry>
				{
					new RoutingTableEntry(AccountInfoFullPath, true),
					new RoutingTableEntry(ContactOptionsFullPath, true),
					new RoutingTableEntry(SecurityFullPath, true),
					new RoutingTableEntry(ProfileFullPath, true)
				}
			}
		};

		/// <summary>
		/// Flattened once during type initialization. ToDictionary throws if two top-level entries
		/// produce the same key, and that would surface as a TypeInitializationException on the
		/// first use of Routes; duplicates inside one entry's subtree are already merged by
		/// GetRoutes.
		/// </summary>
		private static readonly Dictionary<string, RoutingTableEntry> RoutingTableLookup =
			RoutingTable.SelectMany(entry => entry.GetRoutesAndVariants()).ToDictionary(entry => entry.Key, entry => entry.Value);

		/// <summary>
		/// Returns the entry for a URI in any form StandardizeRoute accepts, or null when no key
		/// matches. A null targetUri stays null after standardizing, and ContainsKey then throws
		/// ArgumentNullException.
		/// </summary>
		public static RoutingTableEntry GetRoutingTableEntry(string targetUri)
		{
			targetUri = StandardizeRoute(targetUri);

			return RoutingTableLookup.ContainsKey(targetUri) ? RoutingTableLookup[targetUri] : null;
		}
	}

	/// <summary>
	/// A node of the routing tree; GetRoutesAndVariants maps every key under which the node or one
	/// of its descendants can be found to that node.
	/// </summary>
	public class RoutingTableEntry
	{
		/// <summary>
		/// The full path as given; StandardizedRoute derives the lookup key from it.
		/// </summary>
		private readonly string _route;
		public bool IsGlobalRoute { get; }
		/// <summary>
		/// The table fills this through object initializers; GetRoutes skips it when it is set to
		/// null.
		/// </summary>
		public IList<RoutingTableEntry> ChildRoutes { get; set; } = new List<RoutingTableEntry>();
		/// <summary>
		/// Recomputed from _route on each read; for the table's paths it equals the path itself,
		/// e.g. "main/coverage/claims" or "send".
		/// </summary>
		public string StandardizedRoute => Routes.StandardizeRoute(_route);

		public RoutingTableEntry(string route, bool isGlobalRoute = false)
		{
			_route = route;
			IsGlobalRoute = isGlobalRoute;
		}

		public Dictionary<string, RoutingTableEntry> GetRoutesAndVariants()
		{
			return GetRoutes(null);
		}

		/// <summary>
		/// Collects this node's keys: its own standardized route, plus parent + '/' + route when a
		/// parent is given, plus every key of each child computed with this node's route as the
		/// parent. Only the immediate parent is prefixed. Example: Claims under Coverage yields
		/// "main/coverage/claims" and "main/coverage/main/coverage/claims", and its child
		/// ClaimsDetail adds "main/coverage/claims/claims-detail" and
		/// "main/coverage/claims/main/coverage/claims/claims-detail".
		/// </summary>
		private Dictionary<string, RoutingTableEntry> GetRoutes(string parent)
		{
			var toReturn = new Dictionary<string, RoutingTableEntry>
			{
				{StandardizedRoute, this}
			};

			// Skipped for the root call from GetRoutesAndVariants, where parent is null.
			if (!string.IsNullOrWhiteSpace(parent))
				toReturn.Add(parent + '/' + StandardizedRoute, this);

			if (ChildRoutes != null)
			{
				foreach (var child in ChildRoutes)
				{
					// Union drops identical pairs and GroupBy keeps the first value for a repeated
					// key, so keys already collected win over a later child's and no duplicate-key
					// exception is raised here.
					toReturn = toReturn
						.Union(child.GetRoutes(StandardizedRoute))
						.GroupBy(item => item.Key)
						.ToList()
						.ToDictionary(item => item.Key, item => item.First().Value);
				}
			}

			return toReturn;
		}
	}
}
