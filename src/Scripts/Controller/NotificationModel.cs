/*
 * Turns the user's push-notification flag array into notification entries: the array element at
 * index N is the status of type N. Names, descriptions and sound names come from the
 * notification-type dictionary. GetNotificationBriefList walks the whole array, and
 * GetNotiStateByType and GetNotiBriefByType read one index. All three fetch the flag JSON again on
 * every call and keep no state. Two private helpers map a type index onto the static sound tables
 * and fall back to the first entry when the index is out of range.
 */
using System.Collections.Generic;
using UnityEngine;
using Debuger = SimpleDebuger;

public class NotificationModel
{
    /// <summary>
    /// Sound names indexed by notification type (0 to 5); GetNotiSoundName reads this table
    /// directly by type.
    /// </summary>
    public static string[] NOTIFICATION_MUSCI = { "noti_time_queue",
												 "noti_war",
												 "noti_alliance",
												 "noti_social",
												 "noti_gift",
                                                 "noti_buff"
    };    // notification.csv sound

    /// <summary>
    /// Same length as NOTIFICATION_MUSCI so the same type index is valid in both tables; every
    /// entry holds the same name.
    /// </summary>
    public static string[] NOTIFICATION_DEF_MUSCI = {"noti_def",
                                                     "noti_def",
                                                     "noti_def",
                                                     "noti_def",
                                                     "noti_def",
                                                     "noti_def"

                                                    };    // default sound

    /// <summary>
    /// Returns an empty list rather than null when the flag JSON is invalid, so callers can iterate
    /// the result without a null check.
    /// </summary>
    public static List<NotificationBrief> GetNotificationBriefList()
    {
        List<NotificationBrief> noti_list = new List<NotificationBrief>();

        JSONObject noti_array = UserData.GetNewPushNotiFlagJson();

        if (!JSONObject.IsValid(noti_array))
        {
            Debug.LogError("the notification json is invalid");
            return noti_list;
        }

        // Looked up once for the whole loop; it may be null, and that case is handled for each
        // item below.
        Dictionary<int, DocmBaseData.NotificationType> noti_type_dict = DocmData.GetNotificationTypeDict();
        // Starts at 1, so element 0 is never turned into an entry; with a 9-element array this
        // yields types 1 to 6 and 8, because type 7 is dropped just below.
        for (int i = 1; i < noti_array.list_count; i++)
        {
            NotificationBrief item = new NotificationBrief();
            item.m_type = i;
            // Type 7 is always left out of the list, even when the flag array has a value for it.
            if (item.m_type == 7) continue;
            // The status is read as a long and truncated to int.
            item.m_status = (int)noti_array[i].l;

            // Types missing from the dictionary are still added, with empty strings, so every flag
            // element past index 0 except type 7 yields an entry.
            if (noti_type_dict != null && noti_type_dict.ContainsKey(item.m_type))
            {
                item.m_name = noti_type_dict[item.m_type].name;
                item.m_desc = noti_type_dict[item.m_type].desc;
                item.m_sound_name = noti_type_dict[item.m_type].android_music;
            }
            else
            {
                item.m_name = string.Empty;
                item.m_desc = string.Empty;
                item.m_sound_name = string.Empty;
                Debug.LogError("noti_doc_json is invalid or type error=" + item.m_type);
            }

            noti_list.Add(item);
        }
        return noti_list;
    }

    /// <summary>
    /// Returns 0 both when the flag JSON is invalid and when the type is out of range, so a 0
    /// result looks the same as an error.
    /// </summary>
    public static int GetNotiStateByType(int type)
    {
        int status = 0;
        JSONObject noti_array = UserData.GetNewPushNotiFlagJson();
        if (!JSONObject.IsValid(noti_array))
        {
            Debug.LogError("the notification json is invalid");
            return status;
        }

        int noti_index = type;
        // Bounds check on the flag array: for example, type 3 needs list_count to be at least 4.
        if (noti_index >= 0 && noti_array.list_count > noti_index)
        {
            status = (int)noti_array[noti_index].l;
        }
        else
        {
            Debug.LogError("the type=" + type + "is error");
        }

        return status;
    }

    /// <summary>
    /// Unlike the list builder, this returns null on invalid JSON or an out-of-range type, and it
    /// does not exclude types 0 or 7.
    /// </summary>
    public static NotificationBrief GetNotiBriefByType(int type)
    {

        // Allocated before validation; on the null-returning paths it is simply discarded.
        NotificationBrief item = new NotificationBrief();
        JSONObject noti_array = UserData.GetNewPushNotiFlagJson();
        if (!JSONObject.IsValid(noti_array))
        {
            Debug.LogError("the notification json is invalid");
            return null;
        }
        int noti_index = type;
        if (noti_index >= 0 && noti_array.list_count > noti_index)
        {
            Dictionary<int, DocmBaseData.NotificationType> noti_type_dict = DocmData.GetNotificationTypeDict();
            item.m_type = type;
            item.m_status = (int)noti_array[noti_index].l;

            // Same empty-string fallback as GetNotificationBriefList when the type has no
            // dictionary entry.
            if (noti_type_dict != null && noti_type_dict.ContainsKey(item.m_type))
            {
                item.m_name = noti_type_dict[item.m_type].name;
                item.m_desc = noti_type_dict[item.m_type].desc;
                item.m_sound_name = noti_type_dict[item.m_type].android_music;
            }
            else
            {
                item.m_name = string.Empty;
                item.m_desc = string.Empty;
                item.m_sound_name = string.Empty;
                Debug.LogError("noti_doc_json is invalid or type error=" + item.m_type);
            }
        }
        else
        {
            Debug.LogError("the type=" + type + "is error");
            return null;
        }

        return item;
    }

    /// <summary>
    /// The type is used directly as an array index; an out-of-range value such as -1 or 6 logs an
    /// error and returns the first table entry instead of an empty string.
    /// </summary>
    private static string GetNotiSoundName(int type)
    {
        string sound_name = string.Empty;
        int noti_type = type;
        if (noti_type >= 0 && noti_type < NOTIFICATION_MUSCI.Length)
        {
            sound_name = NOTIFICATION_MUSCI[noti_type];
        }
        else
        {
            Debug.LogError("the notification type is error, type=" + noti_type);
            if (NOTIFICATION_MUSCI.Length > 0)
                sound_name = NOTIFICATION_MUSCI[0];
        }

        return sound_name;
    }

    // default sound

    private static string GetNotiDefSoundName(int type)
    {
        // Mirrors GetNotiSoundName over NOTIFICATION_DEF_MUSCI, with the same fallback to element
        // 0 for an out-of-range type.
        string sound_name = string.Empty;
        int noti_type = type;
        if (noti_type >= 0 && noti_type < NOTIFICATION_DEF_MUSCI.Length)
        {
            sound_name = NOTIFICATION_DEF_MUSCI[noti_type];
        }
        else
        {
            Debug.LogError("the notification type is error, type=" + noti_type);
            if (NOTIFICATION_DEF_MUSCI.Length > 0)

                sound_name = NOTIFICATION_DEF_MUSCI[0];
        }

        return sound_name;
    }
}
