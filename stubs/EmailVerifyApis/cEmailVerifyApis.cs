// Stand-in for the two outside email-verification APIs, which can't be reached from here:
// ZeroBounce's GET /v2/validate and apilayer mailboxlayer's GET /api/check. Each answer is worked
// out from the email it is given and a short table of domains that stands in for DNS and the
// providers' lists of free-mail and disposable domains.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;

namespace EmailVerifyApis
{
    public class cEmailVerifyApis
    {
        // The domains that have mail servers: their SMTP provider, and whether they are free-mail or disposable.
        static readonly Dictionary<string, (string sProvider, bool bFree, bool bDisposable)> dDomains =
            new Dictionary<string, (string sProvider, bool bFree, bool bDisposable)>
        {
            { "contoso.com", ("microsoft", false, false) },
            { "gmail.com", ("google", true, false) },
            { "yahoo.com", ("yahoo", true, false) },
            { "mailinator.com", ("mailinator", false, true) }
        };

        public static void Main(string[] args)
        {
            string sPrefix = (args.Length > 0) ? args[0] : "http://localhost:8091/";
            Start(sPrefix);
            Console.WriteLine("EmailVerifyApis stand-in serving at {0}", sPrefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(string sPrefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(sPrefix);
            listener.Start();
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
            return listener;
        }

        static void Serve(HttpListener listener)
        {
            try
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    // Only the email parameter is read; the real ZeroBounce and mailboxlayer also
                    // require an api_key or access_key and refuse calls without one.
                    string sAnswer = Answer(ctx.Request.Url.AbsolutePath, ctx.Request.QueryString["email"] ?? "");
                    ctx.Response.StatusCode = (sAnswer == null) ? 404 : 200;
                    ctx.Response.ContentType = "application/json";
                    byte[] bytes = Encoding.UTF8.GetBytes(sAnswer ?? "{}");
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        static string Answer(string sPath, string sEmail)
        {
            bool bFormatValid = Regex.IsMatch(sEmail, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
            string sDomain = (sEmail.IndexOf("@") >= 0) ? sEmail.Substring(sEmail.LastIndexOf("@") + 1).ToLowerInvariant() : "";
            bool bMxFound = dDomains.TryGetValue(sDomain, out var domain);
            bool bSmtpCheck = bFormatValid && bMxFound;

            if (sPath == "/v2/validate")
            {
                // Status is only valid or invalid here; real ZeroBounce also answers catch-all,
                // unknown and others.
                return JsonConvert.SerializeObject(new { address = sEmail, status = bSmtpCheck ? "valid" : "invalid", domain = sDomain,
                    mx_found = bMxFound ? "true" : "false", smtp_provider = domain.sProvider, free_email = domain.bFree });
            }
            if (sPath == "/api/check")
            {
                // 0.2 for the format, 0.2 for mail servers, 0.4 for the SMTP check.
                double score = ((bFormatValid ? 2 : 0) + (bMxFound ? 2 : 0) + (bSmtpCheck ? 4 : 0)) / 10.0;
                return JsonConvert.SerializeObject(new { email = sEmail, domain = sDomain, format_valid = bFormatValid, mx_found = bMxFound,
                    smtp_check = bSmtpCheck, disposable = domain.bDisposable, free = domain.bFree, score = score });
            }
            return null;
        }
    }
}
