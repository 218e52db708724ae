using System;
using System.Collections.Generic;
using ProtoDataModel;

namespace PeldeRen
{
    /// <summary>
    /// The service to post bugs.
    /// </summary>
    public class CommonService : BaseService
    {


        #region Constructors

        /// <summary>
        /// Defaults to localhost:8081 over HTTPS, as an ANDROID_SMALL client of V1_0.
        /// </summary>
        public CommonService() : this("localhost", 8081, ClientDeviceType.ANDROID_SMALL, ClientVersion.V1_0)
        {
        }

        /// <summary>
        /// Creates a new instance to communicate with the backend server. 
        /// Communication is through SSL.
        /// </summary>
        /// <param name="hostname">The hostname of the service, can be IP or name, without http_ in front.</param>
        /// <param name="port">The port of the service</param>
        /// <param name="clientDevice">The device type using it.</param>
        /// <param name="clientVersion">The version of the client app. Constants for this can be found in each app.</param>
        public CommonService(String hostname, int port, ClientDeviceType clientDevice, ClientVersion clientVersion)
        {
            this.serializer = new SerializerImpl();
            this.transport = new HttpTransport(hostname, port, true, AcceptValidCertificates);

            this.clientDevice = clientDevice;
            this.clientVersion = clientVersion;
        }

        #endregion

        #region Service Methods

        /// <summary>
        /// Used to report a bug.
        /// </summary>
        /// <param name="report">Report that contains the severity, the user feedback and logs about the bug</param>
        public void postBug(BugReportMessage report)
        {
            // Sent as the base64 of its protobuf bytes inside the form body.
            String serializedReport = serializer.serializeToBase64(report);

            Dictionary<String, String> parameters = new Dictionary<String, String>();
            parameters.Add("clientVersion", "" + clientVersion);
            parameters.Add("report", serializedReport);

            // Public path without credentials. The response body is never parsed, so only
            // transport failures such as WebException reach the caller, not server error messages.
            transport.sendRequest("services/public/postBug", "POST", parameters, null);
        }
        #endregion
    }

}
