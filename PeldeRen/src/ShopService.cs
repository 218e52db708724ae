using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using ProtoDataModel;

namespace PeldeRen
{

    /// <summary>
    ///  The service to provide access to buying data and validating receipts.
    /// </summary>
    public class ShopService : BaseService
    {

        #region Constructors

        /// <summary>
        /// Defaults to localhost:8081 over HTTPS, as an ANDROID_SMALL client of V1_0.
        /// </summary>
        public ShopService() : this("localhost", 8081, ClientDeviceType.ANDROID_SMALL, ClientVersion.V1_0)
        {
        }

        /// <summary>
        /// Creates a new instance to communicate with the backend server. 
        /// Communication is through SSL.
        /// </summary>
        /// <param name="hostname">The hostname of the service, can be IP or name, without http:// in front.</param>
        /// <param name="port">The port of the service</param>
        /// <param name="clientDevice">The device type using it</param>
        /// <param name="clientVersion">The version of the app. Constants for this can be found in each app.</param>
        public ShopService(string hostname, int port, ClientDeviceType clientDevice, ClientVersion clientVersion)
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
        /// Buy a puzzle set with promo items.
        /// </summary>
        /// <param name="puzzleId">The id of the puzzle to buy.</param>
        /// <param name="price">The price of all items in the puzzle.</param>
        /// <param name="credentials">The user login credentials.</param>
        /// <returns>The items that were bought.</returns>
        public PurchasedPuzzlesMessage buyPuzzle(String puzzleId, int price, UserCredentials credentials)
        {

            Dictionary<String, String> parameters = new Dictionary<String, String>();
            // The purchase calls send the device type as well as the client version.
            parameters.Add("device", "" + clientDevice);
            parameters.Add("clientVersion", "" + clientVersion);
            parameters.Add("puzzleId", puzzleId);
            parameters.Add("price", price.ToString());

            // Credentials travel as authId, authIdType and accessToken headers.
            Stream responseStream = transport.sendRequest("services/secure/buyPuzzle", "POST", parameters, credentials);
            PurchasedPuzzlesMessage response = null;

            try
            {
                response = serializer.deserializeFromStream<PurchasedPuzzlesMessage>(responseStream);
            }
            catch(ProtoException)
            {
                // Server errors such as INSUFFICIENT_FUNDS or ENTITY_ALREADY_OWNED surface here as
                // InsufficientFundsException or EntityAlreadyOwnedException.
                handleError(responseStream);
            }
            finally
            {
                responseStream.Close();
            }

            // Null when handleError met an error type it does not map.
            return response;
        }

        /// <summary>
        /// Buy a promo item, without the need to buy a puzzle.
        /// </summary>
        /// <param name="itemId">The id of the promo item to buy.</param>
        /// <param name="price">The price of the seperate item in this specified currency</param>
        /// <param name="credentials">The user login credentials.</param>
        /// <returns>The promo item that was bought.</returns>
        public PurchasedPuzzlesMessage buyPromoItem(String itemId, int price, UserCredentials credentials) 
        {

            Dictionary<String, String> parameters = new Dictionary<String, String>();
            parameters.Add("device", "" + clientDevice);
            parameters.Add("clientVersion", "" + clientVersion);
            parameters.Add("itemId", itemId);
            parameters.Add("price", price.ToString());

            Stream responseStream = transport.sendRequest("services/secure/buyPromoItem", "POST", parameters, credentials);
            PurchasedPuzzlesMessage response = null;

            try
            {
                response = serializer.deserializeFromStream<PurchasedPuzzlesMessage>(responseStream);
            }
            catch(ProtoException)
            {
                // Server errors such as INSUFFICIENT_FUNDS or OFFER_EXPIRED surface here as the
                // matching exceptions.
                handleError(responseStream);
            }
            finally
            {
                responseStream.Close();
            }

            // Null when handleError met an error type it does not map.
            return response;
        }

        /// <summary>
        /// Used to let the Backend server redeem a purchase receipt. The receipt is
        /// sent to the app store system (e.g., Google play) to test receipt is valid,
        /// The receipt can only be successfully redeemed only oneTime.
        /// </summary>
        /// <param name="receipt">The receipt containing the purchase data, and the
        /// signature created by the store system.</param>
        /// <param name="credentials">The user login credentials.</param>
        /// <param name="country">The country where purchased.</param>
        /// <returns>Info about the bought goods.</returns>
        public RedemptionResponseMessage redeemReceipt(ReceiptMessage receipt, UserCredentials credentials, String country)
        {

            // The receipt travels as the base64 of its protobuf bytes; an unserializable type
            // throws SerializationException before any request is sent.
            String receiptStr = serializer.serializeToBase64(receipt);

            Dictionary<String, String> parameters = new Dictionary<String, String>();
            parameters.Add("clientVersion", "" + clientVersion);
            parameters.Add("receipt", receiptStr);
            parameters.Add("country", country);

            Stream responseStream = transport.sendRequest("services/secure/redeemReceipt", "POST", parameters, credentials);
            RedemptionResponseMessage response = null;

            try
            {
                response = serializer.deserializeFromStream<RedemptionResponseMessage>(responseStream);
            }
            catch(ProtoException)
            {
                // RECEIPT_INVALID and RECEIPT_ALREADY_REDEEMED come back through here as
                // ReceiptNotValidException and ReceiptAlreadyRedeemedException.
                handleError(responseStream);
            }
            finally
            {
                responseStream.Close();
            }

            return response;
        }

        /// <summary>
        /// Request a new Google Developer Payload. The Payload itself can only be used
        /// once, but the payload can be used in multiple purchase calls.
        /// </summary>
        /// <param name="credentials">The user login credentials</param>
        /// <returns>A new payload for Google Developer requests.</returns>
        /// <exception cref="SerializationException"> when the serialization of the response is not possible</exception>
        /// <exception cref="AuthenticationException">if the user can not be identified</exception>
        public String getNewGoogleDeveloperPayload(UserCredentials credentials)
        {

            Dictionary<String, String> parameters = new Dictionary<String, String>();
            parameters.Add("clientVersion", "" + clientVersion);

            // GET, so for V1_0 the URL ends
            // "/services/secure/getNewGoogleDeveloperPayload?clientVersion=V1_0".
            Stream responseStream = transport.sendRequest("services/secure/getNewGoogleDeveloperPayload", "GET", parameters, credentials);
            DeveloperPayloadMessage developerPayloadMessage = null;

            try
            {
                developerPayloadMessage = serializer.deserializeFromStream<DeveloperPayloadMessage>(responseStream);
            }
            catch(ProtoException)
            {
                handleError(responseStream);
            }
            finally
            {
                responseStream.Close();
            }

            // Null when handleError met an error type it does not map.
            return developerPayloadMessage != null ? developerPayloadMessage.payload : null;
        }

        /// <summary>
        /// Get puzzle data required on the client, including the store where to buy them.
        /// </summary>
        /// <param name="credentials">The user login credentials</param>
        /// <param name="language">The language of the data to return.</param>
        /// <param name="country">The country of the data to return.</param>
        /// <returns>The puzzle data.</returns>
        public CombinedInfoMessage getCombinedInfo(UserCredentials credentials, String language, String country)
        {
            Dictionary<String, String> parameters = new Dictionary<String, String>();
            parameters.Add("device", "" + clientDevice);
            parameters.Add("clientVersion", "" + clientVersion);
            parameters.Add("language", language);
            parameters.Add("country", country);

            // Example query for ANDROID_SMALL, V1_0, "en", "DE":
            // "?device=ANDROID_SMALL&clientVersion=V1_0&language=en&country=DE", in the
            // dictionary's enumeration order.
            Stream responseStream = transport.sendRequest("services/secure/getCombinedInfo", "GET", parameters, credentials);
            CombinedInfoMessage combinedInfo = null;

            try
            {
                combinedInfo = serializer.deserializeFromStream<CombinedInfoMessage>(responseStream);
            }
            catch(ProtoException)
            {
                handleError(responseStream);
            }
            finally
            {
                responseStream.Close();
            }

            // Null when handleError met an error type it does not map.
            return combinedInfo;
        }
        #endregion
    }
}
