/*
 * Builds the Xamarin.Forms Shell tabs and their sub-tab contents from the MainTabs and
 * SecondaryTabs values. CreateTab and CreateSubTab map an enum value to a private property, and
 * each property builds a new object on every read, so repeated calls never share a Tab or
 * ShellContent. Routes come from the segment constants in Routes. Several titles are read from
 * HxContext.Current at build time, where an editable flag chooses between a resource string and a
 * context value. Tab icons are glyphs in one icon font whose family name depends on the platform.
 */
using RalneNix.AppShell.ProviderDirectory;
using RalneNix.AppShell.GapsInCare;
using RalneNix.AppShell.Flex;
using RalneNix.AppShell.Claims;
using System;
using RalneNix.AppShell.Messaging;
using RalneNix.AppShell.Navigation;
using RalneNix.Properties;
using Xamarin.Forms;
using RalneNix.AppShell.IDCard;
using RalneNix.AppShell.Benefits;
using RalneNix.AppShell.PlanDocuments;
using RalneNix.Core;
using RalneNix.AppShell.Accumulators;
using FFImageLoading.Forms;

namespace RalneNix.AppShell.Navigation
{
	public static class Tabs
	{

		#region Tab Enum
		/// <summary>
		/// CreateTab has no case for Home, so passing Home reaches the default branch and throws
		/// NotImplementedException.
		/// </summary>
		public enum MainTabs
		{
			Home = 0,
			FindCare = 1,
			Coverage = 2,
			Contact = 3,
		}

		/// <summary>
		/// CreateSubTab has a case for each of these eleven values; its default branch is reached
		/// only by an undefined cast value such as (SecondaryTabs)11.
		/// </summary>
		public enum SecondaryTabs
		{
			FindCareProvider = 0,
			FindCareFacility = 1,
			CoverageBenefits = 2,
			CoverageClaims = 3,
			CoverageBalances = 4,
			CoverageGapsInCare = 5,
			CoverageFlex = 6,
			CoverageIdCard = 7,
			ContactInbox = 8,
			ContactSent = 9,
			CoveragePlanDocuments = 10
		}
		#endregion

		/// <summary>
		/// Coverage comes back with an empty Items collection, while FindCare and Messaging already
		/// hold their two sub-tabs.
		/// </summary>
		public static Xamarin.Forms.Tab CreateTab(MainTabs toGenerate)
		{
			switch (toGenerate)
			{
				case MainTabs.Coverage:
					return Coverage;
				case MainTabs.Contact:
					return Messaging;
				case MainTabs.FindCare:
					return FindCare;
				default:
					throw new NotImplementedException("Not a known tab");
			}
		}

		public static Xamarin.Forms.ShellContent CreateSubTab(SecondaryTabs desiredSubTab)
		{
			switch (desiredSubTab)
			{
				case SecondaryTabs.CoverageBenefits:
					return Benefits;
				case SecondaryTabs.CoverageBalances:
					return Balances;
				case SecondaryTabs.CoverageGapsInCare:
					return GapsInCare;
				case SecondaryTabs.CoverageFlex:
					return Flex;
				case SecondaryTabs.CoverageClaims:
					return Claims;
				case SecondaryTabs.CoverageIdCard:
					return IdCard;
				case SecondaryTabs.ContactInbox:
					return Inbox;
				case SecondaryTabs.ContactSent:
					return Sent;
				case SecondaryTabs.FindCareProvider:
					return ProviderSearch;
				case SecondaryTabs.FindCareFacility:
					return FacilitySearch;
				case SecondaryTabs.CoveragePlanDocuments:
					return PlanDocuments;
				default:
					throw new NotImplementedException("Not a known tab");
			}
		}

		/// <summary>
		/// Expression-bodied, so every read builds a new ShellContent; the FindCare tab and
		/// CreateSubTab(FindCareProvider) therefore get separate instances.
		/// </summary>
		private static ShellContent ProviderSearch => new ShellContent()
		{
			Title = HxResources.TabProvidersTitle,
			Route = Routes.PractitionerSearchSubPath,
			ContentTemplate = new DataTemplate(typeof(RalneNix.AppShell.ProviderDirectory.PractitionerSearchPage))
		};

		private static ShellContent FacilitySearch => new ShellContent()
		{
			Title = HxResources.TabFacilitiesTitle,
			Route = Routes.FacilitySearchSubPath,
			ContentTemplate = new DataTemplate(typeof(RalneNix.AppShell.ProviderDirectory.FacilitySearchPage))
		};

		/// <summary>
		/// The title depends on HxContext.Current at the moment of the read. When IsEditableIDCard
		/// is true the resource title is used, otherwise the context's TabIDCard text. Claims,
		/// Benefits, Balances, GapsInCare and Flex follow the same pattern with their own flags.
		/// </summary>
		private static ShellContent IdCard => new ShellContent()
		{
			Route = Routes.IdCardSubPath,
			Title = HxContext.Current.IsEditableIDCard ? HxResources.TabIdCardTitle : HxContext.Current.TabIDCard,
			ContentTemplate = new DataTemplate(typeof(IdCardPage))
		};

		private static ShellContent Claims => new ShellContent()
		{
			Route = Routes.ClaimsSubPath,
			Title = HxContext.Current.IsEditableClaims ? HxResources.TabClaimsTitle : HxContext.Current.TabClaims,
			ContentTemplate = new DataTemplate(typeof(ClaimsPage))
		};

		private static ShellContent Benefits => new ShellContent()
		{
			Route = Routes.BenefitsSubPath,
			Title = HxContext.Current.IsEditableEligibility ? HxResources.TabBenefitsTitle : HxContext.Current.TabEligibility,
			ContentTemplate = new DataTemplate(typeof(BenefitsDetailPage))
		};

		private static ShellContent Balances => new ShellContent()
		{
			Route = Routes.BalancesSubPath,
			Title = HxContext.Current.IsEditableBalance ? HxResources.TabBalancesTitle : HxContext.Current.TabBalance,
			ContentTemplate = new DataTemplate(typeof(AccumulatorsPage))
		};

		private static ShellContent GapsInCare => new ShellContent()
		{
			Route = Routes.GapsInCareSubPath,
			Title = HxContext.Current.IsEditableGapsInCare ? HxResources.TabGapsInCareTitle : HxContext.Current.TabGapsInCare,
			ContentTemplate = new DataTemplate(typeof(GapsInCarePage))
		};

		private static ShellContent Flex => new ShellContent()
		{
			Route = Routes.FlexSubPath,
			Title = HxContext.Current.IsEditableFlex ? HxResources.FlexTabTitle : HxContext.Current.TabFlex,
			ContentTemplate = new DataTemplate(typeof(FlexListPage))
		};

		/// <summary>
		/// Inbox, Sent and PlanDocuments, like the two search contents, always take their titles
		/// from resources.
		/// </summary>
		private static ShellContent Inbox => new ShellContent()
		{
			Route = Routes.InboxSubPath,
			Title = HxResources.TabInboxTitle,
			ContentTemplate = new DataTemplate(typeof(RalneNix.AppShell.Messaging.MessagingInboxPage))
		};

		private static ShellContent Sent => new ShellContent()
		{
			Route = Routes.SentSubPath,
			Title = HxResources.TabSentTitle,
			ContentTemplate = new DataTemplate(typeof(RalneNix.AppShell.Messaging.MessagingSentPage))
		};

		private static ShellContent PlanDocuments => new ShellContent()
		{
			Route = Routes.PlanDocumentsSubPath,
			Title = HxResources.TabPlanDocumentsTitle,
			ContentTemplate = new DataTemplate(typeof(PlanDocumentsPage))
		};

		/// <summary>
		/// iOS takes the font's family name, while other platforms get the "file.ttf#family" form
		/// that names the bundled font file.
		/// </summary>
		private static string ElviniaFont
		{
			get
			{
				if (Device.RuntimePlatform == Device.iOS)
				{
					return "ElviNia-Icon";
				}
				return "ElviNia-Icon.ttf#ElviNia-Icon";
			}
		}

		/// <summary>
		/// Glyph code points inside the ElviniaFont family. Changing the font needs matching glyphs.
		/// </summary>
		private const string IconCoverage = "\uE937";
		private const string IconContact = "\uE9A7";
		private const string IconFindCare = "\uE984";

		/// <summary>
		/// The order of Items sets the order of the sub-tabs, with provider search before facility
		/// search.
		/// </summary>
		private static Tab FindCare => new Tab()
		{
			Route = Routes.FindCareSubPath,
			Title = HxResources.TabFindCareTitle,
			Icon = new FontImageSource
			{
				Glyph = IconFindCare,
				FontFamily = ElviniaFont
			},
			Items =
			{
				ProviderSearch,
				FacilitySearch
			}
		};

		/// <summary>
		/// Built without Items; its route segment "coverage" matches the last segment of
		/// CoverageFullPath, "main/coverage".
		/// </summary>
		private static Tab Coverage => new Tab()
		{
			Route = Routes.CoverageSubPath,
			Title = HxResources.TabCoverageTitle,
			Icon = new FontImageSource
			{
				Glyph = IconCoverage,
				FontFamily = ElviniaFont
			},
		};

		/// <summary>
		/// Holds only Inbox then Sent; the other messaging routes in Routes are not items of this
		/// tab.
		/// </summary>
		private static Tab Messaging => new Tab()
		{
			Route = Routes.MessagingSubPath,
			Title = HxResources.TabMessagingTitle,
			Icon = new FontImageSource
			{
				Glyph = IconContact,
				FontFamily = ElviniaFont
			},
			Items =
			{
				Inbox,
				Sent,
			}
		};
	}
}
