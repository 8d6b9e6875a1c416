/*
 * Static accessors over the server data tables held by DataManager. Each getter looks up one table
 * by its key and returns either the whole payload, one node of it, or one number. When the table
 * or field is absent, it falls back to null, 0, string.Empty or a fixed default. A few values are
 * derived by combining tables with BuffModel, HeroSkillModel and GameData, such as remaining skill
 * points and the energy cap. Shared static state holds the selected server and kingdom, a KvK
 * display switch, and a cached main-city record that is re-parsed only when the city list's
 * sequence number passes the last one seen. The Request/Change methods only build MdNetParam
 * objects with positional key0..keyN parameters and success callbacks, and leave sending them to
 * the caller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 匯集所有玩家暫存資料。
/// <para>你需要的玩家資料，你可以新增您的需求接口到這裡，不要從你的界面中直接拿 svr 資料!</para>
/// </summary>
public class UserData {

    #region D00 TEMP Variables

    /// <summary> 暫存BaseBasic的變數 </summary>
    private static BaseBasic m_cur_basic = new BaseBasic();
    /// <summary> 暫存server id </summary>
    private static int m_current_server = -1;
    /// <summary> 暫存國家id </summary>
    private static int m_current_kindom = -1;
    /// <summary> 是否顯示Kvk的event </summary>
    private static bool show_kvk_event = true;
    /// <summary> 最後更新主城資料的流水號 </summary>
    private static float m_last_update_base_seq = -1;

    #endregion D00 TEMP Variables

    /// <summary>
    /// 單純的記錄切換server的數值
    /// </summary>
    /// <param name="id">Server number</param>
    public static void SwitchServer(int id)
    {
        // Besides storing the server, this resets the base-record sequence to -1. The next
        // GetBaseBasic call then re-parses the city list whenever its sequence number is above -1,
        // instead of returning the record cached for the previous server.
        m_current_server = id;
        m_last_update_base_seq = -1;
    }

    /// <summary>
    /// 單純的記錄切換kindom的數值
    /// </summary>
    /// <param name="id">Kindom number</param>
    public static void SwitchKindom(int id)
    {
        // Unlike SwitchServer, this leaves the cached base record and its sequence untouched. The
        // value is only echoed back by GetKindomId.
        m_current_kindom = id;
    }

    /// <summary>
    /// 取得當前切換到的國家數字
    /// </summary>
    public static int GetKindomId()
    {
        // Returns -1 until SwitchKindom has been called at least once.
        return m_current_kindom;
    }

    /// <summary>
    /// 取得當前切換到的server數字
    /// </summary>
    public static int GetServerId()
    {
        // Returns -1 until SwitchServer has run, so callers can test for that starting value.
        return m_current_server;
    }



    /// <summary>
    /// 取得語言影本id
    /// </summary>
    /// <returns>影本id</returns>
    public static int GetLanguageId()
    {
        // Read from local config rather than from any server table, so the result does not depend
        // on DataManager having loaded anything.
        return ConfigUtil.GetIntField(ConfigType.LANGUAGE);
    }

    /// <summary>
    /// 取得是否推出Kvk的event
    /// </summary>
    public static bool ShowKvkEvent {
        // Process-wide static flag that starts true. The setter stores whatever the caller passes
        // and has no side effects.
        get { return show_kvk_event; }
        set { show_kvk_event = value; }
    }

    /// <summary>
    /// 取得龍的資料。 如果沒龍，會回傳null
    /// </summary>
    public static JSONObject GetDragonJson()
    {
        // Both conditions must hold: the player table has has_dragon equal to exactly 1, and it
        // carries a dragon node. A has_dragon of 0, of any other value, or missing gives null even
        // when a dragon node exists. GetDragonEquipJson, GetHeroEnergy and GetEnergyRecoveryTime
        // all build on this result.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER);
        if (dt != null) {
            if (dt.m_data.HasField("has_dragon") && (int)dt.m_data["has_dragon"].l == 1) {
                return dt.m_data.HasField("dragon") ? dt.m_data["dragon"] : null;
            }
            return null;
        } else {
            return null;
        }
    }

    /// <summary>
    /// 取得龍的裝備數據
    /// </summary>
    public static JSONObject GetDragonEquipJson()
    {
        // Relies on GetDragonJson for the has_dragon check, then also returns null when the dragon
        // node has no equipment field.
        JSONObject dragon = GetDragonJson();
        if (dragon == null) {
            return null;
        }
        if (!dragon.HasField("equipment")) {
            return null;
        }
        return dragon["equipment"];
    }

    /// <summary>
    /// 取得龍的技能資料。
    /// </summary>
    public static JSONObject GetDragonSkillJson()
    {
        // Returns the whole dragon-skill table. GetDragonSkillPoint reads the same table by key,
        // and GetAssignedDragonSkillPoint reads it by position.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_DRAGON_SKILL);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得已經投入在某個龍技能天賦的點數
    /// </summary>
    public static int GetDragonSkillPoint(int id)
    {
        // Entries are keyed by the skill id as a decimal string, so id 12 is looked up under "12".
        // An unknown id or a missing table yields 0 rather than an error.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_DRAGON_SKILL);
        if (dt != null && dt.m_data.HasField(id.ToString())) {
            return (int)dt.m_data[id.ToString()].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得龍技能已經被分配去用的點數
    /// </summary>
    public static int GetAssignedDragonSkillPoint()
    {
        // Walks every entry by position, not by key, and adds up their values; entries worth 3, 0
        // and 5 give 8. A missing table gives 0.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_DRAGON_SKILL);
        int total = 0;
        if (dt != null) {
            for (int i = 0; i < dt.m_data.list_count; ++i) {
                total = total + (int)dt.m_data[i].l;
            }
        }
        return total;
    }

    /// <summary>
    /// 取得英雄技能資料。
    /// </summary>
    public static JSONObject GetHeroSkillJson()
    {
        // Same pattern as the dragon-skill accessors, but over the lord-skill table.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LORD_SKILL);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得已經投入在某個英雄技能天賦的點數
    /// </summary>
    public static int GetHeroSkillPoint(int id)
    {
        // Looks up one lord talent by its id string, returning 0 when the id or the table is
        // absent.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LORD_SKILL);
        if (dt != null && dt.m_data.HasField(id.ToString())) {
            return (int)dt.m_data[id.ToString()].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得英雄技能已經被分配去用的點數
    /// </summary>
    public static int GetAssignedLordSkillPoint()
    {
        // Positional sum over every lord-skill entry; entries 1, 4 and 2 give 7, and a missing
        // table gives 0.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LORD_SKILL);
        int total = 0;
        if (dt != null) {
            for (int i = 0; i < dt.m_data.list_count; ++i) {
                total = total + (int)dt.m_data[i].l;
            }
        }
        return total;
    }

    /// <summary>
    /// 取得已經解鎖的英雄圖。
    /// </summary>
    public static JSONObject GetUnlockLordImage()
    {
        // Returns the table of unlocked lord images whole, or null before it has been received.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_UNLOCK_LORD_IMAGE);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得龍獸技能資料。
    /// </summary>
    public static JSONObject GetMonsterSkillJson()
    {
        // Whole monster-skill table, shared in shape with the two point helpers below.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_DRAGON_MONSTER_SKILL);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得已經投入在某個龍獸技能天賦的點數
    /// </summary>
    public static int GetMonsterSkillPoint(int id)
    {
        // String-keyed lookup of one monster talent; 0 when the id is absent.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_DRAGON_MONSTER_SKILL);
        if (dt != null && dt.m_data.HasField(id.ToString())) {
            return (int)dt.m_data[id.ToString()].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得龍獸技能已經被分配去用的點數
    /// </summary>
    public static int GetAssignedMonsterSkillPoint()
    {
        // Positional sum of all monster-skill entries, 0 when the table is missing.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_DRAGON_MONSTER_SKILL);
        int total = 0;
        if (dt != null) {
            for (int i = 0; i < dt.m_data.list_count; ++i) {
                total = total + (int)dt.m_data[i].l;
            }
        }
        return total;
    }

    /// <summary>
    /// 取得統帥特技資料。
    /// </summary>
    public static JSONObject GetHeroSpecialSkillJson()
    {
        // Returns the special-skill table, or null when it has not been received.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_SKILL_SPECIAL);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得已經投入在某個統帥特技天賦的點數
    /// </summary>
    public static int GetHeroSpecialSkillPoint(int id)
    {
        // Same string-keyed lookup as the other talent helpers; 0 when the id is absent.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_SKILL_SPECIAL);
        if (dt != null && dt.m_data.HasField(id.ToString())) {
            return (int)dt.m_data[id.ToString()].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得玩家裝備的格子上限
    /// </summary>
    /// <returns>玩家裝備的格子上限</returns>
    public static int GetEquipmentGridLimit()
    {
        // Reads equip.limit_grid_num from the backpack table. Only the table's presence is
        // checked, so the equip node and its limit are expected whenever the table exists.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_BACKPACK);
        if (dt != null) {
            return (int)dt.m_data["equip"]["limit_grid_num"].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得玩家水晶的格子上限
    /// </summary>
    /// <returns>玩家水晶的格子上限</returns>
    public static int GetCrystalGridLimit()
    {
        // Same limit lookup as for equipment, under the crystal node.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_BACKPACK);
        if (dt != null) {
            return (int)dt.m_data["crystal"]["limit_grid_num"].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得玩家材料的格子上限
    /// </summary>
    /// <returns>玩家材料的格子上限</returns>
    public static int GetMaterialGridLimit()
    {
        // Same limit lookup, under the material node.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_BACKPACK);
        if (dt != null) {
            return (int)dt.m_data["material"]["limit_grid_num"].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得玩家裝備列表資料
    /// </summary>
    /// <returns>玩家裝備列表資料</returns>
    public static JSONObject GetUserEquipmentListJson()
    {
        // Returns the equip_list node of the backpack table; GetUserEquipmentJson indexes into
        // this same node.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_BACKPACK);
        if (dt != null) {
            return dt.m_data["equip"]["equip_list"];
        }
        return null;
    }

    /// <summary>
    /// 取得玩家裝備指定背包位置裝備資料
    /// </summary>
    /// <returns>玩家指定裝備資料</returns>
    public static JSONObject GetUserEquipmentJson(int bag_idx)
    {
        // The bag slot index becomes a string key, so slot 7 is read from equip_list["7"].
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_BACKPACK);
        if (dt != null) {
            return dt.m_data["equip"]["equip_list"][bag_idx.ToString()];
        }
        return null;
    }

    /// <summary>
    /// 取得玩家資料中的水晶列表資料
    /// </summary>
    /// <returns>玩家水晶列表資料</returns>
    public static JSONObject GetUserCrystalListJson()
    {
        // Returns crystal.crystal_list; GetUserCrystalNum reads per-id counts out of it.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_BACKPACK);
        if (dt != null) {
            return dt.m_data["crystal"]["crystal_list"];
        }
        return null;
    }

    /// <summary>
    /// 取得從 Server 發送資料回來的新ID
    /// </summary>
    /// <returns>新 Compute ID</returns>
    public static JSONObject GetNewActionIdJson()
    {
        // Reads the compute-result table by its literal name and returns it whole.
        DataTable dt = DataManager.GetTable("svr_compute_res");
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得玩家水晶指定的ID
    /// </summary>
    /// <returns>玩家指定的水晶數量</returns>
    public static int GetUserCrystalNum(int id)
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_BACKPACK);
        // Checks three things before reading: the table, the crystal node, and the crystal id as a
        // string key inside crystal_list. Any failed check yields 0.
        if (dt != null && dt.m_data.HasField("crystal") && dt.m_data["crystal"]["crystal_list"].HasField(id.ToString())) {
            return (int)dt.m_data["crystal"]["crystal_list"][id.ToString()].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得玩家資料中的材料列表資料
    /// </summary>
    /// <returns>玩家材料列表資料</returns>
    public static JSONObject GetUserMaterialListJson()
    {
        // Returns material.material_list; GetUserMaterialNum reads per-id counts from it.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_BACKPACK);
        if (dt != null) {
            return dt.m_data["material"]["material_list"];
        }
        return null;
    }

    /// <summary>
    /// 取得玩家材料指定的ID
    /// </summary>
    /// <returns>玩家指定的材料數量</returns>
    public static int GetUserMaterialNum(int id)
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_BACKPACK);
        // Checks the table and whether the id key is in material_list; an absent id returns 0.
        if (dt != null && dt.m_data["material"]["material_list"].HasField(id.ToString())) {
            return (int)dt.m_data["material"]["material_list"][id.ToString()].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得钻石数量
    /// </summary>
    /// <returns>玩家当前钻石数量</returns>
    public static int GetGems()
    {
        // The gem count comes from the login table, not the player table, and is 0 when login data
        // is absent.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        if (dt != null) {
            return (int)dt.m_data["gem"].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得钻石数量的流水号
    /// </summary>
    /// <returns>玩家钻石数量的流水号</returns>
    public static long GetGemSeq()
    {
        // Returns the gem sequence stored next to the gem count, as a long without narrowing, or 0
        // without login data.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        if (dt != null) {
            return dt.m_data["gem_seq"].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得 key 等級
    /// </summary>
    /// <returns>key 等級</returns>
    public static long GetPlayerKeyLv()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        // Reads kf_lv from the login table, 0 when the field or table is missing.
        if (dt != null && dt.m_data.HasField("kf_lv")) {
            return dt.m_data["kf_lv"].l;
        }
        return 0;
    }

    /// <summary>
    /// 檢查第一次加入同盟時間是否為0
    /// </summary>
    /// <returns>true 第一次加入同盟時間為0   false 第一次加入同盟時間不為0</returns>
    public static bool IsFirstJoinAlliance()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        // Only a present login table with first_al_time equal to 0 gives true. A missing table or
        // a nonzero time both give false.
        return dt != null && dt.m_data["first_al_time"].l == 0;
    }

    /// <summary>
    /// 取得各模塊引導的開關，用於判斷是否啟動引導
    /// </summary>
    /// <returns>玩家引導flag json data</returns>
    public static JSONObject GetGuideFlagJson()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        // Returns the guide_flag node whole; callers decide per module from its contents.
        if (dt != null) {
            return dt.m_data["guide_flag"];
        }
        return null;
    }

    /// <summary>
    /// Returns the show_flag node of the login table, or null when the table is absent.
    /// </summary>
    public static JSONObject GetShowFlagJson()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        if (dt != null) {
            return dt.m_data["show_flag"];
        }
        return null;
    }

    /// <summary>
    /// 取得各個推送的開關
    /// </summary>
    public static int GetPushNotificationFlag()
    {
        // Returns apns_switch as an int when login data exists. Without the login table it falls
        // back to the fixed value 31 rather than 0.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        if (dt != null) {
            return (int)dt.m_data["apns_switch"].l;
        }
        return 31;
    }

    /// <summary>
    /// 取得新的推送開關資訊
    /// </summary>
    /// <returns> 新的推送開關</returns>
    public static JSONObject GetNewPushNotiFlagJson()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        // Unlike GetPushNotificationFlag, this checks that the field exists and returns the
        // apns_switch node itself, giving null instead of a default.
        if (dt != null && dt.m_data.HasField("apns_switch")) {
            return dt.m_data["apns_switch"];
        }
        return null;
    }

    /// <summary>
    /// 取得玩家詳細資訊
    /// </summary>
    public static JSONObject GetPlayerJson()
    {

        // Returns the whole player table; many getters below read single fields of this same
        // table.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 玩家ID是一個常常要用到的參數，請使用 UserData.GetUserId()，請不要自行另外寫 function 。
    /// </summary>
    /// <returns>玩家ID</returns>
    public static int GetUserId()
    {
        // First of three sources for the uid. When the build check passes, login has not finished
        // and quick login is enabled in config, the configured quick-login key is returned as the
        // id.
        if (Const.IsRleaseOrEditor() && !DataManager.LoginOver && ConfigUtil.GetBoolField(ConfigType.USE_QUICK_LOGIN)) {
            int id = ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY);
            return id;
        }
        // Otherwise, the player table's uid is used when that table and field are present.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER);
        if (dt != null && dt.m_data.HasField("uid")) {
            return (int)dt.m_data["uid"].l;
        }
        // Last fallback before 0: the uid carried on the res_header table, for when the player
        // table has not arrived or lacks uid.
        DataTable dt2 = DataManager.GetTable("res_header");
        if(dt2 != null)
        {
            return dt2.m_uid;
        }
        return 0;
    }

    /// <summary>
    /// 玩家ID是一個常常要用到的參數，請使用 UserData.GetUserName()，請不要自行另外寫 function 。
    /// </summary>
    /// <returns>玩家name</returns>
    public static string GetUserName()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER);
        // Returns string.Empty, never null, when the player table or uname is missing.
        if (dt != null && dt.m_data.HasField("uname")) {
            return dt.m_data["uname"].str;
        }
        return string.Empty;
    }

    /// <summary>
    /// 取得同盟 id
    /// </summary>
    public static int GetAllianceId()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER);
        // Reads aid from the player table, 0 when the table or field is missing.
        if (dt != null && dt.m_data.HasField("aid")) {
            return (int)dt.m_data["aid"].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得同盟 Position
    /// </summary>
    public static int GetAlliancePos()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER);
        // Reads alpos from the player table, 0 when absent.
        if (dt != null && dt.m_data.HasField("alpos")) {
            return (int)dt.m_data["alpos"].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得申請中的同盟 id(沒有申請同盟則為 0)
    /// </summary>
    public static int GetReqAllianceId()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER);
        if (dt != null && dt.m_data.HasField("req_al")) {
            return (int)dt.m_data["req_al"].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得玩家同盟名稱
    /// </summary>
    public static string GetAllianceName()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER);
        // string.Empty on any miss, the same as GetUserName.
        if (dt != null && dt.m_data.HasField("alname")) {
            return dt.m_data["alname"].str;
        }
        return string.Empty;
    }

    /// <summary>
    /// 取得玩家等級
    /// </summary>
    public static int GetUserLevel()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER);
        // Reads level from the player table, 0 when absent.
        if (dt != null && dt.m_data.HasField("level")) {
            return (int)dt.m_data["level"].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得玩家引導 id
    /// </summary>
    public static int GetSpGuideId()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER);
        // Reads guide_id from the player table, 0 when absent.
        if (dt != null && dt.m_data.HasField("guide_id")) {
            return (int)dt.m_data["guide_id"].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得英雄剩余可分配技能点数
    /// </summary>
    public static int GetLordRemainPoint()
    {
        // Available points are the total LordSkillPoint buff minus the points HeroSkillModel
        // reports as consumed, clamped at zero. A buff total of 10 with 12 consumed gives 0, not
        // -2.
        int remain = BuffModel.GetTotalBuff((int)AttrDef.LordSkillPoint, true) - HeroSkillModel.GetHeroConsumedSkillPoint();
        if (remain < 0) {
            remain = 0;
        }
        return remain;
    }

    /// <summary>
    /// 取得龍剩余可分配技能点数
    /// </summary>
    public static int GetDragonRemainPoint()
    {
        // Same formula with the DragonSkillPoint buff and dragon consumption: 15 granted and 9
        // used leaves 6.
        int remain = BuffModel.GetTotalBuff((int)AttrDef.DragonSkillPoint, true) - HeroSkillModel.GetDragonConsumedSkillPoint();
        if (remain < 0) {
            remain = 0;
        }
        return remain;
    }

    /// <summary>
    /// 取得龍獸剩余可分配技能点数
    /// </summary>
    public static int GetMonsterRemainPoint()
    {
        // Same clamp for monster skill points; a negative difference is reported as 0.
        int remain = BuffModel.GetTotalBuff((int)AttrDef.DragonMonsterSkillPoint, true) - HeroSkillModel.GetMonsterConsumedSkillPoint();
        if (remain < 0) {
            remain = 0;
        }
        return remain;
    }

    /// <summary>
    /// 取得研究列表讯息
    /// </summary>
    /// <returns>研究列表讯息</returns>
    public static JSONObject GetResearchListJson()
    {
        // Returns the research table whole, or null before it arrives.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_RESEARCH);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得Manor讯息
    /// </summary>
    /// <returns>Manor讯息</returns>
    public static JSONObject GetManorJson()
    {
        // Returns the table looked up by SVR_THRONE_INFO_NEW, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_THRONE_INFO_NEW);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 判斷玩家是否處於新手保護期
    /// </summary>
    public static bool IsNewHandProtecting()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER);
        if (dt != null) {
            // Tests a bit mask: the result is true only if every bit of PlayerStatus.IS_PEACE_TIME
            // is set in status, whatever other bits are also set. A missing table gives false.
            int status = (int)dt.m_data["status"].l;
            return (status & (int)PlayerStatus.IS_PEACE_TIME) == (int)PlayerStatus.IS_PEACE_TIME;
        }
        return false;
    }

    /// <summary>
    /// 取得玩家身上掛載英雄的裝備資訊
    /// </summary>
    public static JSONObject GetHeroEquipJson()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER);
        // Returns the equip node of the player table, which is separate from the backpack equip
        // node used by the grid and list helpers.
        if (dt != null && dt.m_data.HasField("equip")) {
            return dt.m_data["equip"];
        }
        return null;
    }

    /// <summary>
    /// 取得英雄的行動力
    /// </summary>
    public static int GetHeroEnergy()
    {
        JSONObject dragon = GetDragonJson();
        // Current energy is the dragon's energy capped at GetHeroMaxEnergy: a stored 130 with a
        // cap of 125 returns 125. No dragon data gives 0.
        if (JSONObject.IsValid(dragon)) {
            int current = (int)dragon["energy"].l;
            return Mathf.Min(current, GetHeroMaxEnergy());
        }
        return 0;
    }

    /// <summary>
    /// 取得英雄的行動力上限
    /// </summary>
    public static int GetHeroMaxEnergy()
    {
        // The cap scales the base factor by the Energy buff in units of 1/10000. Base 100 with a
        // buff of 2500 gives 100 * 12500 / 10000 = 125. The product is taken in long before
        // dividing, and the division truncates, so base 33 with a buff of 5000 gives 49.
        long dragon_energy = GameData.GetBasicFactor((int)GameBasicParamDef.HERO_MAX_ENERGY_DRAGON);
        int effect = BuffModel.GetTotalBuff((int)AttrDef.Energy, true);
        int result = (int)(dragon_energy * (10000L + effect) / 10000L);
        return result;
    }

    /// <summary>
    /// 取得英雄的行動力回復的時間
    /// </summary>
    public static long GetEnergyRecoveryTime()
    {
        JSONObject dragon = GetDragonJson();
        // Returns the dragon's next_recovery_time, or 0 when GetDragonJson finds no dragon.
        if (JSONObject.IsValid(dragon)) {
            return dragon["next_recovery_time"].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得龍獸攻打的行動力次數
    /// </summary>
    public static int GetMonsterAttackTime()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER);
        // Reads hero_monster_attack from the player table, 0 when absent.
        if (dt != null && dt.m_data.HasField("hero_monster_attack")) {
            return (int)dt.m_data["hero_monster_attack"].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得龍獸攻打的加倍特权
    /// </summary>
    public static long GetMonsterAttackBuffTime()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER);
        // Reads hero_monster_time as a long, 0 when absent.
        if (dt != null && dt.m_data.HasField("hero_monster_time")) {
            return dt.m_data["hero_monster_time"].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得可攻打的怪物等級
    /// </summary>
    public static int GetMaxDefeatLevel()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER);
        // Reads max_defeat_monster_lv, 0 when absent.
        if (dt != null && dt.m_data.HasField("max_defeat_monster_lv")) {
            return (int)dt.m_data["max_defeat_monster_lv"].l;
        }
        return 0;
    }

    /// <summary>
    /// 取得玩家背包資料
    /// </summary>
    public static JSONObject GetBagJson()
    {
        // Returns the bag table, which is separate from the backpack table read by the grid and
        // list helpers.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_BAG);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得玩家基礎資料
    /// </summary>
    public static BaseBasic GetBaseBasic()
    {
        DataTable dt = DataManager.GetTable("svr_city_list");
        // m_cur_basic is a shared cache. It is refreshed only when the city list exists and its
        // sequence number is greater than m_last_update_base_seq. Otherwise the earlier record is
        // returned unchanged, including when the table is missing.
        if (dt != null && m_last_update_base_seq < dt.m_seq_num) {
            // The coordinate is cleared before parsing, so with an empty city list the cached
            // record keeps its other fields but loses its coordinate.
            m_cur_basic.m_coord = default(Coord);
            if (dt != null && dt.m_data.list_count > 0) {
                // Only the first city's base array is parsed; ParseBaseBasic maps its positions to
                // fields.
                m_cur_basic = ParseBaseBasic(dt.m_data[0]["base"]);
            }
        }
        return m_cur_basic;
    }

    /// <summary>
    /// 取得玩家駐軍數量
    /// </summary>
    public static int GetTroopNum(int troop_id)
    {
        int num = 0;
        DataTable dt = DataManager.GetTable("svr_city_list");
        if (dt != null) {
            // Troop counts come from the first city's troop array by position, so troop_id is an
            // array index. An index at or past the array's length returns 0.
            JSONObject troop = dt.m_data[0]["troop"];
            if (JSONObject.IsValid(troop) && troop.list_count > troop_id) {
                num = (int)troop[troop_id].l;
            }
            return num;
        }
        return 0;
    }

    /// <summary>
    /// 取得玩家駐軍數量 (存活的數量)
    /// </summary>
    public static int GetAliveTroopNum(int troop_id)
    {
        int num = 0;
        DataTable dt = DataManager.GetTable("svr_city_list");
        if (dt != null) {
            // Same indexing as GetTroopNum, over the live_troop array instead.
            JSONObject troop = dt.m_data[0]["live_troop"];
            if (JSONObject.IsValid(troop) && troop.list_count > troop_id) {
                num = (int)troop[troop_id].l;
            }
            return num;
        }
        return 0;
    }

    /// <summary>
    /// 取得玩家城牆駐軍數量
    /// </summary>
    public static int GetCityWallTroopNum(int troop_id)
    {
        int num = 0;
        DataTable dt = DataManager.GetTable("svr_city_list");
        if (dt != null) {
            // Same positional lookup, over the fort array.
            JSONObject troop = dt.m_data[0]["fort"];
            if (JSONObject.IsValid(troop) && troop.list_count > troop_id) {
                num = (int)troop[troop_id].l;
            }
            return num;
        }
        return 0;
    }

    /// <summary>
    /// 取得玩家駐軍總數
    /// </summary>
    public static long GetTotalTroopNum()
    {
        long num = 0;
        DataTable dt = DataManager.GetTable("svr_city_list");
        // Needs at least one city entry and returns total_troop of the first; otherwise 0.
        if (dt != null && dt.m_data.list_count > 0) {
            num = dt.m_data[0]["total_troop"].l;
            return num;
        }
        return num;
    }

    /// <summary>
    /// 取得玩家城牆駐軍總數
    /// </summary>
    public static long GetTotalFortNum()
    {
        long num = 0;
        DataTable dt = DataManager.GetTable("svr_city_list");
        // Same as GetTotalTroopNum, but for total_fort.
        if (dt != null && dt.m_data.list_count > 0) {
            num = dt.m_data[0]["total_fort"].l;
            return num;
        }
        return num;
    }

    /// <summary>
    /// 取得士兵傷兵總數資訊
    /// </summary>
    public static JSONObject GetTroopWoundedJson()
    {
        DataTable dt = DataManager.GetTable("svr_city_list");
        // Returns the first city's troop_wounded node, or null when the city list is missing or
        // empty.
        if (dt != null && dt.m_data.list_count > 0) {
            JSONObject data = dt.m_data[0]["troop_wounded"];
            return data;
        }
        return null;
    }

    /// <summary>
    /// 取得監獄士兵傷兵總數資訊
    /// </summary>
    public static JSONObject GetPrisonJson()
    {
        DataTable dt = DataManager.GetTable("svr_city_list");
        // Returns the first city's prison node under the same non-empty check.
        if (dt != null && dt.m_data.list_count > 0) {
            JSONObject data = dt.m_data[0]["prison"];
            return data;
        }
        return null;
    }

    /// <summary>
    /// 取得城牆傷兵總數資訊
    /// </summary>
    public static JSONObject GetCityWallWoundedJson()
    {
        DataTable dt = DataManager.GetTable("svr_city_list");
        // Reads the first city's fort_dead node.
        if (dt != null && dt.m_data.list_count > 0) {
            JSONObject data = dt.m_data[0]["fort_dead"];
            return data;
        }
        return null;
    }

    /// <summary>
    /// 取得士兵死亡總數資訊
    /// </summary>
    public static JSONObject GetTroopDiedJson()
    {
        DataTable dt = DataManager.GetTable("svr_city_list");
        // Two levels down: the dead_troop child of the first city's altar node.
        if (dt != null && dt.m_data.list_count > 0) {
            JSONObject data = dt.m_data[0]["altar"]["dead_troop"];
            return data;
        }
        return null;
    }

    /// <summary>
    /// 取得 Altar 已經達到的 kills
    /// </summary>
    public static JSONObject GetAltarKillBuffJson()
    {
        DataTable dt = DataManager.GetTable("svr_city_list");
        // Returns altar.kill_buff of the first city.
        if (dt != null && dt.m_data.list_count > 0) {
            JSONObject data = dt.m_data[0]["altar"]["kill_buff"];
            return data;
        }
        return null;
    }

    /// <summary>
    /// 取得 Altar 的 kills 紀錄
    /// </summary>
    public static JSONObject GetAltarKillHistoryJson()
    {
        DataTable dt = DataManager.GetTable("svr_city_list");
        // Returns altar.kill_history of the first city.
        if (dt != null && dt.m_data.list_count > 0) {
            JSONObject data = dt.m_data[0]["altar"]["kill_history"];
            return data;
        }
        return null;
    }

    /// <summary>
    /// 取得士兵養傷資訊
    /// </summary>
    public static JSONObject GetTroopTrainJson()
    {
        DataTable dt = DataManager.GetTable("svr_city_list");
        // Returns troop_train of the first city.
        if (dt != null && dt.m_data.list_count > 0) {
            JSONObject data = dt.m_data[0]["troop_train"];
            return data;
        }
        return null;
    }

    /// <summary>
    /// 取得城牆能力養傷資訊
    /// </summary>
    public static JSONObject GetCityWallTrainJson()
    {
        DataTable dt = DataManager.GetTable("svr_city_list");
        // Returns fort_train of the first city.
        if (dt != null && dt.m_data.list_count > 0) {
            JSONObject data = dt.m_data[0]["fort_train"];
            return data;
        }
        return null;
    }

    /// <summary>
    /// 取得建築物
    /// </summary>
    public static JSONObject GetBuildingJson()
    {
        // Stays null when the city list is missing; otherwise the first city's building node is
        // returned.
        JSONObject building = null;
        DataTable dt = DataManager.GetTable("svr_city_list");
        if (dt != null) {
            JSONObject data = dt.m_data;
            building = data[0]["building"];
        }
        return building;
    }

    /// <summary>
    /// 取得外部建築物
    /// </summary>
    public static JSONObject GetDecorationJson()
    {
        JSONObject decoration = null;
        // Reads its own decoration table rather than a node of the city list.
        DataTable dt = DataManager.GetTable("svr_decoration");
        if (dt != null) {
            decoration = dt.m_data;
        }
        return decoration;
    }

    /// <summary>
    /// 取得玩家資源概況
    /// </summary>
    public static List<Resource> GetResoureList()
    {
        // Always returns a list, empty when the city list or its resource array is missing.
        List<Resource> res = new List<Resource>();

        DataTable dt = DataManager.GetTable("svr_city_list");
        if (dt != null) {
            // The length of the server's resource array decides how many entries are built, one
            // per position.
            JSONObject json = dt.m_data[0]["resource"];
            List<DocmBaseData.Resource> list = DocmData.GetResourceList();
            if (JSONObject.IsValid(json)) {
                for (int i = 0; i < json.list_count; ++i) {
                    Resource temp = default(Resource);
                    // Each position i doubles as the resource id. The name comes from the DocmData
                    // list at the same position, so that list needs at least as many entries as
                    // the server array. Amount owned and unlock state are then looked up by id in
                    // ResourceModel; the array's own values are not read here.
                    temp.m_id = (int)( ResourceDef ) i;
                    temp.m_name = list[i].name;
                    temp.m_own = ResourceModel.GetTotalResourceById(temp.m_id);
                    temp.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, (int)temp.m_id);
                    temp.m_is_unlock = ResourceModel.IsResourceUnlock(( int ) temp.m_id);
                    res.Add(temp);
                }
            }
        }

        return res;
    }

    /// <summary>
    /// 取得主城 JSON资料
    /// <para>如果你有需要取用主城相関数值，请另外用个接口包一层取值用，不要从你的内部直接拿 svr 资料，造成只有透过间接接口才能计算出来的数值，却直接改用此接口拿取资料的问题</para>
    /// </summary>
    public static JSONObject GetBaseJson()
    {
        DataTable dt = DataManager.GetTable("svr_city_list");
        if (dt != null) {
            // Returns the first city entry whole; the other city helpers read single nodes from
            // that same entry.
            return dt.m_data[0];
        }
        return null;
    }

    /// <summary>
    /// 取得主城 id
    /// </summary>
    public static int GetCityId()
    {
        DataTable dt = DataManager.GetTable("svr_city_list");
        if (dt != null) {
            JSONObject data = dt.m_data;
            // Reads position 1 of the first city's base array, the same slot ParseBaseBasic stores
            // as m_coord_id. The rename and avatar callbacks pass this value to MapModel.Fresh.
            return (int)data[0]["base"][1].n;
        }

        return 0;
    }

    /// <summary>
    /// 取得主城名称
    /// </summary>
    public static string GetCityName()
    {
        DataTable dt = DataManager.GetTable("svr_city_list");
        if (dt != null) {
            JSONObject data = dt.m_data;
            // Reads position 2 of the base array, the slot ParseBaseBasic stores as m_name.
            return data[0]["base"][2].str;
        }
        return string.Empty;
    }

    /// <summary>
    /// 取得搜索同盟资料
    /// </summary>
    public static JSONObject GetAllianceSearchJson()
    {
        // Returns the alliance search results table, or null.
        DataTable dt = DataManager.GetTable("svr_alliance_list");
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得推荐同盟资料
    /// </summary>
    public static JSONObject GetAllianceRecommendJson()
    {
        // Returns the recommended-alliance table, or null.
        DataTable dt = DataManager.GetTable("svr_alliance_recommended");
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得其他同盟资讯
    /// </summary>
    public static JSONObject GetOtherAllianceBriefJson()
    {
        // Returns another alliance's brief info table, or null before it is received.
        DataTable dt = DataManager.GetTable("svr_al_info");
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得黑名单资料
    /// </summary>
    public static JSONObject GetBlackListJson()
    {
        // Returns the blacklist table, or null.
        DataTable dt = DataManager.GetTable("svr_blacklist");
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 判斷玩家的等級是否以達到上限
    /// </summary>
    public static bool IsUpperLimitExp()
    {
        List<GameBaseData.LordExp> data = new List<GameBaseData.LordExp>();
        //實例化指定用戶ID的 player 用戶 exp 表
        data = GameData.GetLordExpList();

        // The player's exp must be strictly greater than the threshold of the last lord exp entry,
        // so exp exactly equal returns false. An empty or null list also gives false.
        if (data != null && data.Count > 0) {
            //如果大於上限則回傳玩家已經等於上限
            return PlayerModel.GetSelfPlayerDetail().m_exp > (int)data[data.Count - 1].a0;
        }

        //如果小於上限則回傳不等於上限
        return false;
    }

    /// <summary>
    /// 取得奖励开宝箱结果资料
    /// </summary>
    public static JSONObject GetChestResult()
    {
        // Returns the lottery result table whole, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOTTERY_RESULT);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得材料抽奖结果资料
    /// </summary>
    public static JSONObject GetMaterialLotteryJson()
    {
        // Returns the material lottery table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_MATERIAL_LOTTERY);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得任务资讯
    /// </summary>
    public static JSONObject GetTaskJson()
    {
        // Returns the task table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_TASK);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 解析主城基礎資料
    /// </summary>
    private static BaseBasic ParseBaseBasic(JSONObject basic_data)
    {
        // Reads the base array by position: 0 is m_id, 1 is m_coord_id (also converted to m_coord
        // by CityModel.IdToCoord), 2 is m_name and 4 is m_unlock_block. Position 3 is not read.
        // Invalid input returns a default BaseBasic.
        BaseBasic base_data = default(BaseBasic);
        if (JSONObject.IsValid(basic_data)) {
            base_data.m_id = (int)basic_data[0].l;
            base_data.m_coord_id = (int)basic_data[1].l;
            base_data.m_coord = CityModel.IdToCoord(base_data.m_coord_id);
            base_data.m_name = basic_data[2].str;
            base_data.m_unlock_block = (int)basic_data[4].l;
        }
        return base_data;
    }

    /// <summary>
    /// 判断玩家是否处于被放逐状态
    /// </summary>
    /// <returns>true 是 false 否</returns>
    public static bool HasBeenRemoved()
    {
        bool is_remove = false;
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_CLIENT_SHOW_FLAG);
        if (dt != null) {
            JSONObject data = dt.m_data;
            if (JSONObject.IsValid(data) && data.list_count > 0) {
                // True when the first entry of the show-flag table is above 0, so statuses 1 and 2
                // from HasBeenRemovedStatus both count.
                is_remove = (int)data[0].l > 0;
            }
        }
        return is_remove;
    }

    /// <summary>
    /// 判断玩家是否处于被放逐状态 当为1时玩家是被放逐状态  为2时需展示放逐提示界面
    /// </summary>
    /// <returns>玩家的放逐状态</returns>
    public static int HasBeenRemovedStatus()
    {
        int status = 0;
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_CLIENT_SHOW_FLAG);
        if (dt != null) {
            JSONObject data = dt.m_data;
            if (JSONObject.IsValid(data) && data.list_count > 0) {
                // Returns the raw first entry of the table HasBeenRemoved reads, or 0 when the
                // table or entry is missing.
                status = (int)data[0].l;
            }
        }
        return status;
    }

    /// <summary>
    /// 判断出资源迁移地图前的准备时间（当准备时间大于0时，出倒数界面）
    /// </summary>
    public static int GetMoveCityPrepareTime()
    {
        // Defaults to 1, not 0, when the table or its second entry is missing, so the no-data case
        // counts as a positive prepare time.
        int time = 1;
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_CLIENT_SHOW_FLAG);
        if (dt != null) {
            JSONObject data = dt.m_data;
            if (JSONObject.IsValid(data) && data.list_count > 1) {
                // Reads the second entry; the first entry is the removal status used above.
                time = data[1].n1;
            }
        }
        return time;
    }

    /// <summary>
    /// 更改推送开关
    /// </summary>
    /// <param name="open">推送通知开关</param>
    public static MdNetParam RequestApplyPushSwitch(string token, bool open)
    {
        // Builds the request only: key0 is the push token and key1 the on/off switch. No success
        // callback is attached.
        MdNetParam md = new MdNetParam(Const.s_server_url, DataLookupsDef.APNS_UPDATE, ( int ) CommonNetFlags.None);
        md.AddParam("key0", token);
        md.AddParam("key1", open);
        return md;
    }

    /// <summary>
    /// 改变主城名称
    /// </summary>
    /// <param name="new_name">新名字</param>
    public static MdNetParam ChangeBaseName(string new_name)
    {
        MdNetParam md = new MdNetParam(Const.s_server_url, DataLookupsDef.BASE_NAME_CHANGE, ( int ) CommonNetFlags.None);
        // key0 carries the new name; key1 and key2 tell the server how the rename is paid for.
        md.AddParam("key0", new_name);
        Item item = ItemModel.GetItemById(ItemID.BASE_NAME_CHANGE_CARD);
        // When a base rename card is owned, key1 is 0 and key2 is the card's item id. Otherwise
        // key1 is the price (the sale price while the item is on sale) and key2 is -1.
        if (item.m_own > 0) {
            md.AddParam("key1", 0);
            md.AddParam("key2", (int)ItemID.BASE_NAME_CHANGE_CARD);
        } else {
            md.AddParam("key1", item.m_is_sale ? item.m_sale_price : item.m_price);
            md.AddParam("key2", -1);
        }
        // On success, the map entry for GetCityId is refreshed and a get-map message is broadcast
        // with an empty Hashtable for any listeners.
        md.m_suc_callback = (NetParam arg1) => {
            MapModel.Fresh(GetCityId());
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
        };
        return md;
    }

    /// <summary>
    /// 改变玩家名称
    /// </summary>
    /// <param name="new_name">新名字</param>
    /// <param name="item_id">使用的道具ID 如果为 -1 则是认为使用了免费名称转变道具</param>
    public static MdNetParam ChangePlayerName(string new_name, int item_id = 0)
    {
        MdNetParam md = new MdNetParam(Const.s_server_url, DataLookupsDef.PLAYER_NAME_CHANGE, ( int ) CommonNetFlags.None);
        md.AddParam("key0", new_name);
        // item_id -1 forces key1 0 and key2 -1 without checking inventory. Any other value,
        // including the default 0, falls through to the rename-card check and is not itself sent.
        if (item_id == -1) {
            md.AddParam("key1", 0);
            md.AddParam("key2", -1);
        } else {
            // Same payment rule as ChangeBaseName, using the player rename card.
            Item item = ItemModel.GetItemById(ItemID.PLAYER_NAME_CHANGE_CARD);
            if (item.m_own > 0) {
                md.AddParam("key1", 0);
                md.AddParam("key2", (int)ItemID.PLAYER_NAME_CHANGE_CARD);
            } else {
                md.AddParam("key1", item.m_is_sale ? item.m_sale_price : item.m_price);
                md.AddParam("key2", -1);
            }
        }
        // Same refresh as the base rename: the city's map entry and a get-map broadcast.
        md.m_suc_callback = (NetParam arg1) => {
            MapModel.Fresh(GetCityId());
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
        };
        return md;
    }

    /// <summary>
    /// 改变玩家头像(使用道具版本)
    /// </summary>
    /// <param name="new_icon_id">新图片的id</param>
    /// <param name="type">修改图示的方法 1 免费 2 消耗钻石 3 消耗道具</param>
    /// <param name="gem_cost">消耗的钻石</param>
    /// <param name="item_id">使用的道具ID WARNING: -1 是认为使用了免费更换头像道具</param>
    public static MdNetParam RequestChangePlayerIcon(int new_icon_id, int type, int gem_cost, int item_id)
    {
        MdNetParam md = new MdNetParam(Const.s_server_url, DataLookupsDef.PLAYER_AVATAR_CHANGE, ( int ) CommonNetFlags.None);
        // All four arguments pass through unchanged as key0..key3. No consistency check between
        // type, gem_cost and item_id is made here.
        md.AddParam("key0", new_icon_id);
        md.AddParam("key1", type);
        md.AddParam("key2", gem_cost);
        md.AddParam("key3", item_id);
        // Refreshes the city's map entry and broadcasts get-map on success, like the rename
        // requests.
        md.m_suc_callback = (NetParam arg1) => {
            MapModel.Fresh(GetCityId());
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
        };
        return md;
    }

    /// <summary>
    /// 取得自己同盟資訊
    /// </summary>
    public static JSONObject GetAllianceJson()
    {
        // Returns the player's own alliance table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_ALLIANCE);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得邀請中的同盟資訊
    /// </summary>
    /// <returns>同盟列表</returns>
    public static JSONObject GetAllianceInviteJson()
    {
        // Reads the table keyed SVR_RECOMMEND_PLAYER for alliance invitations.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_RECOMMEND_PLAYER);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得 map json data
    /// </summary>
    public static JSONObject GetMapJson()
    {
        // Returns the map table whole, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_MAP);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得 Knight json data
    /// </summary>
    public static JSONObject GetKnightJson()
    {
        // Returns the knight list table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_KNIGHT_LIST);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得 city produce json data
    /// </summary>
    public static JSONObject GetProductionJson()
    {
        DataTable dt = DataManager.GetTable("svr_city_list");
        if (dt != null) {
            // Returns the production node of the first city.
            return dt.m_data[0]["production"];
        }
        return null;
    }

    /// <summary>
    /// 取得 野地 json data
    /// </summary>
    public static JSONObject GetWildJson()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_CITY_LIST);
        if (dt != null) {
            // Looks the city list up through the SVR_CITY_LIST constant and returns the first
            // city's wild_list.
            return dt.m_data[0]["wild_list"];
        }
        return null;
    }

    /// <summary>
    /// 取得 同盟成員列表
    /// </summary>
    /// <returns>同盟成員列表</returns>
    public static JSONObject GetAllianceMemberList()
    {
        // Returns the alliance member list table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_AL_MEMBER_LIST);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得 加入同盟成员申请列表
    /// </summary>
    /// <returns>加入同盟成员列表</returns>
    public static JSONObject GetAllianceApplyList()
    {
        // Returns the pending join-request list table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_AL_REQUEST_LIST);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得 同盟墙讯息列表
    /// </summary>
    public static JSONObject GetAllianceWallMsgList()
    {
        // Returns the alliance wall message table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_WALL_MSG);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得 同盟报道清单
    /// </summary>
    /// <returns>同盟报道清单列表</returns>
    public static JSONObject GetAllianceReportList()
    {
        // Returns the alliance report table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_AL_REPORT);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得皇冠资料
    /// </summary>
    public static JSONObject GetTopQuestList()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_QUEST);
        // Unlike most getters, a missing table or field is logged as an error before null is
        // returned.
        if (dt != null && dt.m_data.HasField(DataLookupsDef.TOP_QUEST_LIST)) {
            return dt.m_data[DataLookupsDef.TOP_QUEST_LIST];
        }
        UnityEngine.Debug.LogError("no top quest list data");
        return null;
    }

    /// <summary>
    /// Same logged lookup, for the TOP_QUEST_LIST_TO_CLAIM node of the quest table.
    /// </summary>
    public static JSONObject GetTopQuestListToClaim()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_QUEST);
        if (dt != null && dt.m_data.HasField(DataLookupsDef.TOP_QUEST_LIST_TO_CLAIM)) {
            return dt.m_data[DataLookupsDef.TOP_QUEST_LIST_TO_CLAIM];
        }
        UnityEngine.Debug.LogError("no top quest to claim list data");
        return null;
    }

    /// <summary>
    /// 取得每日任务总览状态
    /// </summary>
    public static JSONObject GetDailyQuestBrief()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_TIME_QUEST);
        // Daily, alliance and VIP briefs are sibling nodes of the one time-quest table, each
        // logged as an error when absent.
        if (dt != null && dt.m_data.HasField(DataLookupsDef.DAILY)) {
            return dt.m_data[DataLookupsDef.DAILY];
        }
        UnityEngine.Debug.LogError("no daily quest list data");
        return null;
    }

    /// <summary>
    /// 取得同盟任务总览状态
    /// </summary>
    public static JSONObject GetAllianceQuestBrief()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_TIME_QUEST);
        // The alliance brief is read from the ALLIANCE node of the time-quest table.
        if (dt != null && dt.m_data.HasField(DataLookupsDef.ALLIANCE)) {
            return dt.m_data[DataLookupsDef.ALLIANCE];
        }
        UnityEngine.Debug.LogError("no alliance quest list data");
        return null;
    }

    /// <summary>
    /// 取得VIP任务总览状态
    /// </summary>
    public static JSONObject GetVipQuestBrief()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_TIME_QUEST);
        // The VIP brief is read from the VIP node of the same table.
        if (dt != null && dt.m_data.HasField(DataLookupsDef.VIP)) {
            return dt.m_data[DataLookupsDef.VIP];
        }
        UnityEngine.Debug.LogError("no vip quest list data");
        return null;
    }

    /// <summary>
    /// 取得战力排行榜排名
    /// </summary>
    public static JSONObject GetPlayerChampionRank()
    {
        // The table key is held in a local before lookup; null when the table is absent.
        string path = DataLookupsDef.SVR_PLAYER_CHAMPION;

        DataTable dt = DataManager.GetTable(path);
        if (dt != null) {
            return dt.m_data;
        }

        return null;
    }

    /// <summary>
    /// 取得同盟战力排行榜排名
    /// </summary>
    public static JSONObject GetAllianceChampionRank()
    {
        // Same lookup as GetPlayerChampionRank, for the alliance champion table.
        string path = DataLookupsDef.SVR_ALLIANCE_CHAMPION;

        DataTable dt = DataManager.GetTable(path);
        if (dt != null) {
            return dt.m_data;
        }

        return null;
    }

    /// <summary>
    /// 取得玩家排行榜排名
    /// </summary>
    /// <returns>排行榜资料</returns>
    public static JSONObject GetPlayerRankJson()
    {
        // Returns the player rank table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER_RANK);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得同盟排行榜排名
    /// </summary>
    /// <returns>排行榜资料</returns>
    public static JSONObject GetAllianceRankJson()
    {
        // Returns the alliance rank table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_ALLIANCE_RANK);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得多个玩家排行资料
    /// </summary>
    /// <returns>玩家详细列表</returns>
    public static JSONObject GetPlayerRankListJson()
    {
        // Returns the multi-player rank info list, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PLAYER_RANK_INFO_LIST);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得玩家排行资料
    /// </summary>
    /// <returns>玩家排行</returns>
    public static JSONObject GetSelfRankListJson()
    {
        // Returns the player's own rank info table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_RANK_INFO);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得服务器列表资料
    /// </summary>
    public static JSONObject GetSvrListJson()
    {
        // Returns the server list table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LIST);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得服务器弹窗资料
    /// </summary>
    public static JSONObject GetSvrTipsJson()
    {
        // Reads the svr_tips table by its literal name.
        DataTable dt = DataManager.GetTable("svr_tips");
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得活动專用重連奖励领取资料
    /// </summary>
    public static JSONObject GetEventRewardTipsJson()
    {
        // Reads the svr_event_reward_window table by its literal name.
        DataTable dt = DataManager.GetTable("svr_event_reward_window");
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得活动资讯文
    /// </summary>
    public static string GetEventInfo()
    {
        DataTable dt = DataManager.GetTable("svr_event_info");
        // Logs an error and returns string.Empty when the info field is missing.
        if (dt != null && dt.m_data.HasField("info")) {
            return dt.m_data["info"].str;
        }
        UnityEngine.Debug.LogError("no svr_event_info data");
        return string.Empty;
    }

    /// <summary>
    /// 领取神秘大礼
    /// </summary>
    public static MdNetParam RequestGetMystery()
    {
        // The collect request carries no parameters and no success callback.
        MdNetParam md = new MdNetParam(Const.s_server_url, DataLookupsDef.MISTERY_GIFT_COLLECT, ( int ) CommonNetFlags.None);
        return md;
    }

    /// <summary>
    /// 取得神秘大礼剩餘時間
    /// </summary>
    public static MysteryGift GetMysteryGift()
    {
        MysteryGift g = default(MysteryGift);

        // m_is_valid becomes true only when the reward list has at least one entry, and only that
        // first reward is kept.
        g.m_is_valid = false;
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_TIME_QUEST);
        if (dt != null) {
            // The mystery gift node of the time-quest table is read without a HasField check, so
            // the table is expected to carry it.
            JSONObject data = dt.m_data[DataLookupsDef.MISTERY_GIFT];
            g.m_end_time = data[DataLookupsDef.END_TIME].l;
            List<Reward> rewards = DataUtil.ParseRewardList(data[DataLookupsDef.REWARD]);
            if (rewards.Count > 0) {
                g.m_reward = rewards[0];
                g.m_is_valid = true;
            }

            bool has_guide = false;
            bool has_reward = false;

            g.m_status = 0;    // 0 normal 1 guide 2 reward

            if (data.HasField(DataLookupsDef.GUIDE_FLAG) && JSONObject.IsValid(data[DataLookupsDef.GUIDE_FLAG])) {
                // Any nonzero value counts as set; a missing or invalid field leaves the flag
                // false.
                has_guide = (int)data[DataLookupsDef.GUIDE_FLAG].l == 0 ? false : true;
            }
            if (data.HasField(DataLookupsDef.GUIDE_REWARD_FLAG) && JSONObject.IsValid(data[DataLookupsDef.GUIDE_REWARD_FLAG])) {
                has_reward = (int)data[DataLookupsDef.GUIDE_REWARD_FLAG].l == 0 ? false : true;
            }

            // The guide flag takes precedence: with both flags set, the status is 1. Status 2
            // needs the guide flag unset and the reward flag set.
            if (has_guide) {
                g.m_status = 1;
            } else if (has_reward) {
                g.m_status = 2;
            }
        }
        return g;
    }

    /// <summary>
    /// 取得 operate id
    /// </summary>
    /// <returns>The operate identifier.</returns>
    public static string GetOperateId()
    {
        // Returns the string "none" before login finishes or when the operate-info table is
        // absent; otherwise the numeric id is converted to its decimal string.
        if (DataManager.LoginOver) {
            DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_OPERATE_INFO);
            if (dt != null) {
                return dt.m_data["id"].l + "";
            }
        }
        return "none";
    }

    /// <summary>
    /// 取得buff來的全部能力數值
    /// </summary>
    public static JSONObject GetBuffEffectNumJson()
    {
        // Returns the buff table whole, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_BUFF);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得去除龙特技之后強制來源的buff來的全部能力數值
    /// </summary>
    public static JSONObject GetBuffEffectWithoutDragonJson()
    {
        // Returns the buff table that excludes dragon sources, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_BUFF_WITHOUT_DRAGON);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得每日登入Json
    /// </summary>
    public static JSONObject GetDailyLoginJson()
    {
        // Returns the daily login table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_DAILY_LOGIN);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得书签列表信息
    /// </summary>
    public static JSONObject GetBookmarkJson()
    {
        // Returns the bookmark list table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_BOOKMARK_LIST);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得同盟友好列表
    /// </summary>
    public static JSONObject GetAllianceFriendlyJson()
    {
        // Returns the friendly-alliance table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_ALLIANCE_FRIEND);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得同盟敌对联盟列表
    /// </summary>
    public static JSONObject GetAllianceHostiliyJson()
    {
        // Returns the hostile-alliance table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_ALLIANCE_HOSTILE);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得同盟援助列表
    /// </summary>
    public static JSONObject GetAllianceAssistanceJson()
    {
        // Returns the alliance assistance list, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_AL_ASSIST_LIST);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得同盟关系列表
    /// </summary>
    public static JSONObject GetAllianceRelationJson()
    {
        // Returns the diplomacy list table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_DIPLOMACY_LIST);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得同盟商店列表
    /// </summary>
    public static JSONObject GetAllianceStoreJson()
    {
        // Returns the alliance store table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_AL_STORE);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得领取奖励提示信息 (新版)
    /// </summary>
    public static JSONObject GetRewardShowNewJson()
    {
        // Reads the newer reward window table; GetRewardShowJson reads the older one.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_REWARD_WINDOW_NEW);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得领取奖励提示信息
    /// </summary>
    public static JSONObject GetRewardShowJson()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_REWARD_WINDOW);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得连线登入取得的奖励列表
    /// </summary>
    public static JSONObject GetConnLoginJson()
    {
        // Returns the connection-login reward table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_CONN_LOG);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得活动任务积分资讯
    /// </summary>
    public static JSONObject GetActiveQuestJson()
    {
        // Returns the active quest table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_ACTIVE_QUEST);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得每日抽奖列表
    /// </summary>
    public static JSONObject GetDailyLotteryJson()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_DAILY_LOTTERY);
        // This getter and several below also require the payload itself to be non-null before
        // returning it.
        if (dt != null && dt.m_data != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得Manor茅屋
    /// </summary>
    public static JSONObject GetManorTroopJson()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_MANOR_INFO);
        if (dt != null && dt.m_data != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得王座狀態
    /// </summary>
    public static JSONObject GetThroneInfoJson()
    {
        // Returns the throne detail table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_THRONE_DETAIL_INFO);
        if (dt != null && dt.m_data != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得世界地圖監獄資訊
    /// </summary>
    public static JSONObject GetWorldMapPrisonInfoJson()
    {
        // Returns the world map prison table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PRISON_INFO);
        if (dt != null && dt.m_data != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得称号信息
    /// </summary>
    public static JSONObject GetTitleJson()
    {
        // Returns the title info table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_ALL_TITLE_INFO);
        if (dt != null && dt.m_data != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得称号特效信息
    /// </summary>
    public static JSONObject GetTitleIncJson()
    {
        // Returns the title effect table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_ALL_TITLE_INFO_INC);
        if (dt != null && dt.m_data != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 玩家装备
    /// </summary>
    /// <param name="svr_equip_id">玩家所拥有的装备的ID</param>
    public static JSONObject GetEquipJson(long svr_equip_id)
    {
        // Looks up one owned equipment in GetEquipJsonList by its server id as a string key.
        // Returns null when the list is invalid or lacks that id.
        JSONObject res = null;
        JSONObject jsonList = GetEquipJsonList();
        if (JSONObject.IsValid(jsonList) && jsonList.HasField(svr_equip_id.ToString())) {
            res = jsonList[svr_equip_id.ToString()];
        }
        return res;
    }

    /// <summary>
    /// 所有装备
    /// </summary>
    public static JSONObject GetEquipJsonList()
    {
        // Returns the full owned-equipment table; GetEquipJson reads single entries from it.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_EQUIP);
        if (dt != null && dt.m_data != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 水晶装备
    /// </summary>
    public static JSONObject GetCrystalJson()
    {
        // Returns the crystal table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_CRYSTAL);
        if (dt != null && dt.m_data != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 特殊水晶装备
    /// </summary>
    public static JSONObject GetSpecialCrystalJson()
    {
        // Returns the special crystal table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_SP_CRYSTAL);
        if (dt != null && dt.m_data != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 材料装备
    /// </summary>
    public static JSONObject GetMaterialJson()
    {
        // Returns the material table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_MATERIAL);
        if (dt != null && dt.m_data != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 魂装备
    /// </summary>
    public static JSONObject GetSoulJson()
    {
        // Returns the soul table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_SOUL);
        if (dt != null && dt.m_data != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 零件装备
    /// </summary>
    public static JSONObject GetPartsJson()
    {
        // Returns the parts table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_PARTS);
        if (dt != null && dt.m_data != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 装备槽，目前等于背包格子
    /// </summary>
    public static JSONObject GetEquipGrideJson()
    {
        // Returns the equip slot table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_EQUIP_GRIDE);
        if (dt != null && dt.m_data != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得装备卷轴列表
    /// </summary>
    public static JSONObject GetEquipScrollsJson()
    {
        // Returns the whole scroll table; GetEquipScroll reads single entries from it.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_SCROLLS_NEW);
        if (dt != null && dt.m_data != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得一种装备卷轴
    /// </summary>
    public static JSONObject GetEquipScroll(int id)
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_SCROLLS_NEW);
        // Returns one scroll keyed by its id string, or null when it is absent.
        if (dt != null && dt.m_data != null && dt.m_data.HasField(id.ToString())) {
            return dt.m_data[id.ToString()];
        }
        return null;
    }

    /// <summary>
    /// 取得神秘商店信息
    /// </summary>
    public static JSONObject GetMysteryShopJson()
    {
        // Reads svr_mystery_store by its literal name.
        DataTable dt = DataManager.GetTable("svr_mystery_store");
        if (dt != null && dt.m_data != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// Returns the bounty table, or null when absent.
    /// </summary>
    public static JSONObject GetBountyJson()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_BOUNTY);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }
    #region 檢查可以顯示甚麼功能相關
    /// <summary>
    /// 檢查此玩家可不可以進行下載
    /// </summary>
    public static bool AllowDownloadAsset()
    {
        // Download is allowed only when the highest-level building with the BYTE_TENT function is
        // at level 3 or more; level 2 gives false.
        return BuildingModel.GetMaxLevelByFunction((int)BuildingFunctionDef.BYTE_TENT) >= 3;
    }

    /// <summary>
    /// 允許主介面開啟建築物的Menu
    /// </summary>
    public static bool AllowMainSceneClickMenu()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        // Only a value of exactly 1 enables the menu. A missing field, 0 or any other value
        // disables it.
        return dt != null && dt.m_data.HasField(DataLookupsDef.SHOW_BUILD_FLAG) && dt.m_data[DataLookupsDef.SHOW_BUILD_FLAG].l == 1;
    }

    /// <summary>
    /// 玩家最後一次登入時間
    /// </summary>
    public static long LoginTime()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        // Returns the login time field, 0 when absent.
        if (dt != null && dt.m_data.HasField(DataLookupsDef.LOGIN_TIME)) {
            return dt.m_data[DataLookupsDef.LOGIN_TIME].l;
        }

        return 0;
    }

    /// <summary>
    /// 玩家是否在新手期間被誘導至同盟中退出
    /// </summary>
    public static bool NeedShowNewhandAllianceQuitTip()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        // Same exact-1 test, on the new-player alliance-leave flag.
        return dt != null && dt.m_data.HasField(DataLookupsDef.NEW_PLAYER_AL_LEAVE_FLAG) && dt.m_data[DataLookupsDef.NEW_PLAYER_AL_LEAVE_FLAG].l == 1;
    }

    /// <summary>
    /// Exact-1 test on the dragon unlock flag of the login table.
    /// </summary>
    public static bool NeedShowDragonUnlockTip()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        return dt != null && dt.m_data.HasField(DataLookupsDef.DRAGON_UNLOCK_FLAG) && dt.m_data[DataLookupsDef.DRAGON_UNLOCK_FLAG].l == 1;
    }

    /// <summary>
    /// 打开打分
    /// </summary>
    public static bool OpenRating()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        // Exact-1 test on the rating switch.
        return dt != null && dt.m_data.HasField(DataLookupsDef.RATING_SWITCH) && dt.m_data[DataLookupsDef.RATING_SWITCH].l == 1;
    }

    /// <summary>
    /// 获取打分奖励
    /// </summary>
    public static int GetRatingReward()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        // Gem reward for rating, 0 when the field is missing.
        if (dt != null && dt.m_data.HasField("rating_gem")) {
            return ( int )dt.m_data["rating_gem"].l;
        }

        return 0;
    }

    /// <summary>
    /// 客户端数值改变流水号，基本数值更新后，防止收益进位等，导致2者之间，出现不同步情形
    /// </summary>
    public static long GetClientSeq()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        // Returns client_seq from login data, 0 when the field or table is missing.
        if (dt != null && dt.m_data.HasField("client_seq")) {
            return dt.m_data["client_seq"].l;
        }

        return 0;
    }
    #endregion 檢查可以顯示甚麼功能相關

    /// <summary>
    /// 市場匯出表
    /// </summary>
    public static JSONObject GetTradeInfo()
    {
        // Returns the trade info table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_TRADE_INFO);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得人口資訊
    /// </summary>
    public static JSONObject GetPeopleCollect()
    {
        // Reads the table keyed SVR_RANDOM_REWARD_INFO.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_RANDOM_REWARD_INFO);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得龙试炼列表
    /// </summary>
    public static JSONObject GetDragonTrial()
    {
        // Returns the dragon trial table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_TRIAL);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得地圖偶像細節
    /// </summary>
    public static JSONObject GetMapIdolDetailJson()
    {
        // Returns the idol detail table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_IDOL_DETAIL_INFO);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得地圖偶像
    /// </summary>
    public static JSONObject GetMapIdolJson()
    {
        // Returns the idol table, or null.
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_IDOL_INFO);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得iap加倍嘅钻石数量
    /// </summary>
    public static int GetIapExtraGems()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        if (dt != null) {
            JSONObject data = dt.m_data;
            if (data.HasField(DataLookupsDef.IAP_PROMOTE_NUM)) {
                // Extra gems are the promotion count times the IAP_PROMOTE_GEM_NUM factor: 3
                // promotions at a factor of 50 give 150. A missing table or field gives 0.
                int times = data[DataLookupsDef.IAP_PROMOTE_NUM].n1;
                int factor = GameData.GetBasicFactor((int)GameBasicParamDef.IAP_PROMOTE_GEM_NUM);
                return times * factor;
            } else {
                return 0;
            }
        } else {
            return 0;
        }
    }

    /// <summary>
    /// 取得文章列表
    /// </summary>
    public static JSONObject GetBlogTimeJson()
    {
        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_BLOG_TIME);
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }

    /// <summary>
    /// 取得appflyer打点flag
    /// </summary>
    public static int GetAppflyerFlag()
    {
        // On any platform other than iOS and Android players, including the editor, the result is
        // 0 without reading a table.
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) {
            return 0;
        }

        DataTable dt = DataManager.GetTable(DataLookupsDef.SVR_LOGIN);
        if (dt != null) {
            JSONObject data = dt.m_data;
            // Also requires a valid payload that carries the flag field; otherwise 0.
            if (JSONObject.IsValid(data) && data.HasField(DataLookupsDef.APPFLYER_FLAG)) {
                return data[DataLookupsDef.APPFLYER_FLAG].n1;
            } else {
                return 0;
            }
        } else {
            return 0;
        }
    }

    /// <summary>
    /// 获取宝石矿资讯
    /// </summary>
    public static JSONObject GetGemMine()
    {
        // Reads svr_gem_mine by its literal name, or null.
        DataTable dt = DataManager.GetTable("svr_gem_mine");
        if (dt != null) {
            return dt.m_data;
        }
        return null;
    }
}
