/*
 * Runs the messaging tab of a signed-in phone against server settings that each test switches,
 * passing the messaging version (v3 or v2) and the exr flag to WebInterfaceTests.ServerSettings as
 * query-style strings. The serverSettings field keeps what ServerSettings returns for an empty
 * string, and Dispose passes it back after every test, since xUnit builds one instance per test.
 * Helpers read the screen text, or use phone.Run to reach Shell.Current on the phone, to check
 * fonts and form fields. Tests that change shared server data put it back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using PhoneHost;
using RalneNix.AppShell.ViewModels.Messaging;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Models.Messaging;
using Xamarin.Forms;
using XF.Material.Forms.UI.Dialogs;
using Xunit;

namespace RalneNix.Tests
{
    /// <summary>
    /// Secure messaging (issue 10) as jdoe, on the site's V3 or V2 messaging service and with or
    /// without its mobile EXR process: the stand-in's settings are switched per test and put back.
    /// </summary>
    public class MessagingTests : IDisposable
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Evaluated when the instance is built, before the test changes any settings.
        /// </summary>
        private readonly string serverSettings = WebInterfaceTests.ServerSettings("");

        public void Dispose() => WebInterfaceTests.ServerSettings(serverSettings);

        private static void Show(Phone phone, string text) => Assert.True(phone.WaitFor(text, Timeout), phone.Screen);

        /// <summary>
        /// Settings are applied before sign-in, so the session starts under them. The method ends
        /// once &lt;SORT&gt; is on screen, meaning the folder view is up.
        /// </summary>
        private static Phone Inbox(string settings, string user = "jdoe")
        {
            WebInterfaceTests.ServerSettings(settings);
            var phone = StartTests.SignedIn(user);
            phone.Execute("tap Messaging");
            Show(phone, "<SORT>");
            return phone;
        }

        /// <summary>
        /// Depth-first walk of the logical tree that yields each element before its children, so
        /// labels can be found at any nesting depth.
        /// </summary>
        private static IEnumerable<Element> Elements(Element e) => ((IElementController)e).LogicalChildren.SelectMany(Elements).Prepend(e);

        /// <summary>
        /// First throws when no label has exactly this text, which fails the test instead of
        /// returning false.
        /// </summary>
        private static bool Bold(Phone phone, string text) => phone.Run(() =>
            Elements(Shell.Current.CurrentPage).OfType<Label>().First(l => l.Text == text).FontAttributes == FontAttributes.Bold);

        /// <summary>
        /// Takes the Form from whichever send view model is the current page's binding context. Any
        /// other page gives null, and reading .Items then throws. First throws when no item has the
        /// tag.
        /// </summary>
        private static FormItem Field(Phone phone, string tag) => phone.Run(() => Shell.Current.CurrentPage.BindingContext switch
        {
            MessageSendViewModel send => send.Form,
            ReplySendViewModel reply => reply.Form,
            _ => null,
        }).Items.First(i => i.FieldTag == tag);

        /// <summary>
        /// "pick", "type" (and the rest) on the first control of a kind: the screen's number of it.
        /// </summary>
        private static void On(Phone phone, string verb, string kind, string value) =>
            phone.Execute($"{verb} {Regex.Match(phone.Screen, $@"\[(\d+)\] {kind}").Groups[1].Value} {value}");

        /// <summary>
        /// The closed status text differs between versions, so it is passed in with the version.
        /// </summary>
        [Theory, InlineData("v3", "ClosedOnTime"), InlineData("v2", "Closed")]
        public void InboxAndSentListTheThreadsWithUnreadInBold(string version, string closed)
        {
            using var phone = Inbox("messaging=" + version);

            // Row dates use the current year, so the expected text is built from
            // DateTime.Now.Year.
            Show(phone, $"row: Re: Your claim was processed | 3/2/{DateTime.Now.Year} | {closed}");
            Assert.Contains($"row: Re: Replacement ID card request | 2/20/{DateTime.Now.Year} | Open", phone.Screen);
            Assert.True(Bold(phone, "Re: Your claim was processed"));
            // A thread that has already been read is listed in regular weight.
            Assert.False(Bold(phone, "Re: Welcome to Elvinia Health Plan"));

            phone.Execute("tap Sent");
            Show(phone, "row: Re: Question about my deductible");
        }

        [Fact]
        public void AFolderWithoutThreadsShowsTheEmptyText()
        {
            // Empty settings and the user jane, whose inbox the test expects to be empty.
            using var phone = Inbox("", "jane");
            Show(phone, "No messages yet! / Tap on the + icon");
        }

        /// <summary>
        /// The Sent folder's sort choices depend on the version: v2 adds Status, and the Inbox's
        /// Read choice is absent in both.
        /// </summary>
        [Theory, InlineData("v3", "{0 Newest first | 1 Oldest first}"), InlineData("v2", "{0 Newest first | 1 Oldest first | 2 Status}")]
        public void SortReloadsTheFolderInTheChosenOrder(string version, string sentChoices)
        {
            using var phone = Inbox("messaging=" + version);
            phone.Execute("tap SORT");
            Show(phone, "picker: Newest first   {0 Newest first | 1 Oldest first | 2 Read | 3 Status}");
            On(phone, "pick", "picker", "Oldest first");
            phone.Execute("tap APPLY");

            Show(phone, "Re: Welcome to Elvinia Health Plan");
            var screen = phone.Screen;
            // Positions in the screen dump stand for list order, so a smaller index means the row
            // is listed first.
            Assert.True(screen.IndexOf("Welcome to Elvinia") < screen.IndexOf("Your claim was processed"), screen);

            phone.Execute("tap Sent");
            Show(phone, "Re: Question about my deductible");
            phone.Execute("tap SORT");
            Show(phone, "picker: Newest first   " + sentChoices);
        }

        [Theory, InlineData("v3"), InlineData("v2")]
        public void MarkReadAndUnreadChangeTheRowsAndTheTabCount(string version)
        {
            using var phone = Inbox("messaging=" + version);
            // The tab title carries the count. It drops to plain Messaging* when no thread is
            // unread and comes back as (1) after Mark Unread.
            Show(phone, "Messaging (1)*");

            phone.Execute("tap Mark Read");
            phone.Execute("tap Re: Your claim was processed");
            phone.Execute("tap Mark Read");
            Show(phone, "Messaging*");
            Assert.False(Bold(phone, "Re: Your claim was processed"));

            phone.Execute("tap Mark Unread");
            phone.Execute("tap Re: Your claim was processed");
            phone.Execute("tap Mark Unread");
            Show(phone, "Messaging (1)*");
            Assert.True(Bold(phone, "Re: Your claim was processed"));
        }

        [Theory, InlineData("v3"), InlineData("v2")]
        public void OpeningAThreadShowsItNewestFirstAndMarksItRead(string version)
        {
            using var phone = Inbox("messaging=" + version);
            // The try/finally resets thread 5001's state even when an assertion fails.
            try
            {
                phone.Execute("tap Re: Your claim was processed");
                Show(phone, "Message: Your claim C" + DateTime.Now.Year);
                // Opening the unread thread is enough to clear the tab's count.
                Show(phone, "Messaging*");

                phone.Execute("back");
                phone.Execute("tap Re: Replacement ID card request");
                Show(phone, "My card was damaged");
                var screen = phone.Screen;
                // Newest first: the Enrollment reply must come before the member's own message.
                Assert.True(screen.IndexOf("- Enrollment") < screen.IndexOf("- John Doe"), screen);
            }
            finally
            {
                // Thread 5001 back to unread with its notification not seen, for the other tests.
                using var client = new HttpClient { BaseAddress = new Uri("https://secure.portal.example/API/MessagingV1/JSON/") };
                // The API calls reuse the phone's signed-in session, read on the phone, as the
                // X-PS-Session header.
                client.DefaultRequestHeaders.Add("X-PS-Session", phone.Run(() => HxContext.Current.ApiManagerConnectionInfo.LoginResult.SessionID).ToString());
                // The calls block on .Result, and EnsureSuccessStatusCode throws on a non-success
                // status, so a reset that does not go through fails the test.
                client.PostAsync("SetMessagesReadUnread", new StringContent("{\"MessageIdList\":[\"7d000000-5001-4000-8000-000000000000\"],\"IsRead\":false}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
                // The notification's viewed flag is set back to false through the route's path
                // segments, with no request body.
                client.PostAsync("Thread/5001/Transaction/7e000000-5001-4000-8000-000000000001/notification/7f000000-5001-4000-8000-000000000001/viewed/false", null).Result.EnsureSuccessStatusCode();
            }
        }

        [Fact]
        public void V3CreateMessageSendsItsTextAndTheThreadShowsIt()
        {
            // The detail page offers no V3 reply; the manager's call is what it would send.
            using var phone = Inbox("messaging=v3");
            // Finds the ServiceID of the MessagingV3 entry among the session's mobile services.
            // First throws if v3 is not among them.
            var serviceId = phone.Run(() => HxContext.Current.MobileServices.First(s => s.ServiceType == MobileServiceType.MessagingV3).Service.ServiceID);
            // The call is made from the test thread, blocks on .Result, and must return true.
            Assert.True(HxContext.Current.ApiManager.Messaging.CreateMessage(serviceId, 5004, "Does it reset in January?").Result);
            phone.Execute("tap Sent");
            phone.Execute("tap Re: Question about my deductible");
            Show(phone, "Does it reset in January?");
        }

        [Fact]
        public void FormReplyChecksRequiredFieldsAndShowsInTheThread()
        {
            using var phone = Inbox("messaging=v2");
            phone.Execute("tap Re: Prior authorization for knee MRI");
            Show(phone, "<Reply>");
            phone.Execute("tap Reply");
            Show(phone, "Write your reply below.");

            phone.Execute("tap Submit");
            // Submitting with the required Question field empty marks it invalid, and the form
            // stays up.
            Assert.False(Field(phone, "Question").IsValid);
            Assert.Contains("Write your reply below.", phone.Screen);

            On(phone, "type", "editor", "Dr. Adams ordered it.");
            phone.Execute("tap Submit");
            Show(phone, "Reply: Dr. Adams ordered it.");
            // The Reply button is no longer on screen after the reply is sent.
            Assert.DoesNotContain("<Reply>", phone.Screen);
        }

        [Fact]
        public void NewMessageOnTheMobileProcessFormStartsAThread()
        {
            // Captures the snackbar text through the static MaterialDialog.SnackbarShown event.
            // The handler is removed in finally because the event outlives the test.
            string snackbar = null;
            EventHandler<SnackbarEventArgs> shown = (sender, e) => snackbar = e.Message;
            MaterialDialog.SnackbarShown += shown;
            try
            {
                using var phone = Inbox("messaging=v3&exr=on");
                Show(phone, "<add>");
                phone.Execute("tap add");
                Show(phone, "<Submit>");
                // Each control kind the process form has to render, as the screen dump writes it.
                foreach (var field in new[] { "Send us a question", "picker (Please Select)", "entry:", "editor:", "radio: (o) Reply by secure message", "checkbox: [ ]", "link: Frequently asked questions" })
                {
                    Assert.Contains(field, phone.Screen);
                }

                phone.Execute("tap Submit");
                Assert.False(Field(phone, "Subject").IsValid);
                // No snackbar is raised when validation fails.
                Assert.Null(snackbar);

                On(phone, "pick", "picker", "Claims");
                On(phone, "type", "entry", "Lab bill");
                On(phone, "type", "editor", "Why was my lab bill denied?");
                phone.Execute("tap Submit");
                // Waits for the form to close, since there is no new text to pass to WaitFor.
                // SpinUntil returns false after the timeout, which fails the assertion.
                Assert.True(SpinWait.SpinUntil(() => !phone.Screen.Contains("<Submit>"), Timeout), phone.Screen);
                Assert.EndsWith("response to your inquiry.", snackbar);

                phone.Execute("tap Messaging");
                Show(phone, "<SORT>");
                phone.Execute("tap Sent");
                Show(phone, "row: Re: Lab bill");
            }
            finally
            {
                MaterialDialog.SnackbarShown -= shown;
            }
        }

        [Fact]
        public void WithoutAMobileProcessTheProcessListLeadsToItsForm()
        {
            // exr=off with no messaging setting, so add lists the processes instead of opening a
            // form.
            using var phone = Inbox("exr=off");
            Show(phone, "<add>");
            phone.Execute("tap add");
            Show(phone, "row: Request a new ID card");
            Assert.Contains("row: Ask a question", phone.Screen);

            phone.Execute("tap Request a new ID card");
            Show(phone, "Ask for a new ID card");
            Assert.Contains("entry: Replacement ID card", phone.Screen);
        }
    }
}
