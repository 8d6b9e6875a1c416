// Stand-in for Prime31's Google Cloud Messaging plugin: there is no push service here; a registration gets a
// registration id made on this machine (registrationSucceededEvent), and no notification is ever pending.
using System;

namespace Prime31
{
	public static class GoogleCloudMessagingManager
	{
		public static event Action<string> registrationSucceededEvent;
		/// <summary>
		/// Never raised here; Prime31 raises it when registration with the push service fails.
		/// </summary>
		public static event Action<string> registrationFailedEvent;

		internal static void RaiseRegistrationSucceeded(string registrationId)
		{
			if (registrationSucceededEvent != null)
				registrationSucceededEvent(registrationId);
		}
	}

	public static class GoogleCloudMessaging
	{
		public static void checkForNotifications()
		{
		}

		// Clears the notifications shown in the status bar: none are ever shown here.
		public static void cancelAll()
		{
		}

		public static void register(string gcmSenderId)
		{
			GoogleCloudMessagingManager.RaiseRegistrationSucceeded(gcmSenderId + ":" + Guid.NewGuid().ToString("N"));
		}
	}
}
