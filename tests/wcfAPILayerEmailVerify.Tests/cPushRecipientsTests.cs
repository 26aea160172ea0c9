using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.ServiceModel.Web;
using Newtonsoft.Json.Linq;
using Xunit;

namespace wcfAPILayerEmailVerify.Tests
{
    // Each test serves cPushRecipients as the host does, and calls it over HTTP.
    public class cPushRecipientsTests : IDisposable
    {
        const string sBaseAddress = "http://localhost:8095/";
        static string sLogFile = Path.Combine(ConfigurationManager.AppSettings["LogDirPath"], string.Format("{0:yyyy-MM-dd}.txt", DateTime.Now));
        WebServiceHost host = new WebServiceHost(typeof(cPushRecipients), new Uri(sBaseAddress));

        public cPushRecipientsTests()
        {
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
                return JObject.Parse(client.DownloadString(string.Format("{0}{1}?sEmail={2}", sBaseAddress, sOperation, Uri.EscapeDataString(sEmail))));
            }
        }

        [Theory]
        [InlineData("ZeroBounceGetEmailVerificationStatus")]
        [InlineData("APILayerGetEmailVerificationStatus")]
        public void EmptyEmailAnswersBadRequest(string sOperation)
        {
            Assert.Equal(404, (int)Get(sOperation, "")["ecode"]);
        }

        [Fact]
        public void RoleAddressSkipsValidationAndIsLogged()
        {
            JObject res = Get("ZeroBounceGetEmailVerificationStatus", "support@example.com");

            Assert.Equal(200, (int)res["ecode"]);
            Assert.Equal("skipped validation", (string)res["eres"]["remarks"]);
            Assert.Contains("Email verification not done for emailid: support@example.com", File.ReadAllText(sLogFile));
        }
    }
}
