/*
 * Lets a page swap its content for an error view and restore it, and offers static helpers that
 * run work behind a shared loading popup. The popup is reference-counted under a lock, so
 * overlapping loaders show one popup, which is removed only when the last loader finishes. Every
 * ShowLoader variant funnels into the generic async one. That method hides an optional element,
 * turns any exception into Success = false, and then restores the element.
 */
using System;
using System.Threading.Tasks;
using RalneNix.Core;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.Pages
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ErrorHandlingPage : ContentPage
	{
		/// <summary>
		/// True while the LoadingPopup is on the popup stack. It is shared by every page.
		/// </summary>
		private static bool IsLoadingPageShowing = false;

		/// <summary>
		/// Counts loaders still running. With two overlapping loaders it reaches 2, and the popup
		/// is popped only when the second one ends.
		/// </summary>
		private static int loaderCount = 0;

		private static readonly object _locker = new object();

		bool isErrorPageShowing;
		Xamarin.Forms.View backupContent;

		public ErrorHandlingPage ()
		{
			InitializeComponent ();
		}

		public virtual void ShowError()
		{
			// Acts on whatever page is current, not on this instance. If that page is not an
			// ErrorHandlingPage, nothing happens.
			var currentPage = NavigationController.Current.GetCurrentPage() as ErrorHandlingPage;
			currentPage?.ShowErrorCurrentPage();
		}

		private void ShowErrorCurrentPage()
		{
			// Without this guard, a second call would overwrite backupContent with the error view
			// and lose the original content.
			if(isErrorPageShowing)
			{
				return;
			}

			isErrorPageShowing = true;

			backupContent = this.Content;

			this.Content = ErrorPageContent;
		}

		public void HideError()
		{
			if(!isErrorPageShowing)
			{
				return;
			}

			isErrorPageShowing = false;

			this.Content = backupContent;
		}

		public virtual void ErrorTryAgain_Clicked(object sender, EventArgs e)
		{
			HideError ();
		}

		/// <summary>
		/// Default handler for generic HTTP errors. This will show an error page.
		/// </summary>
		/// <param name="e">E.</param>
		public void DefaultHttpErrorHandler(System.Net.Http.HttpRequestException e)
		{
			// Marshals to the main thread so Content can be changed there.
			Device.BeginInvokeOnMainThread(() => {
				ShowError();
			});
		}

		private static void DisplayLoadingOverlay(bool show)
		{
			lock (_locker) {
				if(show)
				{
					if (!IsLoadingPageShowing) {
						PopupNavigation.Instance.PushAsync (new LoadingPopup (),true);
						IsLoadingPageShowing = true;
					}

					loaderCount++;
				}
				else
				{
					// For example, when loaderCount is 1, the popup is popped and the count then
					// drops to 0.
					if (IsLoadingPageShowing && loaderCount <= 1) {
						PopupNavigation.Instance.PopAsync (true);
						IsLoadingPageShowing = false;
					}

					loaderCount--;
				}
			}
		}

		public static LoaderResult<T> ShowLoader<T>(Func<T> loader, VisualElement elementToHide = null)
		{
			// Waits synchronously on the async overload's result.
			return ShowLoaderAsync<T> (async () => 
			{
				return loader();
			},elementToHide).Result;
		}

		public static async Task<bool> ShowLoaderAsync(Func<Task> loader, VisualElement elementToHide = null)
		{
			var result = await ShowLoaderAsync<bool> (async () => 
			{
				await loader();
				return true;
			},elementToHide);

			return result.Success;
		}

		public static async Task<LoaderResult<T>> ShowLoaderAsync<T>(Func<Task<T>> loader, VisualElement elementToHide = null)
		{
			LoaderResult<T> result = new LoaderResult<T> { Success = true };

			if (elementToHide != null)
				elementToHide.IsVisible = false;

			DisplayLoadingOverlay (show: true);

			try
			{
				result.Value = await loader ();
			}
			catch
			{

				// The exception is swallowed, and Value stays default(T).
				result.Success = false;
			}

			// Reached after success or failure, because the catch does not rethrow.
			DisplayLoadingOverlay (show: false);

			if (elementToHide != null)
				elementToHide.IsVisible = true;

			return result;
		}
	}

	public class LoaderResult<T>
	{
		public T Value { get; set; }

		public bool Success { get; set; }
	}
}
