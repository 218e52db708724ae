/*
 * Derives locale and screen-class values from Unity's system language and screen size, and the web
 * manager puts them into request addresses and popup filters. Only the language code is cached,
 * and it can be overridden.
 */
using UnityEngine;

namespace RenmeRia {
	public class RDDataManager {
		#region Language und Country
		
		/// <summary>
		/// Null means not yet computed; assigning null through the property makes the next read map
		/// the system language again.
		/// </summary>
		public static string _languageCode = null;
		public static string LanguageCode {
			get {
				if( _languageCode == null ) {
					_languageCode = GetSystemLanguageCode();
				}
				return _languageCode;
			}
			set {
				_languageCode = value;
			}
		}
		
		public static string GetSystemLanguageCode() {
			switch( Application.systemLanguage ) {
				case SystemLanguage.German:
					return "de";
				case SystemLanguage.French:
					return "fr";
				case SystemLanguage.Italian:
					return "it";
				case SystemLanguage.Spanish:
					return "es";
				case SystemLanguage.Dutch:
					return "nl";
				case SystemLanguage.Swedish:
					return "sv";
				case SystemLanguage.Danish:
					return "da";
				case SystemLanguage.Norwegian:
					return "no";
				case SystemLanguage.Finnish:
					return "fi";
				case SystemLanguage.Czech:
					return "cs";
				case SystemLanguage.Greek:
					return "gr";
				case SystemLanguage.Portuguese:
					return "pt";
				case SystemLanguage.Russian:
					return "ru";
				case SystemLanguage.Chinese:
					// Generic Chinese is treated as Simplified.
					return "zh-Hans";
				case SystemLanguage.ChineseSimplified:
					return "zh-Hans";
				case SystemLanguage.ChineseTraditional:
					return "zh-Hant";
				// Unlisted languages, including Unknown, fall back to English.
				default:
					return "en";
			}
		}
		
		/// <summary>
		/// Nothing is cached, so each read maps the system language again.
		/// </summary>
		public static string CountryCode {
			get {
				string value = null;
				if(value == null) {
					value = GetBackupCountryCode();
				}
				return value;
			}	
		}
		
		/// <summary>
		/// Only five languages map to a country; Portuguese, for example, yields US.
		/// </summary>
		public static string GetBackupCountryCode() {
			switch( Application.systemLanguage ) {
				case SystemLanguage.German:
					return "DE";
				case SystemLanguage.French:
					return "FR";
				case SystemLanguage.Italian:
					return "IT";
				case SystemLanguage.Spanish:
					return "ES";
				case SystemLanguage.Dutch:
					return "NL";
				default:
					return "US";
			}
		}
		
		#endregion

		#region DeviceType
		public static DeviceType DeviceType { 
		    get { 
		        int width = Screen.width;
		        int height = Screen.height;
		        // Swaps so that width is the longer side, which makes the result independent of
		        // orientation. For example, 640x1136 becomes 1136x640 and yields iPhone4inch,
		        // while 750x1334 yields iPad.
		        if ( width < height ) {
		            int buffer = width;
		            width = height;
		            height = buffer;
		        }
		        if( width <= 960 ) {
		            return DeviceType.iPhoneClassic;
		        } else if( width == 1136 ) {
		            return DeviceType.iPhone4inch;
		        } else {
		            return DeviceType.iPad;
		        }
		    }
		}
		#endregion

		
		#region Logging
		/// <summary>
		/// The body is empty, so every message passed by the web manager and async task is
		/// discarded.
		/// </summary>
		public static void Log (string message ) {
		}
		#endregion
	}
}
