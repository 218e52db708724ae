/*
 * Runs the web manager's delayed popup on a lazily created component that persists across scenes,
 * allowing one pending popup at a time. When that popup opens, the stored app-start count is
 * reset. Helpers copy values found at nested JSON paths into PlayerPrefs under the keys the web
 * manager reads.
 */
using UnityEngine;
using System;
using RenmeRia;
using Prime31;

namespace RenmeRia {
	/// <summary>
	/// This class provides an AsyncTask for the web manager (RDWebManager).
	/// The RDWebManager consumes the values from the PlayerPrefs.
	/// </summary>
	/// 
	public class RDWebManagerAsyncTask : MonoBehaviour {
	
		/// <summary>
		/// The singleton.
		/// </summary>
		static RDWebManagerAsyncTask _singleton = null;
		
		/// <summary>
		/// Returns the Singleton.
		/// </summary>
		public static RDWebManagerAsyncTask Instance {
		    // Creates the host object on first access; DontDestroyOnLoad keeps it across scene
		    // loads.
		    get {
		      if( _singleton == null ) {
		        var go =  new UnityEngine.GameObject();
		        _singleton = go.AddComponent<RDWebManagerAsyncTask>();
		        go.name = "RDWebManagerAsyncTask";
		        UnityEngine.GameObject.DontDestroyOnLoad(_singleton);
		      }
		      return _singleton;
		    }
	  }
		
		
		/// <summary>
		/// Checks whether the delayed popup is already displayed right now - prevent calling it twice.
		/// </summary>
		private bool isPopupScheduled = false;		
		
		public void UpdateClientBehaviour() {
		}
		
		
		/// <summary>
		/// GetKey builds the key from the same path, so popups, frequency, days becomes
		/// RDWebManager_popups_frequency_days. Numbers are stored as floats and bools as
		/// "true"/"false" strings. A missing path or a wrong type deletes the key, so readers get
		/// null.
		/// </summary>
		private void SyncField( JSONObject obj, JSONObject.Type type, params string [] names) {
			string key = RDWebManager.GetKey( names );
			
			if( obj != null ) {
				JSONObject field = GetObject( obj, names );
				if( field != null && field.type == type ) {
					if( field.type == JSONObject.Type.STRING && field.str != null ) {
						PlayerPrefs.SetString( key, field.str );	
					} else if( field.type == JSONObject.Type.NUMBER ) {
						PlayerPrefs.SetFloat( key, (float) field.n );
					} else if( field.type == JSONObject.Type.BOOL ) {
						PlayerPrefs.SetString( key, field.b.ToString().ToLower() );
					}
					return;
				} 
			}
			
			if( PlayerPrefs.HasKey( key )) {
				PlayerPrefs.DeleteKey( key );
			}
		}
		
		/// <summary>
		/// Walks the path one field at a time. Any missing step gives null, and an empty path
		/// returns obj itself.
		/// </summary>
		private JSONObject GetObject( JSONObject obj, params string [] names ) {
			foreach( string name in names ) {
				if( obj != null && obj.HasField(name)) {
					obj = obj.GetField( name );
				} else {
					return null;
				}
			}
			return obj;
		}
		
		private string GetFieldAsString(JSONObject obj, string name ) {
			if( obj != null ) {
				JSONObject field = obj.GetField(name);
				if( field != null ) {
					return field.str;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Calls made while a popup is pending are ignored, so several quick app starts schedule
		/// only one popup.
		/// </summary>
		public void ShowPopupWithDelay( int seconds ) {
			if( ! isPopupScheduled ) {
				RDDataManager.Log( "RDWebManagerAsyncTask.ShowPopupWithDelay("+ seconds+")");
				isPopupScheduled = true;
		    	Invoke("ShowPopup", seconds);
			} else {
				RDDataManager.Log( "RDWebManagerAsyncTask.ShowPopupWithDelay(x) is IGNORED because popup is ALREADY SCHEDULED");
			}
		}
		
		/// <summary>
		/// Clears the flag first so that later app starts can schedule again.
		/// </summary>
		private void ShowPopup() {
			isPopupScheduled = false;
			var popupIsShown = RDWebManager.ShowPopup();
			RDWebManager.PopupWasDisplayed( popupIsShown );
		}
	}
	
}
