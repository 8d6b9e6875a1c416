/*
 * Controls the task window. Opening reads an optional task status and task id, resets the stored
 * last task list and renders; list-page requests render the model's doing-task list only when
 * re_pos is set or it differs from the list rendered last. A listener registered in Init routes
 * server task updates to that same list-page action. Clicking a task, directly or through the
 * recommended task, turns its first condition into a quest guide, opens the guide and closes this
 * window, and always marks the task as checked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TaskCtl : WindowBaseCtl
{
    /// <summary>
    /// -1 unless the open table carries task_status; the value 3 makes a guided click also reset
    /// the model's current task status.
    /// </summary>
    int m_task_status;
    private TaskList m_last_task_list = new TaskList();
    /// <summary>
    /// Static, so the listener is registered without any window instance.
    /// </summary>
    public static void Init()
    {
        MsgManager.AddListener("data:action_svr_task_update", MsgHelper.Action("Task", "action_task_list_page"));
    }

    public override System.Collections.IEnumerator action_open(Hashtable map)
    {
        // The base open finishes before this window's parameters are read.
        yield return StartCoroutine(base.action_open(map));
        m_task_status = -1;
        if (map.ContainsKey("task_status"))
        {
            m_task_status = (int)map["task_status"];
        
        }

        int task_id = -1;
        if (map.ContainsKey("task_id"))
        {
            task_id = (int)map["task_id"];
        }

        // AddParam receives -1 when the caller gave no task_id.
        AddParam(map, "task_id", task_id);
        m_last_task_list.Init();
        RenderView(map);
    }

    public override System.Collections.IEnumerator action_close(Hashtable map)
    {
        RenderView(map);
        TaskModel.m_task_page_status = 0;
        TaskModel.m_task_detail_id = -1;

        yield break;
    }

    IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

        yield break;
    }

    IEnumerator action_back_btn(Hashtable hash_param)
    {
        Hashtable hash = new Hashtable();
        hash.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_task_list_page"), hash);

        yield break;
    }

    IEnumerator action_task_list_page(Hashtable map)
    {
        // Ends early, with nothing rendered, while the stored list's m_task_list is null.
        if (m_last_task_list.m_task_list == null)
        {
            yield break;
        }
        bool re_pos = false;
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];
        }
        TaskList task_li = TaskModel.GetDoingTaskList();
        // Without re_pos, the new list is compared by count and then entry by entry with
        // TaskDetail.Equal; for example, the same count with one changed task renders, while
        // identical lists return without rendering.
        if (!re_pos)
        {
            bool has_change = !(task_li.m_task_list.Count == m_last_task_list.m_task_list.Count);
            if (!has_change)
            {
                for (int i = 0, imax = task_li.m_task_list.Count; i < imax; i++)
                {
                    if (!TaskDetail.Equal(task_li.m_task_list[i], m_last_task_list.m_task_list[i]))
                    {
                        has_change = true;
                        break;
                    }
                }
            }
            if (!has_change)
            {
                yield break;
            }
        }
        // Stored so the next update is compared against what was just rendered.
        m_last_task_list = task_li;
        AddParam(map, "task_list", task_li);

        int task_id = -1;
        if (map.ContainsKey("recent_task_id"))
        {
            task_id = (int)map["recent_task_id"];
        }

        AddParam(map, "recent_task_id", task_id);
        AddParam(map, "re_pos", re_pos);
        RenderView(map);
        // Page status 1 marks the list page; action_close sets it back to 0.
        TaskModel.m_task_page_status = 1;
    }

    IEnumerator action_help_btn(Hashtable map)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("src_type", (int)SRC_TYPE.TASK);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);

        yield break;
    }

    /// <summary>
    /// Sends the model's recommended task id to the click action, so both entry points share one
    /// path.
    /// </summary>
    IEnumerator action_recommend_task_list_item(Hashtable map)
    {
        Hashtable hash = new Hashtable();
        int recommend_id = TaskModel.GetDoingTaskList().m_recommend_task_id;
        hash.Add("task_id", recommend_id);
        MsgManager.Broadcast(MsgHelper.Action("Task", "action__d_task_list_item"), hash);

        yield break;
    }

    IEnumerator action__d_task_list_item(Hashtable map)
    {
        // The id comes from the table first, otherwise from the first name parameter of the
        // clicked button; if that parse fails, TryParse leaves 0.
        int task_id = 0;
        if (map.ContainsKey("task_id"))
        {
            task_id = (int)map["task_id"];
        }
        else if (map.ContainsKey("button"))
        {
            Transform trans = (Transform)map["button"];
            List<string> param = Util.GetParamList(trans.name);
            int.TryParse(param[0], out task_id);
        }

        TaskDetail task_detail = TaskModel.GetTaskDetail(task_id);

        if (task_detail.m_condition_list.Count > 0)
        {
            Condition condition = task_detail.m_condition_list[0];
            Hashtable hash = new Hashtable();
            // Condition ids 1 and 2 hold a building type, which is replaced by that building's
            // attribute id before the guide lookup.
            if (condition.m_id == 1 || condition.m_id == 2)
            {
                BuildingAttribute ba = BuildingModel.GetBuildingAttrByType(condition.m_target_id);
                condition.m_target_id = ba.m_id;
            }
            
            // Default guide parameters are used unless the task defines its own.
            TaskGuideParam tgp = new TaskGuideParam(true);
            if (task_detail.m_guide_param_list.Count > 0)
            {
                tgp = task_detail.m_guide_param_list[0];
            }

            BaseQuestGuide base_quest_guide = QuestGuideModel.GetBaseQuestGuideByCondition(condition.m_id, condition.m_target_id,
                condition.m_target_num, condition.m_target_level);

            // A guide type of -1 means no guide matched: nothing opens and the window stays, but
            // the task is still marked as checked.
            if (base_quest_guide.m_quest_guide_type != -1)
            {
                // When the window was opened with task_status 3, the model's current task status
                // is reset and the main view is told to update.
                if (m_task_status == 3)
                {
                    TaskModel.SetCurTaskStatus(0);
                    TaskModel.MarkNotiAsCheckLocal(false);
                    MsgManager.Broadcast(MsgHelper.Action("Main", "action_update_task_status"), new Hashtable());
                }

                hash.Add("quest_guide_type", base_quest_guide.m_quest_guide_type);
                hash.Add("id", base_quest_guide.m_target_id);

                hash.Add("level_up_type", base_quest_guide.m_level_up_type);
                hash.Add("target_num", base_quest_guide.m_target_num);
                hash.Add("target_level", base_quest_guide.m_target_level);

                int template_guide_id = TaskModel.GetTemplateId(tgp.m_template_guide_id, task_detail.m_id);
                // Forced only when the task's guide parameters ask for it and the model allows
                // forcing now.
                bool force = tgp.m_force && TaskModel.CheckTaskGuideForce();
                hash.Add("template_guide_id", template_guide_id);
                hash.Add("force", force);
                hash.Add("label_list", tgp.m_label_list);
                hash.Add("icon_name", task_detail.m_character_icon);
                MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_open"), hash);

                // This window closes only after the guide has been asked to open, and the
                // operation is recorded afterwards.
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

                TaskModel.SaveTaskOperateRecord(task_detail.m_id);
            }
        }

        TaskModel.MarkAsCheck(task_id);

        yield break;
    }
}
