using System;

namespace wcfAPILayerEmailVerify
{
    // ZeroBounce's v2 validate answer: only the members that cPushRecipients reads.
    public class cVerifiedZeroBounceResponse
    {
        public string domain { get; set; }
        public string status { get; set; }
        /// <summary>
        /// A string, not a bool, because ZeroBounce sends "true" or "false" as text.
        /// </summary>
        public string mx_found { get; set; }
        public string smtp_provider { get; set; }
        public bool free_email { get; set; }
    }
}
