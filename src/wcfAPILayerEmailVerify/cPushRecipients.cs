/*
 * Implements a web service contract that checks an email address against one of two external
 * verification APIs. Each reply is mapped into a shared cRetValSndyEmailResp, wrapped in a
 * cRetValSndy whose ecode holds an eVerificationStatus value. Both methods start from FAILURE with
 * a null payload. They return BAD_REQUEST for empty input, SUCCESS once a reply deserializes, and
 * EXCEPTION when the call or the parse throws, logging through KeyMaintenance.cLog. The first
 * method also forwards the caller's IP from the WCF operation context and skips the lookup for
 * role-style addresses.
 */
using System;
using System.Web;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Activation;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Xml.Serialization;
using System.Net.Http;
using Newtonsoft.Json;
using System.Configuration;
using System.Web.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;


namespace wcfAPILayerEmailVerify
{
    public class cPushRecipients : IPushRecipients
    {
        /// <summary>
        /// Reads the remote address of the current WCF request. It returns an empty string when
        /// that property is missing or reading it throws, for example when there is no current
        /// operation context.
        /// </summary>
        public string GetClientIpAddress()
        {
            string clientIp = "";

            try
            {
                RemoteEndpointMessageProperty clientEndpoint =
                  OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
                if (clientEndpoint != null)
                {
                    clientIp = clientEndpoint.Address;
                }
            }
            catch (Exception)
            {

            }

            return clientIp;
        }

        /// <summary>
        /// Uses the key and URL format from the ZeroBounceKey and ZeroBounceEndpoint settings. The
        /// score is not taken from the reply but fixed at 0.8 or 0.6.
        /// </summary>
        public cRetValSndy ZeroBounceGetEmailVerificationStatus(string sEmail)
        {
            // This result stays FAILURE with a null payload only when the reply deserializes to
            // null, such as the JSON literal null.
            cRetValSndy res = new cRetValSndy { ecode = (int)cGlobalSettings.eVerificationStatus.FAILURE, eres = null };

            cRetValSndyEmailResp o = new cRetValSndyEmailResp();
            o.semail = sEmail;
            KeyMaintenance.cLog log = new KeyMaintenance.cLog();

            try
            {
                if (string.IsNullOrEmpty(sEmail))
                {
                    res = new cRetValSndy { ecode = (int)cGlobalSettings.eVerificationStatus.BAD_REQUEST, eres = o };
                }
                else
                {
                    // A prefix matches anywhere in the address, so xsupport@ also matches.
                    // Matching is case-sensitive, so Support@ is still looked up. Matched
                    // addresses get fixed passing values with a score of 0.8.
                    if((sEmail.IndexOf("support@") >= 0) || (sEmail.IndexOf("admin@") >= 0) || (sEmail.IndexOf("info@") >= 0) || 
                        (sEmail.IndexOf("no-reply@") >= 0) || (sEmail.IndexOf("notifications@") >= 0))
                    {
                        o.semail = sEmail;             
                        o.sdomain = "";
                        o.format_valid = 1;
                        o.mx_found = 1;
                        o.smtp_check = 1;
                        o.IsVerified = 1;
                        o.IsConsiderable = 1;
                        o.IsNlConsiderable = 1;
                        o.remarks = "skipped validation";
                        o.score = 0.8M;
                        o.disposable = 0;
                        res = new cRetValSndy { ecode = (int)cGlobalSettings.eVerificationStatus.SUCCESS, eres = o };
                        log.WriteLogFile(string.Format("cPushRecipients::GetEmailVerificationStatus(): Email verification not done for emailid: {0}", sEmail));
                    }
                    else
                    {               
                        o._TimedOutEx = false;
                        // ServicePointManager is process-wide, so this protocol choice also
                        // applies to every later request in the process.
                        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        WebClientOverride client = new WebClientOverride(60000);

                        string sZeroBounceKey = Convert.ToString(ConfigurationManager.AppSettings["ZeroBounceKey"]);
                        string sIp = GetClientIpAddress();

                        string sEmailEncoded = HttpUtility.UrlEncode(sEmail);
                        string sIpEncoded = HttpUtility.UrlEncode(sIp);

                        // The configured endpoint is a format string: {0} receives the key, {1}
                        // the URL-encoded email and {2} the URL-encoded caller IP, which is empty
                        // when none was found.
                        string sEndpoint = string.Format(Convert.ToString(ConfigurationManager.AppSettings["ZeroBounceEndpoint"]), sZeroBounceKey, sEmailEncoded, sIpEncoded);

                        var jsonString = client.DownloadString(sEndpoint);
                        cVerifiedZeroBounceResponse obj = JsonConvert.DeserializeObject<cVerifiedZeroBounceResponse>(jsonString);

                        if (null != obj)
                        {
                            o.semail = sEmail;
                            o.sdomain = obj.domain;
                            // Reply fields are compared exactly. format_valid is 1 only for status
                            // "valid" and mx_found only for the text "true". smtp_check is 1
                            // whenever any SMTP provider is named.
                            o.format_valid = (obj.status == "valid") ? 1 : 0;
                            o.mx_found = (obj.mx_found == "true") ? 1 : 0;
                            o.smtp_check = (!string.IsNullOrEmpty(obj.smtp_provider)) ? 1 : 0;                          
                            o.IsVerified = 1;
                            o.IsConsiderable = ((o.format_valid == 1) && (o.mx_found == 1)) ? 1 : 0;
                            // Example: with status valid, mx_found true and free_email true,
                            // IsConsiderable is 1 but IsNlConsiderable is 0, so the score becomes
                            // 0.6. A non-free address with the same values scores 0.8.
                            o.IsNlConsiderable = ((o.format_valid == 1) && (o.mx_found == 1) && !(obj.free_email)) ? 1 : 0;
                            o.remarks = "daily verification";
                            o.score = (o.IsNlConsiderable == 1) ? 0.8M : 0.6M;
                            // This reply is not mapped to disposable, so it is reported as 0 here.
                            o.disposable = 0;
                            res = new cRetValSndy { ecode = (int)cGlobalSettings.eVerificationStatus.SUCCESS, eres = o };
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // _TimedOutEx is set for any exception, including JSON parse errors, not only
                // timeouts.
                o._TimedOutEx = true;
                o.IsVerified = 0;
                log.WriteLogFile(string.Format("cPushRecipients::GetEmailVerificationStatus():, Exception Raised: {0}", exc.ToString()));
                res = new cRetValSndy { ecode = (int)cGlobalSettings.eVerificationStatus.EXCEPTION, eres = o };
            }

            return res;
        }

        /// <summary>
        /// The APILayerEndpoint setting must already hold a query string, because the email is
        /// appended as &amp;email=. Unlike the other method, this one sends no IP, skips no
        /// addresses and leaves the process TLS setting unchanged.
        /// </summary>
        public cRetValSndy APILayerGetEmailVerificationStatus(string sEmail)
        {
            cRetValSndy res = new cRetValSndy { ecode = (int)cGlobalSettings.eVerificationStatus.FAILURE, eres = null };
            
            cRetValSndyEmailResp o = new cRetValSndyEmailResp();
            o.semail = sEmail;
            KeyMaintenance.cLog log = new KeyMaintenance.cLog();  

            try
            {
                if(string.IsNullOrEmpty(sEmail))
                {
                    res = new cRetValSndy { ecode = (int)cGlobalSettings.eVerificationStatus.BAD_REQUEST, eres = o };
                }
                else
                {
                    o._TimedOutEx = false;
                    // The 60000 ms timeout is applied to each request this client makes through
                    // the overridden GetWebRequest.
                    WebClientOverride client = new WebClientOverride(60000);
                    string sAPILayerEndpoint = Convert.ToString(ConfigurationManager.AppSettings["APILayerEndpoint"]);
                    string sEndpoint = String.Format("{0}&email={1}", sAPILayerEndpoint, HttpUtility.UrlEncode(sEmail));

                    var jsonString = client.DownloadString(sEndpoint);               
                    cVerifiedEmailResp obj = JsonConvert.DeserializeObject<cVerifiedEmailResp>(jsonString);

                    if(null != obj)
                    {            
                        o.semail = sEmail;
                        o.sdomain = obj.domain;
                        o.format_valid = obj.format_valid == true ? 1 : 0;
                        o.IsVerified = 1;
                        o.IsConsiderable = ((obj.format_valid == true) && (obj.mx_found == true) && (obj.smtp_check == true))?1:0;
                        // Example: a score of 0.5 with format, MX and SMTP checks true and not
                        // disposable gives 1 here. A score of exactly 0.4 gives 0, because the
                        // comparison is strict.
                        o.IsNlConsiderable = ((obj.score > 0.4) && (obj.format_valid == true) && (obj.mx_found == true) && (obj.smtp_check == true) && (!obj.disposable)) ? 1 : 0;
                        o.mx_found = (obj.mx_found == true)?1:0;
                        o.remarks = "daily verification";
                        o.score = Convert.ToDecimal(obj.score);
                        o.smtp_check = (obj.smtp_check == true)?1:0;
                        o.disposable = (obj.disposable == true)?1:0;
                        res = new cRetValSndy { ecode = (int)cGlobalSettings.eVerificationStatus.SUCCESS, eres = o };
                    }              
                }
            }
            catch(Exception exc)
            {
                o._TimedOutEx = true;
                o.IsVerified = 0;
                log.WriteLogFile(string.Format("cPushRecipients::GetEmailVerificationStatus():, Exception Raised: {0}", exc.ToString()));              
                res = new cRetValSndy { ecode = (int)cGlobalSettings.eVerificationStatus.EXCEPTION, eres = o };
            }
           
            return res;
        }
    }

    [DataContract]
    public class cGlobalSettings
    {
        /// <summary>
        /// These values are sent to callers as plain ints in cRetValSndy.ecode.
        /// </summary>
        public enum eVerificationStatus
        {
            SUCCESS = 200,
            FAILURE = 400,
            BAD_REQUEST = 404,
            EXCEPTION = 500
        }
        public cGlobalSettings()
        {

        }

    }

    [Serializable]
    [DataContract]
    public class cRetValSndy
    {
        /// <summary>
        /// Holds an eVerificationStatus value cast to int.
        /// </summary>
        [DataMember]
        public int ecode { get; set; }
        /// <summary>
        /// Null only in the FAILURE case; BAD_REQUEST and EXCEPTION results still carry the
        /// payload.
        /// </summary>
        [DataMember]
        public cRetValSndyEmailResp eres { get; set; }
    }

    /// <summary>
    /// Flag fields use 1 for yes and 0 for no. IsVerified is 1 after a lookup or a skipped role
    /// address and 0 after an exception. A BAD_REQUEST result leaves every flag at 0, with only
    /// semail set.
    /// </summary>
    public class cRetValSndyEmailResp
    {
        public string semail { get; set; }
        public string sdomain { get; set; }
        public int format_valid { get; set; }
        public int smtp_check { get; set; }
        public int mx_found { get; set; }
        public int IsVerified { get; set; }
        public int IsConsiderable { get; set; }
        public int IsNlConsiderable { get; set; }
        public int disposable { get; set; }
        public decimal score { get; set; }
        public string remarks { get; set; }
        public bool _TimedOutEx { get; set; }
    }
}
