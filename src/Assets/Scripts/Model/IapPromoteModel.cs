/*
 * Reads the promote_theme and promote_normal promotions from the op promotion config and turns
 * them into detail and per-offer brief structs. Each offer is priced by matching its gem amount to
 * a store product. An offer counts as available only while the game time lies strictly between its
 * start and end times and a matching product exists. Normal promotions move gem rewards out of the
 * bonus list into a separate bonus gem total. The class also checks the theme UI asset bundles and
 * builds the request for fresh promotion data.
 */
using System.Collections.Generic;
using UnityEngine;

public struct IapPromoteDetail
{
    /// <summary>
    /// A struct cannot declare a parameterless constructor here, so the bool parameter only selects
    /// this initializer. A plain new IapPromoteDetail() elsewhere yields zeroed fields with null
    /// lists.
    /// </summary>
    public IapPromoteDetail(bool reset = true)
    {
        m_instant_id = (int)INVALID_VALUE.INT64;
        m_begin_time = (long)ARRAY_INDEX.AI_0;
        m_end_time = (long)ARRAY_INDEX.AI_0;
        m_promote_type = (int)ARRAY_INDEX.AI_0;
        m_is_available = false;
        m_ipb_list = new List<IapPromoteBrief>();
        m_useful_theme = new List<string>();
    }

    public long m_instant_id;
    public long m_begin_time;
    public long m_end_time;
    /// <summary>
    /// Only parsing sets this flag, and a parsed detail always has non-null lists, so callers check
    /// the flag before touching the lists.
    /// </summary>
    public bool m_is_available;
    public int m_promote_type;
    public List<IapPromoteBrief> m_ipb_list;
    /// <summary>
    /// Theme names whose UI bundles are checked for download.
    /// </summary>
    public List<string> m_useful_theme;
}

public class IapPromoteModel
{
    public static Dictionary<int, IapPromoteDetail> GetAllIapPromoteDetail()
    {
        Dictionary<int, IapPromoteDetail> all_iap_promote_detail = new Dictionary<int, IapPromoteDetail>();
        // Covers promotion types from 1 up to but not including IAP_3; any type GetPromoteJson
        // does not recognise gives an unavailable detail.
        for (int i = 1; i < (int)IAP_PROMOTE_TYPE.IAP_3; i++)
        {
            IapPromoteDetail iap_promote_detail = GetIapPromoteDetail(i);
            all_iap_promote_detail.Add(i, iap_promote_detail);
        }
        return all_iap_promote_detail;
    }

    public static IapPromoteDetail GetIapPromoteDetail(int type)
    {
        IapPromoteDetail iap_promote_detail = new IapPromoteDetail();
        iap_promote_detail.m_is_available = false;
        JSONObject promote_json = GetPromoteJson(type);
        if (JSONObject.IsValid(promote_json))
        {
            // Only a valid promotion table replaces the default unavailable detail.
            iap_promote_detail = ParseIapPromoteDetail(promote_json, type);
        }
        return iap_promote_detail;
    }

    public static IapPromoteBrief GetIapPromoteById(long instant_id, long project_id)
    {
        IapPromoteBrief brief = new IapPromoteBrief();
        brief.m_is_available = false;
        // Every type is scanned and a later match overwrites an earlier one, so the last matching
        // project wins; with no match the brief stays unavailable.
        for (int i = 1; i < (int)IAP_PROMOTE_TYPE.IAP_3; i++)
        {
            JSONObject promote_json = GetPromoteJson(i);
            if (JSONObject.IsValid(promote_json) && promote_json["instant_id"].l == instant_id)
            {
                for (int j = 0; j < promote_json["project_list"].list_count; j++)
                {
                    if (promote_json["project_list"][j]["project_id"].l == project_id)
                    {
                        brief = ParseIapPromoteBrief(promote_json["project_list"][j], promote_json["instant_id"].l, i);
                    }
                }
            }
        }
        return brief;
    }

    public static IapPromoteBrief GetTopIapPromote()
    {
        IapPromoteBrief brief = new IapPromoteBrief();
        brief.m_is_available = false;
        JSONObject promote_json = GetPromoteJson((int)(IAP_PROMOTE_TYPE.IAP_1));
        // The top offer is the first project of the IAP_1 promotion.
        if (JSONObject.IsValid(promote_json) && promote_json["project_list"].list_count > 0)
        {
            brief = ParseIapPromoteBrief(promote_json["project_list"][0], promote_json["instant_id"].l, (int)IAP_PROMOTE_TYPE.IAP_1);
        }
        return brief;
    }

    public static bool HasIapPromote(int type)
    {
        bool has_promote = false;
        JSONObject promote_json = GetPromoteJson(type);
        if (JSONObject.IsValid(promote_json))
        {
            has_promote = IsIapPromoteAvailable(promote_json);
        }
        return has_promote;
    }

    private static JSONObject GetPromoteJson(int type)
    {
        // Maps IAP_1 to promote_theme and IAP_2 to promote_normal. Any other type, or a missing
        // config, returns null, which the callers' IsValid checks reject.
        JSONObject config_json = OpData.GetIapPromoteData();
        JSONObject promote_json = null;
        if (JSONObject.IsValid(config_json))
        {
            switch (type)
            {
                case (int)IAP_PROMOTE_TYPE.IAP_1:
                    promote_json = config_json["promote_theme"];
                    break;
                case (int)IAP_PROMOTE_TYPE.IAP_2:
                    promote_json = config_json["promote_normal"];
                    break;
                default:
                    promote_json = null;
                    break;
            }
        }
        return promote_json;
    }

    private static bool IsIapPromoteAvailable(JSONObject data)
    {
        long start_time = data["starttime"].l;
        long end_time = data["endtime"].l;
        // Both bounds are exclusive, so at exactly starttime or endtime the promotion is
        // unavailable.
        return start_time < TimerManager.GameTime() && end_time > TimerManager.GameTime();
    }

    private static IapPromoteBrief ParseIapPromoteBrief(JSONObject data, long instant_id, int type)
    {
        IapPromoteBrief brief = new IapPromoteBrief();
        brief.m_is_available = false;
        if (JSONObject.IsValid(data))
        {
            brief.m_instant_id = instant_id;
            brief.m_project_id = data["project_id"].l;
            brief.m_ui_theme = data["ui_style"].str;
			// Offers without ui_type fall back to the default style name.
			if (data.HasField ("ui_type"))
            {
				brief.m_ui_style = data ["ui_type"].str;
			}
			else
            {
				brief.m_ui_style = "default";
			}
            brief.m_gems = (int)data["gems"].l;
            brief.m_flag = (int)data["flag"].l;
            brief.m_begin_time = data["starttime"].l;
            brief.m_end_time = data["endtime"].l;
            brief.m_is_available = IsIapPromoteAvailable(data);
            //localization
            JSONObject localization = data["localization"];
            if (JSONObject.IsValid(localization))
            {
                int language_type = ConfigUtil.GetIntField(ConfigType.LANGUAGE);
                // Localization keys are the configured language index plus one, as a string; with
                // no match, name and description stay unset.
                language_type++; 
                if (localization.HasField(language_type.ToString()))
                {
                    brief.m_name = localization[language_type.ToString()]["name"].str;
                    brief.m_desc = localization[language_type.ToString()]["desc"].str;
                }
            }
            brief.m_bonus_list = DataUtil.ParseRewardList(data["bonus"]);
            if (IapUtil.IsProductListValid())
            {
                // The store product is found by gem amount, not by id. If none matches, the offer
                // becomes unavailable with an empty price and product id.
                ProductInfo product_info = IapUtil.GetProductByGems(brief.m_gems);
                if (product_info != null)
                {
                    brief.m_price = product_info.formattedPrice;
                    brief.m_product_id = product_info.productIdentifier;
                }
                else
                {
                    brief.m_is_available = false;
                    brief.m_price = string.Empty;
                    brief.m_product_id = string.Empty;
                }
            }
            else
            {
                // Without a store product list, price and id are empty, but availability still
                // follows the time window alone.
                brief.m_price = string.Empty;
                brief.m_product_id = string.Empty;
            }
            brief.m_present_gems = (int)ARRAY_INDEX.AI_0;
			// Normal promotions (IAP_2) move gem rewards of type 1 out of the bonus list into
			// m_present_gems. For example, a 200-gem reward at price 1 plus two items at 50 give
			// 200 present gems and an item value of 100, leaving only the item in the list.
			if (type == (int)IAP_PROMOTE_TYPE.IAP_2) 
			{
				// i advances only when nothing was removed, because RemoveAt shifts the next
				// reward into slot i.
				for (int i = 0; i < brief.m_bonus_list.Count; ) 
				{
					Reward reward = brief.m_bonus_list [i];
					if (reward.m_type == 1) 
					{
						brief.m_present_gems = brief.m_present_gems + brief.m_bonus_list [i].m_price * brief.m_bonus_list [i].m_num;
						brief.m_bonus_list.RemoveAt (i);
					}
					else
					{
						brief.m_present_item_value = brief.m_present_item_value + brief.m_bonus_list [i].m_price * brief.m_bonus_list [i].m_num;
						++i;
					}
				}
			}
			else
			{
				// Other types keep every reward in the list and only total their value.
				for (int i = 0; i < brief.m_bonus_list.Count; i++) 
				{
					Reward reward = brief.m_bonus_list [i];
					if (reward.m_type == 1) 
					{
						brief.m_present_gems = brief.m_present_gems + brief.m_bonus_list [i].m_price * brief.m_bonus_list [i].m_num;
					} 
					else 
					{
						brief.m_present_item_value = brief.m_present_item_value + brief.m_bonus_list [i].m_price * brief.m_bonus_list [i].m_num;
					}
				}
			}
            // Offers whose product id contains 1600gems get the user's extra IAP gems instead of
            // the present gems.
            if ((type == (int)IAP_PROMOTE_TYPE.IAP_1 || type == (int)IAP_PROMOTE_TYPE.IAP_2) && brief.m_product_id.Contains("1600gems"))
            {
                brief.m_get_gems = brief.m_gems + UserData.GetIapExtraGems();
            }
			else if(type == (int)IAP_PROMOTE_TYPE.IAP_2)
			{
				// Other normal offers add the gem rewards to the base gems.
				brief.m_get_gems = brief.m_gems + brief.m_present_gems;
			}
			else 
			{
				brief.m_get_gems = brief.m_gems;
			}
            // For IAP_2 the icon is picked from m_present_gems plus m_get_gems; for other types it
            // comes from m_get_gems alone.
            brief.m_icon_name = type != (int)IAP_PROMOTE_TYPE.IAP_2 ? IapModel.GetIconByGems(brief.m_get_gems) : IapModel.GetIconByGems(brief.m_present_gems+brief.m_get_gems);
        }
        return brief;
    }

    private static IapPromoteDetail ParseIapPromoteDetail(JSONObject data, int type)
    {
        IapPromoteDetail iap_promote_detail = new IapPromoteDetail();
        if (JSONObject.IsValid(data))
        {
            // Every parsed brief carries this instant id.
            iap_promote_detail.m_instant_id = (long)data["instant_id"].l;
            iap_promote_detail.m_begin_time = data["starttime"].l;
            iap_promote_detail.m_end_time = data["endtime"].l;
            iap_promote_detail.m_is_available = IsIapPromoteAvailable(data);
            iap_promote_detail.m_promote_type = type;
            iap_promote_detail.m_ipb_list = new List<IapPromoteBrief>();
            JSONObject project_list = data["project_list"];
            for (int i = 0; i < project_list.list_count; i++)
            {
                iap_promote_detail.m_ipb_list.Add(ParseIapPromoteBrief(project_list[i], iap_promote_detail.m_instant_id, type));
            }
            iap_promote_detail.m_useful_theme = new List<string>();
            // ui_useful is optional; without it the theme list stays empty but non-null.
            if (data.HasField("ui_useful"))
            {
                for (int i = 0, gal = data["ui_useful"].list_count; i < gal; i++)
                {
                    string theme = data["ui_useful"][i].str;
                    iap_promote_detail.m_useful_theme.Add(theme);
                }
            }
        }
        return iap_promote_detail;
    }


    public static void CheckIapHasDownload()
    {
        IapPromoteDetail normal_detail = GetIapPromoteDetail(1);
        if(normal_detail.m_is_available)
        {
            // Every useful theme is checked with the first offer's style, or with default when
            // there are no offers. Each offer is then checked with its own style and theme.
            string temp_type = normal_detail.m_ipb_list.Count > 0 ? normal_detail.m_ipb_list[0].m_ui_style : "default";
            for (int i = 0; i < normal_detail.m_useful_theme.Count; i++)
            {
                CheckIapHasDownloadByTheme(temp_type, normal_detail.m_useful_theme[i]);
            }
            for (int i = 0; i < normal_detail.m_ipb_list.Count; i++)
            {
                CheckIapHasDownloadByTheme(normal_detail.m_ipb_list[i].m_ui_style,normal_detail.m_ipb_list[i].m_ui_theme);
            }
        }
        else
        {
            return;
        }
    }

    public static void CheckIapHasDownloadByTheme(string type, string theme)
    {
        // Bundle names join type, theme and device class. For example, type default and theme x on
        // an iPad give prefab%ui%ui_window%defaultxipadPromote_uiwindow.
        string device = Util.IsIpad() ? "ipad" : "iphone";
        string ui_use_item = "theme_item";
        string use_item_name = "prefab%ui%ui_use_item%" + type + theme + device + "_" + ui_use_item;
        string uiwindow_name = "prefab%ui%ui_window%" + type + theme + "more_uiwindow";
        string promote_window_name = "prefab%ui%ui_window%" + type + theme + device + "Promote_uiwindow";
        AssetUpdateManager.IsAssetDownloaded("asset_bundle", use_item_name + ".assetbundle", true);
        AssetUpdateManager.IsAssetDownloaded("asset_bundle", promote_window_name + ".assetbundle", true);
        AssetUpdateManager.IsAssetDownloaded("asset_bundle", uiwindow_name + ".assetbundle", true);
    }

    public static bool HasIapPromote()
    {
        bool has_promote = false;
        // Stops at the first type whose promotion is inside its time window.
        for (int i = 1; i < (int)IAP_PROMOTE_TYPE.IAP_3; i++)
        {
            has_promote = HasIapPromote(i);
            if (has_promote)
            {
                break;
            }
        }
        return has_promote;
    }

    public static MdNetParam RequestIapPromote()
    {
        // Asks the server's getdata endpoint for the iap_promote data set.
        MdNetParam param = new MdNetParam(Const.s_server_url, "getdata", (int)MdNetParam.NY.Yes);
        param.AddParam("key0", "iap_promote");
        return param;
    }


}
