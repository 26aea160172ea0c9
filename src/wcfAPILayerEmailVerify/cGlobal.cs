using System;
using System.Web;
using System.Net;
using System.Security;
using System.Security.Cryptography;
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

namespace wcfAPILayerEmailVerify
{
    public class cGlobal
    {
        public cGlobal()
        {
        }
    }

    /// <summary>
    /// WebClient has no timeout property of its own, so this subclass applies Timeout to each
    /// request it creates.
    /// </summary>
    public class WebClientOverride : WebClient
    {
        public int Timeout { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebClientOverride" /> class with default timeout of 60000 milliseconds (60 seconds).
        /// </summary>
        public WebClientOverride()
          : this(60000)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebClientOverride" /> class.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        public WebClientOverride(int timeout)
          : base()
        {
            // Milliseconds, as WebRequest.Timeout expects: 60000 is 60 seconds.
            this.Timeout = timeout;
        }

        /// <summary>
        /// Returns a <see cref="T:System.Net.WebRequest" /> object for the specified resource.
        /// </summary>
        /// <param name="address">A <see cref="T:System.Uri" /> that identifies the resource to request.</param>
        /// <returns>
        /// A new <see cref="T:System.Net.WebRequest" /> object for the specified resource.
        /// </returns>
        protected override WebRequest GetWebRequest(Uri address)
        {
            // Timeout is read at every request, so changing it on an existing client affects later
            // downloads on that client.
            var request = base.GetWebRequest(address);

            if (request != null)
            {
                // A request that runs past this limit throws a WebException from the download
                // call.
                request.Timeout = this.Timeout;
            }

            return request;
        }
    }
}
