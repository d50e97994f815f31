using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static RalneNix.AppShell.Navigation.Tabs;
using RalneNix.Models;
using Xamarin.Forms;

namespace RalneNix.AppShell.Services
{
    /// <summary>
    /// Dynamic tab manager responsible for getting, creating, and configuring visibility of tabs (and subtabs)
    /// in the shell.
    /// </summary>
    /// <remarks>This tab manager requires that all Tab (and subtab) instances are already created
    /// in Xaml.  Subtabs may be created at runtime in this object.  </remarks>
    public interface ITabManager
    {
        /// <summary>
        /// Retrieves the tab instance (not the ShellContent or otherwise)
        /// that matches the enum representation key.
        /// </summary>
        /// <param name="desiredTab">Enum matching the desired tab.</param>
        /// <returns>null if the tab does not exist, otherwise, a valid
        /// Xamarin.Forms.Tab either retreived from Xaml or the cache.</returns>
        Tab GetTab(MainTabs desiredTab);

        /// <summary>
        /// Tries to get a tab from a cache, or if it does not exist, creates it and registers
        /// it in the cache.
        /// </summary>
        /// <param name="desiredTab">Tab to get</param>
        /// <returns>Tab for the desired key, or null if it could not be created.</returns>
        Tab GetOrCreateTab(MainTabs desiredTab);

        /// <summary>
        /// Removes a desired tab from the Shell UI and saves it in a cache.
        /// </summary>
        /// <param name="tabToRemove">Enum key of the tab to remove.</param>
        /// <returns>The resulting tab state.</returns>
        TabManager.TabState RemoveMainTab(TabBar targetNavBar, MainTabs tabToRemove);

        /// <summary>
        /// Checks the the cache for whether or not the tab in question has been loaded.
        /// </summary>
        bool HasMainTabInCache(MainTabs tabToCheck);

        /// <summary>
        /// Creates a subtab and inserts it into the appropriate subtab UI list if it can be 
        /// created.
        /// </summary>
        /// <param name="parentKey">The owner tab to insert the subtab into </param>
        /// <param name="desiredSubTab">The subtab to insert.</param>
        /// <returns>The sub tab IFF created; otherwise null.</returns>
        ShellContent CreateSubTab(MainTabs parentKey, SecondaryTabs desiredSubTab);

        /// <summary>
        /// Removes a subtab from the UI hierachy.
        /// </summary>
        /// <param name="parent">Parent tab.</param>
        /// <param name="parentKey">Parent tab as a key.</param>
        /// <param name="toRemove">Item to hide.</param>
        void RemoveSubTab(Tab parent, MainTabs parentKey, SecondaryTabs toRemove);

        /// <summary>
        /// Indicates whether the desired tab exists in the cache and can be loaded.
        /// </summary>
        /// <param name="parentTab">Tab that owns the desired subtab.</param>
        /// <param name="desiredSubTab">Subtab to check.</param>
        /// <returns>True if in the cache; false otherwise.</returns>
        bool HasSubTabInCache(MainTabs parentTab, SecondaryTabs desiredSubTab);

        /// <summary>
        /// Toggles a subtab between 'Hidden' (kept in the backing list but removed from UI)
        /// and 'Shown'.
        /// </summary>
        /// <param name="parent">The parent tab in Xaml.</param>
        /// <param name="parentKey">The parent key representing this parent tab.</param>
        /// <param name="targetSubTab">The subtab to target.</param>
        /// <param name="dependentService">A whitelist service dependency that must be available.</param>
        /// <returns>The current tab state.</returns>
        TabManager.TabState ConfigServiceSubTabVisibility(Tab parent, MainTabs parentKey, SecondaryTabs targetSubTab, MobileServiceType dependentService);

        /// <summary>
        /// Configures the "Coverage" main tab. Performs visibility checks in the UI to ensure
        /// a child tab can be loaded, so should be called before resolving the UI or otherwise
        /// technically invoking the view.
        /// </summary>
        /// <returns>The tab enum state or null if there were no items.</returns>
        (TabManager.TabState mainState, IDictionary<SecondaryTabs, TabManager.TabState> subState) ConfigureCoverageTab(TabBar targetNavBar);

        /// <summary>
        /// Configures the "Find Care" main tab; shows or hides it if prequisite services are available.
        /// </summary>
        /// <returns>The tab state.</returns>
        TabManager.TabState ConfigureFindCareTab(TabBar targetNavBar);

        /// <summary>
        /// Configures the main "Message Center" tab.
        /// </summary>
        /// <returns>The tab state.</returns>
        TabManager.TabState ConfigureMessagingTab(TabBar targetNavBar);

        /// <summary>
        /// Asynchronously updates the primary header on the Messaging tab.  This is snowflake
        /// logic for a snowflake use case.
        /// </summary>
        /// <returns>Async task.</returns>
        Task UpdateMessagingTabInboxCount();

        /// <summary>
        /// Resets all visibility states on all tabs for this set.
        /// </summary>
        void TabReset(TabBar navBarToReset);
    }
}
