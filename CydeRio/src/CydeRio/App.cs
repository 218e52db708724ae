/*
 * Bootstraps the app as a single MonoBehaviour. Awake starts every manager in a fixed order with
 * analytics first, and Start then opens the main menu after all Awake calls. Update drives async
 * helper work and polls push notifications twice per second.
 */
using UnityEngine;
using CydeRio;

namespace CydeRio
{
	public class App : MonoBehaviour
	{
        [SerializeField]
		public MainMenu MainMenu;

		public static App Instance = null;

		private float _nextPushNotificationCheckTime;

		private void Awake()
		{
			Instance = this;
			// Debug output is enabled on every server type except Production.
			Debug.Enabled = ConfigurationManager.ServerType != ServerType.Production;
			AnalyticsManager.Initialize();
			ErrorReportingManager.Initialize();
			LeanTween.init(4000);
			CommunicationManager.Initialize();
			CydeRioInAppPurchaseManager.Initialize();
			CydeRioCloudStorageManager.Initialize();
			CydeRioGameNetworkManager.Initialize();
			CydeRioPushNotificationManager.Initialize();
			AudioManager.Initialize();
			GraphicsManager.Initialize();
		}

		private void Start()
		{
			MainMenu.Initialize();
		}

		/// <summary>
		/// Runs only on resume, where it restarts the main menu flow.
		/// </summary>
		public void OnApplicationPause(bool pause)
		{
			if (!pause)
			{
				CydeRio.MainMenu.Instance.OnMainMenuStarted(false);
			}
		}

		private void Update()
		{
			SolbeVan.Fenvitia.Helpa.Helpers.AsyncHelper.Update();
			// Uses real time, so polling is not affected by Time.timeScale and runs at most every
			// 0.5 seconds.
			if (Time.realtimeSinceStartup > _nextPushNotificationCheckTime)
			{
				_nextPushNotificationCheckTime = Time.realtimeSinceStartup + 0.5f;
				CydeRioPushNotificationManager.CheckForRegistration();
				if (CydeRioPushNotificationManager.CheckForPushNotifications())
				{
                    // Refreshes menu data only when a push notification is found.
                    CydeRio.MainMenu.Instance.UpdateCombinedData(5L);
				}
			}
		}

		public static void Quit()
		{
			Application.Quit();
		}
	}
}
