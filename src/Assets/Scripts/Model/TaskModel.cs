/*
 * Builds the player's task view by combining the server task JSON from UserData with task config
 * from GameData and task text from DocmData into TaskDetail values. It also drives the task
 * button's notification (red-dot) status. GetTaskDetail does the building, and the list getters
 * call it once for each id they find in "display_order", in the keys of "doing_task" or in
 * "finished_task". Two TaskStatusMgr copies share the notification state: the data copy is
 * refreshed from server data, and GetTaskNotiStatus lets the current copy follow it only after a
 * 30-unit hold or a forced update. MarkAsCheck and MarkNotiAsCheck send clear-flag requests that
 * retry on timers, and the checked-task cache lets status be judged against a snapshot while a
 * request is pending. Init must run first, because it resets all static state and registers the
 * server-update listener.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using SimpleJSON;
using UnityEngine;
using System.Linq;

/// <summary>
/// Every member is static, so all state lives once per process, and Init has to reset it when a
/// session starts.
/// </summary>
public class TaskModel{
    // task red-dot states (GetTaskNotiStatus: 0 nothing to do, 2 a reward to take, 4 done and not taken)
    public enum Status
    {
        /// <summary>
        /// The values are distinct powers of two, so they can also be combined as bit flags.
        /// </summary>
        HAS_NEW = 1,
        CHANGED = 2,
        COMPLETE = 4,
    }

    public static int m_task_page_status;
    public static int m_task_detail_id;
    /// <summary>
    /// Holds the latest seqno, status and force-update flag from data. GetTaskNotiStatus refreshes
    /// it on each call through UpdateDataTaskStatus before comparing it with the current copy.
    /// </summary>
    public static TaskStatusMgr m_data_status_mgr;
	/// <summary>
	/// Holds the status that GetTaskNotiStatus actually returns. Its m_utime records when the
	/// status was last set locally, and that time gates when data values may replace it.
	/// </summary>
	public static TaskStatusMgr m_cur_status_mgr;
    /// <summary>
    /// Stamped with game time by Init and by MarkNotiAsCheck.
    /// </summary>
    static long m_last_task_status_time;
    static int m_last_task_status;
    /// <summary>
    /// Maps a task id to the TaskDetail snapshot taken when MarkAsCheck sent its clear-flag
    /// request. The entry stays until a request succeeds. While it is present, CalcuateStatus
    /// compares live progress against this snapshot instead of reading the server flags.
    /// </summary>
    private static Dictionary<int, TaskDetail> m_checked_task_dict = new Dictionary<int, TaskDetail> ();

    /// <summary>
    /// True while the open_task_window request is in flight or waiting for its retry timer. While
    /// it is set, GetTaskNotiStatus reports NORMAL and MarkNotiAsCheck does nothing.
    /// </summary>
    private static bool m_is_checking = false;

	/// <summary>
	/// Set back to true by server task updates when no guide is running, and set by
	/// MarkNotiAsCheckLocal; CanGetNew reads it.
	/// </summary>
	public static bool m_can_get_new = true;
	/// <summary>
	/// Must run before any other member is used. It clears the checked-task cache, resets both
	/// status managers and the page fields, and subscribes to server task updates.
	/// </summary>
	public static void Init(){
        m_checked_task_dict.Clear();
        m_is_checking = false;
        m_data_status_mgr.Init();
		m_cur_status_mgr.Init();
        RemoveAllCacheTask();
        m_task_page_status = 0;//0代表进入TaskMain,1代表进入TaskDone,2代表进入TaskDoing
        m_task_detail_id = -1;
        m_last_task_status_time = TimerManager.GameTime();
        m_last_task_status = -1;
        // The cast selects the Callback<Hashtable> delegate type that the listener API expects for
        // the "data"/"action_svr_task_update" message.
        MsgManager.AddListener(MsgHelper.Action("data", "action_svr_task_update"), (Callback<Hashtable>)handle_svr_task_update);
    }

    /// <summary>
    /// Returns true only while the highest headquarters level is below the configured basic factor.
    /// Once the headquarters reaches it, GetTaskNotiStatus always returns NORMAL.
    /// </summary>
    public static bool NeedShowTaskNotiStatus()
    {
        return BuildingModel.GetMaxLevelByFunction((int)BUILDING_ENUM.HQ) < GameData.GetBasicFactor(83);
    }


    /// <summary>
    /// Ignores the update while any guide, forced or not, is running, so m_can_get_new keeps
    /// whatever value it had during the guide.
    /// </summary>
    static void handle_svr_task_update(Hashtable param)
    {
        if (GuideModel.IsGuideing() || GuideModel.IsNotForceGuideing())
        {
            return;
        }
        m_can_get_new = true;
    }
    /// <summary>
    /// 返回值 0代表没事做， 4代表已完成未领赏， 2代表可领赏
    /// </summary>
    /// <returns></returns>
    public static int GetTaskNotiStatus()
	{
        // Both early exits skip the data refresh below, so the current copy is not advanced while
        // they apply.
        if (!NeedShowTaskNotiStatus())
        {
            return (int)STATUS.NORMAL;
        }
        if (m_is_checking)
        {
            return (int)STATUS.NORMAL;
        }
        // The data copy has to be refreshed before the comparison; otherwise the seqno and status
        // checks would use stale values.
        m_data_status_mgr.UpdateDataTaskStatus();
        long cur_time = TimerManager.GameTime();
        // With equal seqnos only the status can differ. It is adopted once more than 30 units have
        // passed since the last local set: if SetCurTaskStatus ran at time 100, a differing data
        // status is ignored until time 131.
        if (m_cur_status_mgr.m_seqno == m_data_status_mgr.m_seqno)
        {
            //如果序列号相同
            if(m_cur_status_mgr.m_status != m_data_status_mgr.m_status)
            {
			    if (m_cur_status_mgr.m_utime + 30 < cur_time)
			    {
				    // Only the status is copied here; the seqno already matches.
				    m_cur_status_mgr.m_status = m_data_status_mgr.m_status;
			    }
            }
        }
        else
        {
            //序列号不相同
            if (m_data_status_mgr.m_force_update || m_cur_status_mgr.m_utime + 30 < cur_time)
            {
                //强制更新
                m_cur_status_mgr.m_seqno = m_data_status_mgr.m_seqno;
                // Seqno and status are adopted together, either right away when the data side
                // forces an update or after the same 30-unit hold used above.
                m_cur_status_mgr.m_status = m_data_status_mgr.m_status;
            }
        }
        // During the hold this is the value set by SetCurTaskStatus, so a locally cleared red dot
        // stays cleared even if the data side still says otherwise.
        return m_cur_status_mgr.m_status ;
    }
	
	/// <summary>
	/// 得到当前进行中的任务
	/// </summary>
	/// <returns>The doing task detail.</returns>
	public static TaskList GetDoingTaskList(){
		// Starts from an initialised empty TaskList, which is returned unchanged when the task
		// JSON is invalid.
		TaskList task_list = default(TaskList);
        task_list.Init();
		JSONObject task_json = UserData.GetTaskJson();
		if(JSONObject.IsValid(task_json)){
			List<TaskDetail> task_detail_list = new List<TaskDetail>();
			int recommed_id = 0;
            // "display_order" is an array of task ids in display order. Each id is built into a
            // full TaskDetail, and the first one is the recommended task.
            JSONObject display_order = task_json["display_order"];

            for (int i = 0; i < display_order.list_count; ++i)
            {
                // Ids arrive as long values and are narrowed to int.
                int id = (int)display_order[i].l;
                TaskDetail task_detail = GetTaskDetail(id);
                task_detail_list.Add(task_detail);

                // 取最上面的任务为推荐任务
                if (i == 0)
                {
                    // The recommended id is read from the built detail. With an empty
                    // display_order it stays 0.
                    recommed_id = task_detail.m_id;
                }
            }
			task_list.m_task_list = task_detail_list;
			task_list.m_recommend_task_id = recommed_id;
		}

		return task_list;
	}


    /// <summary>
    /// While the task has a snapshot in the checked cache, the result is COMPLETE only when some
    /// condition's progress rose above the snapshot, and DOING otherwise; the server flags are not
    /// read. Without a snapshot, JUST_DONE is checked after FINISHED, so when both are 1 the result
    /// is COMPLETE rather than WAITING_COMPLETE.
    /// </summary>
    static int CalcuateStatus(TaskDetail td, JSONObject json)
    {
        int status = (int)TASK_STATUS.DOING;

        if (m_checked_task_dict.ContainsKey(td.m_id))
        {
            if(HasProgressChange(td, m_checked_task_dict[td.m_id])) {
                status = (int)TASK_STATUS.COMPLETE;
            }
        }
        else
        {
            if ((int)json["basic"][(int)TaskKey.FINISHED].l == 1)
            {
                status = (int)TASK_STATUS.WAITING_COMPLETE;
            }
            if ((int)json["basic"][(int)TaskKey.JUST_DONE].l == 1)
            {
                status = (int)TASK_STATUS.COMPLETE;
            }
        }
        return status;
    }

    /// <summary>
    /// Compares the conditions index by index, so td2 must have at least as many conditions as td1.
    /// It returns true at the first increase, and decreases are ignored: progress [3,5] against
    /// [3,4] gives true, and [3,4] against [3,5] gives false.
    /// </summary>
    static bool HasProgressChange(TaskDetail td1, TaskDetail td2)
    {
        bool b = false;
        for(int i = 0; i < td1.m_condition_list.Count; ++i){
            Condition c = td1.m_condition_list[i];
            if (c.m_cur_progress > td2.m_condition_list[i].m_cur_progress)
            {
                b = true;
                break;
            }
        }
        return b;
    }

    /// <summary>
    /// 得到任务详细信息
    /// </summary>
    /// <returns>The task detail.</returns>
    public static List<TaskDetail> GetTaskDetailList(){
        // Builds a detail for every key under "doing_task", in the JSON's key order, and returns
        // an empty list when the task JSON is invalid.
        List<TaskDetail> list = new List<TaskDetail>();
        JSONObject task_json = UserData.GetTaskJson();
        if (JSONObject.IsValid(task_json))
        {
            JSONObject list_node = task_json["doing_task"];
            BetterList<string> node = list_node.keys;
            for (int i = 0; i < list_node.keys_count; ++i)
            {
                string key = node[i].ToString();
                int id = 0;
                // If a key does not parse, id stays 0 and a detail for id 0 is still added.
                int.TryParse(key, out id);
                list.Add(GetTaskDetail(id));
            }
        }
        return list;	
	}

    /// <summary>
    /// Returns the detail of the first "display_order" entry. If that array is missing or empty, it
    /// logs an error and returns the default detail; if the task JSON is invalid, it returns the
    /// default detail with no log.
    /// </summary>
    public static TaskDetail GetRecommendTaskDetail()
    {
        TaskDetail task = default(TaskDetail);
        task.Init();
        JSONObject task_json = UserData.GetTaskJson();
        if (JSONObject.IsValid(task_json))
        {
            if (task_json.HasField("display_order") && task_json["display_order"].list_count > 0)
            {
                JSONObject display_order = task_json["display_order"];
                int task_id = (int)display_order[0].l;
                task = GetTaskDetail(task_id);
            }
            else
            {
                Debug.LogError("[TODO----FATAL]TaskModel.GetRecommendTaskDetail is fault");
                LogManager.CBLog("[TODO----FATAL]TaskModel.GetRecommendTaskDetail is fault", false, false);
            }

        }
        return task;
    }
	/// <summary>
	/// Returns the Init default unless the task JSON is valid and the config lookup succeeds. The
	/// text lookup is optional and falls back to placeholders. Live data under "doing_task" adds
	/// the end time, progress, can-finish flags and status; without it those keep their defaults.
	/// </summary>
	public static TaskDetail GetTaskDetail(int id){
		TaskDetail task = default(TaskDetail);
        task.Init();

		JSONObject task_json = UserData.GetTaskJson();

        DocmBaseData.Task docm_task = default(DocmBaseData.Task);
        // Looks up the task's text; ok is false when DocmData has no entry for the id.
        bool ok = DocmData.TryGetTaskById(id, ref docm_task);

        GameBaseData.Task cfg_task = default(GameBaseData.Task);
        // Looks up the task's config; everything below depends on ret being true.
        bool ret = GameData.TryGetTaskById(id, ref cfg_task);
        
        if (JSONObject.IsValid(task_json)){
            if (ret)
            {
                task.m_id = id;
                task.m_vaild = true;
                task.m_character_id = cfg_task.a.a3;//奖励页面人物头像ID
                task.m_character_icon = DataUtil.GetIconName(ICON_TYPE.NEW_HAND_GUIDE_PEOPLE, task.m_character_id);
                task.m_has_fireworks = cfg_task.a.a5 == 1;
                task.m_style = cfg_task.a.a10;
                task.m_reward_list = DataUtil.ParseRewardList(cfg_task.r.a1);
                task.m_unlock_list = DataUtil.ParseRewardList(cfg_task.r.a3);
                // The live entry is keyed by the id as a string and can be absent, for example for
                // a task listed only in "finished_task". Every live-data read below checks it
                // first.
                JSONObject list = task_json["doing_task"][id.ToString()];
                if (JSONObject.IsValid(list)) {
                    //实时数据判断是否有
                    task.m_end_time = list["basic"][(int)TaskKey.END_TIME].l;
                    // An end time of 0 marks a task without a time limit.
                    task.m_is_limit = !(list["basic"][(int)TaskKey.END_TIME].l == 0);
                }
                //任务完成条件列表
                List<Condition> list_condition = new List<Condition>();
                for (int i = 0; i < cfg_task.o.Count; ++i) {
                    Condition condition = default(Condition);
                    condition.m_id = (int)cfg_task.o[i].list[(int)TaskKey.CONDITION];//类型
                    // -1 marks a condition that has no live progress. It then counts as unfinished
                    // unless the required total is -1 or less.
                    condition.m_cur_progress = -1;
                    condition.m_total_progress = cfg_task.o[i].list[(int)TaskKey.NUM];//要求数量
                    if (JSONObject.IsValid(list)) {
                        // When there are fewer progress entries than config conditions, the extra
                        // conditions reuse the last entry: with 3 conditions and 2 progress
                        // values, condition 2 reads entry 1.
                        int pos = i < list["progress"].list_count ? i : list["progress"].list_count - 1;
                        condition.m_cur_progress = (int)list["progress"][pos].l;//完成数量
                        // Caps progress at the total, so a server value of 7 against a total of 5
                        // is shown as 5.
                        condition.m_cur_progress = Mathf.Min(condition.m_cur_progress,condition.m_total_progress);
                        // Read at the same clamped index as the progress.
                        condition.m_can_finish = (int)list["can_finish"][pos].l == 1;
                    }
                    // A condition counts as finished when its progress reaches the total.
                    condition.m_has_finished = condition.m_cur_progress >= condition.m_total_progress;
                    condition.m_target_id = cfg_task.o[i].list[(int)TaskKey.PARAM1];//建筑类型，研究类型等等
                    // Holds the same config value as m_total_progress.
                    condition.m_target_num = cfg_task.o[i].list[(int)TaskKey.NUM];
                    condition.m_target_level = cfg_task.o[i].list[(int)TaskKey.PARAM2];
                    //状态和icon的附带数据;
                    GetConditionStatusAndIcon(ref condition);
                    list_condition.Add(condition);
                }
                task.m_condition_list = list_condition;
                // Status needs live data. A task without a doing_task entry keeps the status left
                // by Init.
                if (JSONObject.IsValid(list)) {
                    task.m_status = CalcuateStatus(task, list);
                }

                //引导参数
                task.m_guide_param_list = new List<TaskGuideParam>();
                if (cfg_task.g != null)
                {
                    for (int i = 0; i < cfg_task.g.Count; ++i)
                    {
                        var g = cfg_task.g[i];
                        TaskGuideParam tgp = default(TaskGuideParam);
                        tgp.m_template_guide_id = new List<int>();
                        for (int j = 0; j < g.a0.Count; ++j)
                        {
                            tgp.m_template_guide_id.Add(g.a0[j]);
                        }
                        tgp.m_force = g.a1 == 1 ? true : false;
                        tgp.m_lb_key_list = new List<string>();
                        for (int j = 0; j < g.a2.Count; ++j)
                        {
                            tgp.m_lb_key_list.Add(g.a2[j]);
                        }
                        // Resolves each label key to text through GetTaskDocList, keeping the key
                        // order; keys it does not recognise are dropped.
                        tgp.m_label_list = GetTaskDocList(task.m_id, tgp.m_lb_key_list);
                        task.m_guide_param_list.Add(tgp);
                    }
                }

                //文档
                if (ok)
                {
                    // Text fields come straight from the DocmData entry.
                    task.m_name = docm_task.name;
                    task.m_desc = docm_task.short_desc;
                    task.m_title_desc = docm_task.title_desc;
                    task.m_encourage_desc = docm_task.desc;
                    task.m_finish_desc = docm_task.finish_desc;
                    task.m_statement_desc = docm_task.character;
                }
                else
                {
                    // Placeholder text for a task with config but no text entry.
                    task.m_name = "no doc";
                    task.m_desc = "no doc";
                    task.m_finish_desc = "no doc";
                    task.m_encourage_desc = "no doc";
                    task.m_statement_desc = "no doc";
                }

                // Outside release builds the name gets the id in front, so task 1203 named "Build"
                // shows as "1203- Build".
                if (!Const.IS_RELEASE)
                {
                    task.m_name = id + "- " + task.m_name;
                }
            }
        }
		return task;
	}

	/// <summary>
	/// Returns the server's "check_task_id" value, or -1 when the JSON or the field is invalid.
	/// </summary>
	public static int GetLatestUpdateTaskId(){
        JSONObject task_json = UserData.GetTaskJson();
        if (JSONObject.IsValid(task_json)){
            JSONObject task_id = task_json["check_task_id"];
            if (JSONObject.IsValid(task_id))
            {
                return (int)task_id.l;
            }
        }
        return -1;
    }

    /// <summary>
    /// True only when "finished_task" is a valid, non-empty array.
    /// </summary>
    public static bool HasCompleteTask()
    {
        bool has = false;
        JSONObject task_json = UserData.GetTaskJson();
        JSONObject finish_task = task_json["finished_task"];
        if (JSONObject.IsValid(finish_task) && finish_task.list_count > 0) {
			has = true;
        }
        return has;
    }

    /// <summary>
    /// True when "doing_task" has at least one key.
    /// </summary>
    public static bool HasTask()
    {
        bool has = false;
        JSONObject task_json = UserData.GetTaskJson();
        JSONObject doing_task = task_json["doing_task"];
        if (doing_task.keys_count > 0)
        {
            has = true;
        }
        return has;
    }

    /// <summary>
    /// Builds details for the ids in "finished_task", in array order, and returns an empty list
    /// when there are none.
    /// </summary>
    public static List<TaskDetail> GetCompleteTask()
    {
        List<TaskDetail> list = new List<TaskDetail>();
        JSONObject task_json = UserData.GetTaskJson();
        JSONObject finish_task_json = task_json["finished_task"];
        if (JSONObject.IsValid(finish_task_json) && finish_task_json.list_count > 0) {
			for (int i = 0; i < finish_task_json.list_count; ++i){
				int task_id = (int)finish_task_json[i].l;
				list.Add (GetTaskDetail(task_id));
			}
		}
		return list;
    }

    /// <summary>
    /// 标记为已点击,这时候主城任务红点就不显示了
    /// </summary>
    public static void MarkNotiAsCheckLocal(bool can_get_new = false)
    {
        // Changes only the local flag and sends no request. The default argument false is what
        // hides the red dot.
        m_can_get_new = can_get_new;
    }

    public static bool CanGetNew()
    {
        return m_can_get_new;
    }

    /// <summary>
    /// Stamping m_utime starts the 30-unit hold in GetTaskNotiStatus, during which data values
    /// cannot replace this status.
    /// </summary>
    public static void SetCurTaskStatus(int status)
    {
        m_cur_status_mgr.m_status = status;
        m_cur_status_mgr.m_utime = TimerManager.GameTime();
    }


    /// <summary>
    /// 标记为已点击,这是会告诉服务器不再显示红点了
    /// </summary>
    public static void MarkNotiAsCheck()
    {
        // Keeps requests from overlapping; calls made while one is pending or waiting for its
        // retry are dropped.
        if (m_is_checking)
        {
            return;
        }
        m_last_task_status_time = TimerManager.GameTime();
        m_is_checking = true;
        // Clears the red dot locally before the server answers. The hold started by
        // SetCurTaskStatus keeps it cleared for at least 30 units.
        SetCurTaskStatus((int)TASK_STATUS.DOING);
        MdNetParam net_param = RequestClearTaskNotiFlag();
        // Only a successful request releases the guard.
        net_param.m_suc_callback = delegate(NetParam arg1) {
			m_is_checking = false;
		};
		// On failure the guard stays set, so GetTaskNotiStatus keeps reporting NORMAL, and a retry
		// runs 3 game-time units later. The timer callback must clear the flag before calling
		// MarkNotiAsCheck again; otherwise the guard at the top would return at once.
		net_param.m_fail_callback = delegate(NetParam arg1) {
			TimerInfo ti = new TimerInfo(TimerManager.GameTime()+3, null);
			ti.m_call_back = delegate(Hashtable arg) {
                m_is_checking = false;
                MarkNotiAsCheck();
            };
			TimerManager.AddTimer(ti);
		};
        NetProtocol.AsyncRequest(net_param);
    }

    /// <summary>
    /// 标记为已经检查
    /// </summary>
    /// <param name="id">Identifier.</param>
    public static void MarkAsCheck(int id){
        // Acts once per id while no snapshot is cached, and only for tasks in the COMPLETE, NEW or
        // WAITING_COMPLETE state. The snapshot is stored before the request is sent, so from then
        // on GetTaskDetail judges status against it.
        if(!m_checked_task_dict.ContainsKey(id)){
			TaskDetail td = GetTaskDetail(id);
            if (td.m_status == (int)TASK_STATUS.COMPLETE || td.m_status == (int)TASK_STATUS.NEW || td.m_status == (int)TASK_STATUS.WAITING_COMPLETE)
            {
                m_checked_task_dict.Add(id, td);
                MdNetParam net_param = RequestClearTaskFlag(id);
                net_param.m_suc_callback = delegate (NetParam arg1)
                {
                    // Success drops the snapshot, and the task's status goes back to being read
                    // from the server flags.
                    m_checked_task_dict.Remove(id);
                };
                net_param.m_fail_callback = delegate (NetParam arg1)
                {
                    // Failure keeps the snapshot and starts the timed retry loop.
                    MarkAsCheckFailedCallback(id);
                };
                NetProtocol.AsyncRequest(net_param);
            }
		}
	}

    /// <summary>
    /// Every 3 game-time units it resends the clear-flag request. Success removes the snapshot, and
    /// failure schedules the same callback again, so it repeats until a request succeeds.
    /// </summary>
    static void MarkAsCheckFailedCallback(int id)
    {
		TimerInfo ti = new TimerInfo (TimerManager.GameTime() + 3, null);
		ti.m_call_back = delegate(Hashtable arg1) {
			MdNetParam net_param = RequestClearTaskFlag(id);
			net_param.m_suc_callback = delegate (NetParam arg) {
				RemoveCacheTaskId(id);
			};
			net_param.m_fail_callback = delegate (NetParam arg) {
				MarkAsCheckFailedCallback (id);
			};
			NetProtocol.AsyncRequest(net_param);
		};
		TimerManager.AddTimer(ti);
    }

    /// <summary>
    /// 移除缓存ID
    /// </summary>
    /// <param name="id">task id.</param>
    public static void RemoveCacheTaskId(int id){
		// The check makes removal of an id that is not cached a no-op.
		if (m_checked_task_dict.ContainsKey (id)) {
			m_checked_task_dict.Remove (id);

		}
	}
    /// <summary>
    /// 清楚所有缓冲区
    /// </summary>
    public static void RemoveAllCacheTask(){
        // Drops every snapshot, and all tasks go back to being judged by the server flags.
        m_checked_task_dict.Clear();
    }
    /// <summary>
    /// 请求清除任务刷新标志
    /// </summary>
    /// <param name="task_id">task id</param>
    public static MdNetParam RequestClearTaskFlag(int task_id){
        // Builds a task_clear_flag request with the task id as "key0". The caller attaches
        // callbacks and sends it.
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "task_clear_flag", (int)NET_PARAM_TYPE.GAME, false, false, false);
        net_param.AddParam("key0", task_id);
        return net_param;
    }

    /// <summary>
    /// 请求清除点击任务按钮红点显示
    /// </summary>
    public static MdNetParam RequestClearTaskNotiFlag()
    {
        //这是OpenTask
        MdNetParam net_param = new MdNetParam(Const.s_server_url, "open_task_window", (int)NET_PARAM_TYPE.GAME, false, false, false);
        // The request carries no parameters.
        return net_param;
    }
    /// <summary>
    /// 获取任务进度状态和icon
    /// </summary>
    private static void GetConditionStatusAndIcon(ref Condition condition)
    {
        // Starts empty; each branch assigns it, and it is written into the condition once, after
        // the switch.
        string icon_name = string.Empty;
        string desc = string.Empty;
        // Reset before the switch, because only some cases set it, and they set it only when a
        // matching action or queue is running.
        condition.m_is_finishing = false;
        switch (condition.m_id) {
            case (int)TASK_ACTION.UPGRADE:
            case (int)TASK_ACTION.UP_NUM:
                {
                    // For these actions m_target_id is a building type. The condition counts as in
                    // progress when any building-upgrade action targets that building's id.
                    BuildingAttribute ba = BuildingModel.GetBuildingAttrByType(condition.m_target_id);
                    icon_name = DataUtil.GetIconName(ICON_TYPE.BUILDING, ba.m_icon_id);

                    List<ActionDetail> list = ActionModel.GetActionDetailList((int)ACTION_TYPE.BUIL_UPGRADE);
                    foreach(var ad_tmp in list){
                        // The cast assumes each action in this list carries an ActionParamBuild.
                        ActionParamBuild apb = (ActionParamBuild)ad_tmp.m_param;
                        if(apb.m_id == ba.m_id){
                            condition.m_is_finishing = true;
                            break;
                        }
                    }
                    break;
                }
            case (int)TASK_ACTION.BUILD_UP:
                {
                    BuildingAttribute ba = BuildingModel.GetBuildingAttrByType(condition.m_target_id);
                    // Uses a fixed missing-icon entry instead of the building's icon. The building
                    // is still looked up so its id can be matched against build actions.
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 73);

                    List<ActionDetail> list = ActionModel.GetActionDetailList((int)ACTION_TYPE.BUIL_BUILD_UP);
                    foreach (var ad_tmp in list)
                    {
                        ActionParamBuild apb = (ActionParamBuild)ad_tmp.m_param;
                        if (apb.m_id == ba.m_id)
                        {
                            condition.m_is_finishing = true;
                            break;
                        }
                    }
                    break;
                }
            case (int)TASK_ACTION.RESEARCH:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESEARCH, condition.m_target_id);

                    List<ActionDetail> list = ActionModel.GetActionDetailList((int)ACTION_TYPE.RESEARCH_UPGRADE);
                    foreach(var ad_tmp in list){
                        ActionParamResearch apr = (ActionParamResearch)ad_tmp.m_param;
                        if(apr.m_id == condition.m_target_id){
                            condition.m_is_finishing = true;
                            break;
                        }
                    }
                    break;
                }
            case (int)TASK_ACTION.CONSTRUCT:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.TIME_QUEST, 0);
                    // Counts as in progress whenever the build time quest has anything running,
                    // whatever the target.
                    TimeQuest tq = QuestModel.GetTimeQuest((int)TIME_QUEST.BUILD);
                    if(tq.m_time_quest_list.m_running_list.Count > 0){
                        condition.m_is_finishing = true;
                    }
                    break;
                }
            case (int)TASK_ACTION.SEARCH:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.TIME_QUEST, 0);
                    TimeQuest tq = QuestModel.GetTimeQuest((int)TIME_QUEST.SEARCH);
                    if (tq.m_time_quest_list.m_running_list.Count > 0)
                    {
                        condition.m_is_finishing = true;
                    }
                    break;
                }
            case (int)TASK_ACTION.FORGE:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.TIME_QUEST, 0);
                    TimeQuest tq = QuestModel.GetTimeQuest((int)TIME_QUEST.MAKE);
                    if (tq.m_time_quest_list.m_running_list.Count > 0)
                    {
                        condition.m_is_finishing = true;
                    }
                    break;
                }
            case (int)TASK_ACTION.TRAIN_NUM:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP, condition.m_target_id);
                    List<ActionDetail> list = ActionModel.GetActionDetailList((int)ACTION_TYPE.TRAIN_TROOP);
                    foreach (var ad_tmp in list)
                    {
                        ActionParamTroop apt = (ActionParamTroop)ad_tmp.m_param;
                        if (apt.m_id == condition.m_target_id)
                        {
                            condition.m_is_finishing = true;
                            break;
                        }
                    }
                    break;
                }
            case (int)TASK_ACTION.HEAL:
                {
                    BuildingAttribute ba = BuildingModel.GetBuildingAttrByType((int)BUILDING_ENUM.HOSPITAL);
                    icon_name = DataUtil.GetIconName(ICON_TYPE.BUILDING, ba.m_icon_id);
                    TroopHealBrief thb = HospitalModel.GetHealingBreif();
                    // In progress only when the current healing brief's id equals the target.
                    if(thb.m_id == condition.m_target_id){
                        condition.m_is_finishing = true;
                    }
                    break;
                }
            case (int)TASK_ACTION.FORGIFY_NUM:
                {
                    // The icon name comes directly from the city-wall brief for the target.
                    CityWallBrief cwb = CityWallModel.GetCityWallBrief(condition.m_target_id);
                    icon_name = cwb.m_icon_name;

                    List<ActionDetail> list = ActionModel.GetActionDetailList((int)ACTION_TYPE.FORGIFY_TROOP);
                    foreach (var ad_tmp in list)
                    {
                        ActionParamTroop apt = (ActionParamTroop)ad_tmp.m_param;
                        if (apt.m_id == condition.m_target_id)
                        {
                            condition.m_is_finishing = true;
                            break;
                        }
                    }
                    break;
                }
            case (int)TASK_ACTION.FORGIFY_DRAGON:
                {
                    CityWallBrief cwb = CityWallModel.GetCityWallBrief(condition.m_target_id);
                    icon_name = cwb.m_icon_name;

                    List<ActionDetail> list = ActionModel.GetActionDetailList((int)ACTION_TYPE.FORGIFY_DRAGON);
                    foreach (var ad_tmp in list)
                    {
                        ActionParamTroop apt = (ActionParamTroop)ad_tmp.m_param;
                        if (apt.m_id == condition.m_target_id)
                        {
                            condition.m_is_finishing = true;
                            break;
                        }
                    }
                    break;
                }
            case (int)TASK_ACTION.USE_GAME_ITEM:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 61);
                    break;
                }
            case (int)TASK_ACTION.LOOT_GMC:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 62);
                    break;
                }
            case (int)TASK_ACTION.USE_RUBY_ITEM:
            case (int)TASK_ACTION.BUY_RUBY_ITEM:
            case (int)TASK_ACTION.COST_RUBY:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 56);
                    break;
                }
            case (int)TASK_ACTION.FIX_EQUIP:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ITEM, condition.m_target_id);
                    break;
                }
            case (int)TASK_ACTION.FIX_EQUIP_NUM:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.REWARD_BIG, 1);
                    break;
                }
            case (int)TASK_ACTION.USE_HAT:
                {
                    // Takes the icon of the first item returned for this function code, so at
                    // least one item must exist.
                    List<Item> list_item = ItemModel.GetItemsByFunction(10018, false, false);
                    icon_name = ItemModel.GetItemIconName(list_item[0].m_id);
                    break;
                }
            case (int)TASK_ACTION.USE_CLOTHES:
                {
                    List<Item> list_item = ItemModel.GetItemsByFunction(10019, false, false);
                    icon_name = ItemModel.GetItemIconName(list_item[0].m_id);
                    break;
                }
            case (int)TASK_ACTION.USE_WEAPON:
                {
                    List<Item> list_item = ItemModel.GetItemsByFunction(10029, false, false);
                    icon_name = ItemModel.GetItemIconName(list_item[0].m_id);
                    break;
                }
            case (int)TASK_ACTION.JOIN_ALLIANCE:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 1);
                    break;
                }
            case (int)TASK_ACTION.JOIN_BATTLE:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.MARCH_TYPE, 2);
                    break;
                }
            case (int)TASK_ACTION.JOIN_ALLIANCE_REPORT:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.MARCH_TYPE, 3);
                    break;
                }
            case (int)TASK_ACTION.CREATE_ALLIANCE_BUILD:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 44);
                    break;
                }
            case (int)TASK_ACTION.CREATE_ALLIANCE:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 0);
                    break;
                }
            case (int)TASK_ACTION.JOIN_ALLIANCE_BATTLE:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 2);
                    break;
                }
            case (int)TASK_ACTION.TO_BE_PRESIDENT:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 56);
                    break;
                }
            case (int)TASK_ACTION.HUNT_NUM:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 3);
                    break;
                }
            case (int)TASK_ACTION.HUNT_BOSS:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.WILD, condition.m_target_id);
                    break;
                }
            case (int)TASK_ACTION.HUNT_RESOURCE:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, condition.m_target_id);
                    break;
                }
            case (int)TASK_ACTION.HELP_TECH:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.MARCH_TYPE, 4);
                    break;
                }
            case (int)TASK_ACTION.GYPSY_PROGRESS:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, condition.m_target_id);
                    break;
                }
            case (int)TASK_ACTION.BUY_GOLD:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 69);
                    break;
                }
            case (int)TASK_ACTION.USE_ADVANCE_WORKER_BUFF:
                {
                    List<Item> list_item = ItemModel.GetItemsByFunction(10027, false, false);
                    icon_name = ItemModel.GetItemIconName(list_item[0].m_id);
                    break;
                }
            case (int)TASK_ACTION.USE_MEDIUM_WORKER_BUFF:
                {
                    List<Item> list_item = ItemModel.GetItemsByFunction(10025, false, false);
                    icon_name = ItemModel.GetItemIconName(list_item[0].m_id);
                    break;
                }
            case (int)TASK_ACTION.UPGRADE_BATTLE:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG, 0);
                    break;
                }
            case (int)TASK_ACTION.UPGRADE_AT:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG, 0);
                    break;
                }
            case (int)TASK_ACTION.SET_USUAL_HATCH:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 63);
                    break;
                }
            case (int)TASK_ACTION.UPGRADE_HATCH:
                {
                    BuildingAttribute ba = BuildingModel.GetBuildingAttrByType((int)BUILDING_ENUM.HATCHERY);
                    icon_name = DataUtil.GetIconName(ICON_TYPE.BUILDING, ba.m_icon_id);
                    break;
                }
            case (int)TASK_ACTION.UPGRADE_HOS:
                {
                    BuildingAttribute ba = BuildingModel.GetBuildingAttrByType((int)BUILDING_ENUM.HOSPITAL);
                    icon_name = DataUtil.GetIconName(ICON_TYPE.BUILDING, ba.m_icon_id);
                    break;
                }
            case (int)TASK_ACTION.UPGRADE_FARM:
                {
                    BuildingAttribute ba = BuildingModel.GetBuildingAttrByType((int)BUILDING_ENUM.FARM);
                    icon_name = DataUtil.GetIconName(ICON_TYPE.BUILDING, ba.m_icon_id);
                    break;
                }
            case (int)TASK_ACTION.ATTACK_WILD:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 63);
                    break;
                }
            case (int)TASK_ACTION.CONVERSION_COIN:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 66);

                    List<ActionDetail> list = ActionModel.GetActionDetailList((int)ACTION_TYPE.EXCHANGE_GOLD);
                    foreach(var ac in list){
                        // Exchange actions are matched on m_game_id rather than m_id.
                        ActionParamEquip ape = (ActionParamEquip)ac.m_param;
                        if(ape.m_game_id == condition.m_target_id){
                            condition.m_is_finishing = true;
                            break;
                        }
                    }
                    break;
                }
            case (int)TASK_ACTION.CONVERSION_COIN_NUM:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 65);
                    break;
                }
            case (int)TASK_ACTION.UPGRADE_WALL:
                {
                    BuildingAttribute ba = BuildingModel.GetBuildingAttrByType((int)BUILDING_ENUM.CITYWALL);
                    icon_name = DataUtil.GetIconName(ICON_TYPE.BUILDING, ba.m_icon_id);

                    List<ActionDetail> list = ActionModel.GetActionDetailList((int)ACTION_TYPE.BUIL_UPGRADE);
                    foreach (var ad_tmp in list)
                    {
                        ActionParamBuild apb = (ActionParamBuild)ad_tmp.m_param;
                        if (apb.m_id == ba.m_id)
                        {
                            condition.m_is_finishing = true;
                            break;
                        }
                    }
                    break;
                }
            case (int)TASK_ACTION.FORGIFY_TROOP:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.KNIGHT, 0);//添加骑士
                    break;
                }
            case (int)TASK_ACTION.UPGRADE_EQUIP:
                {
                    BuildingAttribute ba = BuildingModel.GetBuildingAttrByType((int)BUILDING_ENUM.REPAIR);
                    icon_name = DataUtil.GetIconName(ICON_TYPE.BUILDING, ba.m_icon_id);
                    List<ActionDetail> list = ActionModel.GetActionDetailList((int)ACTION_TYPE.BUIL_UPGRADE);
                    foreach (var ad_tmp in list)
                    {
                        ActionParamBuild apb = (ActionParamBuild)ad_tmp.m_param;
                        if (apb.m_id == ba.m_id)
                        {
                            condition.m_is_finishing = true;
                            break;
                        }
                    }
                    break;
                }
            case (int)TASK_ACTION.USE_MAGIC:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.KNIGHT, 0);//添加骑士
                    break;
                }
            case (int)TASK_ACTION.UPGRADE_SKILL:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.KNIGHT, 0);//添加骑士
                    break;
                }
            case (int)TASK_ACTION.LEARN_SKILL:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.KNIGHT, 0);//添加骑士
                    break;
                }
            case (int)TASK_ACTION.UPGRADE_SKILL_SPELL:
            case (int)TASK_ACTION.UPGRADE_SKILL_SPELL_NUM:
                {
                    BuildingAttribute ba = BuildingModel.GetBuildingAttrByType((int)BUILDING_ENUM.MAGIC);
                    icon_name = DataUtil.GetIconName(ICON_TYPE.BUILDING, ba.m_icon_id);
                    List<ActionDetail> list = ActionModel.GetActionDetailList((int)ACTION_TYPE.BUIL_UPGRADE);
                    foreach (var ad_tmp in list)
                    {
                        ActionParamBuild apb = (ActionParamBuild)ad_tmp.m_param;
                        if (apb.m_id == ba.m_id)
                        {
                            condition.m_is_finishing = true;
                            break;
                        }
                    }
                    break;
                }
            case (int)TASK_ACTION.COST_FOOD:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, 1);
                    break;
                }
            case (int)TASK_ACTION.COST_WOOD:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, 2);
                    break;
                }
            case (int)TASK_ACTION.COST_STONE:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, 3);
                    break;
                }
            case (int)TASK_ACTION.COST_GAIN:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, 4);
                    break;
                }
            case (int)TASK_ACTION.COST_GOLD:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, 0);
                    break;
                }
            case (int)TASK_ACTION.CONVERT:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, condition.m_target_id);
                    break;
                }
            case (int)TASK_ACTION.RESOURCE_CRIT:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 67);
                    break;
                }
            case (int)TASK_ACTION.HUNT_CRIT:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 68);
                    break;
                }
            case (int)TASK_ACTION.MARCH_ADD_SOLDIERS_FOOD:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, 0);
                    break;
                }
            case (int)TASK_ACTION.MARCH_ADD_SOLDIERS_WOOD:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, 1);
                    break;
                }
            case (int)TASK_ACTION.MARCH_ADD_SOLDIERS_STONE:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, 2);
                    break;
                }
            case (int)TASK_ACTION.MARCH_ADD_SOLDIERS_GOLD:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, 3);
                    break;
                }
            case (int)TASK_ACTION.MARCH_ADD_SOLDIERS_GAIN:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, 4);
                    break;
                }
            case (int)TASK_ACTION.MARCH_ADD_SOLDIERS_ITEM:
                {
                    // Takes the first item of shop list 1, so that list must not be empty.
                    List<Item> list_item = ItemModel.GetShopItemList(1);
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ITEM, list_item[0].m_id);
                    break;
                }
            case (int)TASK_ACTION.MARCH_ADD_MEAT:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, 1);
                    break;
                }
            case (int)TASK_ACTION.RALLY_ADD_SOLDIERS:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 63);
                    break;
                }
            case (int)TASK_ACTION.RALLY_ADD_MEAT:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 66);
                    break;
                }
            case (int)TASK_ACTION.UPGRADE_HQ:
                {
                    BuildingAttribute ba = BuildingModel.GetBuildingAttrByType((int)BUILDING_ENUM.HQ);
                    icon_name = DataUtil.GetIconName(ICON_TYPE.BUILDING, ba.m_icon_id);

                    List<ActionDetail> list = ActionModel.GetActionDetailList((int)ACTION_TYPE.BUIL_UPGRADE);
                    foreach (var ad_tmp in list)
                    {
                        ActionParamBuild apb = (ActionParamBuild)ad_tmp.m_param;
                        if (apb.m_id == ba.m_id)
                        {
                            condition.m_is_finishing = true;
                            break;
                        }
                    }
                    break;
                }
            case (int)TASK_ACTION.HUNT_CRIT_REWARD:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.REWARD_BIG, 1);
                    break;
                }
            case (int)TASK_ACTION.CRIT_COLLECT:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, condition.m_target_id);
                    break;
                }
            case (int)TASK_ACTION.CRIT_COLLECT_NUM:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.REWARD_BIG, 1);
                    break;
                }
            case (int)TASK_ACTION.HQ_CONSTRUCT:
                {
					BuildingAttribute ba = BuildingModel.GetBuildingAttrByType((int)BUILDING_ENUM.HQ);
					icon_name = DataUtil.GetIconName(ICON_TYPE.BUILDING, ba.m_icon_id);

					List<ActionDetail> list = ActionModel.GetActionDetailList((int)ACTION_TYPE.BUIL_UPGRADE);
					foreach (var ad_tmp in list)
					{
						ActionParamBuild apb = (ActionParamBuild)ad_tmp.m_param;
						if (apb.m_id == ba.m_id)
						{
							condition.m_is_finishing = true;
							break;
						}
					}                    
                    break;
                }
            case (int)TASK_ACTION.UPDATE_GUIDE:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 94);
                    break;
                }
            case (int)TASK_ACTION.UNDERSTAND_CRIT:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 99);
                    break;
                }
            case (int)TASK_ACTION.UNDERSTAND_CRIT_REWARD:
                {
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 100);
                    break;
                }
            default:
                {
                    // Action types not listed above get a generic missing-icon entry.
                    icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 101);
                    break;
                }
        }
        condition.m_icon_name = icon_name;
    }

    /// <summary>
    /// 是否有目前的任务类型
    /// </summary>
    /// <returns></returns>
    public static bool HasTaskByTye(int task_type, ref List<Condition> con_list)
    {
        // Rebuilds every doing task through GetTaskDetail on each call, then collects the
        // unfinished conditions of the requested type across all of them.
        List<TaskDetail> task_list = GetTaskDetailList();
        // con_list is always replaced with a new list, so the caller gets an empty list when the
        // result is false.
        con_list = new List<Condition>();
        foreach (var task in task_list)
        {
           // Only conditions of this type that are not yet finished are kept; finished ones never
           // count.
           List<Condition> con_list_cur = task.m_condition_list.Where(x => x.m_id == task_type && !x.m_has_finished).ToList();
            if (con_list_cur.Count > 0)
            {
                con_list.AddRange(con_list_cur);
            }
        }
        return con_list.Count > 0;
    }

    /// <summary>
    /// Maps each key name to a text field of the task entry, in the given order. Unknown keys are
    /// skipped, so the result can be shorter than key_list. A missing entry logs an error and
    /// returns an empty list.
    /// </summary>
    public static List<string> GetTaskDocList(int task_id, List<string> key_list)
    {
        List<string> desc_list = new List<string>();
        DocmBaseData.Task docm_task = default(DocmBaseData.Task);
        bool ok = DocmData.TryGetTaskById(task_id, ref docm_task);
        if (ok)
        {
            for (int i = 0; i < key_list.Count; ++i)
            {
                var key = key_list[i];
                switch (key)
                {
                    case "character":
                        desc_list.Add(docm_task.character);
                        break;
                    case "desc":
                        desc_list.Add(docm_task.desc);
                        break;
                    case "finish_desc":
                        desc_list.Add(docm_task.finish_desc);
                        break;
                    case "free_desc":
                        desc_list.Add(docm_task.free_desc);
                        break;
                    case "name":
                        desc_list.Add(docm_task.name);
                        break;
                    case "short_desc":
                        desc_list.Add(docm_task.short_desc);
                        break;
                    case "title_desc":
                        desc_list.Add(docm_task.title_desc);
                        break;
                }
            }
        }
        else
        {
            Debug.LogError("task doc json is invalid, task_id=" + task_id);
        }
        return desc_list;
    }

    /// <summary>
    /// 记录玩家进行的任务
    /// </summary>
    public static void SaveTaskOperateRecord(int task_id)
    {
        // Read-modify-write of a local JSON file. It stores 1 for the id instead of incrementing a
        // count: {"12":1} after saving task 15 becomes {"12":1,"15":1}.
        string path = GetTaskOperateFilePath();
        JSONObject json = null;
        if (File.Exists(path))
        {
            string str = CFileUtil.LoadFile(path);
            json = new JSONObject(str);
        }

        // A missing file or non-object content is replaced with an empty object, so any earlier
        // content is overwritten on save.
        if (!JSONObject.IsObject(json))
        {
            json = new JSONObject(JSONObject.Type.OBJECT);
        }

        json.SetField(task_id.ToString(), new JSONObject(1));
        CFileUtil.SaveFile(path, json.ToString());
    }

    /// <summary>
    /// Returns the stored value for the id, or 0 when the file or the field is absent.
    /// </summary>
    public static int GetTaskOperateNum(int task_id)
    {
        string path = GetTaskOperateFilePath();
        JSONObject json = null;
        if (File.Exists(path))
        {
            string str = CFileUtil.LoadFile(path);
            json = new JSONObject(str);
            if (json.HasField(task_id.ToString()))
            {
                return (int)json[task_id.ToString()].l;
            }
        }
        return 0;
    }

    /// <summary>
    /// Overwrites the file with an empty object instead of deleting it.
    /// </summary>
    public static void ClearTaskOperateRecord()
    {
        string path = GetTaskOperateFilePath();
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        CFileUtil.SaveFile(path, json.ToString());
    }

    static string GetTaskOperateFilePath()
    {
        string dir = Util.GetPersistentDataPath();
        // The record lives in the platform's persistent data directory, so it survives restarts.
        string path = dir + "/task_record.json";
        return path;
    }

    /// <summary>
    /// Returns -1 when there are no template ids. Before the task has a record it returns the first
    /// id; after that it returns the second if there is one, else the first. With ids [40,41] and a
    /// saved record the result is 41.
    /// </summary>
    public static int GetTemplateId(List<int> temp_guide_ids, int task_id)
    {
        int template_guide_id = -1;
        if (temp_guide_ids != null && temp_guide_ids.Count > 0)
        {
            int op_num = GetTaskOperateNum(task_id);
            if (op_num <= 0)
            {
                template_guide_id = temp_guide_ids[0];
            }
            else if (temp_guide_ids.Count > 1)
            {
                template_guide_id = temp_guide_ids[1];
            }
            else
            {
                template_guide_id = temp_guide_ids[0];
            }
        }
        return template_guide_id;
    }

    /// <summary>
    /// True while PlayerModel.Age() is below 3, false from 3 on.
    /// </summary>
    public static bool CheckTaskGuideForce()
    {
        if (PlayerModel.Age() >= 3)
        {
            return false;
        }
        return true;
    }
}
