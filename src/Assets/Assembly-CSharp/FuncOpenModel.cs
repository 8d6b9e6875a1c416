/*
 * Decides whether a game function is open to the player. HasFuncOpen reads a server switch,
 * HasLocalFuncOpen reads a local config switch, and IsRequireMeeted needs the server switch and
 * then checks the function's entry in the "game_func_open" table through ParseRequireList. That
 * parse turns unmet requirements into a bitmask, and DataUtil turns the bitmask into a result
 * code.
 */
using System.Collections.Generic;

public class FuncOpenModel
{
    public FuncOpenModel()
    {
    }

    public static bool HasFuncOpen(int func_open_type)
    {
        // A missing or invalid switch list, or a type with no entry, leaves the function open.
        bool has_open = true;
        JSONObject json = OpData.GetFuncOpen();
        if (json != null && JSONObject.IsValid(json))
        {
            JSONObject item = json;
            if (item.HasField(func_open_type.ToString()))
            {
                // A stored value of 1 marks the function closed, so it yields false; any other
                // value yields true.
                int open = (item[func_open_type.ToString()].l == 1) ? 0 : 1;
                has_open = (open != 0);
            }
        }
        return has_open;
    }

    public static bool HasLocalFuncOpen(int func_open_type)
    {

        switch (func_open_type)
        {
            case (int)FuncokModel.BUBLLE_SWITCH:
                return ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_BUBBLE);
            default:
                {
                    // Types with no local switch are logged and count as closed.
                    UnityEngine.Debug.Log("can't find local switch type:" + func_open_type);
                    return false;
                }
        }
    }

    //检测该功能是否已完成
    public static bool IsRequireMeeted(int func_open_type)
    {
       
        if (!HasFuncOpen(func_open_type))
        {
            return false;
        }

        DataTable data = DataManager.GetTable("game_func_open");

        if (data != null && data.m_data != null)
        {
            JSONObject json = data.m_data;
            if (json.HasField(func_open_type.ToString()))
            {
                CheckRequirement result = ParseRequireList(json[func_open_type.ToString()]);
                // Only a check result of 3 counts as failing; every other code passes.
                return !(result.m_check_result == 3);
            }
        }
        
        // A missing table or a type with no table entry counts as not met.
        return false;

    }

    private static CheckRequirement ParseRequireList(JSONObject data)
    {
        ulong lack_classify = 0;
        List<Requirement> require_list = new List<Requirement>();
        CheckRequirement result = new CheckRequirement();

        bool IsConditionMeet = true;
        Requirement require = new Requirement();

        if (JSONObject.IsValid(data))
        {
            JSONObject item = data["r0"];
            if (JSONObject.IsValid(item))
            {
                JSONObject d = item;
                for (int i = 0; i < d.list_count; i++)
                {
                    require = DataUtil.ParseRequire(d.list_at(i));
                    if (!require.m_meeted)
                    {
                        IsConditionMeet = false;
                        // Each unmet requirement sets the bit at its type. For example, unmet
                        // types 2 and 5 give 4 | 32 = 36.
                        lack_classify |= (((ulong)1) << require.m_type);
                    }
                    require_list.Add(require);
                }
            }

            // The r1 list is a fallback checked only when r0 failed. Any one met entry clears the
            // whole mask. Its entries are never added to require_list.
            if (IsConditionMeet == false)
            {
                item = data["r1"];
                if (JSONObject.IsValid(item))
                {
                    JSONObject d = item;
                    for (int i = 0; i < d.list_count; i++)
                    {

                        require = DataUtil.ParseRequire(d.list_at(i));
                        if (require.m_meeted && IsConditionMeet == false)
                        {
                            IsConditionMeet = true;

                            lack_classify = 0;
                        }
                    }
                }
            }
        }

        result.m_require_list = require_list;
        result.m_lack_classify = lack_classify;
        result.m_check_result = 0;
        // An empty or invalid data object leaves the mask at 0 before this conversion.
        result.m_check_result = DataUtil.GetRequireCheckResult(result.m_lack_classify);
        return result;
    }
}
