/*
 * Holds plain data structs for tasks, their conditions, guide parameters and the task list.
 * TaskStatusMgr applies the overall task status from the "svr_task" table. List fields are null
 * until Init or the bool constructor runs. All of these are value types, so copies do not share
 * scalar fields.
 */
using System.Collections.Generic;
using UnityEngine;

public struct TaskDetail
{
    public int m_id;
    public string m_name;
    public string m_desc;
    public string m_title_desc;
    public int m_character_id;
    public string m_character_icon;
    public string m_encourage_desc;
    public string m_statement_desc;
    public string m_finish_desc;
    public long m_end_time;
    public bool m_has_fireworks;
    public int m_status;
    public string m_reward_icon;
    public bool m_is_limit;
    public int m_style;
    public List<Reward> m_reward_list;
    
    public List<Reward> m_unlock_list;
    
    public List<Condition> m_condition_list;
    
    public bool m_vaild;
    public List<TaskGuideParam> m_guide_param_list;

    /// <summary>
    /// Allocates the reward, unlock and condition lists and clears m_vaild. m_guide_param_list and
    /// the scalar fields keep their prior values.
    /// </summary>
    public void Init()
    {
        m_vaild = false;
        m_reward_list = new List<Reward>();
        m_unlock_list = new List<Reward>();
        m_condition_list = new List<Condition>();
    }

    /// <summary>
    /// Compares only validity, id and status. Two tasks that differ only in rewards or text count
    /// as equal.
    /// </summary>
    public static bool Equal(TaskDetail tl, TaskDetail tr)
    {
        return tl.m_vaild == tr.m_vaild && tl.m_id == tr.m_id && tl.m_status == tr.m_status;
    }
}

public struct Condition
{
    /// <summary>
    /// The argument's value is never read, so either bool gives these defaults. They differ from
    /// default(Condition): m_id is -1 and m_can_finish is true.
    /// </summary>
    public Condition(bool reset)
    {
        m_id = -1;
        m_icon_name = string.Empty;
        m_cur_progress = 0;
        m_total_progress = 0;
        m_has_finished = false;
        m_is_finishing = false;
        m_can_finish = true;
        m_target_id = 0;
        m_target_num = 0;
        m_target_level = 0;
    }

    public int m_id;
    
    public string m_icon_name;
    
    public int m_cur_progress;
    
    public int m_total_progress;
    
    public bool m_can_finish;
    
    public bool m_has_finished;
    
    public bool m_is_finishing;
    
    public int m_target_id;
    
    public int m_target_num;
    
    public int m_target_level;
}

public struct TaskGuideParam
{
    public TaskGuideParam(bool reset)
    {
        m_template_guide_id = new List<int>();
        m_lb_key_list = new List<string>();
        m_label_list = new List<string>();
        m_force = false;
    }
    
    public List<int> m_template_guide_id;
    public List<string> m_lb_key_list;
    public List<string> m_label_list;
    public bool m_force;
}

public struct TaskList
{
    public List<TaskDetail> m_task_list;
    
    public int m_recommend_task_id;

    public void Init()
    {
        m_task_list = new List<TaskDetail>();
        // -1 marks that no task is recommended.
        m_recommend_task_id = -1;
    }
}

public struct TaskStatusMgr
{
    public long m_seqno;
    
    public long m_utime;
    
    public int m_status;
    
    public bool m_force_update;

    public void Init()
    {
        this.m_seqno = 0L;
        this.m_utime = 0L;
        this.m_status = 0;
        this.m_force_update = false;
    }

    /// <summary>
    /// Applies the table only when its sequence number is newer than the last one applied, and
    /// stamps the game time when it does. A force_update value above 0 becomes true.
    /// </summary>
    public void UpdateDataTaskStatus()
    {
        DataTable table_seqno = DataManager.GetTable("svr_task");
        // A missing table, or an equal or older sequence, leaves every field unchanged. Because
        // this is a struct, calling the method on a copy, such as a list element read through the
        // indexer, updates only that copy.
        if (table_seqno != null && table_seqno.m_seq_num > this.m_seqno)
        {
            this.m_status = (int)table_seqno.m_data["overall_status"].l;
            this.m_force_update = ((int)table_seqno.m_data["force_update"].l <= 0) ? false : true;
            this.m_utime = TimerManager.GameTime();
            this.m_seqno = table_seqno.m_seq_num;
        }
    }
}
