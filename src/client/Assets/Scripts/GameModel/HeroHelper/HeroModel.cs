/*
 * Static helpers around the player's hero: they build HeroBrief values from arguments or from the
 * "svr_player" table, measure level-up gaps in lord experience data, fetch icon and item lists,
 * build request parameters for avatar, name and skill changes, parse server equipment JSON, and
 * swap the hero model under a transform. The request builders only return an MdNetParam for the
 * caller to send, but the two skill resets clear their local table as soon as the request is
 * built. SetHeroAnimation finds the current hero id in the name it gave the model it last created.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class HeroModel
{
    /// <summary>
    /// Joined with m_hero_item_path and an id to form the resource path, for example
    /// "animation/hero/hero_img_5" for id 5.
    /// </summary>
    public static string m_hero_item_name = "hero_img";
    public static string m_hero_item_path = "animation/hero/";
    public static HeroBrief GetHeroBrief(string name, int icon_id, int level)
    {
        HeroBrief hero = new HeroBrief();
        hero.m_name = name;
        hero.m_level = level;
        // The small icon here uses DRAGON_BIG, where GetSelfHeroBrief uses DRAGON, and m_icon_id
        // is left unset.
        hero.m_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG, icon_id);
        hero.m_icon_big = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG_UP, icon_id);
        
        return hero;
    }
    public static HeroBrief GetSelfHeroBrief()
    {
        HeroBrief hero = new HeroBrief();
        DataTable player_table = DataManager.GetTable("svr_player");
       

        // Reads uid, uname, avatar and level from the player table's JSON, and derives both icon
        // names from the avatar id.
        JSONObject obj = player_table.m_data;
        hero.m_id = (int)obj["uid"].l;
        hero.m_name = obj["uname"].str;
        hero.m_icon_id = (int)obj["avatar"].l;
        hero.m_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON, hero.m_icon_id);
        hero.m_icon_big = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG_UP, hero.m_icon_id);
        hero.m_level = (int)obj["level"].l;

        return hero;
    }
    public static int GetNextLevelSkillPoint(int level)
    {
        // Returned when the row for level or for level+1 is missing, such as past the last
        // configured level.
        int require_value = int.MaxValue;
        GameBaseData.LordExp exp = default(GameBaseData.LordExp);
        GameBaseData.LordExp next_exp = default(GameBaseData.LordExp);
        if (!GameData.TryGetLordExpById(level, ref exp) || !GameData.TryGetLordExpById(level+1, ref next_exp))
        {
            return require_value;
        }

        int exp1 = exp.a1;
        int exp2 = next_exp.a1;

        // The result is the gap in a1 between the two rows, for example 200 at level 4 minus 120
        // at level 3 gives 80.
        return exp2 - exp1;
    }

    //龙头像
    public static List<SelectIconItem> GetHeroIconList()
    {
        int st = 0;
        int ed = 0;
        GameBaseData.BasicRange basic = default(GameBaseData.BasicRange);
        // Row 3 of BasicRange gives the first and last icon ids; if the row is missing, both stay
        // 0.
        if (GameData.TryGetBasicRangeById(3, ref basic))
        {
            st = basic.list[0];
            ed = basic.list[1];
        }
        return DataUtil.GetIconListByType(ICON_TYPE.DRAGON, st, ed);
    }

    public static List<Item> GetHeroExpItemList()
    {
        //经验
        List<Item> items = ItemModel.GetItemsByFunction(10028,false,false);

        return items;
    }
    //疲劳
    public static List<Item> GetHeroEnergyItemList()
    {
        // Same lookup as the experience items, with function 10036 and the first flag set to true.
        List<Item> items = ItemModel.GetItemsByFunction(10036, true,false);

        return items;
    }
    public static MdNetParam RequestChangeHeroIcon(int new_icon_id,int type,int gem_cost,int item_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "hero_avatar_change");
        net_param.AddParam("key0", new_icon_id);
        net_param.AddParam("key1", type);
        net_param.AddParam("key2", gem_cost);
        net_param.AddParam("key3", item_id);
        return net_param;
    }
    public static MdNetParam RequestChangeHeroName(string new_hero_name,int type, int gem_cost, int item_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "dragon_name_change");
        // Unlike the avatar request, type is not sent, so gem_cost goes in key1 and item_id in
        // key2.
        net_param.AddParam("key0", new_hero_name);
        net_param.AddParam("key1", gem_cost);
        net_param.AddParam("key2", item_id);
        return net_param;
    }
    public static MdNetParam RequestResetSkill(int type, int gem_cost, int item_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "lord_skill_reset");
        net_param.AddParam("key0", type);
        net_param.AddParam("key1", gem_cost);
        net_param.AddParam("key2", item_id);
        // The local skill table is cleared while the request is built, before any server reply
        // arrives.
        DataManager.ClearLocalTableTotalList("svr_lord_skill");
        return net_param;
    }
    public static MdNetParam RequestResetMonsterSkill(int type, int gem_cost, int item_id)
    {
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "monster_skill_reset");
        net_param.AddParam("key0", type);
        net_param.AddParam("key1", gem_cost);
        net_param.AddParam("key2", item_id);
        DataManager.ClearLocalTableTotalList("svr_dragon_monster_skill");
        return net_param;
    }

    public static HeroSvrEquipment ParseHeroSvrEquipment(JSONObject svr_equip, long svr_equip_id)
    {
        HeroSvrEquipment equip = new HeroSvrEquipment();
        // An id of -1 marks input that failed the JSON check; the lists and other fields stay
        // unset in that case.
        equip.m_svr_equip_id = -1;
        if (!JSONObject.IsValid(svr_equip))
        {
            return equip;
        }
        equip.m_svr_equip_id = svr_equip_id;
        equip.m_id = (int)svr_equip["id"].l;
        equip.m_end_time = svr_equip["end_time"].l;
        equip.m_crystal_list = new List<Matter>();
        for (int i = 0; i < svr_equip["crystal"].list_count; i++)
        {
            int crystal_id = (int)svr_equip["crystal"][i].l;
            // The first two crystal slots (i = 0 and 1) look up matter type 3, and later slots use
            // type 4, so four crystals give types 3, 3, 4, 4.
            if ((i + 1) >= 3)
            {
                equip.m_crystal_list.Add(MatterModel.GetMatterById(4, crystal_id));
            }
            else
            {
                equip.m_crystal_list.Add(MatterModel.GetMatterById(3, crystal_id));
            }
        }
        equip.m_buff_list = new List<EquipBuffBrief>();
        JSONObject buffs = svr_equip["buff"];
        BetterList<string> keys = buffs.keys;
        // Each buff is an array of id, value and type; min and max both take the value at index 1,
        // and time is 0.
        for (int i = 0; i < buffs.keys_count; i++)
        {
            JSONObject buff = buffs[keys[i]];
            EquipBuffBrief buff_brief = new EquipBuffBrief();
            buff_brief.m_id = (int)buff[0].l;
            buff_brief.m_min_num = (int)buff[1].l;
            buff_brief.m_max_num = (int)buff[1].l;
            buff_brief.m_time = 0;
            buff_brief.m_type = (int)buff[2].l;
            buff_brief.m_name = BuffInfoModel.GetBuffName(buff_brief.m_id);
            equip.m_buff_list.Add(buff_brief);
        }
        equip.m_mystery_buff_list = new List<EquipBuffBrief>();
        // The server key is spelled "mistery_buff"; its entries have the same layout as "buff".
        buffs = svr_equip["mistery_buff"];
        keys = buffs.keys;
        for (int i = 0; i < buffs.keys_count; i++)
        {
            JSONObject buff = buffs[keys[i]];
            EquipBuffBrief buff_brief = new EquipBuffBrief();
            buff_brief.m_id = (int)buff[0].l;
            buff_brief.m_min_num = (int)buff[1].l;
            buff_brief.m_max_num = (int)buff[1].l;
            buff_brief.m_time = 0;
            buff_brief.m_type = (int)buff[2].l;
            buff_brief.m_name = BuffInfoModel.GetBuffName(buff_brief.m_id);
            equip.m_mystery_buff_list.Add(buff_brief);
        }
        equip.m_ge = EquipmentModel.GetGameEquipment(equip.m_id);
        return equip;
    }

    public static void SetHeroAnimation(int id, Transform parent)
    {
        string cur_id = string.Empty;
        if (parent.childCount > 0)
        {
            Transform cur_instance = parent.GetChild(0);
            // The first parameter of the child's name is the id that Util.AddParam wrote when the
            // model was created.
            List<string> name_info = Util.GetParamList(cur_instance.name);
            if (name_info.Count > 0)
            {
                cur_id = name_info[0];
            }
           
        }
        // When the id is the same, nothing is loaded and no refresh message is sent.
        if (cur_id != id.ToString())//名字不相同才换形象
        {
            if (parent.childCount > 0)
            {
                Transform cur_instance = parent.GetChild(0);
                cur_instance.gameObject.SetActive(false);
                // Destroying at once, rather than at frame end, removes the old model from the
                // children right away, so it cannot be mistaken for the current model later.
                MonoBehaviour.DestroyImmediate(cur_instance.gameObject);
            }
            ResourceManager.Load(m_hero_item_path + HeroModel.m_hero_item_name+"_"+id, delegate(UnityEngine.Object obj)
            {
                // This runs when the resource finishes loading. It is parented and reset to unit
                // scale at the parent's origin, and it takes the parent's layer.
                GameObject new_instance = GameObject.Instantiate(obj) as GameObject;
                new_instance.transform.parent = parent;
                new_instance.transform.name = Util.AddParam(id) + HeroModel.m_hero_item_name;
                new_instance.transform.localScale = Vector3.one;
                new_instance.transform.localPosition = Vector3.zero;
                Util.SetLayer(new_instance, parent.gameObject.layer);
                // Tells listeners that the hero model has changed, only after the new instance is
                // in place.
                MsgHelper.Action("refresh", "hero_icon_changed");
            });
        }
    }
}
