/*
 * Declares two JSON GET operations. Each takes the email as the query parameter sEmail and answers
 * with a cRetValSndy, reached at the base address followed by the operation name.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace wcfAPILayerEmailVerify
{
    [ServiceContract]
    public interface IPushRecipients
    {
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        cRetValSndy ZeroBounceGetEmailVerificationStatus(string sEmail);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        cRetValSndy APILayerGetEmailVerificationStatus(string sEmail);
    }
}
