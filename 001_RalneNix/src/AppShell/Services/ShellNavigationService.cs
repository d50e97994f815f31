/*
 * Keeps a stack of visited shell routes and their arguments in step with Xamarin.Forms Shell, so
 * that going back can return to the previous entry or call a handler when none is left. A forward
 * request is pushed by TryAddToHistory and then navigated to. Going back pops the stack, pops
 * shell pages until the shell shows the new top entry, and navigates there if it still has to.
 * Navigation the shell does on its own arrives through HandleShellNavigatedEvent, which pushes tab
 * changes and treats matching pops as going back. IsNavigating is set in NavigateToRoute, so the
 * events raised by that navigation are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalneNix.AppShell.Navigation;
using Xamarin.Forms;

namespace RalneNix.AppShell.Services
{
    public class ShellNavigationService : IShellNavigationService
    {
        /// <summary>
        /// Called by GoBackOrHome when popping leaves the history empty.
        /// </summary>
        private readonly IEmptyStackNavigationHandler _emptyStackNavigationHandler;
        /// <summary>
        /// True only while NavigateToRoute awaits the shell; public entry points that see it return
        /// at once, so requests made during a navigation are dropped, not queued.
        /// </summary>
        private bool IsNavigating { get; set; } = false;
        /// <summary>
        /// The top entry is the page the service believes is shown. Stack&lt;T&gt; enumerates from
        /// the top, so First() elsewhere reads the same entry as Peek().
        /// </summary>
        private Stack<ShellHistory> RouteHistory { get; } = new Stack<ShellHistory>();

        public ShellNavigationService()
        {
            _emptyStackNavigationHandler = DependencyService.Get<IEmptyStackNavigationHandler>();
        }

        public async Task GoToPageAsync(string uri, params object[] args)
        {
            if (IsNavigating)
            {
                return;
            }

            // The entry is pushed before navigating. Null means there is nothing to navigate to:
            // the request matched the top entry, or a settings request was turned into going back.
            var entry = await TryAddToHistory(uri, args);

            if (entry == null)
            {
                return;
            }

            await NavigateToHistoryEntry(entry);
        }

        public async Task GoBackOrHome()
        {
            if (IsNavigating)
            {
                return;
            }

            // Discards the entry for the page being left, so the entry beneath it becomes the
            // destination.
            PopFromHistory();

            ShellHistory destination = RouteHistory.Count > 0 ? RouteHistory.Peek() : null;

            // Popping shell pages first reaches a destination that is already lower on the shell
            // stack without pushing it again. When that works, NavigateToHistoryEntry sees the
            // current route and returns.
            await PopShellToRoute(destination);

            if (destination == null)
            {
                _emptyStackNavigationHandler.HandleEmptyStack();
            }
            else
            {
                await NavigateToHistoryEntry(destination);
            }
        }

        private async Task NavigateToHistoryEntry(ShellHistory entry)
        {
            // The shell already shows this route, and navigating again would stack a second copy
            // of the page.
            if (IsCurrentShellRoute(entry.RoutingTableEntry))
            {
                return;
            }

            // Shell can't make a global route of one segment (send) the root of an absolute
            // route, so it is pushed on the current page.
            var global = entry.RoutingTableEntry.IsGlobalRoute && !entry.RoutingTableEntry.StandardizedRoute.Contains('/');
            await NavigateToRoute(global ? entry.NormalizedRoute.TrimStart('/') : entry.NormalizedRoute);
        }

        private async Task NavigateToRoute(string route)
        {
            if (IsNavigating)
            {
                return;
            }

            IsNavigating = true;

            // The finally block clears the flag even when GoToAsync throws; otherwise every later
            // request would be dropped.
            try
            {
                await Shell.Current.GoToAsync(route, true);

                // Shell leaves the pages pushed on a section on top when a route goes to it, so a
                // route to a tab's own page takes that section back to its root.
                if (route.Split('?')[0].Split('/').Last() == Shell.Current.CurrentItem?.CurrentItem?.CurrentItem?.Route)
                {
                    await ClearShellOverlays();
                }
            }
            finally
            {
                IsNavigating = false;
            }
        }

        public async Task<ShellHistory> TryAddToHistory(string uriToAdd, params object[] args)
        {
            RoutingTableEntry matchingRoute = Routes.GetRoutingTableEntry(uriToAdd);

            // Asking for the settings path while a page below settings is on top acts as going
            // back to settings rather than stacking a second settings entry.
            if ((uriToAdd.Equals(Routes.SettingsFullPath))
                && (RouteHistory.Count > 0)
                && (RouteHistory.Peek().AbsoluteRawUri.Contains(Routes.SettingsFullPath + "/")))
            {
                await GoBackOrHome();
                return null;
            }

            if (matchingRoute == null)
            {
                // The settings check runs first, so only requests that get past it must match the
                // routing table.
                throw new ArgumentException("Not a recognized shell URI");
            }

            var entry = new ShellHistory
                            {
                                AbsoluteRawUri = uriToAdd?.TrimStart('/'),
                                RouteArgs = args,
                                RoutingTableEntry = Routes.GetRoutingTableEntry(uriToAdd)
                            };

            // A request equal to the top entry, by ShellHistory.Equals, is not pushed again and
            // yields null.
            if (IsTopOfAppHistory(entry))
            {
                return null;
            }

            RouteHistory.Push(entry);

            return entry;
        }

        public ShellHistory PopFromHistory()
        {
            // An empty history gives null instead of letting Stack.Pop throw.
            if (RouteHistory.Count <= 0)
            {
                return null;
            }

            return RouteHistory.Pop();
        }

        public async Task Reset()
        {
            // Overlays are popped before the history is cleared. After that, the next request
            // starts a new history.
            await ClearShellOverlays();
            RouteHistory.Clear();
        }

        /// <summary>
        ///     Keeps the route history in step with navigation performed by the shell itself:
        ///     - "Source" indicates the `ShellNavigationSource` of the navigation.
        ///     - "Previous.Location" gives the state we were in before the navigation.
        ///     - "Current.Location" gives the state to which we're navigating in this event.
        ///     Item, section and content changes are added to the history; pops that match the top of the history go back.
        /// </summary>
        /// <param name="args">The shell navigation event arguments.</param>
        public async Task HandleShellNavigatedEvent(ShellNavigatedEventArgs args)
        {
            if (IsNavigating)
            {
                return;
            }

            string currentUri = args.Current?.Location.ToString();
            string previousUri = args.Previous?.Location.ToString();

            // Only item, section and content changes that differ from the top entry are pushed;
            // pops are handled as going back below.
            if (IsNewRouteRequest(args.Source, currentUri))
            {
                // A tab shown again shows the page it was left on, which the Shell's location puts
                // under the tab's content, so that page's entry is repeated with its arguments.
                var page = Routes.StandardizeRoute(currentUri)?.Split('/').Last();
                // Searches from the top for the latest entry whose route ends with the same page
                // segment. If none matches, the raw location is pushed with no arguments.
                var shown = RouteHistory.FirstOrDefault(entry => entry.RoutingTableEntry.StandardizedRoute.Split('/').Last() == page);
                await TryAddToHistory(shown?.AbsoluteRawUri ?? currentUri, shown?.RouteArgs ?? new object[0]);
            }
            else if (IsBackNavRequest(args.Source, previousUri, currentUri))
            {
                await GoBackOrHome();
            }
        }

        public async Task ClearShellOverlays()
        {
            // Pops to the root only when pages sit above it.
            if (Shell.Current?.Navigation?.NavigationStack?.Count > 1)
            {
                await Shell.Current.Navigation.PopToRootAsync();
            }
        }

        private static async Task PopShellToRoute(ShellHistory destination)
        {
            if ((destination == null) || IsCurrentShellRoute(destination.RoutingTableEntry))
            {
                return;
            }

            // Pops one page at a time and recurses until the shell shows the destination or only
            // the root page is left.
            if ((Shell.Current != null)
                && (Shell.Current.Navigation != null)
                && (Shell.Current?.Navigation?.NavigationStack?.Count > 1))
            {
                await Shell.Current.Navigation.PopAsync();

                if (!IsCurrentShellRoute(destination.RoutingTableEntry))
                {
                    await PopShellToRoute(destination);
                }
            }
        }

        private static RoutingTableEntry GetRoutingEntryForCurrentShellRoute()
        {
            string currentRoute = Shell.Current?.CurrentState?.Location?.ToString();
            // The shell location is normalized before lookup, so it matches the forms stored in
            // the routing table.
            string normalizedCurrentRoute = Routes.NormalizeRoute(currentRoute);
            return Routes.GetRoutingTableEntry(normalizedCurrentRoute);
        }

        private static bool IsCurrentShellRoute(RoutingTableEntry target)
        {
            return target == GetRoutingEntryForCurrentShellRoute();
        }

        private bool IsNewRouteRequest(ShellNavigationSource requestEvent, string targetUri)
        {
            // A tab change is new only when its location is not exactly the top entry.
            return (
                    (requestEvent == ShellNavigationSource.ShellItemChanged)
                    || (requestEvent == ShellNavigationSource.ShellSectionChanged)
                    || (requestEvent == ShellNavigationSource.ShellContentChanged)
                    )
                    && !IsUriEqualToTopOfStack(targetUri);
        }

        private bool IsBackNavRequest(ShellNavigationSource requestEvent, string previousUri, string targetUri)
        {
            bool requestFromBack = requestEvent == ShellNavigationSource.Pop;
            // A pushed page's location carries its parent's path. Going from "//main/home/details"
            // back to "//main/home" leaves "/details", which is also checked against the top
            // entry.
            string normalizedSource = previousUri?.Replace(targetUri ?? "", "") ?? "";
            bool uriIsOfSameType = IsUriEquivalentToTopOfStack(previousUri) || IsUriEquivalentToTopOfStack(normalizedSource);

            return requestFromBack && uriIsOfSameType;
        }

        private bool IsUriEquivalentToTopOfStack(string uriToCheck)
        {
            if (string.IsNullOrWhiteSpace(uriToCheck))
            {
                return false;
            }

            RoutingTableEntry entryToCheck = Routes.GetRoutingTableEntry(uriToCheck);

            return (entryToCheck != null) && RouteMatchesTopOfHistory(entryToCheck);
        }

        private bool IsUriEqualToTopOfStack(string uriToCheck)
        {
            if (string.IsNullOrWhiteSpace(uriToCheck))
            {
                return false;
            }

            // Equivalent means the same routing-table pattern as the top entry. Equal also needs
            // the same normalized route string.
            return IsUriEquivalentToTopOfStack(uriToCheck)
                   && (RouteHistory.First().NormalizedRoute == Routes.NormalizeRoute(uriToCheck));
        }

        private bool RouteMatchesTopOfHistory(RoutingTableEntry entryToCheck)
        {
            // The Count check keeps First() from throwing on an empty stack.
            return (RouteHistory.Count > 0) && (RouteHistory.First().RoutingTableEntry.StandardizedRoute == entryToCheck.StandardizedRoute);
        }

        private bool IsTopOfAppHistory(ShellHistory destination)
        {
            return (RouteHistory.Count > 0) && (RouteHistory.First().Equals(destination));
        }
    }
}
