/*
 * Builds the main tab bar's Find Care, Coverage and Messaging tabs from the signed-in user's
 * services. Each Configure method gets or creates its main tab and passes each sub-tab through
 * ConfigServiceSubTabVisibility, which adds the sub-tab when ServiceHelper reports its service and
 * removes it otherwise. ShowWhenAnyShown then puts the main tab on the bar only when at least one
 * sub-tab came back Shown. Tabs and sub-tabs are cached in two dictionaries keyed by enum, so a
 * removed tab is reused when it shows again. MainShell calls TabReset before the Configure
 * methods, which empties the caches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.Navigation;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Properties;
using Xamarin.Forms;
using static RalneNix.AppShell.Navigation.Tabs;

namespace RalneNix.AppShell.Services
{
    /// <summary>
    /// Creates the Find Care, Coverage and Messaging tabs through Tabs and shows each one, and each
    /// sub-tab, only when the services it needs are in HxContext.Current.MobileServices. Removed
    /// tabs stay in the cache.
    /// </summary>
    public class TabManager : ITabManager
    {
        /// <summary>
        /// Result of the visibility methods: Shown when the tab or sub-tab is on its parent after
        /// the call, Hidden otherwise.
        /// </summary>
        public enum TabState
        {
            Shown,
            Hidden
        }

        /// <summary>
        /// One Tab per main key; an entry outlives its removal from the bar and is dropped only by
        /// TabReset.
        /// </summary>
        private readonly Dictionary<MainTabs, Tab> _tabs = new Dictionary<MainTabs, Tab>();
        /// <summary>
        /// Keyed by sub-tab alone, not by parent, so each SecondaryTabs value maps to a single
        /// ShellContent whatever parent asks for it.
        /// </summary>
        private readonly Dictionary<SecondaryTabs, ShellContent> _subTabs = new Dictionary<SecondaryTabs, ShellContent>();

        /// <summary>
        /// Lookup only: returns null for a key never created, and never creates one.
        /// </summary>
        public Tab GetTab(MainTabs desiredTab)
            => _tabs.TryGetValue(desiredTab, out var tab) ? tab : null;

        public Tab GetOrCreateTab(MainTabs desiredTab)
        {
            // CreateTab runs only on the first request for a key; later calls return the same
            // instance, so its sub-tabs and title carry over.
            if (!_tabs.ContainsKey(desiredTab))
            {
                _tabs[desiredTab] = CreateTab(desiredTab);
            }
            return _tabs[desiredTab];
        }

        public TabState RemoveMainTab(TabBar targetNavBar, MainTabs tabToRemove)
        {
            var tab = GetTab(tabToRemove);
            if (tab != null)
            {
                targetNavBar.Items.Remove(tab);
            }
            // Hidden is returned whether or not the tab was cached or on the bar; an uncached tab
            // is left alone.
            return TabState.Hidden;
        }

        public bool HasMainTabInCache(MainTabs tabToCheck) => _tabs.ContainsKey(tabToCheck);

        public ShellContent CreateSubTab(MainTabs parentKey, SecondaryTabs desiredSubTab)
        {
            var parent = GetOrCreateTab(parentKey);
            if (!_subTabs.TryGetValue(desiredSubTab, out var subTab))
            {
                // FindCare and Messaging come with their sub-tabs; Coverage gets them here.
                var created = Tabs.CreateSubTab(desiredSubTab);
                // On the first request the parent's existing item with the same route is kept in
                // place of the fresh one, so a tab built with its sub-tabs gets no duplicate.
                subTab = parent.Items.FirstOrDefault(x => x.Route == created.Route) ?? created;
                _subTabs[desiredSubTab] = subTab;
            }
            // Puts back a cached sub-tab that RemoveSubTab took off; the Contains check keeps
            // repeated calls from adding it twice.
            if (!parent.Items.Contains(subTab))
            {
                parent.Items.Add(subTab);
            }
            return subTab;
        }

        public void RemoveSubTab(Tab parent, MainTabs parentKey, SecondaryTabs toRemove)
        {
            // Only a cached sub-tab can be removed; an unknown one is ignored. The cache entry
            // stays, so CreateSubTab can restore the same instance.
            if (_subTabs.TryGetValue(toRemove, out var subTab))
            {
                parent.Items.Remove(subTab);
            }
        }

        /// <summary>
        /// parentTab plays no part in the lookup, so the answer is the same for every parent.
        /// </summary>
        public bool HasSubTabInCache(MainTabs parentTab, SecondaryTabs desiredSubTab) => _subTabs.ContainsKey(desiredSubTab);

        public TabState ConfigServiceSubTabVisibility(Tab parent, MainTabs parentKey, SecondaryTabs targetSubTab, MobileServiceType dependentService)
        {
            // For example, with Claims among the services, CoverageClaims is added under Coverage
            // and Shown is returned; without Claims the result is Hidden.
            if (ServiceHelper.HasService(dependentService))
            {
                CreateSubTab(parentKey, targetSubTab);
                return TabState.Shown;
            }
            // Xamarin.Forms can't take an item out of a tab that is not on the Shell yet; such a tab
            // is not shown at all when none of its sub-tabs is.
            if (parent.Parent != null)
            {
                RemoveSubTab(parent, parentKey, targetSubTab);
            }
            return TabState.Hidden;
        }

        public (TabState mainState, IDictionary<SecondaryTabs, TabState> subState) ConfigureCoverageTab(TabBar targetNavBar)
        {
            var tab = GetOrCreateTab(MainTabs.Coverage);
            var subState = new Dictionary<SecondaryTabs, TabState>
            {
                [SecondaryTabs.CoverageIdCard] = ConfigServiceSubTabVisibility(tab, MainTabs.Coverage, SecondaryTabs.CoverageIdCard, MobileServiceType.IDCard),
                [SecondaryTabs.CoverageBenefits] = ConfigServiceSubTabVisibility(tab, MainTabs.Coverage, SecondaryTabs.CoverageBenefits, MobileServiceType.Eligibility),
                [SecondaryTabs.CoverageClaims] = ConfigServiceSubTabVisibility(tab, MainTabs.Coverage, SecondaryTabs.CoverageClaims, MobileServiceType.Claims),
                [SecondaryTabs.CoverageBalances] = ConfigServiceSubTabVisibility(tab, MainTabs.Coverage, SecondaryTabs.CoverageBalances, MobileServiceType.Accumulators),
                // As on the home page, gaps in care only shows for a family that has records.
                [SecondaryTabs.CoverageGapsInCare] = HxContext.Current.HasGapsInCareRecords
                    ? ConfigServiceSubTabVisibility(tab, MainTabs.Coverage, SecondaryTabs.CoverageGapsInCare, MobileServiceType.Eligibility)
                    : TabState.Hidden,
                [SecondaryTabs.CoverageFlex] = ConfigServiceSubTabVisibility(tab, MainTabs.Coverage, SecondaryTabs.CoverageFlex, MobileServiceType.Flex),
                [SecondaryTabs.CoveragePlanDocuments] = ConfigServiceSubTabVisibility(tab, MainTabs.Coverage, SecondaryTabs.CoveragePlanDocuments, MobileServiceType.PlanDocuments),
            };
            // Coverage appears when any of its seven sub-tabs is Shown; the returned dictionary
            // tells the caller which ones are.
            return (ShowWhenAnyShown(targetNavBar, tab, MainTabs.Coverage, subState.Values), subState);
        }

        public TabState ConfigureFindCareTab(TabBar targetNavBar)
        {
            var tab = GetOrCreateTab(MainTabs.FindCare);
            // Both sub-tabs depend on ProviderDirectory, so Find Care shows with both of them or
            // hides with both.
            return ShowWhenAnyShown(targetNavBar, tab, MainTabs.FindCare, new[]
            {
                ConfigServiceSubTabVisibility(tab, MainTabs.FindCare, SecondaryTabs.FindCareProvider, MobileServiceType.ProviderDirectory),
                ConfigServiceSubTabVisibility(tab, MainTabs.FindCare, SecondaryTabs.FindCareFacility, MobileServiceType.ProviderDirectory),
            });
        }

        public TabState ConfigureMessagingTab(TabBar targetNavBar)
        {
            var tab = GetOrCreateTab(MainTabs.Contact);
            // MessagingV3 wins when both versions are on; otherwise both sub-tabs depend on
            // MessagingV2.
            var messagingService = ServiceHelper.HasService(MobileServiceType.MessagingV3) ? MobileServiceType.MessagingV3 : MobileServiceType.MessagingV2;
            return ShowWhenAnyShown(targetNavBar, tab, MainTabs.Contact, new[]
            {
                ConfigServiceSubTabVisibility(tab, MainTabs.Contact, SecondaryTabs.ContactInbox, messagingService),
                ConfigServiceSubTabVisibility(tab, MainTabs.Contact, SecondaryTabs.ContactSent, messagingService),
            });
        }

        public async Task UpdateMessagingTabInboxCount()
        {
            var tab = GetTab(MainTabs.Contact);
            var serviceId = ServiceHelper.MessageServiceId;
            var apiManager = HxContext.Current.ApiManager;
            // Without the Contact tab, a message service id or an ApiManager, the title is left as
            // it is.
            if (tab == null || !serviceId.HasValue || apiManager == null)
            {
                return;
            }

            int unread;
            // Version 3 reads the unviewed inbox count from the folder counts, with 0 for a null
            // result; any other version asks for the inbox count directly.
            if (ServiceHelper.MessageServiceVersion == 3)
            {
                var counts = await apiManager.Messaging.GetFolderCountV3(serviceId.Value);
                unread = counts?.InboxUnviewed ?? 0;
            }
            else
            {
                unread = await apiManager.Messaging.GetInboxCount(serviceId.Value);
            }

            // For example, 3 unread gives "TabMessagingTitle (3)" from the resource; 0 leaves the
            // plain title.
            tab.Title = unread > 0 ? $"{HxResources.TabMessagingTitle} ({unread})" : HxResources.TabMessagingTitle;
        }

        public void TabReset(TabBar navBarToReset)
        {
            // Only cached tabs are taken off the bar; any other item of the bar stays.
            foreach (var tab in _tabs.Values)
            {
                navBarToReset.Items.Remove(tab);
            }
            _tabs.Clear();
            _subTabs.Clear();
        }

        private TabState ShowWhenAnyShown(TabBar targetNavBar, Tab tab, MainTabs key, IEnumerable<TabState> subStates)
        {
            // The sub-tab states are read here; an empty set counts as none shown and hides the
            // main tab.
            if (!subStates.Contains(TabState.Shown))
            {
                return RemoveMainTab(targetNavBar, key);
            }
            if (!targetNavBar.Items.Contains(tab))
            {
                targetNavBar.Items.Add(tab);
            }
            return TabState.Shown;
        }
    }
}
