// Part of the stand-in for the Rg.Plugins.Popup package: PopupNavigation keeps the stack of open
// popups. Changes happen on the main thread; each push and pop gives the popup its Appearing or
// Disappearing and raises Pushed or Popped, so that a host can draw the top popup over the page.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page, bool isAnimated)
        {
            Page = page;
            IsAnimated = isAnimated;
        }

        public PopupPage Page { get; }

        public bool IsAnimated { get; }
    }

    public sealed class PopupNavigation
    {
        private readonly List<PopupPage> _stack = new List<PopupPage>();

        private PopupNavigation()
        {
        }

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>The open popups, bottom first; the last one is on top.</summary>
        public IReadOnlyList<PopupPage> PopupStack => _stack.AsReadOnly();

        public event EventHandler<PopupNavigationEventArgs> Pushed;

        public event EventHandler<PopupNavigationEventArgs> Popped;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            return OnMainThread(() =>
            {
                if (_stack.Contains(page))
                {
                    throw new InvalidOperationException("This popup is already open.");
                }

                _stack.Add(page);
                page.Parent = Application.Current;
                page.SendAppearing();
                Pushed?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            });
        }

        public Task PopAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                if (_stack.Count == 0)
                {
                    throw new InvalidOperationException("No popup is open.");
                }

                Remove(_stack[_stack.Count - 1], animate);
            });
        }

        internal void Remove(PopupPage page, bool animate)
        {
            _stack.Remove(page);
            page.SendDisappearing();
            page.Parent = null;
            Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
        }

        private static Task OnMainThread(Action action)
        {
            bool invokeRequired;
            try
            {
                invokeRequired = Device.IsInvokeRequired;
            }
            catch (InvalidOperationException)
            {
                // No platform is set up (no host): there is only one thread to run on.
                invokeRequired = false;
            }

            if (invokeRequired)
            {
                return Device.InvokeOnMainThreadAsync(action);
            }

            try
            {
                action();
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }
}
