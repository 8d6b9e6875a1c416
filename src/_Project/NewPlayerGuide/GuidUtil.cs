/*
 * Loads the guide steps for one stage from the guide config JSON and hands them out in order. The
 * constructors fix the stage, from GuideModel or the caller, and call GetGuid to build
 * m_step_list. NextStep moves a cursor forward; on each call after the first it reports the
 * previously returned step's finish task and quest to GuideModel. GetNextStep peeks at the same
 * step without moving or reporting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 向导数据
public class GuidUtil
{
    /// <summary>
    /// Index of the next step to hand out, which also equals the number of steps already handed
    /// out.
    /// </summary>
    private int m_cur_step;
    private int m_cur_stage;
    private List<GuideStep> m_step_list;

    public GuidUtil()
    {
        m_cur_step = 0;
        m_cur_stage = GuideModel.GetCurStageIndex();
        // GetGuid runs in the constructor, so m_step_list is non-null before IsFinish or NextStep
        // can be called.
        GetGuid();
    }

    public GuidUtil(int step)
    {
        m_cur_step = 0;
        m_cur_stage = step;
        GetGuid();
    }

    public bool IsFinish()
    {
        // Also true at once when the stage has no steps in the config.
        return m_cur_step >= m_step_list.Count;
    }

    public int GetCurStep()
    {
        return m_cur_step;
    }

    public GuideStep NextStep()
    {
        // Past the end, a fresh default GuideStep is returned and the cursor no longer moves.
        GuideStep step = new GuideStep();
        if (m_cur_step < m_step_list.Count)
        {
            // Completion of step k is reported when step k+1 is requested. The first call returns
            // step 0 with no report; the second reports step 0's finish task and quest, then
            // returns step 1.
            if (m_cur_step > 0)
            {
                step = m_step_list[m_cur_step - 1];
                // -1 is the value GetGuid stores when the field is absent, meaning there is
                // nothing to report.
                if (step.m_finish_task != -1)
                {
                    GuideModel.FinishTask(step.m_finish_task, step.m_show_task_reward, 0);
                }
                if (step.m_finish_quest_id != -1)
                {
                    GuideModel.FinishQuestId(step.m_finish_quest_id);
                }
            }
            step = m_step_list[m_cur_step];
            m_cur_step++;
        }
        return step;
    }

    public GuideStep GetNextStep()
    {
        GuideStep step = new GuideStep();
        // Unlike NextStep, this neither moves the cursor nor reports anything.
        if (m_cur_step < m_step_list.Count)
        {
            step = m_step_list[m_cur_step];
        }
        return step;
    }

    public int GetCurStage()
    {
        return m_cur_stage;
    }

    public void GetGuid()
    {
        // The stage number as a string is the config key. A missing config or key leaves an empty
        // list. Calling this again rebuilds the list but does not reset m_cur_step.
        m_step_list = new List<GuideStep>();
        JSONObject jsonObject = OpData.GetGuidConfig();
        if (JSONObject.IsValid(jsonObject) && jsonObject.HasField(m_cur_stage.ToString()))
        {
            JSONObject jsonGuide = jsonObject[m_cur_stage.ToString()];
            for (int i = 0; i < jsonGuide.list_count; i++)
            {
                JSONObject json = jsonGuide[i];
                GuideStep step = new GuideStep();
                // These fields are read without HasField; the optional fields further down are
                // checked first and given defaults.
                step.m_click_object = json["click_object"].str;
                step.m_black_layer = (int)json["black_layer"].l;
                step.m_caption_status = (int)json["caption_status"].l;
                step.m_show_arrow = (int)json["arrow"].l;
                step.m_label_id = (int)json["caption"].l;
                step.m_target = json["target"].str;
                step.m_force_check = json["force_check"].l == 1;
                step.m_camera = json["camera"].str;
                step.m_action = (int)json["action"].l;
                step.m_param = json["param"].str;
                step.m_sub_click_object = json["sub_click_obj"].str;
                step.m_icon_name = json["icon_name"].str;
                step.m_msg_recev_obj = string.Empty;
                if (json.HasField("msg_recev_obj"))
                    step.m_msg_recev_obj = json["msg_recev_obj"].str;
                // show_fake_click defaults to the arrow setting when absent.
                step.m_show_fake_click = step.m_show_arrow;
                if (json.HasField("show_fake_click"))
                    step.m_show_fake_click = (int)json["show_fake_click"].l;

                if (json.HasField("show_mask_layer"))
                {
                    step.m_show_mask_layer = (int)json["show_mask_layer"].l;
                }
                else
                {
                    step.m_show_mask_layer = 1;//缺省显示
                }

                if (json.HasField("finish_task"))
                {
                    step.m_finish_task = (int)json["finish_task"].l;
                }
                else
                {
                    step.m_finish_task = -1;
                }

                if (json.HasField("show_task_reward"))
                {
                    step.m_show_task_reward = (int)json["show_task_reward"].l;
                }
                else
                {
                    step.m_show_task_reward = 0;
                }
                
                if (json.HasField("encourage"))
                {
                    step.m_encourage_flag = json["encourage"].b;
                }
                else
                {
                    step.m_encourage_flag = false;
                }

                step.m_encourage_ani = null;
                if (json.HasField("encourage_ani"))
                {
                    step.m_encourage_ani = json["encourage_ani"].str;
                }
                
                step.m_encourage_ani_time = 0.0f;
                if (json.HasField("encourage_ani_time"))
                {
                    step.m_encourage_ani_time = (float)json["encourage_ani_time"].n;
                }

                step.m_end_encourage_ani = null;
                if (json.HasField("end_encourage_ani"))
                {
                    step.m_end_encourage_ani = json["end_encourage_ani"].str;
                }
                
                if (json.HasField("hide_trans"))
                {
                    // Stores the JSON node itself; absent means null.
                    step.hide_trans = json["hide_trans"];
                }
                else
                {
                    step.hide_trans = null;
                }
                
                if (json.HasField("display_trans"))
                {
                    step.display_trans = json["display_trans"];
                }
                else
                {
                    step.display_trans = null;
                }
                
                if (json.HasField("finish_quest_id"))
                {
                    step.m_finish_quest_id = (int)json["finish_quest_id"].l;
                }
                else
                {
                    step.m_finish_quest_id = -1;
                }
                
                if (json.HasField("arrow_direction"))
                {
                    step.m_arrow_direction = (int)json["arrow_direction"].l;
                }
                else
                {
                    step.m_arrow_direction = 0;
                }
                
                if (json.HasField("target_border"))
                {
                    step.m_target_border = (int)json["target_border"].l;
                }
                else
                {
                    step.m_target_border = 0;
                }

                step.m_show_caption_button = true;
                if (json.HasField("show_caption_button"))
                {
                    step.m_show_caption_button = json["show_caption_button"].b;
                }

                step.m_caption_pos_y = 0;
                // caption_pos_y is read only when Util.IsIpad is true; otherwise it stays 0.
                if (Util.IsIpad())
                {
                    if (json.HasField("caption_pos_y"))
                    {
                        step.m_caption_pos_y = (int)json["caption_pos_y"].l;
                    }
                }

                step.m_target_go_param = null;
                if (json.HasField("target_go_param"))
                {
                    step.m_target_go_param = json["target_go_param"].str;
                }

                // Always true for steps loaded here. wait_next_time defaults to 0 when absent.
                step.m_get_action_time = true;
                step.m_wait_next_time = 0;
                if (json.HasField("wait_next_time"))
                {
                    step.m_wait_next_time = json["wait_next_time"].l;
                }
                
                m_step_list.Add(step);
            }
        }
    }
}
