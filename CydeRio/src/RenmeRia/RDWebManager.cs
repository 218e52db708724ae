using UnityEngine;
using System;
using System.Text;
using System.Diagnostics;
using RenmeRia;
using System.Globalization;
using Prime31;

namespace RenmeRia {
	/// <summary>
	/// Garroza (RD) web manager.
	/// This Class allows your app to show
	/// <ul>
	/// 	<li>News</li>
	/// 	<li>Popups (e.g. AppStore Promotion)</li>
	/// 	<li>More Games</li>
	/// </ul>
	/// The popups ULR is dependent on the client behaviour.
	/// The client app must call NotifyAboutAppStart() upon App launch.
	/// The client app must call NotifyAboutGameEvent() on every game event (e.g. undo).
	/// The client app may set the client behavior via SetUserType().
	/// 
	/// The client must specify a game specific AppID.	
	/// 
	/// By calling OpenPopup() a popup can be shown independend of impression and client behavior.
	/// </summary>
	public class RDWebManager : MonoBehaviour {
		
		
		
		#region vars
		
		/// <summary>
		/// The app id.
		/// </summary>
		public static string AppID = "undefined";
		
		/// <summary>
		/// Backing field of Enabled.
		/// </summary>
		private static bool _enabled = true; 
		
		/// <summary>
		/// Time of last popup impression.
		/// </summary>
		public static DateTime? lastPopupImpression = null;
		
		/// <summary>
		/// Date of last app pause.
		/// </summary>
		public static DateTime? lastAppPause =  null;

		
		/// <summary>
		/// Resets after the next app pause.
		/// </summary>
		public static bool IgnoreNextAppPause = false;
		
		/// <summary>
		/// Resets after the next app start.
		/// </summary>
		public static bool IgnoreNextAppStart = false;
		#endregion
		
		
		
		#region Singleton und Init
		/// <summary>
		/// Do not use!
		/// </summary>
		public static bool Enabled {
			get { 
				_enabled = false;
				return _enabled; 
			}
			set {
				_enabled = value;
			}
		}
		#endregion
		
		
		public static void OpenMoreGames() {
			Application.OpenURL("market://search?q=pub:Garroza+Digital+GmbH ");
		}
		
		public static void OpenNews() {
			Application.OpenURL("http://www.garroza-games.com");
		}
		
		#region Popup

		/// <summary>
		/// Opens the web view.
		/// </summary>
		/// <returns>
		/// A <see cref="System.Boolean"/> if the web view can be opened.
		/// </returns>
		/// <param name='name'>
		/// The URL Parameter for the web view.
		/// </param>
		/// <param name='url'>
		/// The URL.
		/// </param>
		static bool OpenWebView(string name, string url, bool offline) {
			if( ! Enabled ) {
				return false;
			}

			RDDataManager.Log("OpenWebView and ignoring next app pause and start");
			// Leaving the app for the browser causes a pause and a start. NotifyAboutAppStart
			// clears these flags in its editor branch so that pair is skipped there.
			IgnoreNextAppPause = true;
			IgnoreNextAppStart = true;
			Application.OpenURL(url);
			return true;
		}
		
		/// <summary>
		/// Opens a popup.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the popup could be opened
		/// </returns>
		public static bool OpenPopupWithOnlineCheck() {
			return OpenPopup( );
		}
		
		/// <summary>
		/// Opens a popup WITHOUT offline check.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the popup could be opened
		/// </returns>
		public static bool OpenPopup() {
			
			if( ! Enabled) {
				return false;
			}
			
			string key = "RDWebManagerDailyPopupKey";
			// A missing key reads as -1, so the first popup asks for index 0, then 1, 2 and so on.
			// The clamp turns a negative stored value, or the wrap of int.MaxValue + 1, into 0.
			int index = PlayerPrefs.GetInt(key, -1);
			index++;
			if( index < 0 ) {
				index = 0;
			}
			string url = GetURL("/services/popups/popup_v1.html", AppID, "&index="+index );
			if( OpenWebView( "popup", url, false ) ) {
				// The index is saved only after a successful open, so a refused open asks for the
				// same index next time.
				PlayerPrefs.SetInt( key, index );
				return true;
			} else {
				RDDataManager.Log("OpenPopup aborted, because another webview is visible");
			}
					
			return false;
			
		}
		
		/// <summary>
		/// Values are appended without URL escaping. The suffix is added as given, so it must start
		/// with "&amp;".
		/// </summary>
		public static string GetURL(string path, string appid, string suffix) {
			
			string klientType = "iPhone";
			
			// Handheld devices send their model name with spaces removed. Other devices send
			// "iPad" when RDDataManager.DeviceType says so, otherwise "iPhone".
			if (SystemInfo.deviceType == UnityEngine.DeviceType.Handheld) {
				klientType = SystemInfo.deviceModel.Replace(" ", string.Empty);	
			}
			else if( RDDataManager.DeviceType == DeviceType.iPad ) {
				klientType = "iPad";
			}

			string url = "https://";
			url += "crosspromo.garroza-digital.net";
			if(string.IsNullOrEmpty(AppID)) {
				RDDataManager.Log("APP ID IS NULL OR EMPTY !!!!");
			}
			url += path;
			url += "?app=" + appid;
			url += "&device=" + klientType;
			string languageCode = RDDataManager.LanguageCode;
			url += "&language=" + languageCode;
			string countryCode = RDDataManager.CountryCode;
			url += "&country=" + countryCode;
			url += suffix;
			RDDataManager.Log( "GetURL return url=" + url);
			return url;
		}

		#endregion
		
		#region Business Logik
		/// <summary>
		/// Checks the client behavior and displays the popup depending on client behavior and frequency.
		/// </summary>
		/// <returns>
		/// If the popup could be opened <code>true</code> otherwise <code>false</code>.
		/// </returns>
		public static bool ShowPopup() {
			
			// Checks run in this order: enabled, user type, country, language, day window,
			// impression cap, seconds gap. Only the day-window step writes anything before a popup
			// opens.
			if (!Enabled ) {
				return false;
			}
			
			RDDataManager.Log("RDWebManager.ShowPopup()");
			
			string popupsEnabled = GetPlayerPrefsString( new string[]{"popups", "enabled"} );
			// A missing key counts as disabled, so popups stay off until settings are stored. Any
			// value other than "false" enables them.
			if( popupsEnabled == null || popupsEnabled.Equals("false")) {
				RDDataManager.Log( "popup is disabled" );
				return false;
			}
			
			string popupUserType = GetPlayerPrefsString( new string[]{"popups", "userSegmentation", "userType"} );
			string popupLanguages    = GetPlayerPrefsString( new string[]{"popups", "userSegmentation", "languages" } );
			string popupCountries    = GetPlayerPrefsString( new string[]{"popups", "userSegmentation", "countries"} );
			
			// A missing or "all" setting skips the user type check. An unset own user type counts
			// as "nonPaying".
			if( popupUserType != null && !"all".Equals( popupUserType  )) {
				string actualUserType = GetPlayerPrefsString( new string[]{"usage", "userSegmentation", "userType"} );
			    if( string.IsNullOrEmpty( actualUserType )) {
			        actualUserType = "nonPaying";
			    }
				if( ! popupUserType.Equals( actualUserType )) {
					RDDataManager.Log( "popup is not displayed because of usertype=" + actualUserType + " does not match " + popupUserType );
					return false;
				}
			}
			
			// Contains is a substring test on the stored text, so any list containing the letters
			// of the code matches. A missing list allows every country.
			if( popupCountries != null && ! popupCountries.Contains( RDDataManager.CountryCode )) {
				RDDataManager.Log( "popup is not displayed because of country=" + RDDataManager.CountryCode + " is not in allowed countries=" + popupCountries );
				return false;
			}
			
			if( popupLanguages != null && ! popupLanguages.Contains( RDDataManager.LanguageCode )) {
				RDDataManager.Log( "popup is not displayed because of language=" + RDDataManager.LanguageCode + " not in allowed languages=" + popupLanguages );
				return false;
			}
			
			// Calculate days gap, that is needed by popup frequency days fall back feature 
			float? resetFrequency      = GetPlayerPrefsFloat(new string[]{"popups", "frequency", "days"});
    		// The counter resets when the stored date is missing, unparsable, or more than "days"
    		// days old. The stored date parses as midnight, so with days = 7 a date 7 days back
    		// gives a span of 7 days plus today's elapsed time, and the counter resets.
    		if( resetFrequency != null ) {
    			string userResetDateText = GetPlayerPrefsString(new string[]{"usage", "frequency", "lastResetDate"});
    			DateTime userResetDate;
    			DateTime now = DateTime.Now;
    			bool needToReset = false;
    			if( DateTime.TryParseExact(userResetDateText, "yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out userResetDate )) {
    				TimeSpan span = now.Subtract( userResetDate );
    				if( ((double) resetFrequency).CompareTo( span.TotalDays ) == -1 ) {
    					needToReset = true;
    				}
    			} else {
    				needToReset = true;
    			}
    			
    			if( needToReset ) {
    				String nowText = now.ToString("yyyy-MM-dd",DateTimeFormatInfo.InvariantInfo) ;
    				SetPlayerPrefsString(nowText, new string[]{"usage", "frequency", "lastResetDate" });
    				SetPlayerPrefsInteger(0, new string[]{"usage", "frequency", "impressions"});
    			}
    		}
			
			float? impressionThreshold = GetPlayerPrefsFloat(new string[]{"popups", "frequency", "impressions"});
			int impressionAmount = 0;
			if( impressionThreshold != null ) {
				impressionAmount = GetPlayerPrefsInteger(0, new string[]{"usage","frequency","impressions" } );
				// The count includes only popups opened while an impression threshold existed,
				// because the count is raised after an opened popup under the same condition.
				if( impressionAmount >= (float) impressionThreshold ) {
				    RDDataManager.Log("popup is not displayed because of frequency capping by impression (impressions=" + impressionAmount + ",impressionThreshold=" + impressionThreshold + ")" );
				    return false;
				}
			}
			
			float? secondsBetweenImpressions = GetPlayerPrefsFloat(new string[]{"popups", "frequency", "secondsBetweenImpressions"});
			if( secondsBetweenImpressions != null ) {
				// lastPopupImpression lives only in memory, so the first popup after a process
				// start has no seconds gap to respect.
				if(lastPopupImpression != null ) {
					double currentSecondGap = DateTime.Now.Subtract( (DateTime) lastPopupImpression ).TotalSeconds;
					if( currentSecondGap < secondsBetweenImpressions ) {
						RDDataManager.Log("popup is not displayed because of frequency capping by seconds between impressions (current gap =" + currentSecondGap + " threshold=" + secondsBetweenImpressions + ")" );
				    	return false;
					}
				}
			}
			
			RDDataManager.Log( "Show Popup" );
			
			if (OpenPopupWithOnlineCheck( )) {
				
				lastPopupImpression = DateTime.Now;
				
				if( impressionThreshold != null ) {
					impressionAmount += 1;
					SetPlayerPrefsInteger(impressionAmount, new string[]{"usage","frequency","impressions"});
				}
				return true;
			} else {
				return false;
			}
		}
		#endregion
		
		#region Application States
		/// <summary>
		/// pause = true only records the pause time. pause = false is a start; it is ignored when
		/// the last pause was under 10 seconds ago, e.g. 4.5 s is ignored and 12 s counts.
		/// </summary>
		public static void NotifyAboutAppStart( bool pause ) {
			if (!Enabled ) {
				return;
			}
			
			// Hack: Sometimes app pause and start into one method but at url and popup must not trigger twice.  
			if( Application.isEditor ) {
				if (pause && IgnoreNextAppPause ) {
					IgnoreNextAppPause = false;
					return;
				}
				if (! pause && IgnoreNextAppStart ) {
					IgnoreNextAppStart = false;
					return;
				}
			} 
			
			if( pause ) {
				
				// save time for the new detection of the qurck switch.
				// if the user pauses the app and brings it back into the
				// foreground after 1 second then the app should keep its 
				// settings (webview, popup etc.). For the code behind 
				// checking this the pause time must be saved.
				RDDataManager.Log("RDWebManager.NotifyAboutAppStart() saving app pause time");
				lastAppPause = DateTime.Now;
				
			} else {
				
				/* 	
				 * check whether it is a quick switch 
				 * 
				 * in the following case, the system does not reset the app. see issue ticket a2150661.
				 * if the user pauses the app and brings it back into foreground (Home Button, Switch App),
				 * we assume that the connected given setting (webview, popup etc.) are correct and the user
				 * wants to continue exactly there where he stopped.
				 */
				if( lastAppPause != null ) {
					double pausetime = DateTime.Now.Subtract( (DateTime)lastAppPause ).TotalSeconds;
					if( pausetime < 10 ) {
						RDDataManager.Log("RDWebManager.NotifyAboutAppStart() app was paused for " + pausetime.ToString("#0.00") + " seconds => IGNORING the App Start" );
						return;
					} else {
						RDDataManager.Log("RDWebManager.NotifyAboutAppStart() app was paused for " + pausetime.ToString("#0.00") + " seconds => proper App Start" );
					}
				} else {
					RDDataManager.Log("RDWebManager.NotifyAboutAppStart() first App Start" );
				}
				
				// Update of client behavior. See Issue ticket 2150661
				UpdateClientBehaviour();
				
				float? appStartsThreshold      = GetPlayerPrefsFloat(new string[]{"popups", "usageEvents", "appStarts" });
				float? appStartPopupDelay      = GetPlayerPrefsFloat(new string[]{"popups", "usageEvents", "sessionLength" });
				// Starts are counted only when both the appStarts and sessionLength settings exist
				// and sessionLength is non-negative. At the threshold a popup is scheduled after
				// sessionLength seconds, truncated by the int cast, e.g. 2.9 becomes 2.
				if( appStartsThreshold != null && appStartPopupDelay != null && appStartPopupDelay >= 0 ) {
					int appStartsAmount = GetPlayerPrefsInteger( 0, new string[]{"usage","usageEvents", "appStarts" } );
					appStartsAmount++;
					SetPlayerPrefsInteger(appStartsAmount, new string[]{"usage","usageEvents", "appStarts" } );
					RDDataManager.Log("RegisterAppStart: NotifyAboutAppStart() appStarts=" + appStartsAmount + " appStartsThreshold= " + appStartsThreshold + " sessionLength=" + appStartPopupDelay );
					if( appStartsThreshold != null && appStartsAmount >= (float) appStartsThreshold ) {
				        var seconds = (int) appStartPopupDelay;
				        RDWebManagerAsyncTask.Instance.ShowPopupWithDelay( seconds );
					}
				}
			}
		}
		#endregion
		
		#region Logging GameEvents and Client Behaviour
		
		/// <summary>
		/// Only a popup that really showed resets the start counter. After a refusal the count
		/// stays at or above the threshold, so the next counted start schedules again.
		/// </summary>
		public static void PopupWasDisplayed( bool displayed ) {
			if( displayed ) {
				SetPlayerPrefsInteger( 0, new string[]{"usage", "usageEvents", "appStarts"});
			}
		}
		
		public static void NotifyAboutGameEvent( GameEvent gameEvent ) {
			if (!Enabled ) {
				return;
			}
			RDDataManager.Log("RDWebManager.NotifyAboutGameEvent("+gameEvent.ToString()+")");
			
			int gameEventAmount = 0;
		    // A missing counter reads as 0, so the first event counts as 1.
		    int? amount = GetPlayerPrefsInteger(new string[]{"usage","gameEvents",gameEvent.ToString()});
		    if(  amount != null ) {
		        gameEventAmount = (int) amount;
		    }
			gameEventAmount++;


			float gameEventThreshold = GetThresholdForGameEvent( gameEvent );
			RDDataManager.Log("RDWebManager.RegisterGameEvent("+gameEvent+")  Threshold Check with amount=" + gameEventAmount + " threshold=" + gameEventThreshold );
			// A missing threshold (-1) or 0 turns the event off, and its counter is then never
			// stored. With threshold 5, the fifth event tries a popup; success stores 0, refusal
			// stores 5 and every later event retries.
			if( gameEventThreshold > 0 ) {
				if( gameEventAmount >= gameEventThreshold ) {
				    if( ShowPopup() ) {
					    gameEventAmount = 0;
				    }
				}
				SetPlayerPrefsInteger(gameEventAmount, new string[]{"usage","gameEvents",gameEvent.ToString()});
			}
		}
		
		private static float GetThresholdForGameEvent( GameEvent gameEvent ) {
		    string key                 = GetKey(new string[]{"popups", "gameEvents", gameEvent.ToString()}); 
			
			float result = -1;
			if( PlayerPrefs.HasKey( key )) {
			    result = PlayerPrefs.GetFloat( key );
			}
			return result;
		}
		
		public static void SetUserType(UserType userType) {
			if( ! Enabled ) {
				return;
			}
			SetPlayerPrefsString( userType.ToString(), new string[]{"usage","userSegmentation","userType"});
		}
		
		#endregion
		
		#region News
		
		/// <summary>
		/// Holds a newer server date until SaveLastNewsUpdateDate() stores it. NewsUpdated is true
		/// while this is non-null.
		/// </summary>
		private static string _lastNewsUpdateDate = null;
		
		/// <summary>
		/// Clearing after saving turns NewsUpdated back to false. A null or empty value is not
		/// written.
		/// </summary>
		private static void SaveLastNewsUpdateDate() {
			SaveLastNewsUpdateDate( _lastNewsUpdateDate );
			_lastNewsUpdateDate = null;
		}
		
		private static void SaveLastNewsUpdateDate( string lastNewsUpdateDate ) {
			if( ! string.IsNullOrEmpty( lastNewsUpdateDate )) {
				string key = GetKey( new string[]{"news", "lastNewsUpdateDate"});
				PlayerPrefs.SetString( key, lastNewsUpdateDate );
				PlayerPrefs.Save();
			}
		}
		
		public delegate void OnNewsUpdatedHandler();
		
		public static event OnNewsUpdatedHandler OnNewsUpdated;
		
		public static bool NewsUpdated {
			get {
				return ! (_lastNewsUpdateDate == null);
			}
		}
		
		/// <summary>
		/// On the first call with no stored date, the value is stored and OnNewsUpdated is not
		/// raised. Later only a strictly later date raises it, and the stored date stays unchanged
		/// until SaveLastNewsUpdateDate() runs, so repeat calls report the update again.
		/// </summary>
		public static void CompareLastNewsUpdateDate( string lastNewsUpdateDateString ) {
			
			DateTime newsUpdatedDate;
			string lastNewsUpdateDateFormat = "yyyy-MM-ddTHH:mm:ss";
			
			if( DateTime.TryParseExact(lastNewsUpdateDateString, lastNewsUpdateDateFormat, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out newsUpdatedDate ) ) {
				RDDataManager.Log("RDWebManagerAsyncTask: lastNewsUpdateDate parsed as " + newsUpdatedDate);
				
				
				string key = GetKey( new string[] {"news", "lastNewsUpdateDate"});
				string lastNewsUpdateDateText = PlayerPrefs.GetString( key, null );
				
				DateTime lastNewsUpdateDate;
				if( DateTime.TryParseExact(lastNewsUpdateDateText, lastNewsUpdateDateFormat, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out lastNewsUpdateDate ) ) {
					TimeSpan difference = newsUpdatedDate.Subtract( lastNewsUpdateDate );
					if( difference.TotalSeconds > 0 ) {
						RDDataManager.Log("News was UPDATED from " + lastNewsUpdateDateText + " to " + lastNewsUpdateDateString + " with diff=" + difference );
	                    _lastNewsUpdateDate = lastNewsUpdateDateString;
						if(OnNewsUpdated != null ) {
							OnNewsUpdated();
						}
					} else {
						RDDataManager.Log("News was NOT UPDATED from " + lastNewsUpdateDateText + " to " + lastNewsUpdateDateString + " with diff=" + difference );
					}
				} else {
					RDDataManager.Log("Storing FIRST news update date =" + lastNewsUpdateDateString);
					SaveLastNewsUpdateDate( lastNewsUpdateDateString );
				}
			} else {
				RDDataManager.Log("RDWebManagerAsyncTask: could NOT parsed lastNewsUpdateDate=" + lastNewsUpdateDateString );
			}
		}
		#endregion
		
		#region PlayerPrefs

        public static void UpdateClientBehaviour() {
			RDWebManagerAsyncTask.Instance.UpdateClientBehaviour();
		}
		
		public static string GetKey(params string [] path) {
			// Segments are joined with "_" and not escaped, e.g. ("popups","frequency","days")
			// gives "RDWebManager_popups_frequency_days". This also means ("a_b") and ("a","b")
			// give the same key.
			string result = "RDWebManager_" + string.Join( "_", path );
			return result;
		}
		
		private static int GetPlayerPrefsInteger(int defaultValue, params string [] path) {
			int? result = GetPlayerPrefsInteger(path );
			if(result != null ) {
				return (int) result;
			} else {
				return defaultValue;
			}
			
		}
		
		private static int? GetPlayerPrefsInteger(params string [] path) {
			string key = GetKey(path);
			if (PlayerPrefs.HasKey(key)) {
				return PlayerPrefs.GetInt(key);
			} else {
				return null;
			}
		}
		
		private static string GetPlayerPrefsString(params string [] path) {
			string key = GetKey(path);
			if (PlayerPrefs.HasKey(key)) {
				return PlayerPrefs.GetString(key);
			} else {
				return null;
			}
		}
		
		/// <summary>
		/// SyncField stores every number as float, so count thresholds are read here as float too.
		/// </summary>
		private static float? GetPlayerPrefsFloat(params string [] path) {
			string key = GetKey(path);
			if (PlayerPrefs.HasKey(key)) {
				return PlayerPrefs.GetFloat(key);
			} else {
				return null;
			}
		}
		
		private static void SetPlayerPrefsInteger(int integer, params string [] path) {
			string key = GetKey(path);
			PlayerPrefs.SetInt(key, integer);
			// Every write is saved at once, so counters survive the app being killed.
			PlayerPrefs.Save();
		}
		
		private static void SetPlayerPrefsString(string text, params string [] path) {
			string key = GetKey(path);
			PlayerPrefs.SetString(key, text);
			PlayerPrefs.Save();
		}
		#endregion
		
}


}
