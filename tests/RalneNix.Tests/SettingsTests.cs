/*
 * Signs in, opens the settings pages from the navigation bar's Settings icon, and edits them with
 * typed commands. Results are read from the screen, alerts and snackbars. The Snackbar helper
 * subscribes to the static MaterialDialog.SnackbarShown event around one command and returns its
 * message, or null if none came within the timeout. Tests that save member data save the sample
 * values back at the end. Fields are often addressed by their screen number, as in "type 4".
 */
using System;
using System.Threading;
using PhoneHost;
using RalneNix.Core;
using Xunit;
using XF.Material.Forms.UI.Dialogs;

namespace RalneNix.Tests
{
    /// <summary>
    /// The settings pages, opened from the Settings icon of the navigation bar, against the server
    /// stand-in's ProfileV1 routes (jdoe).
    /// </summary>
    public class SettingsTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        private static void Show(Phone phone, string text) => Assert.True(phone.WaitFor(text, Timeout), phone.Screen);

        /// <summary>
        /// A null page stays on the settings landing page. Otherwise it taps the named row and
        /// waits for text that shows the page has loaded.
        /// </summary>
        private static Phone OpenSettings(string page, string shows, string user = "jdoe")
        {
            var phone = StartTests.SignedIn(user);
            phone.Execute("tap Settings");
            Show(phone, "Account Info");
            if (page != null)
            {
                phone.Execute("tap " + page);
                Show(phone, shows);
            }
            return phone;
        }

        private static string Snackbar(Phone phone, string command)
        {
            string shown = null;
            EventHandler<SnackbarEventArgs> handler = (sender, e) => shown = e.Message;
            MaterialDialog.SnackbarShown += handler;
            phone.Execute(command);
            // The result of SpinUntil is ignored: on timeout shown stays null, and the caller's
            // Assert.Equal fails.
            SpinWait.SpinUntil(() => shown != null, Timeout);
            // Unsubscribed after the command, so later snackbars do not write into this closure.
            MaterialDialog.SnackbarShown -= handler;
            return shown;
        }

        [Fact]
        public void LandingShowsTheProfileButtonTheLinksTheSettingLeavesAndTheExrRows()
        {
            // The two changes are joined with &: responsible-party profiles, and the ProfileV2
            // setting SVC_PROFILE_TABSUPPRESS.
            WebInterfaceTests.ServerSettings("profiles=responsibleparty&service=ProfileV2&setting=SVC_PROFILE_TABSUPPRESS&value=1^true");
            // Declared outside the try so the using block can use it after the settings are
            // restored.
            Phone phone = null;
            try
            {
                // Signs in step by step instead of through StartTests.SignedIn, because this
                // sign-in stops at member selection.
                phone = StartTests.NewPhone();
                phone.Start();
                Show(phone, "Login to your Elvinia account");
                phone.Execute("type Username jdoe");
                phone.Execute("type Password Passw0rd!");
                phone.Execute("tap Login");
                Show(phone, "Validate Fingerprint");
                phone.Execute("answer 0");
                // The first member is jdoe's own, so the sample data stays as it is.
                Show(phone, "Responsible Party");
                phone.Execute("tap Select Member");
                Show(phone, "Find a Doctor");
            }
            finally
            {
                // Runs once sign-in has finished or thrown, so later tests start under the other
                // profile settings.
                WebInterfaceTests.ServerSettings("profiles=none&service=ProfileV2&setting=SVC_PROFILE_TABSUPPRESS&value=");
            }
            // The phone signed in above is disposed when this block ends.
            using (phone)
            {
                phone.Execute("tap Settings");
                Show(phone, "Contact Options");
                var screen = phone.Screen;
                Assert.Contains("John Doe", screen);
                Assert.Contains("tap: Account Info", screen);
                // Security is not offered on this landing page.
                Assert.DoesNotContain("Security", screen);
                Assert.Contains("tap: LOGOUT", screen);
                Assert.Contains("tap: Request a new ID card", screen);

                phone.Execute("tap Select Another Member");
                Show(phone, "Choose the member you are responsible for.");
            }
        }

        [Fact]
        public void AccountInfoRefusesABadEmailAndSavesAGoodOne()
        {
            using var phone = OpenSettings("Account Info", "jdoe@example.com");
            Assert.Contains("John", phone.Screen);
            Assert.Contains("12 Harbor Way / Apt 4 / Springfield, IL 62704", phone.Screen);

            // Field 4 on screen is the e-mail entry.
            phone.Execute("type 4 not-an-email");
            phone.Execute("tap SAVE");
            Show(phone, "Enter a valid e-mail address.");
            // answer 0 closes the alert before the address is retyped.
            phone.Execute("answer 0");

            phone.Execute("type 4 john.doe@example.com");
            Assert.Equal("Saved successfully.", Snackbar(phone, "tap SAVE"));
            // Back to the sample address for the other tests.
            phone.Execute("type 4 jdoe@example.com");
            Assert.Equal("Saved successfully.", Snackbar(phone, "tap SAVE"));
        }

        [Fact]
        public void AccountInfoRefusesATakenUsernameAndTheNewOneSignsIn()
        {
            using (var phone = OpenSettings("Account Info", "jdoe@example.com"))
            {
                // asmith is another account's username, so the server refuses it.
                phone.Execute("type Username asmith");
                phone.Execute("tap SAVE");
                Show(phone, "The username 'asmith' is not available.");
                phone.Execute("answer 0");
                phone.Execute("type Username jdoe.new");
                Assert.Equal("Saved successfully.", Snackbar(phone, "tap SAVE"));
            }
            // A new phone signs in with the changed username, which shows the change took effect,
            // and then sets the username back.
            using (var phone = OpenSettings("Account Info", "jdoe@example.com", "jdoe.new"))
            {
                // Back to the sample username for the other tests.
                phone.Execute("type Username jdoe");
                Assert.Equal("Saved successfully.", Snackbar(phone, "tap SAVE"));
            }
        }

        [Fact]
        public void ContactOptionsSaveShowsTheSavedValuesOrTheEmailException()
        {
            using var phone = OpenSettings("Contact Options", "Fax Number");
            Assert.Contains("(555) 010-3300", phone.Screen);
            Assert.Contains("555-010-3344", phone.Screen);

            phone.Execute("type 4 bad@");
            phone.Execute("type 10 5550109999");
            phone.Execute("tap SAVE");
            // The e-mail error is shown inline, while the bare fax digits come back formatted
            // below.
            Show(phone, "* Enter a valid e-mail address.");
            Assert.Contains("(555) 010-9999", phone.Screen);

            phone.Execute("type 4 jdoe@example.com");
            phone.Execute("type 10 555");
            phone.Execute("tap SAVE");
            // A three-digit fax breaks the ten-digit rule, and its message is shown as the server
            // words it.
            Show(phone, "FaxNumber must have 10 digits.");
        }

        [Fact]
        public void SecurityKeepsTheAnsweredQuestionsAndShowsTheServersRefusal()
        {
            using var phone = OpenSettings("Security", "Question 1");
            // Answered questions show masked entries, not their answers.
            Assert.Contains("[7] entry (*****)", phone.Screen);
            Assert.Contains("[9] entry (*****)", phone.Screen);

            phone.Execute("type 3 Wrong1234");
            phone.Execute("tap SAVE");
            Show(phone, "The current password is incorrect.");
            phone.Execute("answer 0");

            // The answered questions go with no answer and keep theirs; the third is new.
            phone.Execute("type 3 Passw0rd!");
            // Choice 3 in the picker numbered 10, with entry 11 taking its answer.
            phone.Execute("pick 10 3");
            phone.Execute("type 11 Roadster");
            Assert.Equal("Saved successfully.", Snackbar(phone, "tap SAVE"));
            // After the save, the new answer is masked like the others.
            Show(phone, "[11] entry (*****)");
        }

        [Fact]
        public void BiometricSwitchAndRemoveChangeTheStoredSettings()
        {
            using var phone = OpenSettings("Security", "Question 1");
            // Field 12 is the biometric switch.
            phone.Execute("toggle 12");
            Show(phone, "Success");
            phone.Execute("answer 0");
            Assert.True(phone.Run(() => HxContext.Current.BiometricUserSettingsEnabled));
            // The setting is kept in secure storage under a key with the username, as JSON with
            // Enabled true.
            Assert.Contains("\"Enabled\":true", Xamarin.Essentials.SecureStorage.GetAsync("BiometricAuthenticationSettings_jdoe").Result);

            phone.Execute("tap Remove biometrics");
            Assert.True(phone.Run(() => HxContext.Current.RemoveBiometricSetting));
            // Removing biometrics deletes the key, so GetAsync gives null.
            Assert.Null(Xamarin.Essentials.SecureStorage.GetAsync("BiometricAuthenticationSettings_jdoe").Result);
        }
    }
}
