/*
 * Builds the store's gem packs from the op config for the current app id, keeping only enabled
 * entries that the store product list knows, and sorts them by gem amount. Each pack gets its gems
 * and price from IapUtil and its icon from a fixed gem-to-icon table. The class also formats
 * recent entries from an encrypted local purchase log and returns the promotion popup interval.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

//Iap模块功能类，（充值模块功能类）
public class IapModel
{
    //按照GEM排列
    static Comparison<IapBrief> nameComparison = delegate(IapBrief x, IapBrief y)
	{
		// Ascending gem order, so the smallest pack is listed first.
		return x.m_gems.CompareTo(y.m_gems);
	};


    public static List<IapBrief> GetIapBriefList()
    {
        List<IapBrief> return_list = new List<IapBrief>();
        JSONObject config_json = OpData.GetConfigData();
        string app_id = Const.APP_ID;
        if (JSONObject.IsValid(config_json) && config_json.HasField(app_id))
        {
            config_json = config_json[app_id]["iap"];
            //这里插入不是ios的苹果专属产品
            string temp_id = IapUtil.m_real_product_id[0];
            // When HasIdfaAd is true, the first real product id is written into the table as
            // EnumOpenAd.NO before filtering, so it is then judged like every other key.
            if (OpData.HasIdfaAd())
            {
                config_json.SetField(temp_id, new JSONObject((int)EnumOpenAd.NO));
            }
            BetterList<string> product_keys = config_json.keys;
            for (int i = 0; i < config_json.keys_count; i++)
            {
                // A pack is shown only if its config value is 1 and IapUtil has that product.
                if (config_json[product_keys[i]].l == 1L && IapUtil.HasProduct(product_keys[i]))
                {
                    IapBrief brief = IapModel.GetIapBrief(product_keys[i], i);
                    return_list.Add(brief);
                }
            }

        }
        return_list.Sort(nameComparison);
        return return_list;
    }

    //GetIapBoughtBrief
    public static string GetIapBoughtBrief(int n)
    {
        string tip = string.Empty;
        string temp_string = Util.GetPersistentDataPath() + "iap_info.txt";
        if (!File.Exists(temp_string))
        {
            return string.Empty;
        }
        string info_str = string.Empty;
        info_str = CFileUtil.LoadFile(temp_string);
        info_str = ExternalLib.DecryptString(info_str);
        JSONObject info = new JSONObject(info_str);
        if (JSONObject.IsValid(info) && info.IsTable())
        {
            // Reads newest first using index keys_count-1-i. With 5 entries and n=2 it yields
            // entries 4 then 3; an n beyond the count adds no further lines.
            for (int i = 0; i < n; i++)
            {
                if (info.keys_count - i > 0)
                {
                    JSONObject temp = info[info.keys_count - (int)ARRAY_INDEX.AI_1 - i];
                    tip = tip + "time:" + temp["game_time"];
                    tip = tip + ",gem:" + temp["gem_num"];
                    tip = tip + ",trans_id:" + temp["transaction_id"];
                    tip = tip + ",product:" + temp["product_id"];
                    tip = tip + ",project:" + temp["project_id"] + "\n";
                }
            }
        }
        else
        {
            // A log that does not parse as a table is deleted and an empty string is returned.
            CFileUtil.DeleteFile(temp_string);
        }
        return tip;
    }

    //获取一个物品的详情
    public static IapBrief GetIapBrief(string key, int i)
    {
        IapBrief brief = new IapBrief();
        brief.m_key = key;
        // Without a valid store product list, the pack shows 0 gems, an empty price and the icon
        // for index -1.
        if (IapUtil.IsProductListValid())
        {
            brief.m_gems = IapUtil.GetGemByProductId(brief.m_key);
            brief.m_price = IapUtil.GetProductById(brief.m_key).formattedPrice;
        }
        else
        {
            brief.m_gems = 0;
            brief.m_price = string.Empty;
        }
        brief.m_icon_name = GetIconByGems(brief.m_gems);
        return brief;
    }

    //获取物品的ICON
    public static string GetIconByGems(int gems)
    {
        int num = (int)ARRAY_INDEX.AI_0;
        // Only these exact gem amounts map to icons 0 to 9; any other amount uses index -1.
        switch (gems)
        {
            case 500:
            {
                num = 0;
                break;
            }
            case 550:
            {
                num = 1;
                break;
            }
            case 1100:
            {
                num = 2;
                break;
            }
            case 1210:
            {
                num = 3;
                break;
            }
            case 2500:
            {
                num = 4;
                break;
            }
            case 2750:
            {
                num = 5;
                break;
            }
            case 7500:
            {
                num = 6;
                break;
            }
            case 9000:
            {
                num = 7;
                break;
            }
            case 18000:
            {
                num = 8;
                break;
            }
            case 21600:
            {
                num = 9;
                break;
            }
            default: 
                num = -1;
                break;
        }
        return DataUtil.GetIconName(ICON_TYPE.IAP, num);
    }

    //获取后台弹出间隔
    public static float GetBackgroundPopInterval()
    {
        // Returns 0 until login has finished.
        if (DataManager.LoginOver)
        {
            int pop_interval = GameData.GetBasicFactor((int)TB.FACTOR_TYPE.GEM_PROMOTE_INTERVAL);
            return pop_interval;
        }
        return 0f;
    }
}
