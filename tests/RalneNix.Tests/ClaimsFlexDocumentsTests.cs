using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using PhoneHost;
using RalneNix.Properties;
using Xunit;

namespace RalneNix.Tests
{
    /// <summary>
    /// The coverage screens of jdoe's family against the server stand-in: claims (list, paging,
    /// filter, detail, lines, EOB), flex accounts and plan documents.
    /// </summary>
    public class ClaimsFlexDocumentsTests
    {
        /// <summary>
        /// One limit shared by every wait in these tests, both Show and the polling loop in Opened.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Expected claim numbers are built as C, the year, month and day, a dash and a sequence,
        /// e.g. C{Year}0311-001, so they follow the current year rather than fixed dates.
        /// </summary>
        private static readonly int Year = DateTime.Today.Year;

        /// <summary>
        /// WaitFor gives false once the timeout passes, and the screen text becomes the assertion
        /// message.
        /// </summary>
        private static void Show(Phone phone, string text) => Assert.True(phone.WaitFor(text, Timeout), phone.Screen);

        /// <summary>
        /// jdoe signed in, then the home card of the given title tapped.
        /// </summary>
        private static Phone OpenCard(string card, string shows)
        {
            var phone = StartTests.SignedIn();
            phone.Execute("tap " + card);
            // Waiting for the card's expected text before returning means the first command of a
            // test never reaches a page that is still loading.
            Show(phone, shows);
            return phone;
        }

        /// <summary>
        /// What the launcher stand-in printed (the file it opened) while the action ran.
        /// </summary>
        private static string Opened(Action action)
        {
            // Console.Out is process-wide, so the original writer is kept and put back in finally
            // even when the action throws.
            var console = Console.Out;
            var printed = new StringWriter();
            // The synchronized wrapper serialises writes to the StringWriter when they come from
            // threads other than the test's.
            Console.SetOut(TextWriter.Synchronized(printed));
            try
            {
                action();
                // Polls every 100 ms until a launcher line appears or the timeout passes; running
                // out of time does not throw here, the Assert below reports the captured text
                // instead.
                for (var end = DateTime.UtcNow + Timeout; !printed.ToString().Contains("[launcher]") && DateTime.UtcNow < end;)
                {
                    Thread.Sleep(100);
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            // The greedy group spans everything up to the byte count, so "[launcher] open file
            // /d/Copay Schedule.xlsx (512 bytes)" gives "/d/Copay Schedule.xlsx", with spaces in
            // the path kept whole.
            var match = Regex.Match(printed.ToString(), @"\[launcher\] open file (.+) \(\d+ bytes\)");
            Assert.True(match.Success, printed.ToString());
            return match.Groups[1].Value;
        }

        [Fact]
        public void ClaimsListShowsTheMembersClaimsNewestFirstAndLoadsMoreAtTheEnd()
        {
            using var phone = OpenCard("Claims", $"C{Year}0311-001");
            var screen = phone.Screen;
            // Newest first: this year's claim must come before one from last November.
            Assert.True(screen.IndexOf($"C{Year}0311-001") < screen.IndexOf($"C{Year - 1}1104-004"), screen);
            // Each claim row shows as "row: " in the dump, so the first page holds 30 rows.
            Assert.Equal(30, Regex.Matches(screen, "row: ").Count);

            // Scrolling to the end loads the next page, which here adds two rows, for 32 in all.
            phone.Execute("scroll");
            Show(phone, $"C{Year - 1}0109-206");
            Assert.Equal(32, Regex.Matches(phone.Screen, "row: ").Count);

            // After the pick the list must include C{Year}0211-301 and no row may name John Doe.
            phone.Execute("pick Member 1");
            Show(phone, $"C{Year}0211-301");
            Assert.DoesNotContain("John Doe", phone.Screen);
        }

        [Fact]
        public void DeniedClaimsShowTheNotAuthorizedMessage()
        {
            using var phone = OpenCard("Claims", $"C{Year}0311-001");
            // The server refuses this member's claims, so the message replaces the list and no
            // rows remain.
            phone.Execute("pick Member 2");

            Show(phone, HxResources.MdsNotAuthorizedMsg);
            Assert.DoesNotContain("row: ", phone.Screen);
        }

        [Fact]
        public void ClaimsFilterAppliesTheDateRangeAndResetRestoresTheDefault()
        {
            using var phone = OpenCard("Claims", $"C{Year}0311-001");
            phone.Execute("tap FILTER");
            Show(phone, "date: ");
            // Both date fields share the label, so they are addressed by their element numbers
            // from "[n] date: ", the first taken as the start of the range and the second as its
            // end.
            var dates = Regex.Matches(phone.Screen, @"\[(\d+)\] date: ").Select(m => m.Groups[1].Value).ToList();
            phone.Execute($"type {dates[0]} 01/01/2022");
            phone.Execute($"type {dates[1]} 12/31/2023");
            phone.Execute("tap APPLY");

            // The range keeps only 2022 and 2023 claims, so this year's claim must be gone.
            Show(phone, "C20230909-006");
            Assert.Contains("C20220314-007", phone.Screen);
            Assert.DoesNotContain($"C{Year}0311-001", phone.Screen);
            // While a filter is applied the FILTER button's text differs, and after RESET it is
            // plain "<FILTER>" again.
            Assert.Contains("<FILTER [1]>", phone.Screen);

            phone.Execute("tap FILTER");
            phone.Execute("tap RESET");
            Show(phone, $"C{Year}0311-001");
            Assert.DoesNotContain("C20220314-007", phone.Screen);
            Assert.Contains("<FILTER>", phone.Screen);
        }

        [Fact]
        public void ClaimDetailShowsTheClaimOpensItsEobLinesAndTheMembersBalances()
        {
            using var phone = OpenCard("Claims", $"C{Year}0311-001");
            phone.Execute("pick Member 1");
            Show(phone, $"C{Year}0211-301");
            phone.Execute($"tap C{Year}0211-301");
            // "Payor Paid" is a label of the claim detail page, so it marks that the page has
            // loaded.
            Show(phone, "Payor Paid");
            Assert.Contains("Patient: Jane Doe", phone.Screen);
            Assert.Contains("Harbor Urgent Care", phone.Screen);
            Assert.Contains($"02/11/{Year}", phone.Screen);
            Assert.Contains("134.00", phone.Screen);
            Assert.Contains("75.04", phone.Screen);

            // The EOB is opened through the launcher as a file named after the claim number, and
            // its content must start with the PDF signature.
            var eob = Opened(() => phone.Execute("tap Explanation of Benefits"));
            Assert.EndsWith($"C{Year}0211-301.pdf", eob);
            Assert.StartsWith("%PDF", File.ReadAllText(eob));

            // The claim's deductible button opens the balances with the claim's patient already
            // chosen in the member selector.
            phone.Execute("tap Deductible and Coinsurance");
            Show(phone, "Deductible - Individual");
            Assert.Contains("(Member Selector): Jane M Doe", phone.Screen);

            // Back to the claim through the Claims tab (Shell's back history is being mended elsewhere).
            phone.Execute("tap Claims");
            Show(phone, $"C{Year}0211-301");
            phone.Execute($"tap C{Year}0211-301");
            // The claim is opened again before its lines can be viewed, since the claim lines are
            // reached from the detail page.
            phone.Execute("tap View Claim Lines");
            Show(phone, "Therapeutic exercise (97110)");
            Assert.Contains("PR2 - Coinsurance amount.", phone.Screen);
        }

        [Fact]
        public void PendingClaimOffersNoExplanationOfBenefits()
        {
            // The server has no original view of a claim still being processed (404).
            using var phone = OpenCard("Claims", $"C{Year}0120-003");
            phone.Execute($"tap C{Year}0120-003");
            Show(phone, "Payor Paid");
            // Waiting for the loading popup to go makes sure the missing EOB link is the server's
            // answer and not a request still running.
            Assert.True(SpinWait.SpinUntil(() => !phone.Screen.Contains("LoadingPopup"), Timeout), phone.Screen);

            Assert.Contains("Pending", phone.Screen);
            Assert.Contains("<View Claim Lines>", phone.Screen);
            Assert.DoesNotContain("Explanation of Benefits", phone.Screen);
        }

        [Fact]
        public void FlexAccountShowsItsMemberIdAndTransactionsWithChecks()
        {
            using var phone = OpenCard("Flex Accounts", "Dependent Care FSA");
            phone.Execute("tap Health Care FSA");

            // The Flex service's MEMBER_IDENTIFIER is AltMemberID.
            Show(phone, "W123450301");
            phone.Execute("tap Transactions");
            Show(phone, "FX-10007");
            // Each transaction row shows the check number, "PAID TO:" and the payee.
            Assert.Contains("400097 | PAID TO: | Springfield Imaging Center", phone.Screen);
            Assert.Contains("400118 | PAID TO: | John Doe", phone.Screen);
        }

        [Fact]
        public void PlanDocumentOpensWithTheExtensionOfItsMimeType()
        {
            using var phone = OpenCard("Plan Documents", "Copay Schedule");
            // Each document row starts with a glyph of its own and two spaces before the title.
            Assert.Contains("\ue801  Copay Schedule", phone.Screen);
            Assert.Contains("\ue802  Summary of Benefits and Coverage", phone.Screen);

            // The file's extension comes from the document's MIME type; xlsx files are zip
            // archives, hence the "PK" signature checked below.
            var file = Opened(() => phone.Execute("tap Copay Schedule"));
            Assert.Equal("Copay Schedule.xlsx", Path.GetFileName(file));
            Assert.StartsWith("PK", File.ReadAllText(file));

            // Another member has a different document list, including Network Map.
            phone.Execute("pick Member 1");
            Show(phone, "Network Map");
        }
    }
}
