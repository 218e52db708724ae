// Stand-in for the Prime31 Google Cloud Messaging plug-in: registration ids made on this machine, notifications the host delivers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class GoogleCloudMessaging
	{
		const string RegistrationIdKey = "GoogleCloudMessaging.registrationId";

		public static readonly List<string> registeredSenderIds = new List<string>();
		// Notifications that arrived (put here by the host), handed out by the next checkForNotifications.
		public static readonly List<IDictionary<string, object>> pendingNotifications = new List<IDictionary<string, object>>();
		public static int cancelAllCount;

		public static void register(string senderId)
		{
			registeredSenderIds.Add(senderId);
			if (string.IsNullOrEmpty(senderId))
			{
				GoogleCloudMessagingManager.RaiseRegistrationFailed("SENDER_ID missing");
				return;
			}
			string id = PlayerPrefs.GetString(RegistrationIdKey, string.Empty);
			if (id.Length == 0)
			{
				id = "local:" + Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(RegistrationIdKey, id);
				PlayerPrefs.Save();
			}
			GoogleCloudMessagingManager.RaiseRegistrationSucceeded(id);
		}

		public static void cancelAll()
		{
			cancelAllCount++;
		}

		public static void checkForNotifications()
		{
			IDictionary<string, object>[] arrived = pendingNotifications.ToArray();
			pendingNotifications.Clear();
			foreach (IDictionary<string, object> notification in arrived)
			{
				GoogleCloudMessagingManager.RaiseNotificationReceived(notification);
			}
		}
	}
}
