using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using PhoneHost;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: RalneNix.Tests.RemovesPhoneData]

namespace RalneNix.Tests
{
    /// <summary>
    /// The start: App, AppInitPage's three start calls against the server stand-in, the version
    /// check, then the login page; and the connection-error view with its retry.
    /// </summary>
    public class StartTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>The data folders of the phones the running test started.</summary>
        internal static readonly List<string> DataFolders = new List<string>();

        /// <summary>
        /// A phone with a data folder of its own, so nothing is remembered from another run.
        /// </summary>
        internal static Phone NewPhone()
        {
            DataFolders.Add(Directory.CreateTempSubdirectory("ralnenix").FullName);
            Environment.SetEnvironmentVariable("RALNENIX_DATA_DIR", DataFolders[^1]);
            return new Phone { Output = null };
        }

        /// <summary>
        /// A new phone signed in with the user's password (no fingerprint), on the home screen.
        /// </summary>
        internal static Phone SignedIn(string user = "jdoe")
        {
            var phone = NewPhone();
            phone.Start();
            Assert.True(phone.WaitFor("Login to your Elvinia account", Timeout), phone.Screen);
            phone.Execute("type Username " + user);
            phone.Execute("type Password Passw0rd!");
            phone.Execute("tap Login");
            Assert.True(phone.WaitFor("Validate Fingerprint", Timeout), phone.Screen);
            phone.Execute("answer 0");
            Assert.True(phone.WaitFor("Find a Doctor", Timeout), phone.Screen);
            return phone;
        }

        /// <summary>What the stand-ins printed (what they would open or dial) while the action ran.</summary>
        internal static string Printed(Action action)
        {
            var console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(printed));
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        [Fact]
        public void StartShowsTheLoginPage()
        {
            using var phone = NewPhone();
            phone.Start();

            Assert.True(phone.WaitFor("Login to your Elvinia account", Timeout), phone.Screen);
            Assert.Contains("entry (Username)", phone.Screen);
            Assert.Contains("<Login>", phone.Screen);
        }

        [Fact]
        public void UnreachableServerShowsTheErrorViewAndRetryStartsAgain()
        {
            var defaultProxy = HttpClient.DefaultProxy;
            using var phone = NewPhone();
            try
            {
                // Nothing listens on the discard port, so every start call fails to connect.
                HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");
                phone.Start();
                Assert.True(phone.WaitFor("Unable to Connect", Timeout), phone.Screen);
                Assert.DoesNotContain("<Login>", phone.Screen);
            }
            finally
            {
                HttpClient.DefaultProxy = defaultProxy;
            }

            phone.Execute("tap Retry");

            Assert.True(phone.WaitFor("Login to your Elvinia account", Timeout), phone.Screen);
        }
    }

    /// <summary>Removes the data folders of the phones a test started when the test ends.</summary>
    internal sealed class RemovesPhoneDataAttribute : BeforeAfterTestAttribute
    {
        public override void After(MethodInfo methodUnderTest)
        {
            StartTests.DataFolders.ForEach(folder => Directory.Delete(folder, true));
            StartTests.DataFolders.Clear();
        }
    }
}
