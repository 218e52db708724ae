using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using ProtoDataModel;

namespace PeldeRen
{

    /// <summary>
    /// The service to register and login new users.
    /// </summary>
    public class UserService : BaseService
    {

        #region Constructors

        /// <summary>
        /// Defaults to localhost:8081 over HTTPS, as an ANDROID_SMALL client of V1_0.
        /// </summary>
        public UserService() : this("localhost", 8081, ClientDeviceType.ANDROID_SMALL, ClientVersion.V1_0)
        {
        }

        /// <summary>
        /// Create a new instance to communicate with the Backendserver. Uses a SSL
        /// connection.
        /// </summary>
        /// <param name="hostname">The hostname of the service, can be IP or name, without http:// in front</param>
        /// <param name="port">The port of the service</param>
        /// <param name="clientDevice">The clientDevice using it</param>
        /// <param name="clientVersion">The version of the client app. Constants can be found in each app.</param>
        public UserService(string hostname, int port, ClientDeviceType clientDevice, ClientVersion clientVersion)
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
        /// Register to the backend service.
        /// </summary>
        /// <param name="authId">The authentication id the user was registered with.</param>
        /// <param name="authIdType">The type of authentication the id belongs to.</param>
        /// <param name="storeType">The store you are using.</param>
        /// <returns>The registrationResponseMessage from the server.</returns>
        public RegistrationResponseMessage registerUser(String authId, AuthIdType authIdType, StoreType storeType)
        {

            Dictionary<String, String> parameters = new Dictionary<String, String>();
            // Enums are sent as their member names, e.g. "V1_0"; a null authId is sent as
            // "authId=".
            parameters.Add("clientVersion", "" + clientVersion);
            parameters.Add("authId", authId);
            parameters.Add("authIdType", "" + authIdType);
            parameters.Add("storeType", "" + storeType);

            // Public path, so no credential headers are sent.
            Stream responseStream = transport.sendRequest("services/public/registerUser", "POST", parameters, null);
            RegistrationResponseMessage retVal = null;

            try
            {
                retVal = serializer.deserializeFromStream<RegistrationResponseMessage>(responseStream);
            }
            catch (ProtoException)
            {
                // ProtoException means the body was not a RegistrationResponseMessage; it is read
                // again as an ErrorMessage, which throws the matching exception.
                handleError(responseStream);
            }
            finally
            {
                // Closed even when handleError throws.
                responseStream.Close();
            }

            // Null when the server sent an error type that handleError does not map.
            return retVal;
        }

        /// <summary>
        /// Register to the backend service.
        /// </summary>
        /// <param name="storeType">The store you are using.</param>
        /// <returns>The registrationResponseMessage from the server.</returns>
        public RegistrationResponseMessage registerUser(StoreType storeType)
        {

            // This overload sends no authId or authIdType.
            Dictionary<String, String> parameters = new Dictionary<String, String>();
            parameters.Add("clientVersion", "" + clientVersion);
            parameters.Add("storeType", "" + storeType);

            Stream responseStream = transport.sendRequest("services/public/registerUser", "POST", parameters, null);
            RegistrationResponseMessage retVal = null;

            try
            {
                retVal = serializer.deserializeFromStream<RegistrationResponseMessage>(responseStream);
            }
            catch (ProtoException)
            {
                handleError(responseStream);
            }
            finally
            {
                responseStream.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Connects a temp user with an authentication provider.
        /// </summary>
        /// <param name="credentials">The login credentials with which you can prove, that you
        /// control the first authId</param>
        /// <param name="newAuthId">The new authentication id for the user, which will , after
        /// connecting the current user to one authentication provider,
        /// have two authIds, one for each authentication provider.</param>
        /// <param name="newAuthIdType">The type of the new authId.</param>
        /// <returns>The registrationResponseMessage from the server.</returns>
        public RegistrationResponseMessage connectTempUserToAuthenticationProvider(UserCredentials credentials,
            String newAuthId, AuthIdType newAuthIdType)
        {

            Dictionary<String, String> parameters = new Dictionary<String, String>();
            parameters.Add("clientVersion", "" + clientVersion);
            // The new id goes in the parameters; the credentials, sent as headers, prove control
            // of the existing id.
            parameters.Add("authId", newAuthId);
            parameters.Add("authIdType", "" + newAuthIdType);

            Stream responseStream = transport.sendRequest(
                "services/secure/connectTempUserToAuthenticationProvider", "POST", parameters, credentials);
            RegistrationResponseMessage retVal = null;
            try
            {
                retVal = serializer.deserializeFromStream<RegistrationResponseMessage>(responseStream);
            }
            catch (ProtoException)
            {
                handleError(responseStream);
            }
            finally
            {
                responseStream.Close();
            }

            return retVal;
        }

        #endregion

    }

}
