/*
 * Draws the gem mine setup window. view_init registers the start and recall panels as tabs.
 * view_open shows the window, plays its tween, loads the background and hands the detail from
 * "gem_mine_detail" to SetInfo, which picks the free, digging or finished layout by m_status.
 * SetInfo stores the detail and its times in fields that the countdown timer SetInTraining and the
 * slider and input handlers read later. When the countdown passes the end time, the view
 * broadcasts action_open again so the controller reloads the detail.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SetGemMineView : WindowBaseView
{
    private UIPlayTween m_play_tween;
    /// <summary>
    /// Switches between the start panel and the recall panel, the two transforms registered in
    /// view_init.
    /// </summary>
    private TabGroup m_item_statu = new TabGroup();
    /// <summary>
    /// These are prepared in the container before they are added as tabs, so the lookups in
    /// view_init find them.
    /// </summary>
    private static string[] needAddWidgetObj = new string[] { "gem_mine_start_item_status", "gem_mine_recall_item_status" };

    /// <summary>
    /// Copied from the detail in SetInfo; SetInTraining uses them for the countdown and the
    /// progress bar.
    /// </summary>
    private long m_end_time;
    private long m_start_time;

    /// <summary>
    /// Starts as an empty detail, so the slider and input handlers don't dereference null before
    /// SetInfo stores the real one.
    /// </summary>
    private GemMineDetail m_cur_detail = new GemMineDetail();

    public override void view_init(Hashtable map)
    {
        base.view_init(map);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_ui_container.Prepare(needAddWidgetObj);
        m_item_statu.AddTab(m_ui_container["gem_mine_start_item_status"].transform);
        m_item_statu.AddTab(m_ui_container["gem_mine_recall_item_status"].transform);
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);

        if (m_play_tween)
        {
            m_play_tween.Play(true);
        }

        //设置宝石矿背景
        IconCtrl.LoadIcon(m_ui_container["pop_window_down_root"]["page_bg"]["paper_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 32));

        // Put here by the controller's action_open.
        GemMineDetail cur_detail = (GemMineDetail)map["gem_mine_detail"];
        SetInfo(cur_detail);

        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        yield break;
    }

    /// <summary>
    /// Basic info is always drawn, and the status then picks one layout; any status other than 0, 1
    /// or 2 leaves the status panels as they were.
    /// </summary>
    private void SetInfo(GemMineDetail cur_detail)
    {
        SetItemInfo(cur_detail);
        m_cur_detail = cur_detail;
        m_start_time = cur_detail.m_start_time;
        m_end_time = cur_detail.m_end_time;

        int status = cur_detail.m_status;
        switch (status)
        {
            //空闲
            case 0:
                SetFreeInfo(cur_detail);
                break;
            //挖取中
            case 1:
                SetDiggingInfo(cur_detail);
                break;
            //已完成
            case 2:
                SetFinishInfo(cur_detail);
                break;
        }
    }

    private void SetItemInfo(GemMineDetail cur_detail)
    {
        // m_rate is divided by 100 and shown with two decimals, so 1500 displays as 15.00; the
        // income formulas divide the same field by 10000.
        m_ui_container["gem_mine_item_basic_root"]["reward_rate"].text = DocmData.GetEscLabel(67001, GemMineModel.SetDecimal(cur_detail.m_rate / 100f, 2));
        m_ui_container["gem_mine_item_basic_root"]["item_name"].text = cur_detail.m_name;

        long m_day = cur_detail.m_day;
        // Exactly one day uses one label, and any other count uses the other.
        if (m_day == 1)
        {
            m_ui_container["gem_mine_item_basic_root"]["total_time"].text = DocmData.GetEscLabel(67036, Util.LongValueToCommaString(m_day));
        }
        else
        {
            m_ui_container["gem_mine_item_basic_root"]["total_time"].text = DocmData.GetEscLabel(67031, Util.LongValueToCommaString(m_day));
        }
        m_ui_container["gem_mine_item_basic_root"]["item_icon_sp"].icon = cur_detail.m_icon_name;
    }

    private void SetFreeInfo(GemMineDetail cur_detail)
    {
        int worker_need = 0;
        int expect_get = 0;

        m_item_statu.SetTab("gem_mine_start_item_status");

        // The default worker count is the player's gems clamped to [m_min_workers, m_max_workers],
        // and the slider is placed to match.
        if (UserData.GetGems() >= cur_detail.m_max_workers)
        {
            m_ui_container["item_train_slider"].sliderValue = 1f;
            m_ui_container["item_train_slider_input"]["num_lb"].text = Util.LongValueToCommaString(cur_detail.m_max_workers);
            worker_need = cur_detail.m_max_workers;
        }
        else if (UserData.GetGems() >= cur_detail.m_min_workers)
        {
            // This branch runs only when min <= gems < max, so max - min is positive. For example,
            // min 100, max 500 and gems 300 give (300-100)/400 = 0.5.
            float slider_value = (UserData.GetGems() - cur_detail.m_min_workers) / (float)(cur_detail.m_max_workers - cur_detail.m_min_workers);
            m_ui_container["item_train_slider"].sliderValue = slider_value;
            m_ui_container["item_train_slider_input"]["num_lb"].text = Util.LongValueToCommaString(UserData.GetGems());
            worker_need = UserData.GetGems();
        }
        else
        {
            m_ui_container["item_train_slider"].sliderValue = 0;
            m_ui_container["item_train_slider_input"]["num_lb"].text = Util.LongValueToCommaString(cur_detail.m_min_workers);
            worker_need = cur_detail.m_min_workers;
        }

        // Expected yield adds m_rate/10000 of the workers, rounded. For example, 300 workers at
        // rate 1500 give round(45) + 300 = 345.
        expect_get = Mathf.RoundToInt(worker_need * cur_detail.m_rate / 10000f) + worker_need;
        m_ui_container["gem_mine_item_basic_root"]["worker_num"].text = DocmData.GetEscLabel(67002, Util.LongValueToCommaString(worker_need));
        m_ui_container["gem_mine_item_basic_root"]["expect_gem_num"].text = DocmData.GetEscLabel(67003, Util.LongValueToCommaString(expect_get));
        // Digging is allowed here as long as the gems reach the minimum.
        if (UserData.GetGems() >= cur_detail.m_min_workers)
        {
            m_ui_container["can_dig_status"].SetTab();
        }
        else
        {
            m_ui_container["cant_dig_status"].SetTab();
        }
    }

    private void SetDiggingInfo(GemMineDetail cur_detail)
    {
        m_item_statu.SetTab("gem_mine_recall_item_status");

        m_ui_container["items_recall_train_status"].SetTab();
        // Updates the countdown at once and then every 0.9 seconds; SetInTraining cancels itself
        // when the info item is hidden or the time runs out.
        InvokeRepeating("SetInTraining", 0, 0.9f);
        // time_desc is shown only while digging; SetFinishInfo hides it.
        m_ui_container["gem_requirement_info_item"]["time_desc"].active = true;

        int expect_get = Mathf.RoundToInt(cur_detail.m_rate * cur_detail.m_digging_wokers / 10000f + cur_detail.m_digging_wokers);
        m_ui_container["gem_mine_item_basic_root"]["worker_num"].text = DocmData.GetEscLabel(67002, Util.LongValueToCommaString(cur_detail.m_digging_wokers));
        m_ui_container["gem_mine_item_basic_root"]["expect_gem_num"].text = DocmData.GetEscLabel(67027, Util.LongValueToCommaString(expect_get));
    }

    private void SetFinishInfo(GemMineDetail cur_detail)
    {
        m_item_statu.SetTab("gem_mine_recall_item_status");
        m_ui_container["items_finish_train_status"].SetTab();
        m_ui_container["gem_requirement_info_item"]["time_desc"].active = false;

        int expect_get = Mathf.RoundToInt(cur_detail.m_rate * cur_detail.m_digging_wokers / 10000f + cur_detail.m_digging_wokers);
        m_ui_container["gem_mine_item_basic_root"]["worker_num"].text = DocmData.GetEscLabel(67002, Util.LongValueToCommaString(cur_detail.m_digging_wokers));
        m_ui_container["gem_mine_item_basic_root"]["expect_gem_num"].text = DocmData.GetEscLabel(67027, Util.LongValueToCommaString(expect_get));
        // A finished dig shows a full progress bar without starting the timer.
        m_ui_container["gem_requirement_info_item"]["item_progress_bar"].sliderValue = 1f;
    }

    public IEnumerator view_start_to_dig_btn(Hashtable hash_param)
    {
        GemMineDetail cur_detail = (GemMineDetail)hash_param["cur_detail"];
        // The input may hold comma grouping, and the round trip through CommaStringToLongValue
        // yields plain digits for int.Parse.
        string worker_str = m_ui_container["item_train_slider_input"].input.value;
        int level = BuildingModel.GetMaxLevel(64);
        worker_str = Util.CommaStringToLongValue(worker_str).ToString();

        int worker_num = int.Parse(worker_str);
        int total_time = cur_detail.m_total_time;
        //挖掘矿坑
        MdNetParam net_param = GemMineModel.RequestGemMineStartDig(worker_num, total_time, cur_detail.m_id, level);

        // Sound, refresh and close follow only after the start-dig request completes.
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
        MusicManager.Play(Enum_Music.dig_gem.ToString());
        MsgManager.Broadcast(MsgHelper.Action("GemMine", "action_refresh"), hash_param);

        Hashtable map = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("SetGemMine", "action_close"), map);
    }

    private IEnumerator view_finish_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();

        Transform trans = m_ui_container["item_icon_sp"].transform;
        List<Reward> reward_list = new List<Reward>();
        // One reward of m_type 1, started at the mine icon's position, drives the collect effect.
        Reward reward = new Reward
        {
            m_type = 1
        };
        reward_list.Add(reward);

        // The effect takes screen coordinates, so the icon's world position is converted through
        // the UI camera.
        Vector3 start_pos = UICameraManeger.GetInstance().GetUICamera().WorldToScreenPoint(trans.position);
        CollectEffectParam param = EffectModel.GetSimpleCollectParam(start_pos, reward_list, null, Vector3.zero, false);

        hash_table.Add("collect_effect_parma", param);
        MsgManager.Broadcast(MsgHelper.Action("Effect", "action_collect_effect"), hash_table);

        yield break;
    }

    private void SetInTraining()
    {
        if (!m_ui_container["gem_requirement_info_item"].active)
        {
            CancelInvoke("SetInTraining");
            return;
        }

        // Progress is elapsed time over total time. For example, start 1000, end 2000 and now 1250
        // leave 750, and 750/1000 = 0.75 is shown as 0.25.
        long remain_time = m_end_time - TimerManager.GameTime();
        if (remain_time >= 0)
        {
            // Zero remaining time sets the bar to full directly.
            if (remain_time == 0)
            {
                m_ui_container["gem_requirement_info_item"]["item_progress_bar"].sliderValue = 1f;
            }
            else
            {
                m_ui_container["gem_requirement_info_item"]["item_progress_bar"].sliderValue = ConvertSliderValue((float)remain_time / (m_end_time - m_start_time));
            }
            m_ui_container["gem_requirement_info_item"]["time_desc"].text = Util.SecToDHMS(remain_time);
        }
        else
        {
            // Once the time is past the end, the timer stops and action_open is broadcast with the
            // mine id, so the controller reloads the detail and redraws in the new status.
            CancelInvoke("SetInTraining");
            Hashtable m_hash_table = new Hashtable();
            m_hash_table.Add("id", m_cur_detail.m_id);
            MsgManager.Broadcast(MsgHelper.Action("SetGemMine", "action_open"), m_hash_table);
        }
    }

    /// <summary>
    /// Turns the remaining fraction into the elapsed fraction.
    /// </summary>
    private float ConvertSliderValue(float left)
    {
        return 1f - left;
    }

    public void OnTrainSliderChange()
    {
        // Maps the slider's 0..1 linearly onto [min, max]. For example, min 100, max 500 and
        // slider 0.25 give 100 + 400*0.25 = 200 workers, and at rate 1500 the expected yield is
        // 200*1500/10000 + 200 = 230.
        int normal_num = m_cur_detail.m_max_workers - m_cur_detail.m_min_workers;
        int got_num = Mathf.RoundToInt(normal_num * m_ui_container["item_train_slider"].sliderValue + m_cur_detail.m_min_workers);
        m_ui_container["item_train_slider_input"].input.value = Util.LongValueToCommaString(got_num);
        m_ui_container["gem_mine_item_basic_root"]["worker_num"].text = DocmData.GetEscLabel(67002, Util.LongValueToCommaString(got_num));

        //计算最终产出
        int final_get = Mathf.RoundToInt(got_num * m_cur_detail.m_rate / 10000f + got_num);
        m_ui_container["gem_mine_item_basic_root"]["expect_gem_num"].text = DocmData.GetEscLabel(67003, Util.LongValueToCommaString(final_get));

        // Unlike SetFreeInfo, the can-dig tab here compares the gems with the chosen count, not
        // with the minimum.
        if (UserData.GetGems() >= got_num)
        {
            m_ui_container["can_dig_status"].SetTab();
        }
        else
        {
            m_ui_container["cant_dig_status"].SetTab();
        }
    }

    /// <summary>
    /// Runs when editing of the input ends: it parses the typed count, clamps it into [min, max]
    /// and moves the slider and labels to match.
    /// </summary>
    public void TrainInputOver()
    {
        string input = m_ui_container["item_train_slider_input"].text;
        input = Util.CommaStringToLongValue(input).ToString();
        int num = 0;
        if (string.IsNullOrEmpty(input))
        {
            input = "0";
        }

        // If the text doesn't parse as int, the count is taken from the slider as a fraction of
        // m_max_workers.
        if (!int.TryParse(input, out num))
        {
            num = Mathf.RoundToInt(m_cur_detail.m_max_workers * m_ui_container["item_train_slider"].sliderValue);
        }

        // With min 100 and max 500, typing 1,000 becomes 500 and the slider goes to 1.
        if (num < m_cur_detail.m_min_workers)
        {
            num = m_cur_detail.m_min_workers;
        }
        else if (num > m_cur_detail.m_max_workers)
        {
            num = m_cur_detail.m_max_workers;
        }

        float slider_value = 0f;
        // When min equals max the range is zero, so the slider stays at 0 instead of dividing by
        // zero.
        if (m_cur_detail.m_max_workers - m_cur_detail.m_min_workers > 0)
        {
            slider_value = (num - m_cur_detail.m_min_workers) / (float)(m_cur_detail.m_max_workers- m_cur_detail.m_min_workers);
        }

        m_ui_container["item_train_slider"].sliderValue = slider_value;
        // Written back with comma grouping through UIInput.current, the input that just finished
        // editing.
        UIInput.current.value = Util.LongValueToCommaString(num);
        m_ui_container["gem_mine_item_basic_root"]["worker_num"].text = DocmData.GetEscLabel(67002, Util.LongValueToCommaString(num));

        //计算预期产出
        int expect_get = Mathf.RoundToInt(num * m_cur_detail.m_rate / 10000f + num);
        m_ui_container["gem_mine_item_basic_root"]["expect_gem_num"].text = DocmData.GetEscLabel(67003, Util.LongValueToCommaString(expect_get));
    }
}
