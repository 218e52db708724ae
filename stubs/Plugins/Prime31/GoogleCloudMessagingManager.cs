// Stand-in for the Prime31 Google Cloud Messaging plug-in's event hub: the results GoogleCloudMessaging raises.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public static class GoogleCloudMessagingManager
	{
		public static event Action<string> registrationSucceededEvent;
		public static event Action<string> registrationFailedEvent;
		public static event Action<IDictionary<string, object>> notificationReceivedEvent;

		internal static void RaiseRegistrationSucceeded(string registrationId)
		{
			if (registrationSucceededEvent != null)
			{
				registrationSucceededEvent(registrationId);
			}
		}

		internal static void RaiseRegistrationFailed(string error)
		{
			if (registrationFailedEvent != null)
			{
				registrationFailedEvent(error);
			}
		}

		internal static void RaiseNotificationReceived(IDictionary<string, object> notification)
		{
			if (notificationReceivedEvent != null)
			{
				notificationReceivedEvent(notification);
			}
		}
	}
}
