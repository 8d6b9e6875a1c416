/*
 * Drives the quest guide window. action_open reads the guide request from the hashtable and checks
 * the city state, which may swap the requested guide type for a fallback. It then builds a
 * BaseGuideUtil, broadcasts the guide-begin actions and hands the resolved values to RenderView.
 * The other actions only forward their parameters to RenderView. action_open turns the non-forced
 * guiding flag on first, and only action_close turns it off, so the two calls must stay paired.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TormerexData = DocmData;

public class QuestGuideCtl : WindowBaseCtl
{
    bool m_extend_base_type = false;
    int m_level_up_type = 0;
    /// <summary>
    /// -1 means no valid type. A fallback chosen in action_open may overwrite the requested type.
    /// </summary>
    int m_quest_guide_type = -1;
    /// <summary>
    /// Handed to CityModel.SwitchBase when the built guide turns out invalid.
    /// </summary>
    int m_cur_base_id = 0;

    /// <summary>
    /// -1 when the request carries no "id".
    /// </summary>
    int m_target_id = -1;
    int m_target_num = 0;
    int m_target_level = 0;
    /// <summary>
    /// 打开中
    /// </summary>
    /// <returns></returns>
    public override IEnumerator action_open(Hashtable hash_param)
    {
        // Set before any check, so the flag is already on at every early exit below. Only
        // action_close clears it.
        GuideModel.SetNotForceGuideing(true);
        yield return StartCoroutine(base.action_open(hash_param));
        // If another guide is already running, this window asks for its own close straight after
        // opening.
        if (GuideModel.IsGuideing())
        {
            MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_close"));
            yield break;
        }
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

		// Values are unboxed with explicit casts, so a value of another type under any of these
		// keys throws InvalidCastException.
		m_quest_guide_type = hash_param.ContainsKey("quest_guide_type") ? (int)hash_param["quest_guide_type"] : -1;
		// Unlike the other exits, this one only logs and returns, without broadcasting a close
		// action.
		if (m_quest_guide_type == -1)
        {
            Debug.LogError("quest guide type is invalid");
            yield break;
        }

        m_target_id = hash_param.ContainsKey ("id") ? (int)hash_param ["id"] : -1;
        m_level_up_type = hash_param.ContainsKey ("level_up_type") ? (int)hash_param ["level_up_type"] : 0;
        m_target_num = hash_param.ContainsKey("target_num") ? (int)hash_param["target_num"] : 0;
        m_target_level = hash_param.ContainsKey("target_level") ? (int)hash_param["target_level"] : 0;
        int template_guide_id = hash_param.ContainsKey("template_guide_id") ? (int)hash_param["template_guide_id"] : -1;
        List<string> label_list = hash_param.ContainsKey("label_list") ? (List<string>)hash_param["label_list"] : null;
        bool force = hash_param.ContainsKey("force") && (bool)hash_param["force"];
        int sp_guide_id = hash_param.ContainsKey("sp_guide_id") ? (int)hash_param["sp_guide_id"] : -1;

        string icon_name = hash_param.ContainsKey("icon_name") ? (string)hash_param["icon_name"] : string.Empty;

        // The camera's local position is the reference point for the obstacle and free-position
        // searches, and it is also passed to BaseGuideUtil. It falls back to zero when no
        // "scene_camera" object exists.
        GameObject obj = GameObject.Find("scene_camera");
        var pos = (null != obj) ? obj.transform.localPosition : Vector3.zero;

        // Records that a fallback type replaced the requested one. The per-request extras are then
        // dropped further down.
        bool is_change = false;
        if (m_quest_guide_type == TormerexEventType.GUIDE_TYPE_TASK100_BUILD)
        {
            // If the target building is already found upgrading (position not -1), the guide
            // points at clicking that building instead of building a new one.
            int building_pos = BuildingModel.GetUpgradingBuildingPos(m_target_id);
            if (building_pos != -1)
            {
                m_quest_guide_type = TormerexEventType.GUIDE_TYPE_TASK150_UPGRADE_CLICK_BUILD;
                is_change = true;
            }
        }
        else if (m_quest_guide_type == TormerexEventType.GUIDE_TYPE_TASK101_BUILD_UPGRADE)
        {
            // When no location is found for the target id and level, the upgrade guide falls back
            // to a build guide for the same id.
            int middle_pos = BuildingModel.GetMiddleLevelCommonStatusLocation(m_target_id, m_target_level);
            if (middle_pos == -1)
            {
                m_quest_guide_type = TormerexEventType.GUIDE_TYPE_TASK100_BUILD;
                is_change = true;
            }
        }
        else if (m_quest_guide_type == TormerexEventType.GUIDE_TYPE_TASK103_BUILD_LEVEL01)
        {
            // When GetMaxLevelLocation(2) finds nothing, the guide turns into building that type's
            // building. This only happens if its age list holds the player's current age;
            // otherwise error 10007 is shown and the window closes.
            if (BuildingModel.GetMaxLevelLocation(2) == -1)
            {
                var ba = BuildingModel.GetBuildingAttrByType(2);
                var cur_age = PlayerModel.Age();
                if (!ba.m_age_list.Contains(cur_age))
                {
                    SetErrorWindow(TormerexData.GetErrorDesc(10007));
                    MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_close"));
                    yield break;
                }
                m_quest_guide_type = TormerexEventType.GUIDE_TYPE_TASK100_BUILD;
                m_target_id = BuildingModel.GetBuildingAttrByType(2).m_id;
                is_change = true;
            }
        }
        else if (m_quest_guide_type == TormerexEventType.GUIDE_TYPE_TASK102_CLEAN)
        {
            // When no obstacle is found near the camera, the guide switches to the click-other
            // upgrade type.
            int place_pos = BuildingModel.GetNearestObstaclePos(pos);
            if (place_pos == -1)
            {
                m_quest_guide_type = TormerexEventType.GUIDE_TYPE_TASK151_UPGRADE_CLICK_OTHER;
                is_change = true;
            }
        }

        // This runs after the fallbacks, so it also covers types turned into TASK100 above. If
        // there is no valid position for the building's size, error 20054 is shown and the window
        // closes.
        if (m_quest_guide_type == TormerexEventType.GUIDE_TYPE_TASK100_BUILD)
        {
            var ba = BuildingModel.GetBuildingAttribute(m_target_id);
            if (CityModel.GetValidPosByCameraPos(ba.m_size) == -1)
            {
                SetErrorWindow(TormerexData.GetErrorDesc(20054));
                MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_close"));
                yield break;
            }
        }

        // Example: a TASK101 request with template_guide_id 5 that falls back to TASK100 reaches
        // BaseGuideUtil with -1, not the id meant for TASK101.
        if (is_change)
        {
            template_guide_id = -1;
            label_list = null;
            force = false;
            sp_guide_id = -1;
            icon_name = string.Empty;
        }

        m_extend_base_type = false;// 固定基地类型,不扩张基地
        BaseGuideUtil base_guide_util = new BaseGuideUtil(m_quest_guide_type, m_target_id, m_extend_base_type,
            m_level_up_type, pos, m_target_num, m_target_level, template_guide_id, label_list, force, icon_name);

        // An invalid guide switches the base to m_cur_base_id, logs, and closes the window.
        if (base_guide_util.IsInvalidGuide())
        {
            CityModel.SwitchBase(m_cur_base_id);
            Debug.LogError("the invalid guide");
            MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_close"));
            yield break;
        }

        ResetWindow();

        // The finish request is sent asynchronously. Rendering goes on without waiting for a
        // reply.
        if (sp_guide_id != -1)
        {
            MdNetParam param = SpecialGuideModel.RequestFinishSpGuide(sp_guide_id);
            NetProtocol.AsyncRequest(param);
        }

        // The incoming parameters are replaced, so the view sees the resolved type and target id
        // rather than the requested ones.
        ClearParam(hash_param);
        AddParam(hash_param, "guide_util", base_guide_util);
        AddParam(hash_param, "id", m_target_id);
        AddParam (hash_param, "quest_type", m_quest_guide_type);
        AddParam(hash_param, "sp_guide_id", sp_guide_id);
        RenderView(hash_param);
    }

    /// <summary>
    /// 关闭中
    /// </summary>
    /// <returns></returns>
    public override IEnumerator action_close(Hashtable hash_param)
    {
        // The view is rendered before the guiding flag set in action_open is cleared.
        RenderView(hash_param);
        GuideModel.SetNotForceGuideing(false);
        yield break;
    }

    /// <summary>
    /// 点击第一个界面上的Mask Layer
    /// </summary>
    public IEnumerator action_ui_mask_layer_hide(Hashtable hash_param)
    {
        // Like the handlers below, this forwards the parameters to RenderView unchanged.
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 点击第一个界面上的Mask Layer (存在按住拖动情况)
    /// </summary>
    public IEnumerator action_drag_ui_mask_layer_hide(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 模拟点击按钮
    /// </summary>
    public IEnumerator action_fake_click_button(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 新手引导文字面板的按键
    /// </summary>
    public IEnumerator action_new_hand_caption_next_button(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// OK button of the caption panel; it forwards to RenderView like the next button does.
    /// </summary>
    public IEnumerator action_new_hand_caption_ok_button(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 打开相关界面，如下
    /// Free Map相关
    /// Main 发出引导
    /// QuestGuide 显示界面
    /// </summary>
    private void ResetWindow()
    {
        // 这个需要在QuestGuide开启之前，因为可能要显示Loading
        MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_guide_begin"));
        MsgManager.Broadcast(MsgHelper.Action("system", "guide_begin"));

        // Only the four original task types reach Main. A request that fell back to TASK150 or
        // TASK151 skips this broadcast.
        if (m_quest_guide_type == TormerexEventType.GUIDE_TYPE_TASK100_BUILD ||
            m_quest_guide_type == TormerexEventType.GUIDE_TYPE_TASK101_BUILD_UPGRADE ||
            m_quest_guide_type == TormerexEventType.GUIDE_TYPE_TASK102_CLEAN ||
            m_quest_guide_type == TormerexEventType.GUIDE_TYPE_TASK103_BUILD_LEVEL01)
        {
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_task_build_btn"));
        }

        // Broadcasts an open for QuestGuide, with an empty hashtable, only while the window is not
        // yet active.
        if (!WindowManager.GetAtive("QuestGuide"))
            MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_open"), new Hashtable());
    }

    /// <summary>
    /// status defaults to 0. Both values are passed in a fresh hashtable to the Error window's open
    /// action.
    /// </summary>
    private void SetErrorWindow(string content, int status = 0)
    {
        Hashtable hash_param = new Hashtable();
        hash_param.Add("status", status);
        hash_param.Add("content", content);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_param);
    }

}
