/*
 * Runs the gem mine setup window by answering its button actions with GemMineModel calls, network
 * requests and broadcast messages, and passes data to the view through the shared Hashtable.
 * action_open stores the mine id and puts the mine detail under "gem_mine_detail" before
 * RenderView, and later actions look the detail up again by m_id. While the building is below its
 * game maximum, CheckHasLevelUp2 polls once a second and broadcasts a refresh when the level
 * changes. Starting, finishing and recalling a dig all end by refreshing GemMine and closing this
 * window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SetGemMineCtl : WindowBaseCtl
{
    /// <summary>
    /// Level of building 64 as seen at open; CheckHasLevelUp2 compares it with the current level to
    /// notice an upgrade.
    /// </summary>
    private int m_level;
    private int m_id;

    public static void Init()
    {
    }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // Without an "id" key the window is shown, but nothing is fetched or rendered.
        if (map.ContainsKey("id"))
        {
            m_id = (int)map["id"];
            m_level = BuildingModel.GetMaxLevel(64);
            // Cancelling first stops a reopen from stacking a second repeating poll on top of the
            // old one.
            CancelInvoke("CheckHasLevelUp2");
            // Polling is started only while the level is below the game maximum for the GemMine
            // function.
            if (m_level != BuildingModel.GetGameMaxLvByFunction(GM2_BuildingFunction.GemMine))
            {
                InvokeRepeating("CheckHasLevelUp2", 1, 1);
            }       

            GemMineDetail cur_detail = GemMineModel.GetGemMineDetailById(m_id);
            // The view's view_open reads this key to fill the window.
            AddParam(map, "gem_mine_detail", cur_detail);
            RenderView(map);
        }
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));

        ClearParam(hash_param);
        RenderView(hash_param);
    }

    private IEnumerator action_close_btn(Hashtable hash_param)
    {
        // Closing goes through a broadcast to this plugin's own action_close rather than a direct
        // call, so the base close and the view render run the same way as for any other closer.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        ClearParam(hash_param);

        yield break;
    }

    private IEnumerator action_ui_mask(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        ClearParam(hash_param);

        yield break;
    }

    private IEnumerator action_start_to_dig_btn(Hashtable hash_param)
    {
        // A nonzero status blocks starting and only shows the reminder; zero puts the detail under
        // "cur_detail", the key that view_start_to_dig_btn reads.
        int status = GemMineModel.GetDiggingStatus();
        if (status != 0)
        {
            GemMineModel.DiggingRemind();
        }
        else
        {
            GemMineDetail cur_detail = GemMineModel.GetGemMineDetailById(m_id);
            AddParam(hash_param, "cur_detail", cur_detail);
            RenderView(hash_param);
        }

        yield break;
    }

    private IEnumerator action_recall_btn(Hashtable hash_param)
    {
        string call_back = MsgHelper.Action("SetGemMine", "action_recall_btn_callback");
        Hashtable call_back_param = new Hashtable();
        string content = DocmData.GetErrorDesc(10253);
        // The confirm dialog names action_recall_btn_callback as its callback, and the end-dig
        // request is sent only from there.
        GemMineModel.GemMineRemind(call_back, content, call_back_param, DocmData.GetLabel(124), DocmData.GetLabel(67021), DocmData.GetLabel(67022));
        yield break;
    }

    private IEnumerator action_recall_btn_callback(Hashtable hash_param)
    {
        MdNetParam net_param = GemMineModel.RequestGemMineEndDig();

        // Refresh and close are broadcast only after the request completes.
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
        MsgManager.Broadcast(MsgHelper.Action("GemMine", "action_refresh"), hash_param);

        Hashtable map = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("SetGemMine", "action_close"), map);
    }

    private IEnumerator action_finish_btn(Hashtable hash_param)
    {
        GemMineDetail cur_detail = GemMineModel.GetGemMineDetailById(m_id);
        // Income is the workers plus rate/10000 of them, truncated by the cast. For example, rate
        // 1500 with 200 workers gives 1500*200/10000 + 200 = 230.
        long m_in_come = (long)(cur_detail.m_rate * cur_detail.m_digging_wokers / 10000.0f + cur_detail.m_digging_wokers);
        MdNetParam net_param = GemMineModel.RequestGemMineCollect(m_in_come);

        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
        MusicManager.Play(Enum_Music.Collect_Mystery_Gift.ToString());
        RenderView(hash_param);
        MsgManager.Broadcast(MsgHelper.Action("GemMine", "action_refresh"), hash_param);

        Hashtable map = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("SetGemMine", "action_close"), map);
    }

    private IEnumerator action_help_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        // Help is opened with the same 64 that is used for the building level.
        hash_table.Add("src_type", 64);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);

        yield break;
    }

    /// <summary>
    /// Runs once a second from InvokeRepeating; on the first level change it bumps m_level,
    /// broadcasts a refresh and stops itself.
    /// </summary>
    private void CheckHasLevelUp2()
    {
        if (!m_trans.gameObject.activeSelf)
        {
            CancelInvoke("CheckHasLevelUp2");
        }
        if (m_level != BuildingModel.GetMaxLevel(64))
        {
            m_level++;
            MsgManager.Broadcast(MsgHelper.Action("SetGemMine", "action_refresh"), new Hashtable());
            CancelInvoke("CheckHasLevelUp2");
        }
    }
}
