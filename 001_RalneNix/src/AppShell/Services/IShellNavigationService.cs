using System;
using System.Linq;
using System.Threading.Tasks;
using RalneNix.AppShell.Navigation;
using Xamarin.Forms;

namespace RalneNix.AppShell.Services
{
    /// <summary>
    /// Single-method hook. Implementers decide what happens once there is no navigation entry left
    /// to act on.
    /// </summary>
    public interface IEmptyStackNavigationHandler
    {
        /// <summary>
        /// Takes no arguments and returns nothing, so the implementer must read any state it needs
        /// for itself.
        /// </summary>
        void HandleEmptyStack();
    }
    
    /// <summary>
    /// This is a navigation service that adapts Shell navigation semantics to behave more
    /// like the legacy NavigationPage semantics.  Key functionality supported includes:
    ///     1) Back navigation that is aware of the application's nested nav tree
    ///     2) Clearing the entire history stack, including all (sub)tabs and pages
    ///     3) Arbitrary addition of items to the history stack, regardless of page nesting level
    /// 
    /// NOTE:  This service is built on top of ShellHistory.  Functionality
    /// is intentionally tight-coupled to the PS-specific Uri format in use at the time it was
    /// built.  If the implementation of Uri format to Shell object generation changes in the
    /// future, it's likely that this class will need to be modified in some way.  This should
    /// be kept in mind if refactoring is planned.
    /// 
    /// </summary>
    public interface IShellNavigationService
    {
        /// <summary>
        /// Navigates to the specified page with Shell legacy history adaptation enabled.
        /// </summary>
        /// <param name="uri">Uri of the page to navigate to.</param>
        /// <param name="args">(Optional) arguments to be passed into the target view model.</param>
        /// <returns>Async task.</returns>
        Task GoToPageAsync(string uri, params object[] args);

        /// <summary>
        /// Implements true back navigation on the current (Sub)Tab.
        /// </summary>
        /// <returns>Async task</returns>
        Task GoBackOrHome();

        /// <summary>
        /// Adds a page onto the backstack history.
        /// </summary>
        /// <param name="uriToAdd">Uri of the page to add.</param>
        /// <param name="args">Parameters that may be attached to this object.</param>
        /// <returns>A reference to the ShellHistory that was updated from the operation.</returns>
        /// <remarks>This object is added regardless of Tab focus or path.  This means that the
        /// added object may not appear in the current underlying Shell Tab hierarchy at the
        /// time of the next back navigation operation if it is added somewhere at lower nesting
        /// levels.  It's also possible that this will cause a latent path issue if this object
        /// is added to a tab in the hierarchy that has Tabs that do not have an explicitly 
        /// defined Route.  If this happens, Back Navigation will catch the exception, log it,
        /// and go to the Home screen as a fallback until this is resolved in the future.</remarks>
        Task<ShellHistory> TryAddToHistory(string uriToAdd, params object[] args);

        /// <summary>
        /// Remove the last added item from the history backstack and returns it.
        /// </summary>
        /// <returns>The removed item.</returns>
        ShellHistory PopFromHistory();

        /// <summary>
        /// Resets the navigation history, which allow back navigation only within the current
        /// Tab.  Back navigation to external hierarchies or other Tabs will be invalid until
        /// TryAddToHistory has been explicitly invoked.
        /// </summary>
        /// <returns>Async task.</returns>
        Task Reset();

        /// <summary>
        /// Ensures that the history is in a coherent state after the Shell has finished
        /// some navigation operation.  This should always handle the case where the 
        /// Shell forcibly navigates and we lose track of the intended history; in this
        /// case, history should be completely cleared.  This should be invoked from 
        /// the Shell-widget level to ensure capture of all navigation events cleanly.
        /// </summary>
        /// <param name="args">Event args typically sent from a navigated event 
        /// handler.</param>
        /// <returns>Async task.</returns>
        Task HandleShellNavigatedEvent(ShellNavigatedEventArgs args);

        /// <summary>
        /// Clears loading and modal overlays from the screen, as well as items like
        /// conditional alert popups.  This supports a configuration which uses an
        /// "Explore" modal that becomes an add-on overlay and a loading overlay that
        /// must be cancelled.
        /// </summary>
        /// <returns>Async task.</returns>
        Task ClearShellOverlays();
    }
}
