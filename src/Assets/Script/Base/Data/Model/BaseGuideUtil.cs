/*
 * Builds and hands out the ordered steps of one tutorial guide. The constructor at once reads the
 * guide's step array from the quest guide config and turns each JSON entry into a BaseGuideStep.
 * The config entry is keyed by the guide type or, when one is given, by a template id. Click
 * targets for action types 1 to 4 are resolved against the player's current city: building
 * locations, free build spots near the camera, and research or list indices. If any such lookup
 * returns -1, the guide is flagged invalid and parsing stops. Callers then pull steps one at a
 * time with NextStep until IsFinish, checking IsInvalidGuide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Each instance is single-use: the step list is built once in the constructor and consumed through
/// m_cur_index, and the only reset is NextStep clearing everything for an invalid guide.
/// </summary>
class BaseGuideUtil {
    /// <summary>
    /// Guide type. It is the config key unless a template id is set, and it always selects the
    /// branch in both target-resolving switches and in IsNeedCloseAllWindow.
    /// </summary>
    private int m_quest_gguide_type = -1;
    /// <summary>
    /// Id the guide is about; its meaning depends on the guide type. It is read as a building id
    /// (100, 101, 150), a research id (103, 152) or a troop id (107), or embedded as is in list
    /// item names.
    /// </summary>
    private int m_id = -1;
    /// <summary>
    /// Index of the next step NextStep returns. It starts at 0 and only grows, so IsFinish turns
    /// true once it reaches the step count.
    /// </summary>
    private int m_cur_index;

    /// <summary>
    /// Steps in config order. GetQuestGuide creates it before anything else, so it is never null
    /// after construction; for an invalid config entry it stays empty and IsFinish is true at once.
    /// </summary>
    private List<BaseGuideStep> m_step_list;

    /// <summary>
    /// When true, every step's base id is forced to 2 instead of the config's baseid.
    /// </summary>
    private bool m_extend_base_type;
    /// <summary>
    /// Set when a target lookup returns -1. It stops step parsing, and it makes NextStep discard
    /// all remaining steps.
    /// </summary>
    private bool m_invalid_guide;

    /// <summary>
    /// Only read for guide type 101. The value 0 targets the highest-level building of the function
    /// type, 1 the lowest, and 2 the building at m_target_level.
    /// </summary>
    private int m_level_up_type;

    public int m_target_num;
    public int m_target_level;

    /// <summary>
    /// Caption texts that replace config labels. UpdateCaptionLabel consumes them in order, and
    /// only when a template id is set.
    /// </summary>
    private List<string> m_label_list;

    /// <summary>
    /// A value of -1 means no template: the config is keyed by guide type and forcecheck comes from
    /// the config. Any other value selects that template's step array and forces every step's
    /// forcecheck to m_force.
    /// </summary>
    private int m_guide_template_id;

    /// <summary>
    /// Next unread position in m_label_list. It is shared across all steps, so captions are handed
    /// out in step order.
    /// </summary>
    private int m_label_list_idx;

    private bool m_force;

    /// <summary>
    /// When non-empty, this replaces the people icon of every step.
    /// </summary>
    private string m_icon_name;

    private int m_step_idx;

    /// <summary>
    /// All fields are set before GetQuestGuide runs, because step parsing reads the type, id,
    /// level-up type, target level, template id, label list, force flag and icon name. camera_pos
    /// is only used during this build, to pick build spots and the nearest obstacle.
    /// </summary>
    public BaseGuideUtil(int quest_guide_type, int id, bool extend_base_type, int level_up_type,
        Vector3 camera_pos, int target_num = 0, int target_level = 0, int guide_template_id = -1, List<string> label_list = null, bool force = false, string icon_name = null) {
        m_id = id;
        m_quest_gguide_type = quest_guide_type;
        m_extend_base_type = extend_base_type;
        m_level_up_type = level_up_type;
        m_cur_index = 0;
        m_target_num = target_num;
        m_target_level = target_level;
        m_guide_template_id = guide_template_id;
        m_label_list = label_list;
        m_label_list_idx = 0;
        m_force = force;
        m_icon_name = icon_name;
        GetQuestGuide(camera_pos);
    }

    /// <summary>
    /// Returns true once every step has been handed out. For an empty list, from a missing config
    /// entry or a cleared invalid guide, it is true straight away.
    /// </summary>
    public bool IsFinish() {
        return m_cur_index >= m_step_list.Count;
    }

    public bool IsInvalidGuide() {
        return m_invalid_guide;
    }

    /// <summary>
    /// Guide types 152, 154 and 300 keep open windows; every other type, unknown ones included,
    /// asks for all windows to be closed.
    /// </summary>
    public bool IsNeedCloseAllWindow() {
        if (m_quest_gguide_type == 152 ||
            m_quest_gguide_type == 154 ||
            m_quest_gguide_type == 300) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Never returns null: once the guide is finished, a freshly constructed default step comes
    /// back.
    /// </summary>
    public BaseGuideStep NextStep() {
        BaseGuideStep step = new BaseGuideStep();
        // An invalid guide empties the list and resets the index. The returned step carries action
        // type -1, and IsFinish is true from then on.
        if (m_invalid_guide) {
            m_cur_index = 0;
            m_step_list.Clear();
            step.m_action_type = -1;
        }
        else {
            if (m_cur_index < m_step_list.Count) {
                step = m_step_list[m_cur_index];
                m_cur_index++;
            }
        }
        return step;
    }

    /// <summary>
    /// Falls back to "label" plus the id when no guide text is found; for example, id 12 gives
    /// "label12". Outside release builds the user id is appended.
    /// </summary>
    string GetGuideLabel(int id) {

        string label = "label" + id;
        string template = string.Empty;
        if (DocmData.TryguideById(id, ref template)) {
            label = template;
        }

        if (!Const.IS_RELEASE) {
            label += " , uid= " + UserData.GetUserId();
        }

        return label;
    }

    /// <summary>
    /// Rebuilds m_step_list from the config, one BaseGuideStep per array entry. Each step has its
    /// click target resolved, its optional fields defaulted and its caption, forcecheck and icon
    /// overridden by the constructor's template arguments.
    /// </summary>
    void GetQuestGuide(Vector3 camera_pos) {
        m_step_list = new List<BaseGuideStep>();

        JSONObject json_all = OpData.GetQuestGuideConfig();
        JSONObject json = json_all[m_quest_gguide_type.ToString()];
        // A template id overrides the guide type as the config key. For example, guide type 101
        // with template 7 reads entry "7" instead of "101".
        if (m_guide_template_id != -1) {
            json = json_all[m_guide_template_id.ToString()];
        }

        if (JSONObject.IsValid(json)) {
            int building_my_id = -1;
            m_step_idx = 0;
            for (int i = 0; i < json.list_count; ++i) {
                // Parsing stops once a lookup has flagged the guide invalid. The failing step
                // itself has already been added, and NextStep discards the list later.
                if (m_invalid_guide) {
                    break;
                }
                JSONObject guide_step = json[i];
                BaseGuideStep step = new BaseGuideStep();
                step.m_action_type = (int)guide_step["actiontype"].l;

                step.m_scene_type = (int)guide_step["scenetype"].l;

                if (m_extend_base_type) {
                    step.m_base_id = 2;
                }
                else {
                    step.m_base_id = (int)guide_step["baseid"].l;
                }

                step.m_click_button_type = (int)guide_step["click_button_type"].l;
                // Action types 0, 6, 7 and 8 click a fixed object named in the config. Types 1 and
                // 3 resolve a building id from clickobj, and 2 and 4 derive the target from the
                // guide type. Any other action type leaves m_target_click_obj untouched.
                switch (step.m_action_type) {
                    case 0:
                    case 6:
                    case 7:
                    case 8:
                        step.m_target_click_obj = guide_step["clickobj"].str;
                        break;
                    case 1:
                    case 3: {
                            step.m_target_click_obj = guide_step["clickobj"].str;
                            // Here clickobj holds a building id; TryParse yields 0 if it is not
                            // numeric. The id's function type is mapped to the location of the
                            // highest-level building of that type; for example, location 17 gives
                            // "[17]place".
                            int.TryParse(step.m_target_click_obj, out building_my_id);
                            var attr = BuildingModel.GetBuildingAttribute(building_my_id);
                            var building_my_pos = BuildingModel.GetMaxLevelCommonStatusLocation(attr.m_function_type);
                            if (building_my_pos != -1) {
                                step.m_target_click_obj = "[" + building_my_pos.ToString() + "]place";
                            }
                            else {
                                Debug.LogError("invalid guide here");
                                m_invalid_guide = true;
                            }
                        }
                        break;
                    case 2: {
                            // Action type 2 depends on the step's click button type as well as the
                            // guide type.
                            GetClickObjByGuideType(ref step.m_target_click_obj, step.m_click_button_type, camera_pos);
                        }
                        break;
                    case 4: {
                            // Action type 4 depends on the guide type alone.
                            GetTargetbjByGuideType(ref step.m_target_click_obj, camera_pos);
                        }
                        break;
                }

                // These keys are read without a HasField check, so every step entry is expected to
                // carry them. The fields after them are optional and get defaults.
                step.m_sub_target_click_obj = guide_step["subclickobj"].str;
                step.m_force_check = guide_step["forcecheck"].b;
                step.m_camera = guide_step["camera"].str;
                step.m_scroll_camera_name = guide_step["scrollcamera"].str;
                step.m_scroll_camera_pos = (float)guide_step["scrollcamerapos"].n;
                step.m_black_layer = guide_step["blacklayer"].b;
                var labelid = (int)guide_step["labelid"].l;
                step.m_label = GetGuideLabel(labelid);
                step.m_people_icon_name = guide_step["people"].str;
                step.m_caption_status = (int)guide_step["captionstatus"].l;
                step.m_param = guide_step["param"].str;
                if (guide_step.HasField("msg_recev_obj")) {
                    step.m_msg_recev_obj = guide_step["msg_recev_obj"].str;
                }
                else {
                    step.m_msg_recev_obj = string.Empty;
                }

                // Arrow direction defaults to 1, and the iPad direction defaults to whatever the
                // phone direction ended up as.
                if (guide_step.HasField("arrow_direction")) {
                    step.m_arrow_direction = (int)guide_step["arrow_direction"].l;
                }
                else {
                    step.m_arrow_direction = 1;
                }

                if (guide_step.HasField("ipad_arrow_direction")) {
                    step.m_ipad_arrow_direction = (int)guide_step["ipad_arrow_direction"].l;
                }
                else {
                    step.m_ipad_arrow_direction = step.m_arrow_direction;
                }

                // Arrows are shown unless the config explicitly sets show_arrow.
                step.m_show_arrow = true;
                if (guide_step.HasField("show_arrow")) {
                    step.m_show_arrow = (bool)guide_step["show_arrow"].b;
                }

                if (guide_step.HasField("target_border")) {
                    step.m_target_border = (int)guide_step["target_border"].l;
                }
                else {
                    step.m_target_border = 0;
                }

                if (guide_step.HasField("delay_time")) {
                    step.m_delay_time = (float)guide_step["delay_time"].n;
                }
                else {
                    step.m_delay_time = 0;
                }

                // Only caption statuses 1 and 2 take a text from m_label_list. A template's label
                // list therefore lines up with those steps only, not with every step.
                if (step.m_caption_status == 1 || step.m_caption_status == 2) {
                    step.m_label = UpdateCaptionLabel(step.m_label);
                }

                // Template guides ignore the config's forcecheck and use the constructor's force
                // flag on every step.
                step.m_force_check = m_guide_template_id == -1 ? step.m_force_check : m_force;

                if (!string.IsNullOrEmpty(m_icon_name)) {
                    step.m_people_icon_name = m_icon_name;
                }

                m_step_list.Add(step);

                m_step_idx += 1;
            }
        }
        else {
            // A missing or invalid config entry leaves the step list empty rather than throwing.
            Debug.LogError("invalid jason, guide_type =[" + m_quest_gguide_type + "]");
        }
    }

    /// <summary>
    /// Resolves the action type 2 target from the guide type and click button type. A lookup
    /// returning -1 sets m_invalid_guide, yet the target string is still written, giving
    /// "[-1]place". Unhandled type and button combinations leave both the target and the flag
    /// unchanged. Parsing stops at the first invalid step, so overwriting the flag here never
    /// clears an earlier failure.
    /// </summary>
    void GetClickObjByGuideType(ref string target_click_obj, int click_btn_type, Vector3 camera_pos) {
        int target_pos = -1;
        int target_idx = -1;
        switch (m_quest_gguide_type) {
            case 101: {
                    // The level-up type chooses which building of the function type to point at: 0
                    // the highest level, 1 the lowest, 2 the one at m_target_level.
                    if (m_level_up_type == 0) {
                        var attr = BuildingModel.GetBuildingAttribute(m_id);

                        target_pos = BuildingModel.GetMaxLevelCommonStatusLocation(attr.m_function_type);
                        m_invalid_guide = target_pos == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_pos.ToString() + "]place";
                    }
                    //防止玩家乱动或者其他,值等级低的升级，他就引导低
                    //value_1 == def_lowest_building开始升级 
                    else if (m_level_up_type == 1) {
                        var attr = BuildingModel.GetBuildingAttribute(m_id);
                        target_pos = BuildingModel.GetMinLevelCommonStatusLocation(attr.m_function_type);
                        m_invalid_guide = target_pos == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_pos.ToString() + "]place";
                    }
                    //开始升级到value_2级建筑
                    else if (m_level_up_type == 2) {
                        // Looks up a building of id m_id at exactly m_target_level, instead of
                        // going through its function type.
                        target_pos = BuildingModel.GetMiddleLevelCommonStatusLocation(m_id, m_target_level);
                        m_invalid_guide = target_pos == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_pos.ToString() + "]place";
                    }
                }
                break;
            case 100: {
                    //跳转到“建造”界面中需要玩家建造array[0]的建造列表位置
                    if (click_btn_type == 2) {
                        var attr = BuildingModel.GetBuildingAttribute(m_id);
                        target_pos = CityModel.GetValidPosByCameraPos(attr.m_size, camera_pos.x, camera_pos.y);
                        m_invalid_guide = target_pos == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                            var content = new Hashtable();
                            content.Add("content", DocmData.GetErrorDesc(10075));
                            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), content);
                        }
                        target_click_obj = target_pos.ToString();
                    }
                    //建造完毕需要玩家回到建筑列表点击对应建筑的
                    else if (click_btn_type == 1) {
                        //建筑列表中的指定项目
                        target_click_obj = "[" + m_id + "]building_list_item";
                    }
                }
                break;
            case 150: {
                    //跳转到“发展”界面中TAB==0需要的建筑升级列表组建位置
                    var attr = BuildingModel.GetBuildingAttribute(m_id);
                    // Targets the location of the building with this id that is currently
                    // upgrading. The attribute fetched just above plays no part in the result.
                    target_pos = BuildingModel.GetUpgradingBuildingPos(m_id);
                    m_invalid_guide = target_pos == -1 ? true : false;
                    if (m_invalid_guide) {
                        Debug.LogError("invalid guide here");
                    }

                    target_click_obj = "[" + target_pos.ToString() + "]place";
                }
                break;
            case 102: {
                    if (click_btn_type == 2) {
                        // Picks the obstacle nearest the camera. A failure here sets the flag
                        // without logging.
                        target_pos = BuildingModel.GetNearestObstaclePos(camera_pos);
                        m_invalid_guide = target_pos == -1 ? true : false;
                        target_click_obj = Util.AddParam(target_pos) + "place";
                    }
                }
                break;
            case 103: {
                    //跳转到没点研究所UI界面
                    if (click_btn_type == 2) {

                        target_pos = BuildingModel.GetMaxLevelLocation(2);
                        m_invalid_guide = target_pos == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_pos.ToString() + "]place";
                    }
                    //研发列表引导点击对应的研发项目
                    else if (click_btn_type == 0) {

                        target_click_obj = "[" + ResearchModel.GetResearchCategory(m_id) + "]research_list_item";
                    }
                    //在research_view中直接点击对应的研发项目
                    else if (click_btn_type == 1) {
                        target_idx = ResearchModel.GetIndexInResearchBriefListByID(m_id);
                        m_invalid_guide = target_idx == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }

                        target_click_obj = "[" + target_idx.ToString() + "]tech_item";
                    }
                }
                break;
            case 107: {
                    //训练场的UI界面
                    if (click_btn_type == 2) {
                        // The building to open is the highest-level one of the function type given
                        // by the troop's brief.
                        target_pos = BuildingModel.GetMaxLevelCommonStatusLocation(TrainModel.GetTroopBrief(m_id).m_function_type);
                        m_invalid_guide = target_pos == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_pos.ToString() + "]place";
                    }
                    //list列表中的item项目
                    else if (click_btn_type == 1) {
                        // List items are named by the raw id passed through Util.AddParam, with no
                        // lookup, so they can never mark the guide invalid.
                        target_click_obj = Util.AddParam(m_id) + "train_list_item";
                    }
                }
                break;
            case 109: {
                    if (click_btn_type == 2) {
                        target_pos = BuildingModel.GetMaxLevelCommonStatusLocation(1);
                        m_invalid_guide = target_pos == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_pos.ToString() + "]place";
                    }
                    else if (click_btn_type == 1) {

                        target_click_obj = Util.AddParam(m_id) + "heal_list_item";
                    }
                }
                break;
            case 110: {
                    if (click_btn_type == 2) {
                        target_pos = BuildingModel.GetMaxLevelCommonStatusLocation(1);
                        m_invalid_guide = target_pos == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_pos.ToString() + "]place";
                    }
                }
                break;
            case 141: {
                    //跳转到英雄殿UI界面
                    if (click_btn_type == 2) {
                        target_pos = BuildingModel.GetMaxLevelCommonStatusLocation(3);
                        m_invalid_guide = target_pos == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_pos.ToString() + "]place";
                    }
                }
                break;
            case 137:
            case 138:
            case 139:
            case 147:
            case 148: {
                    if (click_btn_type == 2) {
                        target_pos = BuildingModel.GetMaxLevelCommonStatusLocation(8);
                        m_invalid_guide = target_pos == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_pos.ToString() + "]place";
                    }
                }
                break;
            case 140: {
                    if (click_btn_type == 2) {
                        target_pos = BuildingModel.GetMaxLevelCommonStatusLocation(3);
                        m_invalid_guide = target_pos == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_pos.ToString() + "]place";
                    }
                    else if (click_btn_type == 1) {
                        // Hero list items are addressed by id in brackets, with no validity check.
                        target_click_obj = "[" + m_id.ToString() + "]hero_item";
                    }
                }
                break;
            case 142: {
                    if (click_btn_type == 2) {
                        target_pos = BuildingModel.GetMaxLevelCommonStatusLocation(3);
                        m_invalid_guide = target_pos == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_pos.ToString() + "]place";
                    }
                }
                break;
            case 108: {
                    if (click_btn_type == 2) {
                        target_pos = BuildingModel.GetMaxLevelCommonStatusLocation(14);
                        m_invalid_guide = target_pos == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_pos.ToString() + "]place";
                    }
                }
                break;
            case 116: {
                    if (click_btn_type == 1) {
                        target_click_obj = Util.AddParam(m_id) + "normal_item";
                    }
                }
                break;
            case 136: {
                    //跳转到装备库UI界面
                    if (click_btn_type == 0) {
                        target_click_obj = Util.AddParam(m_id) + "equipment_item";
                    }
                }
                break;
            case 152: {
                    //UI上直接跳转到固定的科技，value_id科技满足才引导
                    if (click_btn_type == 1) {
                        // The technology's index in the research brief list is the list item
                        // index, so a technology missing from that list flags the guide invalid.
                        target_idx = ResearchModel.GetIndexInResearchBriefListByID(m_id);
                        m_invalid_guide = target_idx == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_idx.ToString() + "]tech_item";
                    }
                }
                break;
            case 119: {
                    if (click_btn_type == 2) {
                        target_pos = BuildingModel.GetMaxLevelCommonStatusLocation(0);
                        m_invalid_guide = target_pos == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_pos.ToString() + "]place";
                    }
                }
                break;
            case 154: {
                    //UI上直接跳转到固定的科技，value_id科技满足才引导
                    if (click_btn_type == 1) {
                        // The index is fixed at 0, so this branch never flags the guide invalid.
                        target_idx = 0;
                        m_invalid_guide = target_idx == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = Util.AddParam(target_idx) + "tech_item";
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Resolves the action type 4 target from the guide type alone, ignoring the click button type,
    /// with the same place lookups as GetClickObjByGuideType. Types 100, 107, 108, 109, 110 and 140
    /// to 142 also open an error window on failure. The 10018 message is filled with the building
    /// name, or with the building type id as text when no document entry exists.
    /// </summary>
    void GetTargetbjByGuideType(ref string target_click_obj, Vector3 camera_pos) {
        int target_obj_id = -1;
        switch (m_quest_gguide_type) {
            case 101: {
                    // Same three level-up choices as the action type 2 path for guide type 101.
                    if (m_level_up_type == 0) {
                        var attr = BuildingModel.GetBuildingAttribute(m_id);
                        target_obj_id = BuildingModel.GetMaxLevelCommonStatusLocation(attr.m_function_type);
                        m_invalid_guide = target_obj_id == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_obj_id.ToString() + "]place";
                    }
                    else if (m_level_up_type == 1) {
                        var attr = BuildingModel.GetBuildingAttribute(m_id);
                        target_obj_id = BuildingModel.GetMinLevelCommonStatusLocation(attr.m_function_type);
                        m_invalid_guide = target_obj_id == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_obj_id.ToString() + "]place";
                    }
                    else if (m_level_up_type == 2) {
                        target_obj_id = BuildingModel.GetMiddleLevelCommonStatusLocation(m_id, m_target_level);
                        m_invalid_guide = target_obj_id == -1 ? true : false;
                        if (m_invalid_guide) {
                            Debug.LogError("invalid guide here");
                        }
                        target_click_obj = "[" + target_obj_id.ToString() + "]place";
                    }
                }
                break;
            case 100: {
                    //跳转到“建造”界面中需要玩家建造array[0]的建造列表位置
                    var attr = BuildingModel.GetBuildingAttribute(m_id);
                    // Unlike the action type 2 path, guide type 100 here always uses the camera
                    // build-spot lookup and yields a bare position number.
                    target_obj_id = CityModel.GetValidPosByCameraPos(attr.m_size, camera_pos.x, camera_pos.y);
                    m_invalid_guide = target_obj_id == -1 ? true : false;
                    if (m_invalid_guide) {
                        Debug.LogError("invalid guide here");

                        var content = new Hashtable();
                        content.Add("content", DocmData.GetErrorDesc(10075));
                        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), content);
                    }
                    target_click_obj = target_obj_id.ToString();
                }
                break;
            case 150: {
                    //跳转到“发展”界面中TAB==0需要的建筑升级列表组建位置
                    var attr = BuildingModel.GetBuildingAttribute(m_id);
                    target_obj_id = BuildingModel.GetUpgradingBuildingPos(m_id);
                    m_invalid_guide = target_obj_id == -1 ? true : false;
                    if (m_invalid_guide) {
                        Debug.LogError("invalid guide here");
                    }

                    target_click_obj = "[" + target_obj_id.ToString() + "]place";
                }
                break;
            case 102: {
                    target_obj_id = BuildingModel.GetNearestObstaclePos(camera_pos);
                    m_invalid_guide = target_obj_id == -1 ? true : false;
                    if (m_invalid_guide) {
                        Debug.LogError("invalid guide here");
                    }
                    target_click_obj = Util.AddParam(target_obj_id) + "place";
                }
                break;
            case 103: {
                    target_obj_id = BuildingModel.GetMaxLevelCommonStatusLocation(2);
                    m_invalid_guide = target_obj_id == -1 ? true : false;
                    if (m_invalid_guide) {
                        Debug.LogError("invalid guide here");
                    }
                    target_click_obj = "[" + target_obj_id.ToString() + "]place";
                }
                break;
            case 107: {
                    var attr = TrainModel.GetTroopBrief(m_id);
                    target_obj_id = BuildingModel.GetMaxLevelCommonStatusLocation(attr.m_function_type);
                    m_invalid_guide = target_obj_id == -1 ? true : false;
                    if (m_invalid_guide) {
                        Debug.LogError("invalid guide here");

                        var content = new Hashtable();
                        // The building type for the troop's function type is looked up only to
                        // name it in the error message.
                        var building_type_id = BuildingModel.GetBuildingAttrByType(TrainModel.GetTroopBrief(m_id).m_function_type).m_id;
                        DocmBaseData.Building doc_building = new DocmBaseData.Building();
                        if (!DocmData.TryBuildingById(building_type_id, ref doc_building)) {
                            doc_building.name = building_type_id.ToString();
                        }
                        string building_name = doc_building.name;
                        content.Add("content", DocmData.GetEscLabel(DocmData.GetErrorDesc(10018), building_name));
                        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), content);
                    }
                    target_click_obj = "[" + target_obj_id.ToString() + "]place";
                }
                break;
            case 109: {
                    target_obj_id = BuildingModel.GetMaxLevelCommonStatusLocation(1);
                    m_invalid_guide = target_obj_id == -1 ? true : false;
                    if (m_invalid_guide) {
                        Debug.LogError("invalid guide here");
                        var content = new Hashtable();
                        var building_type_id = BuildingModel.GetBuildingAttrByType(1).m_id;
                        DocmBaseData.Building doc_building = new DocmBaseData.Building();
                        if (!DocmData.TryBuildingById(building_type_id, ref doc_building)) {
                            doc_building.name = building_type_id.ToString();
                        }
                        string building_name = doc_building.name;
                        content.Add("content", DocmData.GetEscLabel(DocmData.GetErrorDesc(10018), building_name));
                        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), content);
                    }
                    target_click_obj = "[" + target_obj_id.ToString() + "]place";
                }
                break;
            case 110: {
                    target_obj_id = BuildingModel.GetMaxLevelCommonStatusLocation(1);
                    m_invalid_guide = target_obj_id == -1 ? true : false;
                    if (m_invalid_guide) {
                        Debug.LogError("invalid guide here");
                        var content = new Hashtable();
                        var building_type_id = BuildingModel.GetBuildingAttrByType(1).m_id;
                        DocmBaseData.Building doc_building = new DocmBaseData.Building();
                        if (!DocmData.TryBuildingById(building_type_id, ref doc_building)) {
                            doc_building.name = building_type_id.ToString();
                        }
                        string building_name = doc_building.name;
                        content.Add("content", DocmData.GetEscLabel(DocmData.GetErrorDesc(10018), building_name));
                        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), content);
                    }
                    target_click_obj = "[" + target_obj_id.ToString() + "]place";
                }
                break;
            case 108: {
                    target_obj_id = BuildingModel.GetMaxLevelCommonStatusLocation(14);
                    m_invalid_guide = target_obj_id == -1 ? true : false;
                    if (m_invalid_guide) {
                        Debug.LogError("invalid guide here");
                        var content = new Hashtable();
                        var building_type_id = BuildingModel.GetBuildingAttrByType(14).m_id;
                        DocmBaseData.Building doc_building = new DocmBaseData.Building();
                        if (!DocmData.TryBuildingById(building_type_id, ref doc_building)) {
                            doc_building.name = building_type_id.ToString();
                        }
                        string building_name = doc_building.name;
                        content.Add("content", DocmData.GetEscLabel(DocmData.GetErrorDesc(10018), building_name));
                        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), content);
                    }
                    target_click_obj = "[" + target_obj_id.ToString() + "]place";
                }
                break;
            // Types 140, 141 and 142 share one lookup here, while the action type 2 path handles
            // them one by one.
            case 140:
            case 141:
            case 142: {
                    target_obj_id = BuildingModel.GetMaxLevelCommonStatusLocation(3);
                    m_invalid_guide = target_obj_id == -1 ? true : false;
                    if (m_invalid_guide) {
                        Debug.LogError("invalid guide here");
                        var content = new Hashtable();
                        var building_type_id = BuildingModel.GetBuildingAttrByType(3).m_id;
                        DocmBaseData.Building doc_building = new DocmBaseData.Building();
                        if (!DocmData.TryBuildingById(building_type_id, ref doc_building)) {
                            doc_building.name = building_type_id.ToString();
                        }
                        string building_name = doc_building.name;
                        content.Add("content", DocmData.GetEscLabel(DocmData.GetErrorDesc(10018), building_name));
                        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), content);
                    }
                    target_click_obj = "[" + target_obj_id.ToString() + "]place";
                }
                break;
            case 137:
            case 138:
            case 139:
            case 147:
            case 148: {
                    target_obj_id = BuildingModel.GetMaxLevelCommonStatusLocation(8);
                    m_invalid_guide = target_obj_id == -1 ? true : false;
                    if (m_invalid_guide) {
                        Debug.LogError("invalid guide here");
                    }
                    target_click_obj = "[" + target_obj_id.ToString() + "]place";
                }
                break;
            case 119: {
                    target_obj_id = BuildingModel.GetMaxLevelCommonStatusLocation(0);
                    m_invalid_guide = target_obj_id == -1 ? true : false;
                    if (m_invalid_guide) {
                        Debug.LogError("invalid guide here");
                    }
                    target_click_obj = "[" + target_obj_id.ToString() + "]place";
                }
                break;
        }
    }

    /// <summary>
    /// Swaps in the next entry of m_label_list, but only for template guides and while entries
    /// remain; after that the incoming label is kept. For example, the list ["A","B"] and three
    /// caption steps give "A", "B", then the config label. Outside release builds, debug info is
    /// appended on top of any uid GetGuideLabel already added.
    /// </summary>
    string UpdateCaptionLabel(string label) {
        if (m_guide_template_id != -1 && m_label_list != null && m_label_list_idx < m_label_list.Count) {
            label = m_label_list[m_label_list_idx];
            m_label_list_idx += 1;
        }

        if (!Const.IS_RELEASE) {
            label += ", uid=" + UserData.GetUserId() + ", guide_type=" + m_quest_gguide_type + ", temp_id=" + m_guide_template_id;
        }

        return label;
    }
}
