using System;

namespace wcfAPILayerEmailVerify
{
    // mailboxlayer's check answer: only the members that cPushRecipients reads.
    public class cVerifiedEmailResp
    {
        /// <summary>
        /// Member names match the JSON keys of the answer, so they stay in snake case.
        /// </summary>
        public string domain { get; set; }
        public bool format_valid { get; set; }
        public bool mx_found { get; set; }
        public bool smtp_check { get; set; }
        public bool disposable { get; set; }
        public double score { get; set; }
    }
}
