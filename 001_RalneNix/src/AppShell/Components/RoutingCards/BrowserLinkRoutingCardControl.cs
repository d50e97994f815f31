/*
 * Opens a card's link when the card is tapped, replacing the base class's route navigation. A tel:
 * link goes to the phone dialer. Any other link opens in the system's preferred browser, and when
 * the card is marked as authenticated a login token is first added to its query. Failures,
 * including those from the awaited calls, are reported to crash tracking instead of escaping the
 * async void handler.
 */
using System;
using RalneNix.AppShell.Components.RoutingCards;
using RalneNix.Core;
using RalneNix.Models.RoutingCards;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using Xamarin.Essentials;

namespace RalneNix.AppShell.Components.RoutingCards
{
    public class BrowserLinkRoutingCardControl : RoutingCardControl
    {
        protected override async void OnGridTapped()
        {
            try
            {
                BrowserLinkRoutingCard browserLinkRoutingCard = BindingContext as BrowserLinkRoutingCard;

                // Nothing happens when the bound object is not a browser-link card or has no URL,
                // and these exits come before the tap is tracked.
                if (browserLinkRoutingCard == null) return;

                if (browserLinkRoutingCard.BrowserUrl == null) return;

                // Track
                Analytics.TrackEvent("Home.Card.Tapped", new Dictionary<string, string> { { "Type", BindingContext.GetType().Name }, { "Title", Title } });

                // Get proper URL
                UriBuilder uriBuilder = new UriBuilder(browserLinkRoutingCard.BrowserUrl);
                string source = uriBuilder.Uri.ToString();
                // The pattern is not anchored and needs a digit right after tel:, so "tel:5551234"
                // yields "5551234" as group 1, while a number starting with + does not match and
                // goes to the browser.
                Match phoneLinkMatch = Regex.Match(source, "tel:(\\d+.*)", RegexOptions.IgnoreCase);

                if (phoneLinkMatch.Success)
                {
                    HandlePhoneLink(phoneLinkMatch.Groups[1].Value);
                    return;
                }

                if (browserLinkRoutingCard.Authenticated)
                {
                    Models.LoginToken loginToken =
                        await
                            HxContext.Current.ApiManager.Authentication.CreateLoginTokenAsync(
                                HxContext.Current.PublicServices.Login.ServiceId);

                    if (!string.IsNullOrWhiteSpace(loginToken?.Token))
                    {
                        // The current query is parsed so that the token sits alongside the
                        // existing parameters, and ToString writes them all back URL-encoded.
                        var query = HttpUtility.ParseQueryString(uriBuilder.Query);
                        query.Add("ltoken", loginToken.Token);
                        uriBuilder.Query = query.ToString();
                    }


                    // Rebuilt even when no token came back, in which case the URL keeps its
                    // earlier query.
                    source = uriBuilder.Uri.ToString();
                }

                // Launch url
                await Browser.OpenAsync(new Uri(source), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private static void HandlePhoneLink(string number)
        {
            try
            {
                PhoneDialer.Open(number);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
