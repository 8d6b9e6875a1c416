/*
 * Read-only accessors over operations config tables, each fetched by name from DataManager on
 * every call and returned as null when the table or field is missing. Most return a raw JSONObject
 * section of a table. HasIdfaAd, GetFuncOpen and GetIdfaAd go one level deeper into a section
 * keyed by Const.APP_ID or by the current server id as a string. Only GetGuideParam keeps state:
 * it caches the serialized guide_param text and parses a new JSONObject from it on each call.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Debuger = SimpleDebuger;
using KingdomChangedData = MessageBoard.KingdomChangedData;

public class OpData
{
    //iap
    public static JSONObject GetIapPromoteData()
    {
        // Returns the "promote" child without first checking that the field exists.
        DataTable table = DataManager.GetTable("op_iap_promote");
        if (table != null)
        {
            return table.m_data["promote"];
        }
        return null;
    }

    //op_client_conf
    public static JSONObject GetConfigData()
    {
        DataTable table = DataManager.GetTable("op_client_conf");
        if(table != null)
        {
            return table.m_data;
        }
        return null;
    }

    /// <summary>
    /// Always false on Android; on other platforms it is true only when the app's section has an
    /// "ad" string equal to CLIENT_AD_VERSION's string form.
    /// </summary>
    public static Boolean HasIdfaAd()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            JSONObject data = OpData.GetConfigData();
            string appid = Const.APP_ID;
            if (JSONObject.IsValid(data) && data.HasField(appid))
            {
                data = data[appid];
                if (JSONObject.IsValid(data))
                {
                    // The match is on text, so a CLIENT_AD_VERSION of 2 matches "2" but not "2.0".
                    if (data["ad"].str == Const.CLIENT_AD_VERSION.ToString())
                        return true;
                    else
                        return false;
                }
            }
        }
        return false;
    }

    //op_guide
    public static JSONObject GetGuidConfig()
    {
        // The op_guide accessors below share one pattern: they return null unless both the table
        // and the named field exist.
        DataTable table = DataManager.GetTable("op_guide");
        if(table != null && table.m_data.HasField("guid_config"))
        {
            return table.m_data["guid_config"];
        }
        return null;
    }

    public static JSONObject GetQuestGuideConfig()
    {
        DataTable table = DataManager.GetTable("op_guide");
        if(table != null && table.m_data.HasField("quest_guide_config"))
        {
            return table.m_data["quest_guide_config"];
        }
        return null;
    }

    public static JSONObject GetGuidRequirement()
    {
        DataTable table = DataManager.GetTable("op_guide");
        if (table != null && table.m_data.HasField("requirement"))
        {
            return table.m_data["requirement"];
        }
        return null;
    }

    public static JSONObject GetGuideTrigger()
    {
        DataTable table = DataManager.GetTable("op_guide");
        if (table != null && table.m_data.HasField("guide_trigger"))
        {
            return table.m_data["guide_trigger"];
        }
        return null;
    }

    /// <summary>
    /// Serialized guide_param, filled on the first successful GetGuideParam call and never cleared
    /// by this class, so later changes to the table are not seen.
    /// </summary>
    private static string m_new_hand_param;
    public static JSONObject GetGuideParam()
    {
        DataTable table = DataManager.GetTable("op_guide");
        if (table != null && table.m_data.HasField("guide_param"))
        {
            if (m_new_hand_param == null)
            {
                m_new_hand_param = table.m_data["guide_param"].ToString();
            }
            // A new object is parsed on every call, so changes a caller makes to the result do not
            // alter the cached text.
            return new JSONObject(m_new_hand_param);
        }
        return null;
    }

    public static JSONObject GetSpGuideConfig()
    {
        DataTable table = DataManager.GetTable("op_guide");
        if (table != null && table.m_data.HasField("sp_guide_config"))
        {
            return table.m_data["sp_guide_config"];
        }
        return null;
    }
    //op func open
    public static JSONObject GetFuncOpen()
    {
        // The server switch data sits under the current server id as a string key, then under
        // "svr_switch"; a missing server key returns null.
        DataTable table = DataManager.GetTable("op_svr_conf");
        if (table == null)
            return null;
        JSONObject data = table.m_data;
        if (JSONObject.IsValid(data))
        {
            int server_id = UserData.GetServerId();
            if (!data.HasField(server_id.ToString()))
                return null;

            data = data[server_id.ToString()];
            if (JSONObject.IsValid(data) && data.HasField("svr_switch"))
            {
                return data["svr_switch"];
            }
        }
        return null;
    }

    public static IdfaAd GetIdfaAd()
    {
        // The struct is returned by value, with m_valid left false unless an ad entry is found
        // below.
        IdfaAd ad = default(IdfaAd);
        ad.m_valid = false;
        DataTable table = DataManager.GetTable("op_svr_conf");
        if (table != null)
        {
            JSONObject data = table.m_data;
            if (JSONObject.IsValid(data))
            {
                int server_id = UserData.GetServerId();
                // The server key is not checked with HasField here; the result is checked with
                // IsValid instead.
                data = data[server_id.ToString()];
                if (JSONObject.IsValid(data))
                {
                    data = data["ad"];
                    // Only the first key under "ad" is used; any other keys are ignored.
                    if (data.keys_count == 0)
                        return ad;
                    data = data[data.keys_at(0)];
                    // The loop breaks after its first pass, so only element 0 is read: a1 to a4
                    // become the stay time, target URL, start time and end time.
                    for (int i = 0; i < data.list_count; i++)
                    {
                        data = data[i];
                        // The icon name is fixed and not taken from the data.
                        ad.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 23);
                        ad.m_stay_time = (int)data["a1"].l;
                        ad.m_target_url= data["a2"].str;
                        ad.m_start_time = data["a3"].l;
                        ad.m_end_time = data["a4"].l;
                        ad.m_valid = true;
                        break;
                    }
                }
            }
        }
        return ad;
    }

    //asset_config
    public static JSONObject GetAssetData()
    {
        // Reads the same op_meta table as GetAssetTable; this one returns only its JSON data.
        DataTable table = DataManager.GetTable("op_meta");
        if(table != null)
        {
            return table.m_data;
        }
        return null;
    }
    public static DataTable GetAssetTable()
    {
        DataTable table = DataManager.GetTable("op_meta");
        if(table != null)
        {
            return table;
        }
        return null;
    }

    public static JSONObject GetMd5Json()
    {
        // Reads the same op_md5 table as GetMd5Table; this one returns only its JSON data.
        DataTable table = DataManager.GetTable("op_md5");
        if (table != null)
        {
            return table.m_data;
        }
        return null;
    }
    public static DataTable GetMd5Table()
    {
        DataTable table = DataManager.GetTable("op_md5");
        if (table != null)
        {
            return table;
        }
        return null;
    }
}
