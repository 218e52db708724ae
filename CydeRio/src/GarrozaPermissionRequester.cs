/*
 * Static bridge to an Android Java permission helper. The first GrantPermission call creates a
 * persistent GameObject carrying this component and caches the Java class and the current
 * activity, and later calls reuse them. PermissionRequestCallbackInternal turns a result string
 * into a bool for the static PermissionRequestCallback event, and only the exact string
 * PERMISSION_GRANTED counts as granted.
 */
using System;
using UnityEngine;

public class GarrozaPermissionRequester : MonoBehaviour
{
    private const string PERMISSION_GRANTED = "PERMISSION_GRANTED";
    
    private const string GAMEOBJECT_NAME = "GarrozaPermissionRequester";
    private static GarrozaPermissionRequester _instance = null;

    private static AndroidJavaClass _androidPermissionRequester;
    private static AndroidJavaObject _unityActivity;

    public static Action<bool> PermissionRequestCallback;

    public static void GrantPermission (string permission, int requestToken = 666)
    {
        // Initialization is lazy, so nothing touches Java until the first request.
        if (_instance == null) {
            Initialize ();
        }

        _androidPermissionRequester.CallStatic ("grantPermission", _unityActivity, permission, requestToken);
    }

    public static bool IsAndroid6orHigher ()
    {
        // A Java class handle is created and disposed on every call; API level 23 or above returns
        // true.
        using (var version = new AndroidJavaClass ("android.os.Build$VERSION")) {
            int sdkInt = version.GetStatic<int> ("SDK_INT");
            return sdkInt >= 23; // 23 = Marschmallow
        }
    }

    private static void Initialize ()
    {
        if (_instance == null) {
            var go = new GameObject ();
            go.name = GAMEOBJECT_NAME;
            // DontDestroyOnLoad keeps the object alive across scene loads, such as the change to
            // MainMenu.
            DontDestroyOnLoad (go);
            _instance = go.AddComponent<GarrozaPermissionRequester> ();
        }

        _androidPermissionRequester = new AndroidJavaClass ("com.solbevan.fenvitia.GarrozaPermissionRequester");
        var unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
        _unityActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
    }
    
    private void PermissionRequestCallbackInternal (string message)
    {
        var permissionWasGranted = PERMISSION_GRANTED.Equals (message);
        // With no subscriber the result is dropped; InitializeScene removes its handler when it is
        // destroyed.
        if (PermissionRequestCallback != null) {
            PermissionRequestCallback (permissionWasGranted);
        }
    }
}
