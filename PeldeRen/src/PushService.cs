using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Security.Authentication;
using ProtoDataModel;

namespace PeldeRen
{
    /// <summary>
    /// The service to register a client for push notifications.
    /// </summary>
    public class PushService : BaseService
    {

        #region Constructors

        /// <summary>
        /// Defaults to localhost:8081 over HTTPS, as an ANDROID_SMALL client of V1_0.
        /// </summary>
        public PushService() : this("localhost", 8081, ClientDeviceType.ANDROID_SMALL, ClientVersion.V1_0)
        {
        }

        /// <summary>
        /// Creates a new instance to communicate with the backend server. 
        /// Communication is through SSL.
        /// </summary>
        /// <param name="hostname">The hostname of the service, can be IP or name, without http_ in front.</param>
        /// <param name="port">The port of the service</param>
        /// <param name="clientDevice">The type of device you are using. See <ref>ClientDeviceType</ref> for details.</param>
        /// <param name="clientVersion">The version of the client app. Constants for this can be found in each app.</param>
        public PushService(String hostname, int port, ClientDeviceType clientDevice, ClientVersion clientVersion)
        {
            this.serializer = new SerializerImpl();
            // Always HTTPS. Constructing any service replaces the process-wide certificate
            // callback.
            this.transport = new HttpTransport(hostname, port, true, AcceptValidCertificates);

            this.clientDevice = clientDevice;
            this.clientVersion = clientVersion;
        }

        #endregion

        #region Service Methods

        /// <summary>
        /// Registers the user for push notifications, with service identified by the type.
        /// </summary>
        /// <param name="oldRegistrationId">The old registration Id, to be replaced by the new registration id, can be null.</param>
        /// <param name="registrationId">The unique identifier for this user to the push service.</param>
        /// <param name="type">The type of push service to register with.</param>
        /// <param name="language">The language code.</param>
        /// <param name="country">The country code.</param>
        /// <param name="credentials">The user login credentials.</param>
        public void registerForPush(String oldRegistrationId, String registrationId, 
        	ProtoDataModel.PushServiceType type, String language, String country, UserCredentials credentials)
        {
            // Null becomes "", so the parameter is always sent, as "oldRegistrationId=".
            oldRegistrationId = oldRegistrationId == null ? "" : oldRegistrationId;

            System.Collections.Generic.Dictionary<String, String> parameters = new System.Collections.Generic.Dictionary<String, String>();
            parameters.Add("oldRegistrationId", oldRegistrationId);
            parameters.Add("registrationId", registrationId);
            parameters.Add("type", "" + type);
            parameters.Add("language", language);
            parameters.Add("country", country);
            parameters.Add("clientVersion", "" + clientVersion);

            // Credentials are attached as headers although the path is public. The response body
            // is discarded, so server error messages do not surface.
            transport.sendRequest("services/public/registerForPush", "POST", parameters, credentials);
        }

        /// <summary>
        /// Unregisters the user from the push notifications.
        /// </summary>
        /// <param name="registrationId">The registrationId recived from the push service.</param>
        public void unregisterFromPush(String registrationId)
        {

            Dictionary<String, String> parameters = new Dictionary<String, String>();
            parameters.Add("registrationId", registrationId);
            parameters.Add("clientVersion", "" + clientVersion);

            // Sent without credentials; the registration is identified only by registrationId.
            transport.sendRequest("services/public/unregisterFromPush", "POST", parameters, null);
        }
        #endregion
    }

}
