/*
 * Runs cPushRecipients in-process on a fixed local port and drives its two operations over HTTP,
 * checking the JSON fields ecode and eres. xunit builds a new class instance for each test, so
 * every test opens its own host in the constructor, starts with no log file for the day, and
 * closes the host in Dispose. The rating tests start the cEmailVerifyApis listener only around
 * their single call, while the failure tests start none.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.ServiceModel.Web;
using System.Web.Util;
using EmailVerifyApis;
using Newtonsoft.Json.Linq;
using Xunit;

namespace wcfAPILayerEmailVerify.Tests
{
    // Each test serves cPushRecipients as the host does, and calls it over HTTP.
    public class cPushRecipientsTests : IDisposable
    {
        const string sBaseAddress = "http://localhost:8095/";
        const string sApisAddress = "http://localhost:8096/";
        /// <summary>
        /// This is built once when the class loads: the LogDirPath app setting joined with a file
        /// named after today's date as yyyy-MM-dd.txt.
        /// </summary>
        static string sLogFile = Path.Combine(ConfigurationManager.AppSettings["LogDirPath"], string.Format("{0:yyyy-MM-dd}.txt", DateTime.Now));
        WebServiceHost host = new WebServiceHost(typeof(cPushRecipients), new Uri(sBaseAddress));

        public cPushRecipientsTests()
        {
            // Under Mono, HttpUtility's first read of its encoder setting swaps in ASP.NET's configuration, which
            // finds no App.config in xunit's own AppDomain; the default encoder skips that read.
            HttpEncoder.Current = HttpEncoder.Default;
            // Deleting the day's log first lets the Contains checks see only lines written during
            // this test.
            if (File.Exists(sLogFile))
            {
                File.Delete(sLogFile);
            }
            host.Open();
        }

        public void Dispose()
        {
            host.Close();
        }

        static JObject Get(string sOperation, string sEmail)
        {
            using (WebClient client = new WebClient())
            {
                // The query key sEmail matches the operation's parameter name, which WebGet binds
                // by default. EscapeDataString percent-encodes the '@' and any other reserved
                // characters.
                return JObject.Parse(client.DownloadString(string.Format("{0}{1}?sEmail={2}", sBaseAddress, sOperation, Uri.EscapeDataString(sEmail))));
            }
        }

        [Fact]
        public void HostServesItsBaseAddressUntilEnter()
        {
            // Runs the console host as a separate process on port 8097 so it does not clash with
            // this class's host on 8095. Both standard streams are redirected so the test can read
            // the start-up line and later send Enter.
            Process process = Process.Start(new ProcessStartInfo("mono", "wcfAPILayerEmailVerify.Host.exe http://localhost:8097/")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            Assert.Contains("http://localhost:8097/", process.StandardOutput.ReadLine());
            using (WebClient client = new WebClient())
            {
                Assert.Contains("\"ecode\":404", client.DownloadString("http://localhost:8097/APILayerGetEmailVerificationStatus?sEmail="));
            }
            // The blank line ends the host's Console.ReadLine, after which it closes; the test
            // waits up to ten seconds for the process to exit.
            process.StandardInput.WriteLine();
            Assert.True(process.WaitForExit(10000));
        }

        [Theory]
        [InlineData("ZeroBounceGetEmailVerificationStatus")]
        [InlineData("APILayerGetEmailVerificationStatus")]
        public void EmptyEmailAnswersBadRequest(string sOperation)
        {
            // DownloadString would throw on an HTTP error, so the 404 is expected inside a
            // successful JSON body.
            Assert.Equal(404, (int)Get(sOperation, "")["ecode"]);
        }

        [Fact]
        public void RoleAddressSkipsValidationAndIsLogged()
        {
            // No verification listener is started here, so the expected answer must come without
            // one.
            JObject res = Get("ZeroBounceGetEmailVerificationStatus", "support@example.com");

            Assert.Equal(200, (int)res["ecode"]);
            Assert.Equal("skipped validation", (string)res["eres"]["remarks"]);
            Assert.Contains("Email verification not done for emailid: support@example.com", File.ReadAllText(sLogFile));
        }

        /// <summary>
        /// Worked through cEmailVerifyApis's table: contoso.com is neither free nor disposable, and
        /// mailboxlayer scores it 0.2+0.2+0.4 = 0.8, so IsNlConsiderable is 1. gmail.com is free
        /// and mailinator.com is disposable, so IsNlConsiderable is 0, yet all three still rate
        /// IsConsiderable 1.
        /// </summary>
        [Theory]
        [InlineData("ZeroBounceGetEmailVerificationStatus", "jane@contoso.com", 1)]
        [InlineData("APILayerGetEmailVerificationStatus", "jane@contoso.com", 1)]
        [InlineData("ZeroBounceGetEmailVerificationStatus", "jane@gmail.com", 0)]
        [InlineData("APILayerGetEmailVerificationStatus", "jane@mailinator.com", 0)]
        public void StandInAnswerIsRated(string sOperation, string sEmail, int iNlConsiderable)
        {
            HttpListener apis = cEmailVerifyApis.Start(sApisAddress);
            JObject res;
            try
            {
                res = Get(sOperation, sEmail);
            }
            finally
            {
                // Closing in finally frees port 8096 even when the call throws, so the next test
                // can start the listener again.
                apis.Close();
            }

            Assert.Equal(200, (int)res["ecode"]);
            Assert.Equal(1, (int)res["eres"]["IsConsiderable"]);
            Assert.Equal(iNlConsiderable, (int)res["eres"]["IsNlConsiderable"]);
        }

        [Theory]
        [InlineData("ZeroBounceGetEmailVerificationStatus")]
        [InlineData("APILayerGetEmailVerificationStatus")]
        public void StoppedStandInAnswersExceptionAndIsLogged(string sOperation)
        {
            // With no verification listener started, the call is expected to end in the exception
            // path rather than a rating.
            JObject res = Get(sOperation, "jane@contoso.com");

            Assert.Equal(500, (int)res["ecode"]);
            Assert.True((bool)res["eres"]["_TimedOutEx"]);
            Assert.Contains("Exception Raised", File.ReadAllText(sLogFile));
        }
    }
}
