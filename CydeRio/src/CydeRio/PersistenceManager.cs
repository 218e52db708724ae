/*
 * Stores the game's local state in Unity PlayerPrefs and in files, and builds ordered puzzle lists
 * from it. Settings, credentials, purchase data and timestamps each sit under a fixed string key,
 * and most setters flush at once with PlayerPrefs.Save. Server messages for the user, the shop and
 * the store products are kept as base64 text produced by SerializerImpl. The user and shop getters
 * read stored data only when DataSource is OnlineData; otherwise, or when nothing is stored, they
 * fall back to the offline data bundled in Resources, and the shop getter also refreshes the
 * category cache. LoadPuzzlesByCategoryAndSortOrder combines those messages with the cached
 * categories, saved sessions and play counts to return a filtered, ordered list. A small extension
 * class turns vectors and rotations into float arrays and back.
 */
using System;
using System.Collections.Generic;
using System.Text;		// Needed to output Strings as UTF8.
using System.IO;				// Needed to read and write with a file.
using ProtoDataModel;
using PeldeRen;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine;

namespace  CydeRio
{
  /// <summary>
  /// Single point of access for persisted state. The shared Instance and any separately constructed
  /// object read and write the same PlayerPrefs keys, so the only state held per object is
  /// DataSource, CachedCategoryMessages and the serializer.
  /// </summary>
  public class PersistenceManager
  {
    /// <summary>
    /// Created lazily by Instance on first access and kept for the rest of the process.
    /// </summary>
    private static PersistenceManager _instance = null;
    /// <summary>
    /// Converts objects to and from base64 text for PlayerPrefs entries and files. This one
    /// instance serves every save and load here, while the static offline loader creates its own.
    /// </summary>
    private SerializerImpl _serializer = new SerializerImpl();

    /// <summary>
    /// Decides where the user and shop getters look. Only OnlineData lets them read stored server
    /// messages; any other value makes them return the bundled offline data.
    /// </summary>
    public DataSource DataSource;

    /// <summary>
    /// Categories of the most recently read or written shop message. ParseCategory matches names
    /// against this list, so it stays null until LastShopInfoMessage has been read or set at least
    /// once.
    /// </summary>
    public List<CategoryMessage> CachedCategoryMessages;

    public PersistenceManager()
    {
    }
    
    public static PersistenceManager Instance
    {
        get
        {
            // The first access creates the object, and later accesses return the same one.
            if (_instance == null)
            {
                _instance = new PersistenceManager();
            }
            return _instance;
        }
    }

    #region UserCredentials

    /// <summary>
    /// Constants which represent the Puzzle
    /// </summary>
    private const string PersistenceObjectGameCenterID          = "Puzzle_GameCenterID";
    private const string PersistenceObjectAccessToken           = "Puzzle_AccessToken";
    private const string PersistenceObjectTempAuthID            = "Puzzle_TempAuthID";
    private const string PersistenceObjectTempAccessToken       = "Puzzle_TempAccessToken";

    /// <summary>
    /// These strings are the PlayerPrefs keys themselves. Changing one leaves any value saved under
    /// the old key unreachable.
    /// </summary>
    private const string PersistenceObjectCoins                                                 = "Puzzle_Coins";
    private const string PersistenceObjectLastUserMessage                                       = "Puzzle_LastUserMessage";
    private const string PersistenceObjectLastShopInfoMessage                                   = "Puzzle_LastShopInfoMessage";
    private const string PersistenceObjectLastStoreProducts                                     = "Puzzle_LastStoreProducts";
    private const string PersistenceObjectLastSelectedPunch                                     = "Puzzle_LastSelectedPunch";
    private const string PersistenceObjectLastInAppPurchaseReceipt                              = "Puzzle_LastInAppPurchaseReceipt";
    private const string PersistenceObjectLastInAppPurchaseID                                   = "Puzzle_LastInAppPurchaseID";
    private const string PersistenceObjectLastInAppPurchaseSignature                            = "Puzzle_LastInAppPurchaseSignature";
    private const string PersistenceObjectLastInAppPurchaseUserID                               = "Puzzle_LastInAppPurchaseUserID";
    private const string PersistenceObjectCurrentInAppPurchaseUserID                            = "Puzzle_CurrentInAppPurchaseUserID";
    private const string PersistenceObjectFirstAppStart                                         = "Puzzle_FirstAppStart";
    private const string PersistenceObjectAskedUserForGameCenterDate                            = "Puzzle_AskedUserForGameCenterDate";
    private const string PersistenceObjectIsFirstInAppPurchase                                  = "Puzzle_IsFirstInAppPurchase";
    private const string PersistenceObjectAppStarts                                             = "Puzzle_AppStarts";
    private const string PersistenceObjectAskedForAppReview                                     = "Puzzle_AskedForAppReview";
    private const string PersistenceObjectUserManagementBlockedAppVersion                       = "Puzzle_BlockedAppVersion";
    private const string PersistenceObjectUserManagementBlockedGameCenterID                     = "Puzzle_BlockedGameCenterID";
    private const string PersistenceObjectUserManagementBlockedTempAuthID                       = "Puzzle_BlockedTempAuthID";
    private const string PersistenceObjectUserManagementBlockedReason                           = "Puzzle_BlockedGameCenterReason";
    private const string PersistenceObjectPushDidAskUserToSignUpForPushNotification             = "Puzzle_PushDidAskUserToSignUpForPushNotification";
    private const string PersistenceObjectPushIsPushEnabled                                     = "Puzzle_PushIsPushEnabled";
    private const string PersistenceObjectPushPushDeviceToken                                   = "Puzzle_PushPushDeviceToken";
    private const string PersistenceObjectPuzzlePunchRatings                                    = "Puzzle_PuzzlePunchRatings";

    /// <summary>
    /// Save user temporary credentials.
    /// </summary>
    public string            TempAuthID
    {
        set
        {
            // Every string setter goes through SetPlayerPrefsString, which writes and saves at
            // once.
            SetPlayerPrefsString(PersistenceObjectTempAuthID, value);
        }

        get
        {
            // A missing key reads as an empty string, which HasValue treats as absent.
            return PlayerPrefs.GetString(PersistenceObjectTempAuthID);
        }
    }

    public string            TempAccessToken
    {
        set
        {
            SetPlayerPrefsString(PersistenceObjectTempAccessToken, value);
        }
        
        get
        {
            return PlayerPrefs.GetString(PersistenceObjectTempAccessToken);
        }
    }

    public bool              HasTempUserCredentials
    {
        get
        {
            // Both temporary values must be present. An empty string or the literal text "null" in
            // either makes this false.
            return HasValue(TempAuthID) && HasValue(TempAccessToken);
        }
    }
    
    public string           GameCenterID
    {
        get
        {
            return PlayerPrefs.GetString(PersistenceObjectGameCenterID);
        }

        set
        {
            SetPlayerPrefsString(PersistenceObjectGameCenterID, value);
        }
    }
    
    public bool HasUserCredentials
    {
        get
        {
            // True only when both the access token and the game center id hold real values by the
            // rules of HasValue.
            return HasValue(AccessToken) && HasValue(GameCenterID);
        }
    }

    /// <summary>
    /// Treats null, the empty string and the four-character text "null" as no value. For example,
    /// HasValue("null") is false and HasValue("abc") is true.
    /// </summary>
    public static bool HasValue(string text)
    {
        if (String.IsNullOrEmpty(text))
        {
            return false;
        }
        
        return !"null".Equals(text);
    }
    
    /// <summary>
    /// Save user Access Token. User Access Token is the result of an
    /// authentication against GameCenter, and is necessary to retrieve
    /// the user's puzzles from the server.
    /// </summary>
    public string           AccessToken
    {
        get
        {
            return PlayerPrefs.GetString(PersistenceObjectAccessToken);
        }

        set
        {
            SetPlayerPrefsString(PersistenceObjectAccessToken, value);
        }
    }

    public void ResetUserCredentials()
    {
        // Clears the stored identity, sets coins to zero and deletes the stored user message,
        // since its setter deletes the key on null. Temporary credentials are left in place.
        GameCenterID = null;
        AccessToken = null;
        Coins = 0;
        LastUserMessage = null;
        // The Coins and LastUserMessage setters already save; this final Save also flushes the
        // string keys set just above.
        PlayerPrefs.Save();
    }

    #endregion

    
    #region User Management Methods
    public bool IsBlockedAppVersion
    {
        get
        {
            // Blocked only when the stored version string matches the running version exactly.
            // With nothing stored, the stored value reads as empty, so any non-empty version is
            // not blocked.
            string appVersion = ConfigurationManager.ApplicationVersion;
            string blockedAppVersion = BlockedAppVersion;
            return appVersion.Equals(blockedAppVersion);
        }
    }

    /// <summary>
    /// A list of Application versions that are blocked
    /// </summary>
    public string BlockedAppVersion
    {
        get
        {
            return PlayerPrefs.GetString(PersistenceObjectUserManagementBlockedAppVersion);
        }
        
        set
        {
            SetPlayerPrefsString(PersistenceObjectUserManagementBlockedAppVersion, value);
        }
    }
    
    private bool HaveValuesAndAreEqual(string value1, string value2)
    {
        // Returns false if either value is null or empty, so two empty values never count as
        // equal.
        if (string.IsNullOrEmpty(value1) || string.IsNullOrEmpty(value2))
        {
            return false;
        }
        return value1.Equals(value2);
    }

    /// <summary>
    /// The reason why a certain device got blocked
    /// </summary>
    public string BlockedReason
    {
        get     {   return PlayerPrefs.GetString( PersistenceObjectUserManagementBlockedReason );}
        set     {   SetPlayerPrefsString( PersistenceObjectUserManagementBlockedReason, value ); }
    }
    
    #endregion
    
    #region Coins
    
    public int  Coins
    {
        get
        {
            // A missing coin key reads as Int32.MinValue rather than 0, which differs from a
            // stored balance of zero.
            int coins = PlayerPrefs.GetInt( PersistenceObjectCoins, Int32.MinValue );
            return coins;
        }
        set
        {
            // Saved immediately. The LastUserMessage setter also writes here, using the coin count
            // of the message it stores.
            PlayerPrefs.SetInt(PersistenceObjectCoins, value);
            PlayerPrefs.Save();
        }
    }
    #endregion

    #region App Version Launch Attributes
        public bool IsFirstAppStart
        {
            get
            {
                // Reading this property has a side effect. The first read stores the current time
                // and returns true; later reads find that date and return false for as long as the
                // key remains.
                if (FirstAppStartDate != null)
                {
                    return false;
                }
                else
                {
                    FirstAppStartDate = DateTime.Now;
                    return true;
                }
            }
        }

        public DateTime? FirstAppStartDate
        {
            get
            {
                // A missing or unparseable entry comes back as null.
                return GetDateTimeFromPlayerPrefs(PersistenceObjectFirstAppStart);
            }
            set
            {
                SetDateTimeToPlayerPrefs(PersistenceObjectFirstAppStart, value.Value);
            }
        }

        public void StoreFirstDateTimeUserWasAskedToLogIntoGameCenter()
        {
            // Only the first call stores a time, so the property keeps the earliest ask.
            if (AskedUserForGameCenterDate == null)
            {
                AskedUserForGameCenterDate = DateTime.Now;
            }
        }
        
        public DateTime? AskedUserForGameCenterDate
        {
            get
            {
                return GetDateTimeFromPlayerPrefs(PersistenceObjectAskedUserForGameCenterDate);
            }
            set
            {
                // Passing null deletes the key through SetDateTimeToPlayerPrefs.
                SetDateTimeToPlayerPrefs(PersistenceObjectAskedUserForGameCenterDate, value);
            }
        }

        public bool IsFirstInAppPurchase
        {
            get
            {
                // Reads true until something stores false.
                return GetPlayerPrefsBool(PersistenceObjectIsFirstInAppPurchase, true);
            }
            set
            {
                SetPlayerPrefsBool(PersistenceObjectIsFirstInAppPurchase, value);
            }
        }

        public int AppStart
        {
            get
            {
                // Starts at 0 when never stored. This class only stores the value it is given and
                // does no counting of its own.
                return PlayerPrefs.GetInt(PersistenceObjectAppStarts, 0);
            }
            set
            {
                PlayerPrefs.SetInt(PersistenceObjectAppStarts, value);
                PlayerPrefs.Save();
            }
        }

        public bool AskedForAppReview
        {
            get
            {
                return GetPlayerPrefsBool(PersistenceObjectAskedForAppReview, false);
            }

            set
            {
                SetPlayerPrefsBool(PersistenceObjectAskedForAppReview, value);
            }
        }

        #region ShouldDoAction

        /// <summary>
        /// Returns true in four cases: the action has never been recorded, its stored date cannot
        /// be parsed, the stored date lies in the future, or more than minimumGapInSeconds have
        /// passed. Example: with a gap of 3600 and a last run 1800 seconds ago, 1800 is not above
        /// 3600, so the result is false; after 4000 seconds it is true.
        /// </summary>
        public bool ShouldDoAction(string action, double minimumGapInSeconds)
        {
            // The key is shared with UpdateLastDateOfAction. Passing null as the default makes a
            // missing key read as null instead of an empty string.
            string text = PlayerPrefs.GetString("Puzzle_LastDateOfAction_" + action, null);
            if (text == null)
            {
                return true;
            }
            DateTime? date = DateTimeFromString(text);
            if (date != null)
            {
                double differenceInSeconds = DateTime.Now.Subtract(date.Value).TotalSeconds;
                // A negative difference means the stored time is later than now, for example after
                // the device clock was set back. The action is then allowed rather than blocked.
                if (differenceInSeconds < 0)
                {
                    return true;
                }
                
                // The test is strictly greater, so a difference exactly equal to the gap still
                // returns false.
                if (differenceInSeconds > minimumGapInSeconds)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            
            return false;
        }

        public DateTime? GetDateTimeFromPlayerPrefs(string key)
        {
            // A missing key reads as empty text, which fails to parse and yields null.
            string text = PlayerPrefs.GetString(key);
            DateTime? date = DateTimeFromString(text);
            return date;
        }

        public void SetDateTimeToPlayerPrefs(string key, DateTime? date)
        {
            // A value is stored as invariant-culture text. Null removes the key and saves, so the
            // getter then returns null.
            if (date != null)
            {
                string text = DateTimeToString(date.Value);
                SetPlayerPrefsString(key, text);
            }
            else
            {
                PlayerPrefs.DeleteKey(key);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Records the current local time for the action. ShouldDoAction measures its gap from this
        /// value.
        /// </summary>
        public void UpdateLastDateOfAction(string action)
        {
            string text = DateTimeToString(DateTime.Now);
            SetPlayerPrefsString("Puzzle_LastDateOfAction_" + action, text);
        }

        private DateTime? DateTimeFromString(string text)
        {
            DateTime date;
            // Parsing with the invariant culture matches DateTimeToString, so stored dates read
            // back the same whatever the device's regional settings.
            if (DateTime.TryParse(text, System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat, System.Globalization.DateTimeStyles.None, out date))
            {
                return date;
            }
            return null;
        }

        private string DateTimeToString(DateTime date)
        {
            // The invariant general format keeps whole seconds only, so fractions of a second are
            // lost on a round trip.
            return date.ToString(System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat);
        }

        #endregion

        #endregion
    

    #region Settings
    public int LastSelectedPunch
    {
        set
        {
            PlayerPrefs.SetInt(PersistenceObjectLastSelectedPunch, value);
            PlayerPrefs.Save();
        }
        
        get
        {
            // Reads 0 when nothing was stored.
            return PlayerPrefs.GetInt(PersistenceObjectLastSelectedPunch);
        }
    }
    
    public bool IsMusicOn
    {
        get
        {
            // Music and sound effects both default to on. Their keys are written inline rather
            // than taken from the constants above.
            return GetPlayerPrefsBool("Puzzle_IsMusicOn", true);
        }
        set
        {
            SetPlayerPrefsBool("Puzzle_IsMusicOn", value);
        }
    }
    
    public bool IsSoundEffectsOn
    {
        get
        {
            return GetPlayerPrefsBool("Puzzle_IsSoundEffectsOn", true);
        }
        set
        {
            SetPlayerPrefsBool("Puzzle_IsSoundEffectsOn", value);
        }
    }
    #endregion

    #region booleanValues
    /// <summary>
    /// Booleans are stored as the ints 1 and 0. The default decides what a missing key reads as:
    /// with true, a missing key gives 1 and so true. Any stored value other than 1, such as 0 or 2,
    /// reads as false.
    /// </summary>
    public bool GetPlayerPrefsBool(string key, bool defaultValue)
    {
        if (defaultValue)
        {
            return PlayerPrefs.GetInt(key, 1) == 1;
        }
        return PlayerPrefs.GetInt(key, 0) == 1;
    }

    /// <summary>
    /// Writes 1 or 0 and saves at once, matching the encoding that GetPlayerPrefsBool reads.
    /// </summary>
    public void SetPlayerPrefsBool(string key, bool theValue)
    {
        if (theValue)
        {
            PlayerPrefs.SetInt(key, 1);
        }
        else
        {
            PlayerPrefs.SetInt(key, 0);
        }
        
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Store the string and flush the file using method <code>Save()</code>.
    /// </summary>
    public void SetPlayerPrefsString(string key, string text)
    {
        PlayerPrefs.SetString(key, text);
        PlayerPrefs.Save();
    }

    #endregion booleanValues

    #region In App Purchases

    public string LastInAppPurchaseReceipt
    {
        set
        {
            // Each purchase field is kept as plain text under its own key and flushed on every
            // set. Reading a field that was never set gives an empty string.
            SetPlayerPrefsString(PersistenceObjectLastInAppPurchaseReceipt, value);
        }
        
        get
        {
            return PlayerPrefs.GetString(PersistenceObjectLastInAppPurchaseReceipt);
        }
    }
    
    public string LastInAppPurchaseID
    {
        set
        {
            SetPlayerPrefsString(PersistenceObjectLastInAppPurchaseID, value);
        }
        
        get
        {
            return PlayerPrefs.GetString(PersistenceObjectLastInAppPurchaseID);
        }
    }
    
    public string LastInAppPurchaseSignature
    {
        set
        {
            SetPlayerPrefsString(PersistenceObjectLastInAppPurchaseSignature, value);
        }
        
        get
        {
            return PlayerPrefs.GetString(PersistenceObjectLastInAppPurchaseSignature);
        }
    }
    
    public string LastInAppPurchaseUserID
    {
        set
        {
            SetPlayerPrefsString(PersistenceObjectLastInAppPurchaseUserID, value);
        }
        
        get
        {
            return PlayerPrefs.GetString(PersistenceObjectLastInAppPurchaseUserID);
        }
    }
    #endregion
    


    #region Save Object
    
    
    public string SerializeObject(System.Object input)
    {
        // Returns the serializer's base64 text for the object. SaveObject and the file methods
        // store exactly this text.
        return _serializer.serializeToBase64(input);
    }

    public void SaveObject(string key, System.Object input)
    {
        string base64 = SerializeObject(input);
        // An empty result writes nothing, so any earlier value under the key stays in place.
        if (!string.IsNullOrEmpty(base64))
        {
            PlayerPrefs.SetString(key, base64);
            PlayerPrefs.Save();
        }
    }
    
    /// <summary>
    /// Loads an Object of type T from PlayerPrefs with the given key.
    /// </summary>
    public T LoadObject<T>(string key) where T : new()
    {
        // A missing key gives an empty string, which LoadObjectFromText turns into default(T).
        string base64 = PlayerPrefs.GetString(key);
        return LoadObjectFromText<T>(base64);
    }
    
    public T LoadObjectFromText<T>(string base64) where T : new()
    {
        // Null or empty text returns default(T), which is null for reference types, without
        // calling the serializer.
        if (!string.IsNullOrEmpty(base64))
        {
            return _serializer.deserializeFromBase64<T>(base64);
        }
        return default(T);
    }

    public void DestroyObject(string key)
    {
        // Removes the entry and saves; after that, LoadObject for this key returns default(T).
        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.Save();
    }
    #endregion
    
    #region Save object to File
    public void SaveObjectToFile(string folder, string filename, System.Object input)
    {
        // Writes the same base64 text used for PlayerPrefs into a UTF-8 file under the persistent
        // data folder. File.WriteAllText replaces any existing content, but an empty serialization
        // skips the write and leaves an existing file untouched.
        string base64 = _serializer.serializeToBase64(input);
        if (!string.IsNullOrEmpty(base64))
        {
            string path = GetFilePath(folder, filename);
            File.WriteAllText(path, base64, Encoding.UTF8);
        }
    }

    public T LoadObjectFromFile<T>(string folder, string filename) where T : new()
    {
        string path = GetFilePath(folder, filename);

        // A missing or empty file yields default(T) rather than an exception.
        if(File.Exists(path))
        {
            string base64 = File.ReadAllText(path, Encoding.UTF8);
            if (!string.IsNullOrEmpty(base64))
            {
                return _serializer.deserializeFromBase64<T>(base64);
            }
        }

        return default(T);
    }

    public string GetFilePath(string folder, string filename)
    {
        string path = GetFolder(folder);
        // Keeps only ASCII letters, digits and dots. For example, "save game_01.dat" becomes
        // "savegame01.dat", so names that differ only in stripped characters map to the same file.
        // The folder name is used unchanged.
        filename = Regex.Replace(filename, "[^a-zA-Z0-9.]", string.Empty);
        return path + filename;
    }
    
    private string GetFolder(string folderName)
    {
        // Joined with forward slashes under Application.persistentDataPath. The trailing slash
        // lets GetFilePath append the filename directly.
        string folder = Application.persistentDataPath + "/" + folderName + "/";
        // Both saving and loading go through here, so even a load that finds no file leaves the
        // folder created.
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        return folder;
    }
    #endregion

    #region User / Shop info

    public static CombinedInfoMessage LoadCombinedInfoMessageFromResources()
    {
        // Reads the bundled offline asset, whose text is base64 for a combined user, shop and
        // store products message. It is deserialized with a fresh serializer and then unloaded, so
        // each call loads and parses the asset again.
        TextAsset asset = Resources.Load("OfflineData/puzzle_offline_data") as TextAsset;
        if (asset == null)
        {
            // A missing asset is logged and gives null to the caller.
            Debug.LogError("CombinedInfoMessage LoadOfflineData is empty text file");
            return null;
        }

        SerializerImpl serializer = new SerializerImpl();
        CombinedInfoMessage message = serializer.deserializeFromBase64<CombinedInfoMessage>(asset.text);
        Resources.UnloadAsset(asset);
        return message;
    }

    public PuzzleMessage GetBoughtPuzzle(string puzzleID)
    {
        // Looks up an owned puzzle by id in the current user message, which is stored or offline
        // data depending on DataSource. Returns null when the list is null or no id matches.
        List<PuzzleMessage> puzzles = new List<PuzzleMessage>();
        if (LastUserMessage.puzzles != null)
        {
            puzzles.AddRange(LastUserMessage.puzzles);
        }

        return puzzles.FirstOrDefault(puzzleMessage => puzzleMessage.id.Equals(puzzleID));
    }
    
    private Dictionary<string, PuzzleMessage> GetPuzzleDictionary(List<PuzzleMessage> puzzles)
    {
        Dictionary<string, PuzzleMessage> dict = new Dictionary<string, PuzzleMessage>();
        foreach (PuzzleMessage puzzleMessage in puzzles)
        {
            // Dictionary.Add throws ArgumentException when two puzzles share an id, so the list
            // passed in must have unique ids.
            dict.Add(puzzleMessage.id, puzzleMessage);
        }
        return dict;
    }

    /// <summary>
    /// Adds the newly bought puzzles to LastUserMessage.puzzles and remove 
    /// them from the LastShopInfoMessage as they were bought.
    /// </summary>
    /// 
    public void AddBoughtPuzzles(List<PuzzleMessage> boughtPuzzles)
    {
        // Works on a loaded object; the changes reach storage only through the LastUserMessage
        // assignment below.
        UserInfoMessage user = LastUserMessage;
        if (user.puzzles == null)
        {
            user.puzzles = new List<PuzzleMessage>();
        }
        // The lookup is built once from the puzzles owned before this call, so only those ids are
        // filtered out.
        var dict = GetPuzzleDictionary(user.puzzles);
        foreach (PuzzleMessage boughtPuzzle in boughtPuzzles)
        {
            if (!dict.ContainsKey(boughtPuzzle.id))
            {
                user.puzzles.Add(boughtPuzzle);
            }
        }
        // Copying the current stored balance into the message stops the LastUserMessage setter,
        // which writes value.coins to Coins, from replacing the balance with whatever count the
        // loaded message held.
        user.coins = Instance.Coins;
        LastUserMessage = user;

        ShopInfoMessage shop = LastShopInfoMessage;
        foreach (PuzzleMessage boughtPuzzle in boughtPuzzles)
        {
            foreach (PuzzleMessage shopPuzzle in shop.puzzles)
            {
                // For strings, == compares values, not references.
                if (boughtPuzzle.id == shopPuzzle.id)
                {
                    shop.puzzles.Remove(shopPuzzle);
                    // Leaving the inner loop right after Remove is required, because continuing to
                    // enumerate a List after changing it throws InvalidOperationException. It also
                    // means only the first shop entry with that id is removed.
                    break;
                }
            }
        }
        // The setter also refreshes CachedCategoryMessages from this shop message.
        LastShopInfoMessage = shop;
    }

    public UserInfoMessage LastUserMessage
    {
        set
        {
            // Writing a message also sets Coins from it and stores the message as base64. Writing
            // null deletes the stored message but leaves Coins as it is.
            if (value != null)
            {
                Coins = value.coins;
                SaveObject(PersistenceObjectLastUserMessage, value);
            }
            else
            {
                PlayerPrefs.DeleteKey(PersistenceObjectLastUserMessage);
                PlayerPrefs.Save();
            }
        }

        get
        {
            UserInfoMessage user = null;
            // Stored server data is used only when DataSource is OnlineData. Otherwise the bundled
            // offline user info is always returned.
            if (DataSource == DataSource.OnlineData)
            {
                // Each read goes through the serializer again, so changes made to a returned
                // object are stored only when it is assigned back.
                user = LoadObject<UserInfoMessage>(PersistenceObjectLastUserMessage);
            }

            if (user == null) // No data from server => load offline data
            {
                CombinedInfoMessage combinedMessage = LoadCombinedInfoMessageFromResources();
                return combinedMessage.userInfo;
            }
            else
            {
                return user;
            }
        }
    }

    public ShopInfoMessage LastShopInfoMessage
    {
        set
        {
            // Assigning null does nothing. Unlike LastUserMessage, the stored shop message is
            // kept.
            if (value == null)
            {
                return;
            }
            // A non-null value replaces both the category cache and the stored message.
            CachedCategoryMessages = value.categories;
            SaveObject(PersistenceObjectLastShopInfoMessage, value);
        }

        get
        {
            ShopInfoMessage shopInfo = null;
            
            // Every path through this getter refreshes CachedCategoryMessages, which ParseCategory
            // depends on.
            if (DataSource == DataSource.OnlineData)
            {
                shopInfo = LoadObject<ShopInfoMessage>(PersistenceObjectLastShopInfoMessage);
                if (shopInfo != null)
                {
                    CachedCategoryMessages = shopInfo.categories;
                }
            }

            if (shopInfo == null)
            {
                CombinedInfoMessage combinedMessage = LoadCombinedInfoMessageFromResources();
                CachedCategoryMessages = combinedMessage.shopInfo.categories;
                return combinedMessage.shopInfo;
            }
            else
            {
                return shopInfo;
            }
        }
    }

    public StoreProductsMessage LastStoreProductsMessage
    {
        get
        {
            // Unlike the user and shop getters, this one ignores DataSource: stored products are
            // used whenever present, and the bundled ones otherwise.
            StoreProductsMessage storeProductsMessage = LoadObject<StoreProductsMessage>(PersistenceObjectLastStoreProducts);
            if (storeProductsMessage == null)
            {
                CombinedInfoMessage combinedMessage = LoadCombinedInfoMessageFromResources();
                return combinedMessage.storeProducts;
            }
            else
            {
                return storeProductsMessage;
            }
        }
        
        set
        {
            // Goes through SaveObject, so a value that serializes to empty text leaves the
            // previously stored products in place.
            SaveObject(PersistenceObjectLastStoreProducts, value);
        }
    }


    #endregion
    
    #region Push
    
    /// <summary>
    /// Ask Users to sign up to push notifications only once.
    /// </summary>
    public bool DidAskUserToSignUpForPushNotification
    {
        get
        {
            // Reads false until something stores true.
            return GetPlayerPrefsBool(PersistenceObjectPushDidAskUserToSignUpForPushNotification, false);
        }
        set
        {
            SetPlayerPrefsBool(PersistenceObjectPushDidAskUserToSignUpForPushNotification, value);
        }
    }
    
    /// <summary>
	/// Did the user enable the APNs Push capability or not.
	/// You need this information because Android does not use APNs, so we don't know
	/// if it is enabled or not by checking the PushToken.
	/// </summary>
	/// <value>
	/// 	<c>true</c> if push is enabled; otherwise, <c>false</c>.
	/// </value>
    public bool IsPushEnabled
    {
        get
        {
            // Reads false until something stores true.
            return GetPlayerPrefsBool(PersistenceObjectPushIsPushEnabled, false);
        }
        set
        {
            SetPlayerPrefsBool(PersistenceObjectPushIsPushEnabled, value);
        }
    }
    
    
    public string PushDeviceToken
    {
        get
        {
            // Gives an empty string when no token is stored.
            return PlayerPrefs.GetString(PersistenceObjectPushPushDeviceToken);
        }
        set
        {
            SetPlayerPrefsString(PersistenceObjectPushPushDeviceToken, value);
        }
    }

    #endregion

    #region PlayCount

    public bool DidUserPlayedPuzzle(PuzzleMessage puzzle)
    {
        // A recorded play count above zero means the puzzle was played. With no count, the method
        // falls back to PuzzleRatingManager and counts any puzzle with more than zero stars as
        // played; for example, a count of 0 with 2 stars gives true.
        int playCount = PlayerPrefs.GetInt("UserPuzzlePlayCount_" + puzzle.id, 0);
        if (playCount == 0)
        {
            return PuzzleRatingManager.Instance.GetStarsForPuzzle(puzzle.id) > 0;
        }
        else
        {
            return playCount > 0;
        }
    }

    public void SaveUserDidPlayPuzzle(PuzzleMessage puzzle)
    {
        string key = "UserPuzzlePlayCount_" + puzzle.id;
        int playCount = PlayerPrefs.GetInt(key, 0);
        playCount++;
        // The counter is not flushed here. It reaches disk with the next PlayerPrefs.Save made by
        // any setter in this class, or when Unity saves on quit.
        PlayerPrefs.SetInt(key, playCount);
    }
    #endregion

    void AddItemsToList(List<PuzzleMessage> list, List<PuzzleMessage> newItems )
    {
        // Null or empty newItems leave the list unchanged, so callers can pass message lists that
        // may be null.
        if(newItems != null && newItems.Count > 0)
        {
            list.AddRange(newItems);
        }
    }
    
    SortOrder ParseSortOrder(string name, SortOrder defaultSortOrder)
    {
        // Maps a displayed, localized sort label back to a SortOrder by comparing it with each
        // localized string in turn. An empty or unrecognized label gives defaultSortOrder.
        SortOrder sortOrderEnum = defaultSortOrder;
        
        if(!String.IsNullOrEmpty(name))
        {
            if (name.Equals(InternationalizationManager.GetString("scrollview_sorting_releasedate")))
            {
                sortOrderEnum = SortOrder.ReleaseDate;
            }
            else if (name.Equals(InternationalizationManager.GetString("scrollview_sorting_price")))
            {
                sortOrderEnum = SortOrder.Price;
            }
            else if (name.Equals(InternationalizationManager.GetString("scrollview_sorting_popularity")))
            {
                sortOrderEnum = SortOrder.Popularity;
            }
            else if (name.Equals(InternationalizationManager.GetString("scrollview_sorting_alphabet")))
            {
                sortOrderEnum = SortOrder.Alphabet;
            }
            else if (name.Equals(InternationalizationManager.GetString("scrollview_sorting_default_order")))
            {
                sortOrderEnum = SortOrder.MyPuzzleDefault;
            }
            else if (name.Equals(InternationalizationManager.GetString("scrollview_sorting_buydate")))
            {
                sortOrderEnum = SortOrder.BuyDate;
            }
            else if (name.Equals(InternationalizationManager.GetString("scrollview_sorting_never_played_first")))
            {
                sortOrderEnum = SortOrder.NeverPlayed;
            }
            else if (name.Equals(InternationalizationManager.GetString("scrollview_sorting_savegames_first")))
            {
                sortOrderEnum = SortOrder.SaveGames;
            }
        }
        
        return sortOrderEnum;
    }
    
    string ParseCategory(string localizedCategoryName)
    {
        // Returns a category id, or null meaning no category filter. Null or empty input, the
        // localized "all puzzles" label, a missing category cache and an unmatched name all give
        // null.
        if (string.IsNullOrEmpty(localizedCategoryName))
        {
            return null;
        }

        string allPuzzlesCategoryKey = InternationalizationManager.GetString("scrollview_filter_all_puzzles");
        if (allPuzzlesCategoryKey.Equals(localizedCategoryName))
        {
            return null; // All Puzzles
        }

        if (CachedCategoryMessages == null)
        {
            Debug.LogError("CachedCategoryMessages is null");

            return null;
        }

        foreach (var categoryMessage in CachedCategoryMessages)
        {
            // Each cached category's localized name is compared exactly. The first match wins, so
            // two categories with the same displayed name resolve to the first one.
            var name = PuzzleContainer.GetStringFromLocalizedStringMessages(categoryMessage.names, string.Empty, false);
            if (localizedCategoryName.Equals(name))
            {
                return categoryMessage.id;
            }
        }

        return null;
    }


  #region LoadPuzzles

  /// <summary>
  /// Loads the puzzles by category and sort order.
  /// </summary>
  /// <returns>The puzzles by category and sort order.</returns>
  /// <param name="puzzleSource">Puzzle source.</param>
  /// <param name="localizedCategoryName">Localized category name.</param>
  /// <param name="localizedSortOrderName">Localized sort order name.</param>
  /// <param name="validPuzzlesIDs">
  /// Valid puzzleIDs array:
  /// Null = all Puzzles are valid
  /// Empty = no Puzzles are valid 
  /// list with IDs = the puzzles with these IDs are valid, all others are not
  /// </param>
  public List<PuzzleMessage> LoadPuzzlesByCategoryAndSortOrder(PuzzleSource puzzleSource,
                                                               string localizedCategoryName,
                                                               string localizedSortOrderName,
                                                               List<string> validPuzzlesIDs)
    {
        // Default order per source: shop puzzles by release date, purchased puzzles by
        // MyPuzzleDefault, and the combined list by title.
        SortOrder defaultSortOrder = SortOrder.Alphabet;
        List<PuzzleMessage> allPuzzles;
        if (puzzleSource == PuzzleSource.ShopPuzzles)
        {
            allPuzzles = LastShopInfoMessage.puzzles;
            defaultSortOrder = SortOrder.ReleaseDate;
        }
        else if (puzzleSource == PuzzleSource.PurchasedPuzzles)
        {
            allPuzzles = LastUserMessage.puzzles;
            defaultSortOrder = SortOrder.MyPuzzleDefault;
        }
        else
        {
            // The combined list holds the shop puzzles first, then the owned ones.
            allPuzzles = new List<PuzzleMessage>();
            AddItemsToList(allPuzzles, LastShopInfoMessage.puzzles);
            AddItemsToList(allPuzzles, LastUserMessage.puzzles);
            defaultSortOrder = SortOrder.Alphabet;
        }

        SortOrder sortOrder = ParseSortOrder(localizedSortOrderName, defaultSortOrder);
        // ParseCategory reads CachedCategoryMessages. In the shop and combined paths, the reads
        // above have just refreshed it; the purchased path relies on an earlier read or write of
        // the shop message.
        string categoryID = ParseCategory(localizedCategoryName);

        var validPuzzles = new List<PuzzleMessage>();
        // A category filter takes precedence: when a category id is found, validPuzzlesIDs is not
        // consulted at all.
        if (!string.IsNullOrEmpty(categoryID))
        {
            if (allPuzzles != null)
            {
                foreach (var puzzle in allPuzzles)
                {
                    if (puzzle.categories.Contains(categoryID))
                    {
                        validPuzzles.Add(puzzle);
                    }
                }
            }
        }
        else
        {
            if (validPuzzlesIDs != null)
            {
                var validPuzzlesIDsDict = new Dictionary<string, bool>();
                foreach (var puzzleID in validPuzzlesIDs)
                {
                    // Dictionary.Add throws on a repeated id, so validPuzzlesIDs must not contain
                    // duplicates. The dictionary turns each membership test into a hash lookup
                    // instead of a list scan.
                    validPuzzlesIDsDict.Add(puzzleID, true);
                }

                if (allPuzzles != null)
                {
                    foreach (var puzzle in allPuzzles)
                    {
                        if (validPuzzlesIDsDict.ContainsKey(puzzle.id))
                        {
                            validPuzzles.Add(puzzle);
                        }
                    }
                }
            }
            else
            {
                AddItemsToList(validPuzzles, allPuzzles);
            }
         
        }

         
        // Holds the puzzles pinned to the front of the result. They keep their own order ahead of
        // the sorted rest.
        List<PuzzleMessage> recentPuzzles = new List<PuzzleMessage>();
        // While the tutorial runs, puzzles with saved sessions are not pinned.
        if (!TutorialManager.IsTutorialRunning)
        {
            // Example for MyPuzzleDefault: owned A, B, C, D, E, with sessions on B, C, D, E at
            // timestamps 10, 40, 20 and 30. Sorting newest first gives C, E, D, B, and the cap of
            // 3 keeps C, E, D. The rest, A and B, is reversed below to B, A, so the result is C,
            // E, D, B, A.
            if (sortOrder == SortOrder.MyPuzzleDefault || sortOrder == SortOrder.SaveGames)
            {
                foreach (var puzzle in validPuzzles)
                {
                    PuzzleSession session = PuzzleSessionService.GetSession(puzzle.id);
                    if (session != null)
                    {
                        recentPuzzles.Add(puzzle);
                    }
                }
                recentPuzzles = SortPuzzlesBySaveGameTimeStamp(recentPuzzles);
                int numberOfRecentPuzzles = 3;
                if (sortOrder == SortOrder.SaveGames)
                {
                    // SaveGames keeps every puzzle with a session at the front, while
                    // MyPuzzleDefault keeps only the three most recent.
                    numberOfRecentPuzzles = Int32.MaxValue;
                }
                if (recentPuzzles.Count > numberOfRecentPuzzles)
                {
                    int amountToRemove = recentPuzzles.Count - numberOfRecentPuzzles;
                    recentPuzzles.RemoveRange(numberOfRecentPuzzles, amountToRemove);
                }
            }
        }
        
        // NeverPlayed pins the unplayed puzzles. recentPuzzles is still empty here, because the
        // block above runs only for MyPuzzleDefault and SaveGames. The reverse puts the last
        // unplayed puzzle in list order first.
        if (sortOrder == SortOrder.NeverPlayed)
        {
            foreach (var puzzle in validPuzzles)
            {
                if (!DidUserPlayedPuzzle(puzzle))
                {
                    recentPuzzles.Add(puzzle);
                }
            }
            recentPuzzles.Reverse();
        }

        // Removing the pinned puzzles keeps them from appearing twice in the result.
        foreach (PuzzleMessage recentPuzzle in recentPuzzles)
        {
            validPuzzles.Remove(recentPuzzle);
        }

        if (puzzleSource == PuzzleSource.PurchasedPuzzles)
        {
            // AddBoughtPuzzles appends new purchases at the end of the owned list, so reversing
            // puts them first. A comparator sort below replaces this order.
            validPuzzles.Reverse();
        }
        
        
        PuzzleMessage[] puzzleArray = validPuzzles.ToArray();
        // Only these four orders sort; MyPuzzleDefault, BuyDate, NeverPlayed and SaveGames keep
        // the list order built above. Array.Sort is not stable, so puzzles that compare equal may
        // change places.
        if (sortOrder == SortOrder.Price)
        {
            Array.Sort(puzzleArray, ComparePuzzleMessageByPrice);
        }
        else if (sortOrder == SortOrder.ReleaseDate)
        {
            Array.Sort(puzzleArray, ComparePuzzleMessageByReleaseDate);
        }
        else if (sortOrder == SortOrder.Popularity)
        {
            Array.Sort(puzzleArray, ComparePuzzleMessageByPopularity);
        }
        else if (sortOrder == SortOrder.Alphabet)
        {
            Array.Sort(puzzleArray, ComparePuzzleMessageByAlphabet);
        }


        List<PuzzleMessage> resultPuzzles = new List<PuzzleMessage>();
        // Pinned puzzles come first, followed by the remaining puzzles.
        resultPuzzles.AddRange(recentPuzzles);
        resultPuzzles.AddRange(puzzleArray);

        return resultPuzzles;
    }

    void PrintPuzzles(string prefix, List<PuzzleMessage> list)
    {
        // Logs the prefix followed by the ids, each followed by a space, inside brackets, for
        // example "prefixList<PuzzleMessage> = [a b ]".
        string listText = "List<PuzzleMessage> = [";
        foreach (PuzzleMessage puzzleMessage in list)
        {
            listText += puzzleMessage.id;
            listText += " ";
        }
        listText += "]";
        Debug.Log(prefix + listText);
    }

    List<PuzzleMessage> SortPuzzlesBySaveGameTimeStamp(List<PuzzleMessage> input)
    {
        List<PuzzleMessage> result = new List<PuzzleMessage>();
        var puzzles = new List<PuzzleContainer>();
        foreach (var puzzle in input)
        {
            // Each puzzle is wrapped in a PuzzleContainer and given LoadLocalData before the sort
            // reads its Session.timeStamp.
            PuzzleContainer container = new PuzzleContainer(puzzle);
            container.LoadLocalData();
            puzzles.Add(container);
        }

        var puzzlesArr = puzzles.ToArray();
        Array.Sort(puzzlesArr, ComparePuzzleContainerBySaveGameTimeStamp);
        foreach (PuzzleContainer puzzle in puzzlesArr)
        {
            // The result lists the containers' PuzzleMessage values, newest session first.
            result.Add(puzzle.PuzzleMessage);
        }
        return result;
    }
	
    public int ComparePuzzleContainerBySaveGameTimeStamp(PuzzleContainer puzzle1, PuzzleContainer puzzle2)
    {
        // Sorts in descending order, so a larger timeStamp comes earlier. Example: timestamps 40
        // and 10 return -1, so the puzzle at 40 comes first.
        if (puzzle1.Session.timeStamp > puzzle2.Session.timeStamp)
        {
            return -1;
        }
        else if (puzzle1.Session.timeStamp < puzzle2.Session.timeStamp)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    public int ComparePuzzleMessageByPrice(PuzzleMessage puzzle1, PuzzleMessage puzzle2)
    {
        // Ascending price, cheapest first. Equal prices compare as 0, with no further tie-break.
        if (puzzle1.price < puzzle2.price)
        {
            return -1;
        }

        if (puzzle1.price > puzzle2.price)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Compare puzzles by title by their localized name.
    /// </summary>
    public int ComparePuzzleMessageByAlphabet(PuzzleMessage puzzle1, PuzzleMessage puzzle2)
    {
        // Both puzzles' names go through the same helper with the same arguments, so the order
        // follows the localized titles it returns.
        string stringPuzzle1 = PuzzleContainer.GetStringFromLocalizedStringMessages(puzzle1.names, string.Empty, false);
        string stringPuzzle2 = PuzzleContainer.GetStringFromLocalizedStringMessages(puzzle2.names, string.Empty, false);

        return CompareString(stringPuzzle1, stringPuzzle2);
    }
    
    public int ComparePuzzleMessageByReleaseDate(PuzzleMessage puzzle1, PuzzleMessage puzzle2)
    {
        // The arguments are swapped so a larger releaseDate string sorts first, and a puzzle with
        // a null date sorts after any dated one. Equal dates fall back to title order. The order
        // follows string comparison of the date text, not parsed dates.
        int result = CompareString(puzzle2.releaseDate, puzzle1.releaseDate);
        if (result == 0)
        {
            return ComparePuzzleMessageByAlphabet(puzzle1, puzzle2);
        }
        
        return result;
    }
    
    int CompareString( string string1, string string2)
    {
        // Null sorts before any string and two nulls are equal. Otherwise string.CompareTo applies
        // the current culture's comparison rules.
        if (string1 == null && string2 == null)
        {
            return 0;
        }
        else if (string1 == null)
        {
            return -1;
        }
        else if (string2 == null)
        {
            return 1;
        }
        else
        {
            return string1.CompareTo(string2);
        }
    }

    public int ComparePuzzleMessageByPopularity(PuzzleMessage puzzle1, PuzzleMessage puzzle2)
    {
        // The swapped operands give descending popularity, most popular first.
        return puzzle2.popularity.CompareTo(puzzle1.popularity);
    }
    #endregion
  }

  /// <summary>
  /// Conversions between the save format's float arrays and vectors and rotations.
  /// </summary>
  public static class PersistenceExtensions
  {
    public static float[] ToArray(this Vector3 vec)
    {
        // Three floats in x, y, z order.
        return  new float[]{ vec.x, vec.y, vec.z };
    }

    public static float[] ToArray(this Quaternion q)
    {
        // Four floats in x, y, z, w order, which ToQuaternion reads back the same way.
        return  new float[]{ q.x, q.y, q.z, q.w };
    }
    
    public static Vector3 ToVector3(this float[] array)
    {
        // Missing components become 0: one element gives (a, 0, 0), two give (a, b, 0), and three
        // or more use the first three and ignore the rest. Null or empty input gives Vector3.zero.
        if (array == null)
        {
            return Vector3.zero;
        }
        else if (array.Length == 1)
        {
            return new Vector3(array[0], 0);
        }
        else if (array.Length == 2)
        {
            return new Vector3(array[0], array[1]);
        }
        else if (array.Length >= 3)
        {
            return new Vector3(array[0], array[1], array[2]);
        }
        return Vector3.zero;
    }
    
    public static Quaternion ToQuaternion(this float[] array)
    {
        // Null or fewer than four elements give Quaternion.identity rather than a partial
        // rotation. Extra elements are ignored, and the values are used as they are.
        if (array != null && array.Length >= 4)
        {
            return new Quaternion(array[0], array[1], array[2], array[3]);
        }
        return Quaternion.identity;
    }
    
    /// <summary>
    /// Not an extension method, so it is called as PersistenceExtensions.ToString(array). Joins
    /// each float's default text with commas, so [1, 2] gives "1,2"; null gives the text "null".
    /// </summary>
    public static string ToString(float[] array)
    {
        if (array == null)
        {
            return "null";
        }
        return string.Join(",", Array.ConvertAll(array, delegate(float x) { return x.ToString(); }));
    }
  }
}
