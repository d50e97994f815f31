using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhoneHost;
using RalneNix.Models;
using Xamarin.Forms;
using XF.Material.Forms.UI.Dialogs;
using Xunit;

namespace RalneNix.Tests
{
    /// <summary>
    /// The Coverage screens against the server stand-in: ID cards (server- and client-rendered,
    /// save, e-mail, the offline card of the login page), benefits, balances and gaps in care.
    /// </summary>
    public class CoverageTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// The balances year picker lists this year and last, so the expected text is built from
        /// the clock.
        /// </summary>
        private static readonly int Year = DateTime.Now.Year;

        private static void Show(Phone phone, string text) => Assert.True(phone.WaitFor(text, Timeout), phone.Screen);

        /// <summary>Picks the item in the picker of that title (the pick command takes its number).</summary>
        private static void Pick(Phone phone, string picker, string item)
        {
            Show(phone, $"picker ({picker})");
            // The picker's number is read from "[n] picker (title)": "[7] picker (Member
            // Selector)" turns the call into "pick 7 Jane M Doe".
            phone.Execute($"pick {Regex.Match(phone.Screen, $@"\[(\d+)\] picker \({picker}\)").Groups[1].Value} {item}");
        }

        private static Phone AtLogin()
        {
            // A new phone per test, so nothing saved or navigated by another test is carried over.
            var phone = StartTests.NewPhone();
            phone.Start();
            Show(phone, "Login to your Elvinia account");
            return phone;
        }

        /// <summary>Signs the user in and opens the Coverage tab (the ID card) and then the sub-tab.</summary>
        private static Phone Coverage(Phone phone, string user, string tab = null)
        {
            phone.Execute("type Username " + user);
            phone.Execute("type Password Passw0rd!");
            phone.Execute("tap Login");
            Show(phone, "Validate Fingerprint");
            phone.Execute("answer 0");
            // "Flex Accounts" is a home card title, used as the sign that sign-in finished.
            Show(phone, "Flex Accounts");
            phone.Execute("tap Coverage");
            // With no tab the test stays on the ID card, the first page of the Coverage tab.
            if (tab != null)
            {
                phone.Execute("tap " + tab);
            }
            return phone;
        }

        [Fact]
        public void IdCardShowsTheChosenMembersServerCardAndThePickerSwitchesToTheClientCard()
        {
            using var phone = Coverage(AtLogin(), "jdoe");
            // The server-rendered card is an image URL carrying the chosen member's ID, so picking
            // Jane changes ELV100200301 to ELV100200302.
            Show(phone, "idcard.png?member=ELV100200301&dispositionOverride=view");

            Pick(phone, "Member Selector", "Jane M Doe");
            Show(phone, "idcard.png?member=ELV100200302&dispositionOverride=view");

            // The pharmacy card is drawn by the app itself: fields such as "Subscriber:" and
            // Rx-PCN over a top image from the portal.
            Pick(phone, "ID Card Selector", "Pharmacy Card");
            Show(phone, "Subscriber:");
            Assert.Contains("image: https://secure.portal.example/Content/Images/idcard-top.png", phone.Screen);
            Assert.Contains("Rx-PCN", phone.Screen);
            Assert.Contains("ELV100200303", phone.Screen);
        }

        [Fact]
        public void IdCardServiceWithoutACardTypeShowsTheClientCard()
        {
            // With an empty card type the app renders the card itself; the finally puts back
            // "Mobile", under which the first test sees the server image.
            WebInterfaceTests.ServerSettings("service=IDCard&setting=ID_CARD_TYPE&value=");
            try
            {
                using var phone = Coverage(AtLogin(), "jdoe");
                Show(phone, "Subscriber:");
            }
            finally
            {
                WebInterfaceTests.ServerSettings("service=IDCard&setting=ID_CARD_TYPE&value=Mobile");
            }
        }

        [Fact]
        public void SavedIdCardOpensOnTheLoginPageWithoutAServerAndZoomsAndPans()
        {
            using var phone = AtLogin();
            // A new phone has no saved card, whatever other phones of this machine saved.
            Assert.DoesNotContain("VIEW ID CARD", phone.Screen);
            // Coverage returns the same phone, so the using above still disposes it.
            Coverage(phone, "jdoe");
            Show(phone, "SAVE ID CARD");
            phone.Execute("tap SAVE ID CARD");
            phone.Execute("answer 1");
            Show(phone, "Success");
            phone.Execute("answer 0");
            phone.Execute("tap LOGOUT");
            Show(phone, "VIEW ID CARD");

            // DefaultProxy is shared by the whole process and is restored in finally so other
            // tests reach the server again.
            var defaultProxy = HttpClient.DefaultProxy;
            try
            {
                // Nothing listens on the discard port, so no call could reach the server.
                HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");
                phone.Execute("tap VIEW ID CARD");
                // The saved card lies under the files folder of the host data directory.
                var card = Path.Combine(Environment.GetEnvironmentVariable("RALNENIX_DATA_DIR"), "files", "idcard.png");
                Show(phone, "image: " + card);
                // 0x89 is the first byte of the PNG signature, so a real image was saved.
                Assert.Equal(0x89, File.ReadAllBytes(card)[0]);

                phone.Execute("pinch zoom 2");
                phone.Execute("pan zoom 30 40");
                // Pinch and pan are reflected in the image line of the dump as the zoom factor and
                // offset.
                Show(phone, $"image: {card} (zoom 2x, moved 30,40)");
            }
            finally
            {
                HttpClient.DefaultProxy = defaultProxy;
            }
        }

        [Fact]
        public void EmailedIdCardIsSentByTheServerAndARefusedAddressShowsTheFailure()
        {
            var snackbars = new List<string>();
            EventHandler<SnackbarEventArgs> shown = (sender, e) => snackbars.Add(e.Message);
            // The event is static, so the handler is removed in finally; otherwise later tests'
            // snackbars would keep being added to this list.
            MaterialDialog.SnackbarShown += shown;
            try
            {
                using var phone = Coverage(AtLogin(), "jdoe");
                Show(phone, "SAVE ID CARD");
                phone.Execute("tap emails are blocked");
                Show(phone, "Recipient Email");
                phone.Execute("answer card.copy@example.com");

                // Success only appears as a snackbar, so the test waits on the captured messages
                // rather than the screen.
                Assert.True(SpinWait.SpinUntil(() => snackbars.Contains("ID Card emailed successfully!"), Timeout), phone.Screen);
                Assert.Contains("mail to card.copy@example.com: ID card of John Doe", File.ReadAllText(Environment.GetEnvironmentVariable("ELVINIA_LOG")));

                phone.Execute("tap emails are blocked");
                // The server refuses a malformed address and the app shows the failure text.
                phone.Execute("answer not-an-address");
                Show(phone, "there was a problem emailing your ID Card");
            }
            finally
            {
                MaterialDialog.SnackbarShown -= shown;
            }
        }

        [Fact]
        public void BenefitsShowTheSettingsFieldsThePcpAndTheCoverageDetails()
        {
            using var phone = Coverage(AtLogin(), "jdoe", "Benefits");
            Show(phone, "Group Number");
            Assert.Contains("NW-2041", phone.Screen);
            Assert.Contains("Dr. Maria Lopez", phone.Screen);

            phone.Execute("tap COVERAGE DETAILS");
            Show(phone, "Dental | Plan: | Dental Plus | Status: | Active");
        }

        [Fact]
        public void BenefitsWithoutTheFieldsSettingShowTheDefaultFieldsWithTheMemberId()
        {
            // The current ELIGIBILITY_FIELDS value is read from the server's data file, five
            // folders above the test output, so the finally can restore it exactly; Single throws
            // if the JSONPath filter matches none or several.
            var services = JArray.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/ElviniaServer/data/appservices.json")));
            // Formatting.None keeps the JSON on one line before it is escaped into the restoring
            // query.
            var fields = services.SelectTokens("$[?(@.ServiceType == 'Eligibility')].Service.Settings[?(@.Name == 'ELIGIBILITY_FIELDS')].Value").Single().ToString(Formatting.None);
            // An empty setting makes the app fall back to its default fields, which include the
            // member ID.
            WebInterfaceTests.ServerSettings("service=Eligibility&setting=ELIGIBILITY_FIELDS&value=");
            try
            {
                using var phone = Coverage(AtLogin(), "jdoe", "Benefits");
                Show(phone, "Member ID:");
                Assert.Contains("ELV100200301", phone.Screen);
            }
            finally
            {
                WebInterfaceTests.ServerSettings("service=Eligibility&setting=ELIGIBILITY_FIELDS&value=" + Uri.EscapeDataString(fields));
            }
        }

        [Fact]
        public void MemberHiddenFromTheUserShowsTheNotAuthorizedMessage()
        {
            // cgray may not view Leo Gray, so both the ID card and the Benefits sub-tab must show
            // the refusal for him.
            using var phone = Coverage(AtLogin(), "cgray");
            Pick(phone, "Member Selector", "Leo Gray");
            Show(phone, "You are not authorized to view this content.");
            phone.Execute("tap Benefits");
            // Waiting for PLAN INFO makes sure Benefits has loaded before its own member selector
            // is used.
            Show(phone, "PLAN INFO");
            Pick(phone, "Member Selector", "Leo Gray");
            Show(phone, "You are not authorized to view this content.");
        }

        /// <summary>cgray's gaps are all Leo's, whom the user may not view.</summary>
        [Fact]
        public void FamilyWithoutViewableGapsHasNeitherTheGapsCardNorTheTab()
        {
            using var phone = AtLogin();
            phone.Execute("type Username cgray");
            phone.Execute("type Password Passw0rd!");
            phone.Execute("tap Login");
            Show(phone, "Validate Fingerprint");
            phone.Execute("answer 0");

            Show(phone, "Flex Accounts");
            // With no viewable gaps the home page has no Care Reminders card.
            Assert.DoesNotContain("Care Reminders", phone.Screen);
            phone.Execute("tap Coverage");
            Show(phone, "Member Selector");
            Assert.DoesNotContain("Gaps In Care", phone.Screen);
        }

        [Fact]
        public void BalancesShowAccumulatorsLimitsTheFamilyAndTheRoutesMember()
        {
            using var phone = Coverage(AtLogin(), "jdoe", "Balances");
            Show(phone, "Deductible - Individual");
            // Doubled braces give literal braces, so with Year 2030 the expected text is "picker:
            // 2030   {0 All | 1 2030 | 2 2029}", the numbered items of the year picker.
            Assert.Contains($"picker: {Year}   {{0 All | 1 {Year} | 2 {Year - 1}}}", phone.Screen);
            Assert.Contains("Chiropractic visits - Limit", phone.Screen);
            Assert.DoesNotContain("- GC", phone.Screen);

            // A limit with no visits used yet (no CountMet) is listed once, as a limit.
            Pick(phone, "Member Selector", "Jane M Doe");
            Show(phone, "Physical therapy visits - Limit");
            // A limit with no visits must not also appear as a used count, so the name occurs
            // once.
            Assert.Single(Regex.Matches(phone.Screen, "Physical therapy visits"));

            Pick(phone, "Member Selector", "Family Member");
            Show(phone, "Deductible - Family");
            // The family view shows the family deductible, here $900.00.
            Assert.Contains("$900.00", phone.Screen);

            // As a claim's Deductible button does: the balances open from another tab for the claim's patient.
            phone.Execute("tap Home");
            // The member query parameter of the route chooses Sam Doe's ID, so his balances show
            // without using the picker.
            phone.Execute("goto //main/coverage/balances?member=ELV100200303");
            Show(phone, "$85.00");
            Assert.Contains("Member Selector): Sam Doe", phone.Screen);
        }

        [Fact]
        public void GapsInCareListTheMembersGapsInTheirStatusColoursAndTheFamilysAll()
        {
            using var phone = Coverage(AtLogin(), "jdoe", "Gaps In Care");
            Show(phone, "Flu vaccine | Status:Due Soon");
            Assert.Contains("Annual wellness exam | Status:Complete", phone.Screen);
            // Walks every logical descendant of the current page, keeps labels bound to a
            // GapInCare with formatted text and maps each title to the colour of its second span;
            // ToDictionary throws if two such labels share a title.
            var colours = phone.Run(() => All(Shell.Current.CurrentPage).OfType<Label>().Where(l => l.BindingContext is GapInCare && l.FormattedText != null)
                .ToDictionary(l => ((GapInCare)l.BindingContext).Title, l => l.FormattedText.Spans[1].TextColor));
            // Due Soon must be drawn in #666666 and Complete in #138568.
            Assert.Equal(Color.FromHex("#666666"), colours["Flu vaccine"]);
            Assert.Equal(Color.FromHex("#138568"), colours["Annual wellness exam"]);

            Pick(phone, "Member Selector", "Family Member");
            // The family view lists every member's gaps, including a Needed and an Overdue one.
            Show(phone, "Well child visit | Status:Needed");
            Assert.Contains("Status:Overdue", phone.Screen);
        }

        private static IEnumerable<Element> All(Element element)
        {
            // Depth-first, with each element listed before its children.
            return new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));
        }
    }
}
