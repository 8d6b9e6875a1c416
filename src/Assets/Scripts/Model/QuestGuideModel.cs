/*
 * Maps quest and task types to guide descriptions, tests whether a guide's target is in a usable
 * state, and builds the server request that completes a quest or special guide. HasTaskGuide and
 * HasQuestGuide tell which types GetBaseQuestGuideByCondition and GetBaseQuestGuideByQuest can
 * map. Both produce a BaseQuestGuide carrying a guide type between TYPE_ID_100 and TYPE_ID_153, a
 * target id and a level_up_type. CheckGuideForce reads that guide type and level_up_type to
 * inspect building, research or obstacle state, and RequestQuestFinish turns a guide type into a
 * network request. All members are static and share no state.
 */
using UnityEngine;

public class QuestGuideModel : MonoBehaviour {

    /// <summary>
    /// Reads op_quest_guide.json from the protocol directory, parses the whole file and returns the
    /// entry keyed by the decimal text of quest_guide_type, so type 7 looks up the key "7". Nothing
    /// is cached, so every call repeats the file read and the parse.
    /// </summary>
    public static JSONObject FakeLoad(int quest_guide_type)
    {
        string quest_id_path = Util.GetProtocolPath() + "op_quest_guide" + ".json";
        string quest_id_data = CFileUtil.LoadFile(quest_id_path);
        JSONObject tmp_json = new JSONObject(quest_id_data);
        return tmp_json[quest_guide_type.ToString()];
    }

    /// <summary>
    /// Returns true only for the types in the first group. The second group and the default both
    /// give false, so listing a type there has the same effect as leaving it out. The true group is
    /// exactly the set of types that GetBaseQuestGuideByCondition maps to a guide type, so a type
    /// added to one list should be added to the other.
    /// </summary>
    public static bool HasTaskGuide(int type, int quest_id = 0)
    {
        bool ret = false;
        switch (type)
        {
            case (int)Defines.QuestGuideType.TYPE_ID_1:
            case (int)Defines.QuestGuideType.TYPE_ID_2:
            case (int)Defines.QuestGuideType.TYPE_ID_3:
            case (int)Defines.QuestGuideType.TYPE_ID_4:
            case (int)Defines.QuestGuideType.TYPE_ID_5:
            case (int)Defines.QuestGuideType.TYPE_ID_6:
            case (int)Defines.QuestGuideType.TYPE_ID_7:
            case (int)Defines.QuestGuideType.TYPE_ID_8:
            case (int)Defines.QuestGuideType.TYPE_ID_9:
            case (int)Defines.QuestGuideType.TYPE_ID_10:
            case (int)Defines.QuestGuideType.TYPE_ID_11:
            case (int)Defines.QuestGuideType.TYPE_ID_12:
            case (int)Defines.QuestGuideType.TYPE_ID_13:
            case (int)Defines.QuestGuideType.TYPE_ID_14:
            case (int)Defines.QuestGuideType.TYPE_ID_16:
            case (int)Defines.QuestGuideType.TYPE_ID_17:
            case (int)Defines.QuestGuideType.TYPE_ID_18:
            case (int)Defines.QuestGuideType.TYPE_ID_19:
            case (int)Defines.QuestGuideType.TYPE_ID_20:
            case (int)Defines.QuestGuideType.TYPE_ID_21:
            case (int)Defines.QuestGuideType.TYPE_ID_23:
            case (int)Defines.QuestGuideType.TYPE_ID_24:
            case (int)Defines.QuestGuideType.TYPE_ID_25:
            case (int)Defines.QuestGuideType.TYPE_ID_26:
            case (int)Defines.QuestGuideType.TYPE_ID_28:
            case (int)Defines.QuestGuideType.TYPE_ID_29:
            case (int)Defines.QuestGuideType.TYPE_ID_30:
            case (int)Defines.QuestGuideType.TYPE_ID_31:
            case (int)Defines.QuestGuideType.TYPE_ID_32:
            case (int)Defines.QuestGuideType.TYPE_ID_33:
            case (int)Defines.QuestGuideType.TYPE_ID_34:
            case (int)Defines.QuestGuideType.TYPE_ID_35:
            case (int)Defines.QuestGuideType.TYPE_ID_36:
            case (int)Defines.QuestGuideType.TYPE_ID_37:
            case (int)Defines.QuestGuideType.TYPE_ID_38:
            case (int)Defines.QuestGuideType.TYPE_ID_39:
            case (int)Defines.QuestGuideType.TYPE_ID_41:
            case (int)Defines.QuestGuideType.TYPE_ID_42:
            case (int)Defines.QuestGuideType.TYPE_ID_46:
            case (int)Defines.QuestGuideType.TYPE_ID_47:
            case (int)Defines.QuestGuideType.TYPE_ID_52:
            case (int)Defines.QuestGuideType.TYPE_ID_53:
            case (int)Defines.QuestGuideType.TYPE_ID_54:
            case (int)Defines.QuestGuideType.TYPE_ID_55:
            case (int)Defines.QuestGuideType.TYPE_ID_56:
            case (int)Defines.QuestGuideType.TYPE_ID_57:
            case (int)Defines.QuestGuideType.TYPE_ID_58:
            case (int)Defines.QuestGuideType.TYPE_ID_60:
            case (int)Defines.QuestGuideType.TYPE_ID_61:
            case (int)Defines.QuestGuideType.TYPE_ID_62:
            case (int)Defines.QuestGuideType.TYPE_ID_63:
            case (int)Defines.QuestGuideType.TYPE_ID_64:
            case (int)Defines.QuestGuideType.TYPE_ID_65:
            case (int)Defines.QuestGuideType.TYPE_ID_66:
            case (int)Defines.QuestGuideType.TYPE_ID_68:
            case (int)Defines.QuestGuideType.TYPE_ID_69:
            case (int)Defines.QuestGuideType.TYPE_ID_70:
            case (int)Defines.QuestGuideType.TYPE_ID_76:
            case (int)Defines.QuestGuideType.TYPE_ID_77:
            case (int)Defines.QuestGuideType.TYPE_ID_78:
                ret = true;
                break;
            // These types, and any type not named at all, report no task guide.
            // GetBaseQuestGuideByCondition has no case for them and would return a guide type of
            // -1.
            case (int)Defines.QuestGuideType.TYPE_ID_15:
            case (int)Defines.QuestGuideType.TYPE_ID_22:
            case (int)Defines.QuestGuideType.TYPE_ID_27:
            case (int)Defines.QuestGuideType.TYPE_ID_40:
            case (int)Defines.QuestGuideType.TYPE_ID_43:
            case (int)Defines.QuestGuideType.TYPE_ID_44:
            case (int)Defines.QuestGuideType.TYPE_ID_45:
            case (int)Defines.QuestGuideType.TYPE_ID_48:
            case (int)Defines.QuestGuideType.TYPE_ID_49:
            case (int)Defines.QuestGuideType.TYPE_ID_50:
            case (int)Defines.QuestGuideType.TYPE_ID_51:
            case (int)Defines.QuestGuideType.TYPE_ID_59:
            case (int)Defines.QuestGuideType.TYPE_ID_67:
            case (int)Defines.QuestGuideType.TYPE_ID_71:
            case (int)Defines.QuestGuideType.TYPE_ID_72:
            case (int)Defines.QuestGuideType.TYPE_ID_73:
            case (int)Defines.QuestGuideType.TYPE_ID_74:
            case (int)Defines.QuestGuideType.TYPE_ID_75:
                ret = false;
                break;
            default:
                ret = false;
                break;
        }
        return ret;
    }

    /// <summary>
    /// Builds a BaseQuestGuide for a task condition. Each case picks the guide type and then either
    /// copies related_target_id, leaves the target at -1, or looks up a building id by function
    /// type. related_target_num and related_tatget_level are copied through unchanged in every
    /// case. A type with no case yields guide type -1, target -1 and level_up_type 0, which matches
    /// none of CheckGuideForce's cases.
    /// </summary>
    public static BaseQuestGuide GetBaseQuestGuideByCondition(int related_quest_type, int related_target_id, int related_target_num = 0, int related_tatget_level = 0)
    {
        BaseQuestGuide ret;
        ret = new BaseQuestGuide();

        // -1 marks "no mapped guide" or "no specific target". level_up_type 0 is the default, and
        // CheckGuideForce reads it as the highest-level building of the function type.
        int quest_guide_type = -1;
        int target_id = -1;
        int level_up_type = 0;

        // Several task types share one guide type: TYPE_ID_101 is reached from TYPE_ID_2 and from
        // every building case, TYPE_ID_103 from TYPE_ID_4 and TYPE_ID_42, and TYPE_ID_107 from
        // TYPE_ID_8 and TYPE_ID_60.
        switch (related_quest_type)
        {
            // For TYPE_ID_1 to TYPE_ID_11 the guide name is the task number plus 99 (TYPE_ID_1
            // gives TYPE_ID_100, TYPE_ID_11 gives TYPE_ID_110), and the caller's target id is
            // kept.
            case (int)Defines.QuestGuideType.TYPE_ID_1:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_100;
                    target_id = related_target_id;
                    break;
                }
            // level_up_type 2 makes CheckGuideForce find the building through
            // GetMiddleLevelCommonStatusLocation using both id and level, so the level a caller
            // passes there matters for this type.
            case (int)Defines.QuestGuideType.TYPE_ID_2:
                {
                    target_id = related_target_id;
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_101;
                    level_up_type = 2;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_3:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_102;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_4:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_103;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_5:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_104;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_6:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_105;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_7:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_106;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_8:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_107;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_9:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_108;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_10:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_109;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_11:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_110;
                    target_id = related_target_id;
                    break;
                }
            // From here many cases set only the guide type, so m_target_id stays -1 for them.
            case (int)Defines.QuestGuideType.TYPE_ID_12:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_111;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_13:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_112;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_14:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_113;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_16:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_115;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_17:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_116;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_18:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_117;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_19:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_118;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_20:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_119;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_21:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_120;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_23:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_122;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_24:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_123;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_25:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_124;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_26:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_125;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_28:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_127;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_29:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_128;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_30:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_129;
                    target_id = related_target_id;
                    break;
                }
            // TYPE_ID_31, TYPE_ID_32 and TYPE_ID_33, like TYPE_ID_62 to TYPE_ID_66 further down,
            // all map to TYPE_ID_130 and keep the caller's target id. The guide type alone
            // therefore does not tell them apart.
            case (int)Defines.QuestGuideType.TYPE_ID_31:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_130;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_32:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_130;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_33:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_130;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_34:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_131;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_35:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_132;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_36:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_133;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_37:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_134;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_38:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_135;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_39:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_136;
                    target_id = related_target_id;
                    break;
                }
            // The building cases ignore related_target_id and instead take the id of the building
            // attribute found for a fixed function type. level_up_type 1 makes CheckGuideForce
            // pick the lowest-level building of that function type. Example: TYPE_ID_46 yields
            // TYPE_ID_101 with the FARM attribute's m_id and level_up_type 1.
            case (int)Defines.QuestGuideType.TYPE_ID_41:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_101;
                    BuildingAttribute catq_building_attr = BuildingModel.GetBuildingAttrByType((int)Defines.BuildingFunctionType.CASTLE_TASK_QUEST);
                    target_id = catq_building_attr.m_id;
                    level_up_type = 1;
                    break;
                }
            // Same guide type as TYPE_ID_4, but without a target id, so the target stays -1.
            case (int)Defines.QuestGuideType.TYPE_ID_42:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_103;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_46:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_101;
                    BuildingAttribute farm_building_attr = BuildingModel.GetBuildingAttrByType((int)Defines.BuildingFunctionType.FARM);
                    target_id = farm_building_attr.m_id;
                    level_up_type = 1;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_47:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_101;
                    BuildingAttribute decoration_building_attr = BuildingModel.GetBuildingAttrByType((int)Defines.BuildingFunctionType.DECORATION);
                    target_id = decoration_building_attr.m_id;
                    level_up_type = 1;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_52:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_101;
                    BuildingAttribute hospital_building_attr = BuildingModel.GetBuildingAttrByType((int)Defines.BuildingFunctionType.HOSPITAL);
                    target_id = hospital_building_attr.m_id;
                    level_up_type = 1;
                    break;
                }
            // TYPE_ID_52 and TYPE_ID_53 produce identical guides, both pointing at the HOSPITAL
            // building.
            case (int)Defines.QuestGuideType.TYPE_ID_53:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_101;
                    BuildingAttribute hospital_building_attr = BuildingModel.GetBuildingAttrByType((int)Defines.BuildingFunctionType.HOSPITAL);
                    target_id = hospital_building_attr.m_id;
                    level_up_type = 1;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_54:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_101;
                    BuildingAttribute archersbarrack_building_attr = BuildingModel.GetBuildingAttrByType((int)Defines.BuildingFunctionType.ARCHERS_BARRACK);
                    target_id = archersbarrack_building_attr.m_id;
                    level_up_type = 1;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_55:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_101;
                    BuildingAttribute catapultbarrack_building_attr = BuildingModel.GetBuildingAttrByType((int)Defines.BuildingFunctionType.CATAPULT_BARRACK);
                    target_id = catapultbarrack_building_attr.m_id;
                    level_up_type = 1;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_56:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_101;
                    BuildingAttribute knightbarrack_building_attr = BuildingModel.GetBuildingAttrByType((int)Defines.BuildingFunctionType.KNIGHT_BARRACK);
                    target_id = knightbarrack_building_attr.m_id;
                    level_up_type = 1;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_57:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_101;
                    BuildingAttribute horsemenbarrack_building_attr = BuildingModel.GetBuildingAttrByType((int)Defines.BuildingFunctionType.HORSEMEN_BARRACK);
                    target_id = horsemenbarrack_building_attr.m_id;
                    level_up_type = 1;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_58:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_101;
                    BuildingAttribute barrack_building_attr = BuildingModel.GetBuildingAttrByType((int)Defines.BuildingFunctionType.BARRACK);
                    target_id = barrack_building_attr.m_id;
                    level_up_type = 1;
                    break;
                }
            // Same guide type as TYPE_ID_8, but the target is left at -1 instead of copied.
            case (int)Defines.QuestGuideType.TYPE_ID_60:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_107;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_61:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_144;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_62:
            case (int)Defines.QuestGuideType.TYPE_ID_63:
            case (int)Defines.QuestGuideType.TYPE_ID_64:
            case (int)Defines.QuestGuideType.TYPE_ID_65:
            case (int)Defines.QuestGuideType.TYPE_ID_66:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_130;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_68: //传说之门
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_146;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_69:  //装备制作
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_147;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_70:  //科技
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_148;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_76:  //破攻boss
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_149;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_77:  //龙的试炼
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_151;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_78:  //龙训练
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_153;
                    break;
                }
        }
        // The locals are written only after the switch, so every path, matched or not, returns a
        // filled object rather than null.
        ret.m_quest_guide_type = quest_guide_type;
        ret.m_target_id = target_id;
        ret.m_level_up_type = level_up_type;
        ret.m_target_num = related_target_num;
        ret.m_target_level = related_tatget_level;
        return ret;
    }

    /// <summary>
    /// Turns a guide type into a server request. Below SPECIAL_GUIDE, the guide type selects a
    /// QuestType that is sent as key0 of task_operate. At or above SPECIAL_GUIDE, a finish_guide
    /// request carries sp_guide_id as key0 and id is ignored. A type below SPECIAL_GUIDE with no
    /// case returns null, so a caller must check the result before sending.
    /// </summary>
    public static MdNetParam RequestQuestFinish(int quest_guide_type, int id = -1, int sp_guide_id = -1)
    {
        int key1 = -1;
        // The local key1 is sent as parameter key0 and the local key2 as parameter key1. key2
        // starts as id for every type, so any mapped type sends key1 when an id is given, not only
        // TYPE_ID_129. Example: TYPE_ID_111 with id 3 sends key0 = CASTLE_TASK and key1 = 3; with
        // the default id -1, only key0 is sent.
        int key2 = id;
        if (quest_guide_type < (int)Defines.QuestGuideType.SPECIAL_GUIDE)
        {
            // Only six guide types have a case. Any other type below SPECIAL_GUIDE, such as
            // TYPE_ID_101, leaves key1 at -1.
            switch (quest_guide_type)
            {
                case (int)Defines.QuestGuideType.TYPE_ID_111:
                    {
                        key1 = (int)Defines.QuestType.CASTLE_TASK;
                        break;
                    }
                case (int)Defines.QuestGuideType.TYPE_ID_113:
                    {
                        key1 = (int)Defines.QuestType.DECORATION;
                        break;
                    }
                case (int)Defines.QuestGuideType.TYPE_ID_115:
                    {
                        key1 = (int)Defines.QuestType.FARM;
                        break;
                    }
                case (int)Defines.QuestGuideType.TYPE_ID_121:
                    {
                        key1 = (int)Defines.QuestType.CASTLE_QUEST;
                        break;
                    }
                case (int)Defines.QuestGuideType.TYPE_ID_129:
                    {
                        key1 = (int)Defines.QuestType.MAIN_QUEST;
                        key2 = id;
                        break;
                    }
                case (int)Defines.QuestGuideType.TYPE_ID_153:
                    {
                        key1 = (int)Defines.QuestType.DRAGON_TRAIN;
                        break;
                    }
            }

            // -1 means the guide type matched no case. No request is built, and control falls
            // through to return null.
            if (key1 != -1)
            {
                MdNetParam req = new MdNetParam(Const.s_server_url, "task_operate", 0, false, false, false, false, false);
                req.AddParam("key0", key1);
                if (key2 != -1)
                {
                    req.AddParam("key1", key2);
                }
                return req;
            }
        }
        else
        {
            // sp_guide_id is sent as given, even when it is still the default -1.
            MdNetParam req = new MdNetParam(Const.s_server_url, "finish_guide", 0, false, false, false, false, false);
            req.AddParam("key0", sp_guide_id);
            return req;
        }
        return null;
    }

    /// <summary>
    /// Returns true for exactly the five types that GetBaseQuestGuideByQuest maps (TYPE_ID_0, 1, 2,
    /// 5 and 15); every other type gives false. Keep the two lists matched when adding a type.
    /// </summary>
    public static bool HasQuestGuide(int type, int quest_id = 0)
    {
        bool ret = false;
        switch (type)
        {
            case (int)Defines.QuestGuideType.TYPE_ID_0:
            case (int)Defines.QuestGuideType.TYPE_ID_1:
            case (int)Defines.QuestGuideType.TYPE_ID_2:
            case (int)Defines.QuestGuideType.TYPE_ID_5:
            case (int)Defines.QuestGuideType.TYPE_ID_15:
                ret = true;
                break;
            default:
                ret = false;
                break;
        }
        return ret;
    }

    /// <summary>
    /// Maps a quest type to a guide like GetBaseQuestGuideByCondition does for tasks, but the same
    /// enum values lead elsewhere here. TYPE_ID_2 gives TYPE_ID_103 instead of TYPE_ID_101, and
    /// TYPE_ID_15, which is unmapped there, gives TYPE_ID_109. level_up_type and m_target_level are
    /// always 0, so a TYPE_ID_101 result is checked against the highest-level building of its type.
    /// </summary>
    public static BaseQuestGuide GetBaseQuestGuideByQuest(int related_quest_type, int related_target_id, int related_target_num = 0)
    {
        BaseQuestGuide ret;
        ret = new BaseQuestGuide();

        int quest_guide_type = -1;
        int target_id = -1;
        int level_up_type = 0;

        switch (related_quest_type)
        {
            // TYPE_ID_0 has no case in GetBaseQuestGuideByCondition. Here it maps to TYPE_ID_101
            // with the caller's target id.
            case (int)Defines.QuestGuideType.TYPE_ID_0:
                {
                    quest_guide_type =(int)Defines.QuestGuideType.TYPE_ID_101;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_1:
                {
                    // A result of -1 from GetUpgradingBuildingPos selects TYPE_ID_100, and any
                    // other position selects TYPE_ID_150. The caller's target id is copied in both
                    // cases.
                    int building_pos = BuildingModel.GetUpgradingBuildingPos(related_target_id);
                    if (building_pos == -1)
                    {

                        quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_100;
                    }
                    else
                    {
                        quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_150;
                    }
                    target_id = related_target_id;
                    break;
                    
                }
                
            case (int)Defines.QuestGuideType.TYPE_ID_2:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_103;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_5:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_107;
                    target_id = related_target_id;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_15:
                {
                    quest_guide_type = (int)Defines.QuestGuideType.TYPE_ID_109;
                    target_id = related_target_id;
                    break;
                }
        }
        ret.m_quest_guide_type = quest_guide_type;
        ret.m_target_id = target_id;
        ret.m_level_up_type = level_up_type;
        ret.m_target_num = related_target_num;
        ret.m_target_level = 0;
        return ret;
    }

    /// <summary>
    /// Inspects what a guide points at: the build status at a chosen position for building guides,
    /// the research status of id for TYPE_ID_103, and the obstacle nearest camera_pos for
    /// TYPE_ID_102. ret starts true, so guide types with no case keep it true. Each case sets ret
    /// true only when the status it reads equals NORMAL. camera_pos defaults to the zero vector,
    /// and only TYPE_ID_102 reads it.
    /// </summary>
    public static bool CheckGuideForce(int type, int id, int level, int level_up_type = 0, Vector3 camera_pos = default(Vector3))
    {
        bool ret = true;
        switch (type)
        {
            case (int)Defines.QuestGuideType.TYPE_ID_100:
                {
                    // TYPE_ID_100 reads the building detail for this id and level directly,
                    // without searching positions.
                    BuildingDetail tmp_building_detal= BuildingModel.GetBuildingDetail(id, level, 0);
                    ret = tmp_building_detal.m_build_status == (int)Defines.BuildStatus.NORMAL ? true : false;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_101:
                {
                    // level_up_type chooses which building instance is checked: 0 gives the
                    // highest-level one of id's function type, 1 the lowest-level one, and 2 the
                    // one found for id and level. The first two resolve id to its function type
                    // first.
                    int pos = 0;
                    if (level_up_type == 0)
                    {
                        BuildingAttribute tmp_building_att = BuildingModel.GetBuildingAttribute(id);
                        pos = BuildingModel.GetMaxLevelCommonStatusLocation(tmp_building_att.m_function_type);
                    }
                    else if (level_up_type == 1)
                    {
                        BuildingAttribute tmp_building_att = BuildingModel.GetBuildingAttribute(id);
                        pos = BuildingModel.GetMinLevelCommonStatusLocation(tmp_building_att.m_function_type);
                    }
                    else if (level_up_type == 2)
                    {
                        pos = BuildingModel.GetMiddleLevelCommonStatusLocation(id, level);
                    }
                    else
                    {
                        // After this log pos is still 0, so the check below reads the building
                        // detail at position 0.
                        Debug.LogError("level_up_type is error, level_up_type=" + level_up_type);
                    }

                    if (pos == -1)
                    {
                        //解锁建筑的类别不存在，return false;
                        ret = false;
                    }
                    else
                    {
                        // A found position is resolved to its building detail, and only a NORMAL
                        // build status sets ret to true.
                        BuildingDetail tmp_building_detail = BuildingModel.GetBuildingDetailByPos(pos);
                        ret = tmp_building_detail.m_build_status == (int)Defines.BuildStatus.NORMAL ? true : false;
                    }
                    break;
                }
            // This case compares against ResearchStatus rather than BuildStatus, since it reads
            // research state instead of a building.
            case (int)Defines.QuestGuideType.TYPE_ID_103:
                {
                    ResearchDetail tmp_reseach_detail = ResearchModel.GetResearchDetail(id);
                    ret = tmp_reseach_detail.m_research_status == (int)Defines.ResearchStatus.NORMAL ? true : false;
                    break;
                }
            case (int)Defines.QuestGuideType.TYPE_ID_102:
                {
                    
                    // Only this case uses camera_pos. The obstacle nearest that point is chosen,
                    // so a caller that leaves the default checks the obstacle nearest the world
                    // origin.
                    int pos  = BuildingModel.GetNearestObstaclePos(camera_pos);
                    if(pos == -1)
                    {
                        //障碍物的类别不存在，return false;
                        ret = false;
                    }
                    else
                    {
                        BuildingDetail tmp_building_detail = BuildingModel.GetBuildingDetailByPos(pos);
                        ret = tmp_building_detail.m_build_status == (int)Defines.BuildStatus.NORMAL ? true : false;
                    }
                    break;
                    
                }
        }
        return false;
    }
}
