/*
 * Drives a signed-in phone through the Shell by text commands and checks the screen after each
 * step. Each step pairs phone.Execute with Assert.True(phone.WaitFor(...)), so the next tap runs
 * only once the expected text has appeared, and the screen dump is the failure message.
 * ClaimLeftForHome builds the starting state for the last two tests: a claim opened under the
 * Claims tab and then left by switching to Home. Those tests can then check what back and re-shown
 * tabs do with that claim page.
 */
using System;
using System.IO;
using PhoneHost;
using Xunit;

namespace RalneNix.Tests
{
    /// <summary>
    /// The Shell after sign-in: the home cards, the tabs the TabManager makes, and back through
    /// ShellNavigationService's history.
    /// </summary>
    public class HomeAndTabsTests
    {
        /// <summary>
        /// Upper bound for each WaitFor, so a step whose text never appears fails the test instead
        /// of hanging the run.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// The claim number follows the current year: in a 2025 run it reads C20250120-003. The
        /// sample claims must carry the same number, or the taps on it find nothing.
        /// </summary>
        private static readonly string Claim = $"C{DateTime.Today.Year}0120-003";

        /// <summary>Opens a claim from the Claims card, then the Home tab.</summary>
        private static Phone ClaimLeftForHome()
        {
            // The returned phone is disposed by the calling test's using declaration, not here.
            var phone = StartTests.SignedIn();
            phone.Execute("tap Claims");
            Assert.True(phone.WaitFor(Claim, Timeout), phone.Screen);
            phone.Execute("tap " + Claim);
            // Waits for a detail label rather than the claim number, which was already on screen
            // in the list.
            Assert.True(phone.WaitFor("Payor Paid", Timeout), phone.Screen);
            phone.Execute("tap Home");
            Assert.True(phone.WaitFor("Home*", Timeout), phone.Screen);
            return phone;
        }

        [Fact]
        public void CardsOpenTheirRoutesAndAnAuthenticatedLinkCarriesALoginToken()
        {
            using var phone = StartTests.SignedIn();

            // The browser stand-in prints what it opens.
            var printed = StartTests.Printed(() => phone.Execute("tap Wellness Portal"));
            // The token must be one or more uppercase hex digits, so a link with a missing or
            // empty ltoken fails the match.
            Assert.Matches(@"\[browser\] open https://secure\.portal\.example/Wellness\?ltoken=[0-9A-F]+", printed);

            phone.Execute("tap Deductible");
            Assert.True(phone.WaitFor("Out of Pocket - Individual", Timeout), phone.Screen);
            // The card switches tabs, so the Balances tab title must be on screen as well as the
            // page's text.
            Assert.Contains("Balances*", phone.Screen);

            phone.Execute("tap Home");
            Assert.True(phone.WaitFor("Home*", Timeout), phone.Screen);
            phone.Execute("tap Request a Replacement Card");
            Assert.True(phone.WaitFor("Ask for a new ID card", Timeout), phone.Screen);
        }

        [Fact]
        public void BackGoesThroughTheHistoryAcrossTabsThenToThePhonesHomeScreen()
        {
            using var phone = StartTests.SignedIn();
            // Checked first, so the test knows it starts on the signed-in shell with its Messaging
            // tab count.
            Assert.Contains("Messaging (1)", phone.Screen);

            phone.Execute("tap Claims");
            Assert.True(phone.WaitFor("Claim Number", Timeout), phone.Screen);
            phone.Execute("tap Find Care");
            Assert.True(phone.WaitFor("Providers*", Timeout), phone.Screen);

            // Each back pops one history entry across tabs: Providers goes back to Claims, then
            // Claims to Home.
            phone.Execute("back");
            Assert.True(phone.WaitFor("Claims*", Timeout), phone.Screen);
            phone.Execute("back");
            Assert.True(phone.WaitFor("Home*", Timeout), phone.Screen);

            // The history is empty now: the phone stand-in's IEmptyStackNavigationHandler says so.
            var said = new StringWriter();
            // Output is captured only after the tab history is spent, so the text comes from the
            // empty-history back alone.
            phone.Output = said.WriteLine;
            phone.Execute("back");
            // The result is not asserted: the screen stays on Home, and the check is the printed
            // line.
            phone.WaitFor("Home*", Timeout);
            Assert.Contains("home screen opened", said.ToString());
        }

        [Fact]
        public void ATabShownAgainKeepsThePageItWasLeftOnForTheWayBack()
        {
            using var phone = ClaimLeftForHome();
            // Coverage is tapped while the Claims tab still holds the claim page, and the back
            // below must restore that page.
            phone.Execute("tap Coverage");
            Assert.True(phone.WaitFor("View Claim Lines", Timeout), phone.Screen);
            phone.Execute("tap View Claim Lines");
            Assert.True(phone.WaitFor("Annual wellness exam", Timeout), phone.Screen);

            // The claim's page comes back with its claim, not as an empty page that can't load.
            phone.Execute("back");
            Assert.True(phone.WaitFor("Payor Paid", Timeout), phone.Screen);
            // The restored page must show its own claim number, not only the detail labels.
            Assert.Contains(Claim, phone.Screen);
        }

        [Fact]
        public void ACardIntoATabShowsTheTabsOwnPageAndBackStillReachesTheClaim()
        {
            using var phone = ClaimLeftForHome();
            phone.Execute("tap Plan Documents");
            Assert.True(phone.WaitFor("Member Handbook", Timeout), phone.Screen);
            // The claim page left on the Claims tab must not show through on the tab the card
            // opened.
            Assert.DoesNotContain("Payor Paid", phone.Screen);

            // The first back leaves the card's page for Home. The second goes further back, to the
            // claim page in the Claims tab's history.
            phone.Execute("back");
            Assert.True(phone.WaitFor("Home*", Timeout), phone.Screen);
            phone.Execute("back");
            Assert.True(phone.WaitFor("Payor Paid", Timeout), phone.Screen);
            Assert.Contains(Claim, phone.Screen);
        }
    }
}
