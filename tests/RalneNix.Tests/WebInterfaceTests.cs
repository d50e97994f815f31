/*
 * Tests of the web-page interface, with the server set to MobileX off and to a login mode of
 * password or web for each test. The field initializer saves the server's current settings when
 * xUnit creates the instance for a test, and Dispose posts them back when the test ends. Start
 * sets the mode and launches a new phone, and SignIn adds the password sign-in, answering the
 * fingerprint prompt unless RALNENIX_BIOMETRICS is none. Some tests change process-wide state,
 * HttpClient.DefaultProxy or an environment variable, and put it back in finally blocks.
 */
using System;
using System.Net;
using System.Net.Http;
using PhoneHost;
using Xunit;

namespace RalneNix.Tests
{
    /// <summary>
    /// The web-page interface (runtime setting EnableMobileX off): public pages, web sign-in, login
    /// steps, the side menu with its portal pages, and the legacy settings. The server stand-in is
    /// switched to MobileX off for each test and back afterwards.
    /// </summary>
    public class WebInterfaceTests : IDisposable
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Posts an empty query and keeps the body the server returns, which Dispose later posts
        /// back as the query.
        /// </summary>
        private readonly string serverSettings = ServerSettings("");

        public void Dispose() => ServerSettings(serverSettings);

        /// <summary>
        /// Posts with no content and blocks on the result. EnsureSuccessStatusCode throws on any
        /// non-success status, so a rejected setting fails the test at once. SignInTests also uses
        /// it.
        /// </summary>
        internal static string ServerSettings(string query)
        {
            using var client = new HttpClient();
            var response = client.PostAsync("https://secure.portal.example/StandIn/Settings?" + query, null).Result;
            return response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
        }

        private static Phone Start(string login, string shows)
        {
            // The login mode decides which start page the phone shows: the password form or a web
            // Login button.
            ServerSettings("mobilex=off&login=" + login);
            var phone = StartTests.NewPhone();
            phone.Start();
            Assert.True(phone.WaitFor(shows, Timeout), phone.Screen);
            return phone;
        }

        private static Phone SignIn(string user, string shows)
        {
            var phone = Start("password", "Login to your Elvinia account");
            phone.Execute("type Username " + user);
            phone.Execute("type Password Passw0rd!");
            phone.Execute("tap Login");
            // The prompt is only waited for and declined when the variable is not none; the
            // settings test sets none, so no prompt comes.
            if (Environment.GetEnvironmentVariable("RALNENIX_BIOMETRICS") != "none")
            {
                Assert.True(phone.WaitFor("Validate Fingerprint", Timeout), phone.Screen);
                phone.Execute("answer 0");
            }
            Assert.True(phone.WaitFor(shows, Timeout), phone.Screen);
            return phone;
        }

        [Fact]
        public void PublicPagesOpenForgotAndSignUp()
        {
            using var phone = Start("password", "Login to your Elvinia account");
            phone.Execute("tap Forgot");
            Assert.True(phone.WaitFor("Call Member Services", Timeout), phone.Screen);

            phone.Execute("back");
            phone.Execute("tap Sign Up");
            Assert.True(phone.WaitFor("Registration is closed", Timeout), phone.Screen);
        }

        [Fact]
        public void WebSignInOpensThePrivatePages()
        {
            using var phone = Start("web", "<Login>");
            phone.Execute("tap Login");
            // The web sign-in page loads before either form submit below.
            Assert.True(phone.WaitFor("button: Sign in", Timeout), phone.Screen);

            // Without the session cookies the page stays the sign-in page.
            phone.Execute("web 2 submit username=jdoe&password=wrong");
            Assert.True(phone.WaitFor("The username or password is incorrect", Timeout), phone.Screen);

            phone.Execute("web 2 submit username=jdoe&password=Passw0rd!");
            Assert.True(phone.WaitFor("Welcome, John", Timeout), phone.Screen);
            // The power icon is the logout shortcut that the side-menu test taps.
            Assert.Contains("ic_power_settings_new", phone.Screen);
        }

        [Fact]
        public void LoginStepsComeBeforeThePrivatePages()
        {
            // This user still has a login step to accept, so the page shown after sign-in is that
            // step, not the home page.
            using var phone = SignIn("jane", "please accept the member terms of use");
            Assert.Contains("us=2", phone.Screen);

            // Submitting the step's form finishes it and opens the welcome page.
            phone.Execute("web 1 submit");
            Assert.True(phone.WaitFor("Welcome, Jane", Timeout), phone.Screen);
        }

        [Fact]
        public void SideMenuOpensServicePagesAndToolbarShortcuts()
        {
            using var phone = SignIn("jdoe", "Welcome, John");
            phone.Execute("tap menu");
            Assert.True(phone.WaitFor("Primary subscriber", Timeout), phone.Screen);
            phone.Execute("tap Secure Messaging");
            Assert.True(phone.WaitFor("Secure messages", Timeout), phone.Screen);
            // Pages opened from the side menu show no back link.
            Assert.DoesNotContain("< back", phone.Screen);

            // Toolbar icons open the account and message pages directly.
            phone.Execute("tap ic_account_circle");
            Assert.True(phone.WaitFor("Username: jdoe", Timeout), phone.Screen);
            phone.Execute("tap ic_email");
            Assert.True(phone.WaitFor("Secure messages", Timeout), phone.Screen);

            phone.Execute("tap ic_power_settings_new");
            Assert.True(phone.WaitFor("Login to your Elvinia account", Timeout), phone.Screen);
        }

        [Fact]
        public void FailedPageShowsTheErrorViewAndRetryLoadsIt()
        {
            using var phone = SignIn("jdoe", "Welcome, John");
            // Kept to restore in finally, so the retry and later tests reach the server again.
            var defaultProxy = HttpClient.DefaultProxy;
            try
            {
                // Nothing listens on the discard port, so the next page load fails to connect.
                HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");
                phone.Execute("tap menu");
                phone.Execute("tap Home");
                Assert.True(phone.WaitFor("Unable to Connect", Timeout), phone.Screen);
            }
            finally
            {
                HttpClient.DefaultProxy = defaultProxy;
            }

            // The proxy is restored by now, so the retry loads the page.
            phone.Execute("tap Retry");
            Assert.True(phone.WaitFor("Welcome, John", Timeout), phone.Screen);
        }

        [Fact]
        public void SettingsSwitchOnAPhoneWithoutSensorAndLogout()
        {
            // Set before SignIn so it skips the fingerprint prompt; cleared in finally so later
            // SignIn calls wait for it again.
            Environment.SetEnvironmentVariable("RALNENIX_BIOMETRICS", "none");
            try
            {
                using var phone = SignIn("jdoe", "Welcome, John");
                phone.Execute("tap menu");
                phone.Execute("tap Settings");
                Assert.True(phone.WaitFor("switch: off", Timeout), phone.Screen);

                phone.Execute("toggle 3");
                // Without a sensor, turning the switch on brings an alert, and after it is
                // dismissed the switch is still off.
                Assert.True(phone.WaitFor("not supported on your device", Timeout), phone.Screen);
                phone.Execute("answer 0");
                Assert.Contains("switch: off", phone.Screen);

                phone.Execute("tap LOGOUT");
                Assert.True(phone.WaitFor("Login to your Elvinia account", Timeout), phone.Screen);
            }
            finally
            {
                Environment.SetEnvironmentVariable("RALNENIX_BIOMETRICS", null);
            }
        }
    }
}
