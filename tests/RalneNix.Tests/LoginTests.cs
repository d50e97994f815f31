/*
 * Starts a fresh phone at the login page and drives password sign-in by typing into the named
 * fields and tapping Login. It then checks for either the home screen or the failure alert.
 */
using System;
using PhoneHost;
using Xunit;

namespace RalneNix.Tests
{
    /// <summary>
    /// Password sign-in through LoginPage and NavigationController.Login against the server
    /// stand-in.
    /// </summary>
    public class LoginTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Unlike StartTests.SignedIn, this leaves the phone on the login page. It waits for the
        /// heading so that typing does not start before the page has loaded.
        /// </summary>
        private static Phone StartAtLogin()
        {
            var phone = StartTests.NewPhone();
            phone.Start();
            Assert.True(phone.WaitFor("Login to your Elvinia account", Timeout), phone.Screen);
            return phone;
        }

        [Fact]
        public void StoredUserSignsInAndLandsOnHome()
        {
            using var phone = StartAtLogin();
            phone.Execute("type Username jdoe");
            phone.Execute("type Password Passw0rd!");
            phone.Execute("tap Login");

            // The page offers biometric sign-in first; declined here.
            Assert.True(phone.WaitFor("Validate Fingerprint", Timeout), phone.Screen);
            // answer 0 picks the first button of the fingerprint prompt, which declines it here.
            phone.Execute("answer 0");

            Assert.True(phone.WaitFor("Find a Doctor", Timeout), phone.Screen);
            Assert.Contains("Home", phone.Screen);
        }

        [Fact]
        public void WrongPasswordShowsTheFailureAlert()
        {
            using var phone = StartAtLogin();
            phone.Execute("type Username jdoe");
            phone.Execute("type Password wrong");
            phone.Execute("tap Login");

            Assert.True(phone.WaitFor("Login credentials could not be validated", Timeout), phone.Screen);
            // A refused sign-in must not reach the home screen.
            Assert.DoesNotContain("Find a Doctor", phone.Screen);
        }
    }
}
