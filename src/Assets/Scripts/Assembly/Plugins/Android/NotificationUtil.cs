/*
 * Obtains a push-notification registration id through GoogleCloudMessaging and passes it to a
 * caller. ServerNotification subscribes to the registration events once, requests registration,
 * and starts a polling coroutine on a NotiHelper component added to the manager object, since a
 * static class cannot run coroutines itself. The success event stores the id that the coroutine
 * waits for. Notification and ResetBadgeNumber do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class NotificationUtil {
    private static int m_badge_num = 0;
    private static NotiHelper notiHelper = null;
    private static bool m_has_init_cbk = false;

    public static void Notification(long time, string str_notify, string alertAction = "") {
    }

    public static void ResetBadgeNumber() {
    }

    public static void ResetBadgeCount() {
        m_badge_num = 0;
    }
   
    static string m_register_id = string.Empty;
    public static void ServerNotification(Action<string> TokenCallback) {
        if (! GuideModel.IsClaim(1)) {
            return;
        }

        // Keeps the handlers from being subscribed again on later calls, which would run them more
        // than once per result.
        if (! m_has_init_cbk) {
            GoogleCloudMessagingManager.registrationSucceededEvent += registrationSucceededEvent;
            GoogleCloudMessagingManager.registrationFailedEvent += registrationFailedEvent;

            GoogleCloudMessaging.checkForNotifications();
            m_has_init_cbk = true;
        }
       
        GoogleCloudMessaging.register("YOUR_GCM_SENDER_ID");


        if (notiHelper == null) {
            notiHelper = Manager.GetManagerObj().AddComponent<NotiHelper>();
        }

        notiHelper.StartCoroutine(GetAndSendNotiToken(TokenCallback));        
    }

    static void registrationSucceededEvent(string registrationId) {
        Debug.Log("registrationSucceededEvent: " + registrationId);
        m_register_id = registrationId;
    }

    static void registrationFailedEvent(string error) {
        Debug.Log("registrationFailedEvent: " + error);
    }

    /// <summary>
    /// Polls every 0.1 seconds; a failed registration never sets the id, so the callback then waits
    /// indefinitely. If an id is already stored, the callback runs at once.
    /// </summary>
    static IEnumerator GetAndSendNotiToken(Action<string> TokenCallback) {
        while (m_register_id == string.Empty) {
            yield return new WaitForSeconds(0.1f);
        }

        TokenCallback.Invoke(m_register_id);
        GameObject.Destroy(notiHelper);
    }
}

public class NotiHelper : MonoBehaviour {
}
