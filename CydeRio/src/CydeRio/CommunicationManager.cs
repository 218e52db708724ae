/*
 * Wraps the client's backend calls. Initialize picks the store, auth and push types from the
 * platform and builds the user, shop and push services, so it has to run before any request. Each
 * request first gets credentials through RequestUserCredentials, which returns the stored ones or
 * registers a user through RegisterUser. It then runs a service call with AsyncHelper.RunAsync:
 * the first delegate fills message.Message and the second handles the outcome. Results are saved
 * in PersistenceManager.Instance and passed to MainMenu.Instance or to a caller's callback. The
 * static fields are shared by all requests and are set only in Initialize.
 */
using UnityEngine;
using PeldeRen;
using ProtoDataModel;
using SolbeVan.Fenvitia.Helpa.Helpers;
using SolbeVan.Fenvitia.GameNetwork;
using SolbeVan.Fenvitia.PushNotification;

namespace CydeRio
{
  public static class CommunicationManager
  {
    #region Services
    private static UserService _userService = null;
    private static ShopService _shopService = null;
    private static PushService _pushService = null;
    #endregion

    #region Request Parameters
    /// <summary>
    /// Stored credentials of this type are the permanent account and take precedence over TEMP
    /// ones. Registration responses of any other type are rejected.
    /// </summary>
    private static AuthIdType _preferredAuthIdType;
    private static StoreType _storeType;
    private static PushServiceType _pushServiceType;
    private static string _language;
    private static string _country;
    #endregion

    #region Statics
    public static void Initialize()
    {
      // The same fixed protocol version and device class go to all three services.
      ClientVersion dataProtocolVersion = ClientVersion.V1_7;
      ClientDeviceType deviceType = DetermineDeviceType();
      // Google Play is checked before Amazon. Any build that is neither falls to the App Store
      // branch, so the store, auth and push types always come as one of three matching sets.
      if (HardwareHelper.IsGooglePlay)
      {
        _storeType = StoreType.PLAYSTORE;
        _preferredAuthIdType = AuthIdType.GOOGLE;
        _pushServiceType = PushServiceType.GCM;
      }
      else if (HardwareHelper.IsAmazon)
      {
        _storeType = StoreType.AMAZONSTORE;
        _preferredAuthIdType = AuthIdType.AMAZON;
        _pushServiceType = PushServiceType.ADM;
      }
      else
      {
        _storeType = StoreType.APPSTORE;
        _preferredAuthIdType = AuthIdType.GAMECENTER;
        _pushServiceType = PushServiceType.APNS;
      }
      // Language and country are sent later with combined-info and push requests.
      _language = InternationalizationManager.GetSystemLanguage();
      _country = PuzzleNativeBindings.GetCountry();

      // All three services talk to the same backend host and port and use the same device type
      // and protocol version, so the server sees the same client for every call.
      _userService = new UserService(ConfigurationManager.BackendServerURL, ConfigurationManager.BackendServerPort, deviceType, dataProtocolVersion);
      _shopService = new ShopService(ConfigurationManager.BackendServerURL, ConfigurationManager.BackendServerPort, deviceType, dataProtocolVersion);
      _pushService = new PushService(ConfigurationManager.BackendServerURL, ConfigurationManager.BackendServerPort, deviceType, dataProtocolVersion);
    }

    /// <summary>
    /// Maps the platform, phone or tablet, and pixel height to a device class. Handheld iOS devices
    /// reuse the Android tablet classes from 720 pixels up. For example, an iOS phone 1136 pixels
    /// high gets ANDROID_LARGE.
    /// </summary>
    public static ClientDeviceType DetermineDeviceType()
    {
      int screenHeight = Screen.height;
      bool isHandheld = ConfigurationManager.IsPhone;

      if (HardwareHelper.IsiOS)
      {
        if (isHandheld)
        {
          if (screenHeight < 720)
            return ClientDeviceType.IPHONE;
          else if (screenHeight < 1080)
            return ClientDeviceType.ANDROID_MEDIUM;
          else
            return ClientDeviceType.ANDROID_LARGE;
        }
        else
        {
          // For example, a tablet 1536 pixels high gets IPAD_RETINA, and one 1024 pixels high gets
          // IPAD.
          if (screenHeight < 1400)
            return ClientDeviceType.IPAD;
          else
            return ClientDeviceType.IPAD_RETINA;
        }
      }
      else
      {
        if (isHandheld)
        {
          if (screenHeight < 720)
            return ClientDeviceType.ANDROID_SMALL;
          else if (screenHeight < 1080)
            return ClientDeviceType.ANDROID_MEDIUM;
          else
            return ClientDeviceType.ANDROID_LARGE;
        }
        else
        {
          // Android tablets use higher limits than phones. At 900 pixels a tablet gets
          // ANDROID_SMALL while a phone gets ANDROID_MEDIUM.
          if (screenHeight < 960)
            return ClientDeviceType.ANDROID_SMALL;
          else if (screenHeight < 1200)
            return ClientDeviceType.ANDROID_MEDIUM;
          else
            return ClientDeviceType.ANDROID_LARGE;
        }
      }
    }
    #endregion

    #region User Registration
    /// <summary>
    /// Permanent credentials win over temporary ones. The permanent pair is read from GameCenterID
    /// and AccessToken on every platform and tagged with the preferred type. Returns null when
    /// neither pair is stored.
    /// </summary>
    private static UserCredentials GetStoredUserCredentials()
    {
      if (PersistenceManager.Instance.HasUserCredentials)
      {
        return new UserCredentials(_preferredAuthIdType,
                                   PersistenceManager.Instance.GameCenterID,
                                   PersistenceManager.Instance.AccessToken);
      }
      else if (PersistenceManager.Instance.HasTempUserCredentials)
      {
        return new UserCredentials(AuthIdType.TEMP,
                                   PersistenceManager.Instance.TempAuthID, PersistenceManager.Instance.TempAccessToken);
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Decides whether a registration is needed, then hands the credentials to the callback. A
    /// stored TEMP user with a game network login is connected to that login. A stored permanent
    /// user whose ID differs from the login is registered again. With nothing stored, a login or
    /// canCreateTempAccount triggers registration. Otherwise the stored value, possibly null, is
    /// passed on unchanged. For example, with nothing stored, no login and canCreateTempAccount
    /// false, the callback gets null.
    /// </summary>
    private static void RequestUserCredentials(System.Action<UserCredentials> callback, bool canCreateTempAccount = true)
    {
      UserCredentials user = GetStoredUserCredentials();
      // A null or empty ID counts as not logged in to the game network.
      string currentUserID = GameNetworkManager.GetUserID();
      bool isLoggedInToGameNetwork = !string.IsNullOrEmpty(currentUserID);
      bool shouldRegisterCurrentUser = false;
      if (user != null)
      {
        if (user.AuthIdType == AuthIdType.TEMP && isLoggedInToGameNetwork)
        {
          shouldRegisterCurrentUser = true; // user was using the temp account
        }
        // The && order makes sure currentUserID is non-null before Equals is called.
        if (user.AuthIdType == _preferredAuthIdType && isLoggedInToGameNetwork && !currentUserID.Equals(user.AuthId))
        {
          shouldRegisterCurrentUser = true; // user has changed
        }
      }
      else
      {
        if (isLoggedInToGameNetwork)
        {
          shouldRegisterCurrentUser = true; // user is logged on but is not registered yet
        }
        if (canCreateTempAccount)
        {
          shouldRegisterCurrentUser = true; // user has no temp account yet
        }
      }

      // Without registration the callback runs before this method returns. With registration it
      // runs only when the backend request completes.
      if (shouldRegisterCurrentUser)
      {
        RegisterUser(user, currentUserID, callback);
      }
      else
      {
        callback(user);
      }
    }

    /// <summary>
    /// Picks one of three registration calls from the login state and the stored user. It stores
    /// the response by its auth type and returns credentials through the callback, or null on
    /// failure or an unexpected type.
    /// </summary>
    private static void RegisterUser(UserCredentials user, string currentUserID, System.Action<UserCredentials> callback)
    {
      AsyncHelper.RunAsync<RegistrationResponseMessage>(
        message =>
        {
          if (!string.IsNullOrEmpty(currentUserID))
          {
            if (user != null && user.AuthIdType == AuthIdType.TEMP)
            {
              message.Message = _userService.connectTempUserToAuthenticationProvider(user, currentUserID, _preferredAuthIdType);
            }
            else
            {
              message.Message = _userService.registerUser(currentUserID, _preferredAuthIdType, _storeType); // user has changed
            }
          }
          else
          {
            // Without a login only the store type is sent. Where the result is stored depends on
            // the auth type in the response.
            message.Message = _userService.registerUser(_storeType);
          }
        },
        message =>
        {
          if (message.WasSuccesful)
          {
            RegistrationResponseMessage responseMessage = message.Message;
            Debug.Log("CommunicationManager.RegisterUser() received User with authIdType=" + responseMessage.authIdType +
                       " authId=" + responseMessage.authId);
            if (responseMessage.authIdType == AuthIdType.TEMP)
            {
              PersistenceManager.Instance.TempAuthID = responseMessage.authId;
              PersistenceManager.Instance.TempAccessToken = responseMessage.accessToken;
            }
            else if (responseMessage.authIdType == _preferredAuthIdType)
            {
              PersistenceManager.Instance.GameCenterID = responseMessage.authId;
              PersistenceManager.Instance.AccessToken = responseMessage.accessToken;
              // Once the account is permanent the temp pair is dropped.
              PersistenceManager.Instance.TempAuthID = null;
              PersistenceManager.Instance.TempAccessToken = null;

              // These two calls run only after a preferred-type account has been saved, never
              // after a temp registration.
              PuzzleRatingManager.Instance.CopyRatingFileFromTempToGameCenter();
              CydeRioCloudStorageManager.ResyncAndReloadMainMenu();
            }
            else
            {
              Debug.LogError("CommunicationManager.RegisterUser() received wrong AuthIdType=" + responseMessage.authIdType);
              callback(null);
              return;
            }

            // The credentials are read back from storage instead of being built from the response,
            // so the caller gets the same precedence that GetStoredUserCredentials applies.
            user = GetStoredUserCredentials();
            callback(user);
          }
          else
          {
            Debug.Log("CommunicationManager.RegisterUser() create temp user failed with error " + message.Error);
            callback(null);
          }
        });
    }
    #endregion

    #region Requests for Puzzle Data
    public static void RequestCombinedInfo()
    {

      // Passing false means this request never creates a temp account. A missing user falls back
      // to AnonymousUser instead of failing.
      RequestUserCredentials((user) =>
      {
        if (user == null)
        {
          user = UserCredentials.AnonymousUser;
        }
        AsyncHelper.RunAsync<CombinedInfoMessage>(
          message =>
          {
            message.Message = _shopService.getCombinedInfo(user, _language, _country);
          },
          message =>
          {
            if (message.WasSuccesful)
            {
              CombinedInfoMessage combinedInfo = message.Message;

              PersistenceManager.Instance.LastUserMessage = combinedInfo.userInfo;
              PersistenceManager.Instance.LastShopInfoMessage = combinedInfo.shopInfo;
              PersistenceManager.Instance.LastStoreProductsMessage = combinedInfo.storeProducts;

              // The server's coin count replaces the local one.
              PersistenceManager.Instance.Coins = combinedInfo.userInfo.coins;

              MarketingBoxManager.DownloadImages(combinedInfo.shopInfo);
            }
            // MainMenu is told of both success and failure.
            MainMenu.Instance.OnRequestCombinedInfoResult(message);
          });
      }, false);
    }
    #endregion

    #region Store
    public static void BuyPuzzle(string puzzleID, int price, System.Action<AsyncMessage<PurchasedPuzzlesResult>> callback)
    {

      // Passing true lets a temp account be created, so a purchase can go ahead without a game
      // network login.
      RequestUserCredentials((user) =>
      {
        AsyncHelper.RunAsync<PurchasedPuzzlesMessage>(
          message =>
          {
            if (user == null)
            {
              // Thrown inside the work delegate instead of calling the shop, so no purchase is
              // sent without credentials.
              throw new System.Exception("NO_USER_CREDENTIALS_COULD_NOT_CREATE_TEMP_ACCOUNT");
            }
            else
            {
              message.Message = _shopService.buyPuzzle(puzzleID, price, user);
            }
          },
          message =>
          {
            HandlePurchasedPuzzlesMessage(message, callback, false);
          });
      }, true);
    }

    public static void BuySpotlight(string spotlightID, int price, System.Action<AsyncMessage<PurchasedPuzzlesResult>> callback)
    {

      RequestUserCredentials((user) =>
      {
        AsyncHelper.RunAsync<PurchasedPuzzlesMessage>(
          message =>
          {
            if (user == null)
            {
              throw new System.Exception("NO_USER_CREDENTIALS_COULD_NOT_CREATE_TEMP_ACCOUNT");
            }
            else
            {
              message.Message = _shopService.buyPromoItem(spotlightID, price, user);
            }
          },
          message =>
          {
            HandlePurchasedPuzzlesMessage(message, callback, true);
          });
      }, true);

    }

    /// <summary>
    /// OldCoinBalance is read before anything is written. For example, with 500 local coins and a
    /// server balance of 400, the result holds 500 and 400. For a puzzle, Coins stays at 500 until
    /// StorePurchasedPuzzlesResult is called. A spotlight stores the result at once.
    /// AddBoughtPuzzles runs in both cases. On failure the result stays as newly constructed and
    /// the callback still runs.
    /// </summary>
    private static void HandlePurchasedPuzzlesMessage(AsyncMessage<PurchasedPuzzlesMessage> message, System.Action<AsyncMessage<PurchasedPuzzlesResult>> callback, bool immediatelyStoreData)
    {
      PurchasedPuzzlesResult result = new PurchasedPuzzlesResult();
      if (message.WasSuccesful)
      {
        // if the data should not be stored immediately, after restart the data will not be downloaded,
        // because the last request successfully happend and no new login is needed.
        result.OldCoinBalance = PersistenceManager.Instance.Coins;
        result.NewCoinBalance = message.Message.newCoinsBalance;
        result.Puzzles = message.Message.puzzles;
        if (immediatelyStoreData)
        {
          StorePurchasedPuzzlesResult(result);
        }
        PersistenceManager.Instance.AddBoughtPuzzles(message.Message.puzzles);
      }

      callback(message.CreateCopy<PurchasedPuzzlesResult>(result));
    }

    public static void StorePurchasedPuzzlesResult(PurchasedPuzzlesResult result)
    {
      PersistenceManager.Instance.Coins = result.NewCoinBalance;
      PersistenceManager.Instance.AddBoughtPuzzles(result.Puzzles);
    }

    /// <summary>
    /// Returns true only for the three listed purchase exception types, after showing the matching
    /// localized alert. Null and every other exception return false with no alert, leaving them to
    /// the caller.
    /// </summary>
    public static bool IsPurchaseExceptions(System.Exception exception)
    {
      if (exception != null)
      {
        string textForAlert = null;

        if (exception is OfferExpiredException)
        {
          textForAlert = InternationalizationManager.GetString("message_product_offer_expired");
        }
        else if (exception is EntityAlreadyOwnedException)
        {
          textForAlert = InternationalizationManager.GetString("message_error_user_already_own_puzzle");
        }
        else if (exception is InsufficientFundsException)
        {
          textForAlert = InternationalizationManager.GetString("message_error_insufficient_coins");
        }

        if (!string.IsNullOrEmpty(textForAlert))
        {
          MainMenu.Instance.MessageView.ShowInfo(textForAlert, null, MessageStyle.OK, SoundStyle.Error, null);
          return true;
        }
      }
      return false;
    }

    public static void RequestGoogleDeveloperPayload(System.Action<AsyncMessage<string>> callback)
    {
      RequestUserCredentials((user) =>
      {
        AsyncHelper.RunAsync<string>(
          message =>
          {
            if (user == null)
            {
              throw new System.Exception("NO_USER_CREDENTIALS_COULD_NOT_CREATE_TEMP_ACCOUNT");
            }
            else
            {
              message.Message = _shopService.getNewGoogleDeveloperPayload(user);
            }
          },
          callback);
      }, true);
    }
    #endregion

    #region IAP
    public static void RedeemInAppPurchase(string receipt, string id, string signature, string userId,
                                           System.Action<AsyncMessage<RedemptionResponseMessage>> callback)
    {
      // The receipt details are saved before the MainMenu check, so they are kept even when the
      // early return skips the request.
      PersistenceManager.Instance.LastInAppPurchaseReceipt = receipt;
      PersistenceManager.Instance.LastInAppPurchaseID = id;
      PersistenceManager.Instance.LastInAppPurchaseSignature = signature;
      PersistenceManager.Instance.LastInAppPurchaseUserID = userId;

      if (MainMenu.Instance == null)
      {
        return;
      }

      string currency = string.Empty;
      // Currency is looked up only on iOS and stays empty on other platforms.
      if (HardwareHelper.IsiOS)
      {
        currency = SolbeVan.Fenvitia.InAppPurchasia.InAppPurchaseManager.GetLastPurchaseCurrency();
      }
      RequestUserCredentials((user) =>
      {
        AsyncHelper.RunAsync<RedemptionResponseMessage>(
          message =>
          {
            if (user == null)
            {
              throw new System.Exception("NO_USER_CREDENTIALS_COULD_NOT_CREATE_TEMP_ACCOUNT");
            }
            else
            {
              ReceiptMessage receiptMessage = new ReceiptMessage();
              receiptMessage.data = receipt;
              receiptMessage.signature = signature;
              // The store type set in Initialize tells the backend which kind of receipt this is.
              receiptMessage.type = _storeType;
              receiptMessage.platformUserId = userId;
              receiptMessage.productId = id;

              message.Message = _shopService.redeemReceipt(receiptMessage, user, currency);
            }
          },
          callback);
      }, true);
    }
    #endregion

    #region Notifications
    public static void RegisterForPushNotification(string deviceToken)
    {
      // No flag is passed, so the default true allows a temp account to be created.
      RequestUserCredentials((user) =>
      {
        string oldDeviceToken = null;
        string storedDeviceToken = PersistenceManager.Instance.PushDeviceToken;
        // An old token is sent only when one is stored and it differs from the new one.
        // deviceToken must be non-null because Equals is called on it.
        if (PersistenceManager.HasValue(storedDeviceToken) && !deviceToken.Equals(storedDeviceToken))
          oldDeviceToken = storedDeviceToken;

        AsyncHelper.RunAsync<bool>(
          message =>
          {
            _pushService.registerForPush(oldDeviceToken, deviceToken, _pushServiceType, _language, _country, user);
            message.Message = true;
          },
          message =>
          {
            // The loading indicator is hidden whether or not the request succeeded.
            MainMenu.Instance.LoadingIndicatorView.SetVisible(false);
            if (message.WasSuccesful)
            {
              // The token saved is read from the push provider, not taken from the deviceToken
              // argument.
              PersistenceManager.Instance.PushDeviceToken = PushNotificationManager.Provider.GetDeviceToken();
              PersistenceManager.Instance.IsPushEnabled = true;

              MainMenu.Instance.OptionsView.UpdateView();
            }
            else
            {
              MainMenu.Instance.MessageView.ShowError(message);
            }
          });
      });
    }

    public static void UnregisterFromPushNotification(string deviceToken)
    {
      RequestUserCredentials((user) =>
      {
        AsyncHelper.RunAsync<bool>(
          message =>
          {
            _pushService.unregisterFromPush(deviceToken);
            message.Message = true;
          },
          message =>
          {
            MainMenu.Instance.LoadingIndicatorView.SetVisible(false);
            if (message.WasSuccesful)
            {
              // Clearing the stored token means the next registration sends no old token.
              PersistenceManager.Instance.PushDeviceToken = null;
              PersistenceManager.Instance.IsPushEnabled = false;
              MainMenu.Instance.OptionsView.UpdateView();
            }
            else
            {
              MainMenu.Instance.MessageView.ShowError(message);
            }
          });
      });
    }
    #endregion
  }

}
