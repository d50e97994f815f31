/*
 * Tests that drive a simulated phone through sign-in after the password step: logout and signing
 * in again, two-factor sign-in and setup, fingerprint sign-in on a later start, and choosing a
 * profile. Started launches the app and waits for the login page, SignIn only types the
 * credentials and taps Login, and Show asserts that text appears within the shared timeout.
 * SentCode reads the one-time codes from the server log file named by ELVINIA_LOG so the tests can
 * type them. The tests share process state: the RALNENIX_DATA_DIR variable set by
 * StartTests.NewPhone, HxContext.Current, and the server settings changed through
 * WebInterfaceTests.ServerSettings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using PhoneHost;
using RalneNix.Core;
using RalneNix.Models;
using Xunit;

namespace RalneNix.Tests
{
    /// <summary>
    /// Sign-in past the password: logout and the remembered username, two-factor sign-in and
    /// setup, biometric sign-in and the profile choice, against the server stand-in.
    /// </summary>
    public class SignInTests
    {
        /// <summary>
        /// Bounds every screen wait and the log polling in SentCode.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// The current screen is the assertion message, so a failed wait shows what was displayed
        /// instead.
        /// </summary>
        private static void Show(Phone phone, string text) => Assert.True(phone.WaitFor(text, Timeout), phone.Screen);

        private static Phone Started(Phone phone = null)
        {
            // Without a phone, a new one gets a data folder of its own; a phone passed in keeps
            // whatever folder RALNENIX_DATA_DIR names.
            phone ??= StartTests.NewPhone();
            phone.Start();
            Show(phone, "Login to your Elvinia account");
            return phone;
        }

        private static Phone SignIn(Phone phone, string user)
        {
            // Does not wait for any result; callers follow it with Show for the page they expect.
            phone.Execute("type Username " + user);
            phone.Execute("type Password Passw0rd!");
            phone.Execute("tap Login");
            return phone;
        }

        /// <summary>
        /// The code the server stand-in "sends" (writes to its log) for the user during the action.
        /// </summary>
        internal static string SentCode(string user, Action action)
        {
            // The word boundary after the user keeps one user's name from matching a longer one,
            // and group 2 is the six digits that end the line, before an optional closing
            // parenthesis; a line ending "code for asmith (123456)" gives 123456.
            var pattern = new Regex($@"two-factor (code|TOTP key) for {user}\b.*?(\d{{6}})\)?$");
            // Rereads the whole log each time and counts the matching lines.
            List<Match> Codes() => File.ReadAllLines(Environment.GetEnvironmentVariable("ELVINIA_LOG")).Select(l => pattern.Match(l)).Where(m => m.Success).ToList();
            // Counting before the action lets the loop wait for a line written after it, not for
            // an earlier code.
            var before = Codes().Count;
            action();
            // Polls every 200 ms until a new matching line appears or the timeout passes.
            for (var end = DateTime.UtcNow + Timeout; Codes().Count == before && DateTime.UtcNow < end;)
            {
                Thread.Sleep(200);
            }
            // If no new line came in time, this still returns the last older code, and Last throws
            // if the log never held one.
            return Codes().Last().Groups[2].Value;
        }

        /// <summary>
        /// Calls GetUser with the session ID in the X-PS-Session header and returns only the status
        /// code, which shows whether the server still accepts the session.
        /// </summary>
        private static HttpStatusCode UserCall(Guid? session)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Add("X-PS-Session", session.ToString());
            return client.GetAsync("https://secure.portal.example/API/UserV1/JSON/GetUser").Result.StatusCode;
        }

        [Fact]
        public void LogoutEndsTheSessionAndTheRememberedUsernameSignsInAgain()
        {
            using var phone = SignIn(Started(), "jdoe");
            Show(phone, "Validate Fingerprint");
            phone.Execute("answer 0");
            Show(phone, "Find a Doctor");
            // Reads the session ID from the app's own login result, so the check below tests the
            // real session.
            var session = phone.Run(() => HxContext.Current.ApiManagerConnectionInfo.LoginResult.SessionID);
            Assert.Equal(HttpStatusCode.OK, UserCall(session));

            phone.Execute("tap LOGOUT");

            Show(phone, "Login to your Elvinia account");
            // Unauthorized after logout shows the server ended the session, not just the app's
            // screen.
            Assert.Equal(HttpStatusCode.Unauthorized, UserCall(session));
            // With no username typed, the page signs in the remembered one it shows masked.
            Assert.Contains("entry (Username): jd**", phone.Screen);
            phone.Execute("type Password Passw0rd!");
            phone.Execute("tap Login");
            Show(phone, "Find a Doctor");
        }

        [Fact]
        public void TwoFactorSignInRefusesAWrongCodeAndTheResentCodeSignsIn()
        {
            using var phone = SignIn(Started(), "asmith");
            Show(phone, "row: Email a*****@example.com");
            phone.Execute("tap Text");
            // The code is not used here; waiting for it makes sure the server sent one before the
            // code page is checked.
            SentCode("asmith", () => phone.Execute("tap NEXT"));
            Show(phone, "Didn't receive a code?");

            // Back returns to the methods, then to the password form.
            phone.Execute("tap Back");
            Show(phone, "row: Text (***) ***-4477");
            phone.Execute("tap Back");
            Show(phone, "Forgot password or username?");

            // The form kept the typed credentials, so tapping Login again goes straight back to
            // the methods.
            phone.Execute("tap Login");
            Show(phone, "row: Text");
            phone.Execute("tap Text");
            SentCode("asmith", () => phone.Execute("tap NEXT"));
            // A code of all zeros is refused; the alert says to choose a method again, and answer
            // 0 dismisses it.
            phone.Execute("type Verification 000000");
            phone.Execute("tap Login");
            Show(phone, "Please select a method to send codes and try again.");
            phone.Execute("answer 0");

            // The resent code is the newest one in the log and is the one that signs in.
            var code = SentCode("asmith", () => phone.Execute("tap Resend"));
            phone.Execute("type Verification " + code);
            phone.Execute("tap Login");
            Show(phone, "Validate Fingerprint");
            phone.Execute("answer 0");
            Show(phone, "Find a Doctor");
        }

        [Fact]
        public void TwoFactorSetupOffersTheMethodsRefusesAWrongCodeAndEnablesTheAuthenticator()
        {
            // This user has no two-factor yet, so the setup list follows the fingerprint prompt.
            using var phone = SignIn(Started(), "bnew");
            Show(phone, "Validate Fingerprint");
            phone.Execute("answer 0");
            Show(phone, "row: Authenticator");

            // Cancel on the list goes to the logout page, which signs out.
            phone.Execute("tap Cancel");
            Show(phone, "entry (Username): bn**");
            phone.Execute("type Password Passw0rd!");
            phone.Execute("tap Login");
            Show(phone, "row: Email");
            phone.Execute("tap Email");
            phone.Execute("tap NEXT");
            Show(phone, "bnew@example.com");
            // Cancel leaves the email step and returns to the method list.
            phone.Execute("tap Cancel");

            phone.Execute("tap Text");
            phone.Execute("tap NEXT");
            phone.Execute("type 1 5550105511");
            // The alert below is only checked once the server has logged the code for the number.
            SentCode("bnew", () => phone.Execute("tap Send Code"));
            Show(phone, "A verification code was sent to (***) ***-5511.");
            phone.Execute("answer 0");
            phone.Execute("type Enter 000000");
            phone.Execute("tap Enable");
            Show(phone, "The verification code is not valid.");
            phone.Execute("answer 0");
            phone.Execute("tap Cancel");

            phone.Execute("tap Authenticator");
            // SentCode's pattern also matches the TOTP key line, so this returns the six digits
            // that line ends with.
            var code = SentCode("bnew", () => phone.Execute("tap NEXT"));
            Show(phone, "image: https://secure.portal.example/API/SessionV1/JSON/TwoFactorQr/");
            phone.Execute("type Enter " + code);
            phone.Execute("tap Enable");
            Show(phone, "Two-step verification is on.");
            phone.Execute("answer 0");
            Show(phone, "Find a Doctor");
        }

        /// <summary>
        /// Signs in with a new phone and says yes to biometrics, then starts the app again on that
        /// phone's data, where it asks for the fingerprint by itself.
        /// </summary>
        private static Phone EnrolAndRestart()
        {
            // The first phone is disposed when the block ends, before the app starts again.
            using (var first = SignIn(Started(), "jdoe"))
            {
                Show(first, "Validate Fingerprint");
                first.Execute("answer 1");
                Show(first, "Find a Doctor");
            }
            // A new start is a new process: no logout has happened in it yet.
            HxContext.Current.FirstLogoutCompleted = false;
            // No new data folder is made or set here, so RALNENIX_DATA_DIR still names the first
            // phone's folder.
            var phone = Started(new Phone { Output = null });
            Show(phone, "Touch the fingerprint sensor");
            Assert.Contains("entry (Username): jd**", phone.Screen);
            return phone;
        }

        [Fact]
        public void FingerprintSignsInWithTheStoredCredentialsOnTheNextStart()
        {
            using var phone = EnrolAndRestart();
            // A successful read signs in with the credentials stored at enrolment, without typing
            // a password.
            phone.Execute("answer 1");
            Show(phone, "Find a Doctor");
        }

        [Fact]
        public void FailedFingerprintReadShowsItsAlertAndACanceledOneNone()
        {
            using (var phone = EnrolAndRestart())
            {
                phone.Execute("answer 0");
                // Answer 0 cancels the read, and a canceled read shows no alert.
                Assert.DoesNotContain("-- alert", phone.Execute("show"));
            }
            // Again not made through NewPhone, so this phone starts on the same enrolled data.
            using (var phone = new Phone { Output = null })
            {
                Started(phone);
                Show(phone, "Touch the fingerprint sensor");
                phone.Execute("answer 2");
                phone.Execute("answer 2");
                phone.Execute("answer 2");
                // After three failed reads the alert shows and the login page stays behind it.
                Show(phone, "Authentication Failed");
                Assert.Contains("<Login>", phone.Screen);
            }
        }

        [Theory]
        [InlineData("personas", "Northwind Traders", "Select Plan")]
        [InlineData("responsibleparty", "Jane Doe", "Select Member")]
        public void ProfileChoiceListsTheProfilesAndTheChosenOneSignsIn(string profiles, string listed, string button)
        {
            // The profile mode is set before the start and put back to none right after it, so
            // other tests do not see it even if this one fails later.
            WebInterfaceTests.ServerSettings("profiles=" + profiles);
            using var phone = Started();
            WebInterfaceTests.ServerSettings("profiles=none");
            SignIn(phone, "jdoe");
            Show(phone, "Validate Fingerprint");
            phone.Execute("answer 0");
            Show(phone, listed);

            // The first is jdoe's own profile, so the sample data stays as it is for other tests.
            phone.Execute("tap " + button);
            Show(phone, "Find a Doctor");
        }
    }
}
