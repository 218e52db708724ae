/*
 * Signs the player up for and off push notifications through the platform provider and shows
 * incoming messages in the main menu. Activate either uses an existing device token or asks the
 * provider to register, and both routes end in EnablePush, which hands the token to the server
 * only when the OS allows alerts. On iOS and in the editor the result can also be polled through
 * CheckForRegistration, using the waiting flag and start time that Activate sets. Failures appear
 * as localized messages in the main menu.
 */
namespace CydeRio
{
	using System;
	using SolbeVan.Fenvitia.Helpa.Helpers;
	using SolbeVan.Fenvitia.PushNotification;
	using UnityEngine;

	public class CydeRioPushNotificationManager : PushNotificationManager
	{
		/// <summary>
		/// Set only by Activate on iOS or in the editor, and cleared by CheckForRegistration once a
		/// result arrives or five seconds pass.
		/// </summary>
		private static bool waitingForRegistration = false;
		private static float registrationTime;
		/// <summary>
		/// Text of the last shown notification, used to skip an identical one that arrives next.
		/// </summary>
		private static string _lastPushMessage;

		public static void Initialize()
		{
			if(PushNotificationManager.CreateProvider())
			{
				PushNotificationManager.Provider.Initialize();
				// Registration results are dropped while no main menu exists, because
				// DidReceivedRegistration shows its outcome there.
				PushNotificationManager.Provider.OnReceivedRegistration += delegate (string deviceToken, string error)
				{
					if(MainMenu.Instance == null)
					{
						return;
					}

					DidReceivedRegistration(deviceToken, error);
				};
				PushNotificationManager.Provider.OnReceivedNotification += new Action<string, string>(CydeRioPushNotificationManager.ShowPushNotification);
			}
		}

		public static void InitializeAfterMainMenuReady()
		{
			// Reactivates only for a player who enabled push earlier, and only while some network
			// is reachable.
			if(PersistenceManager.Instance.IsPushEnabled && Application.internetReachability != NetworkReachability.NotReachable)
			{
				Activate();
			}
		}

		/// <summary>
		/// Returns true only when the sign-up question was actually shown. The checks run in order:
		/// asked before, already enabled, then on iOS alerts already allowed, which activates
		/// silently and counts as asked.
		/// </summary>
		public static bool AskForPushNotification()
		{
			if(PersistenceManager.Instance.DidAskUserToSignUpForPushNotification)
			{
				Log("AskForPushNotification? No. The User was already asked.");
				return false;
			}

			if(PersistenceManager.Instance.IsPushEnabled)
			{
				Log("AskForPushNotification? No. Push is already activated.");
				return false;
			}

			if(PushNotificationManager.Provider.IsAlertEnabled() && HardwareHelper.IsiOS)
			{
				Debug.Log("AskForPushNotification? No. Push is already allowed. => activate");
				Activate();
				PersistenceManager.Instance.DidAskUserToSignUpForPushNotification = true;
				return false;
			}

			string question = InternationalizationManager.GetString("push_sign_up_request");

			if(HardwareHelper.IsAndroid)
			{
				question = InternationalizationManager.GetString("push_sign_up_request_android");
			}

			MainMenu.Instance.MessageView.AskQuestion(MessageStyle.YesNo, question, delegate
			{
				Activate();
				AnalyticsManager.LogEvent("Asked for Push Notification", new string[]
				{
					"Selected Option",
					"Sign up"
				});
			}, delegate
			{
				AnalyticsManager.LogEvent("Asked for Push Notification", new string[]
				{
					"Selected Option",
					"Denied"
				});
			}, null, SoundStyle.Default, null);
			// Marked as asked as soon as the question is posted, whatever the answer, so this
			// method returns early on every later call.
			PersistenceManager.Instance.DidAskUserToSignUpForPushNotification = true;
			return true;
		}

		public static void Activate()
		{
			string deviceToken = PushNotificationManager.Provider.GetDeviceToken();

			if(string.IsNullOrEmpty(deviceToken))
			{
				Log("Activate => Provider.Register");

				// Only iOS and the editor start the timed wait for CheckForRegistration; other
				// platforms rely on the registration callback alone.
				if(HardwareHelper.IsiOS || HardwareHelper.IsEditor)
				{
					waitingForRegistration = true;
					registrationTime = UnityEngine.Time.time;
				}

				PushNotificationManager.Provider.Register("YOUR_PUSH_SENDER_ID");
			}
			else
			{
				Log("Activate => EnablePush with deviceToken=" + deviceToken);
				EnablePush(deviceToken);
			}
		}

		/// <summary>
		/// Returns true once the outcome is settled, either a token passed on to EnablePush or an
		/// error shown to the player. False means nothing has arrived yet and polling goes on.
		/// </summary>
		public static bool DidReceivedRegistration(string deviceToken, string error)
		{
			if(!string.IsNullOrEmpty(deviceToken))
			{
				Log("reveived the push devices token" + deviceToken);
				EnablePush(deviceToken);
				return true;
			}

			if(!string.IsNullOrEmpty(error))
			{
				MainMenu.Instance.LoadingIndicatorView.SetVisible(false);
				MainMenu.Instance.MessageView.ShowInfo(InternationalizationManager.GetString("push_sign_up_failed_unknown_error") + error, null, MessageStyle.OK, SoundStyle.Default, null);
				return true;
			}

			return false;
		}

		public static void CheckForRegistration()
		{
			if(!HardwareHelper.IsiOS && !HardwareHelper.IsEditor)
			{
				return;
			}

			if(!waitingForRegistration)
			{
				return;
			}

			if(DidReceivedRegistration(PushNotificationManager.Provider.GetDeviceToken(), PushNotificationManager.Provider.GetRegistrationError()))
			{
				waitingForRegistration = false;
				return;
			}

			// Example: Activate at Time.time 10.0 and a call at 15.2 give 5.2 seconds, more than
			// 5, so waiting ends and the denied message is shown.
			float waitedTime = Time.time - registrationTime;

			if(waitedTime > 5f)
			{
				waitingForRegistration = false;
				MainMenu.Instance.LoadingIndicatorView.SetVisible(false);
				MainMenu.Instance.MessageView.ShowInfo(InternationalizationManager.GetString("push_sign_up_failed_user_denied"), null, MessageStyle.OK, SoundStyle.Default, null);
			}
		}

		public static void ToggleState()
		{
			// The indicator is turned on for both branches and hidden again only by the failure
			// paths in this class.
			MainMenu.Instance.LoadingIndicatorView.SetVisible(true);

			if(IsPushAndAlertEnabled)
			{
				Log("ToggleState => DisablePush");
				string deviceToken = PushNotificationManager.Provider.GetDeviceToken();
				DisablePush(deviceToken);
			}
			else
			{
				Log("ToggleState => Activate");
				Activate();
				// Turning push on from here counts as having asked, so AskForPushNotification
				// won't prompt later.
				PersistenceManager.Instance.DidAskUserToSignUpForPushNotification = true;
			}
		}

		public static bool IsPushAndAlertEnabled
		{
			get
			{
				return PersistenceManager.Instance.IsPushEnabled && PushNotificationManager.Provider.IsAlertEnabled();
			}
		}

		public static void EnablePush(string deviceToken)
		{
			// With OS alerts off, the player gets the denied message instead of a server
			// registration. On the server path the loading indicator is left visible.
			if(PushNotificationManager.Provider.IsAlertEnabled())
			{
				Log("register with server");
				CommunicationManager.RegisterForPushNotification(deviceToken);
				return;
			}

			MainMenu.Instance.LoadingIndicatorView.SetVisible(false);
			MainMenu.Instance.MessageView.ShowInfo(InternationalizationManager.GetString("push_sign_up_failed_user_denied"), null, MessageStyle.OK, SoundStyle.Default, null);
		}

		public static void DisablePush(string deviceToken)
		{
			if(!string.IsNullOrEmpty(deviceToken))
			{
				CommunicationManager.UnregisterFromPushNotification(deviceToken);
			}
			else
			{
				// Without a token nothing is registered at the server, so push is only switched off here.
				MainMenu.Instance.LoadingIndicatorView.SetVisible(false);
				PersistenceManager.Instance.IsPushEnabled = false;
				MainMenu.Instance.OptionsView.UpdateView();
			}
		}

		public static bool CheckForPushNotifications()
		{
			return PushNotificationManager.Provider.CheckNotification();
		}

		private static void ShowPushNotification(string text, string url)
		{
			if(string.IsNullOrEmpty(text))
			{
				return;
			}

			if(MainMenu.Instance == null)
			{
				return;
			}

			// Only consecutive duplicates are dropped, because _lastPushMessage changes only when
			// a message is shown; the same text can appear again after a different one.
			if(text.Equals(_lastPushMessage))
			{
				return;
			}

			_lastPushMessage = text;
			string header = InternationalizationManager.GetString("push_message_header");

			if(string.IsNullOrEmpty(url))
			{
				MainMenu.Instance.MessageView.ShowInfo(text, null, MessageStyle.OK, SoundStyle.Default, header);
			}
			else
			{
				// With a link, the message becomes a question whose confirm action opens the URL.
				MainMenu.Instance.MessageView.AskQuestion(MessageStyle.PushNotificationMessageLink, text, delegate
				{
					Application.OpenURL(url);
				}, null, null, SoundStyle.Default, header);
			}
			MainMenu.Instance.UpdateCombinedData(5L);
		}

		private static void Log(string message)
		{
			Debug.Log("RVP-PushNotificationManager " + message);
		}
	}
}
