/*
 * Controls the wounded troop detail window. Opening it fetches the wounded brief and detail plus
 * the total wall buff for troop_id and passes them to the view. The abandon action sends the
 * chosen count to the server. After a successful abandon it closes this window and the heal
 * window, then reopens the wall window with the status saved at open.
 */
using System.Collections;
using System.Collections.Generic;

public class CitywallWoundedDetailCtl : WindowBaseCtl
{
    int m_last_troop_id;
    CityWallDetail m_detail;
    int m_cur_status;

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        if (false == gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        if (hash_param.ContainsKey("troop_id"))
        {
            m_last_troop_id = (int)hash_param["troop_id"];

            CityWallBrief brief = CityWallModel.GetCityWallWoundedBrief(m_last_troop_id);
            AddParam(hash_param, "brief", brief);

            m_detail = CityWallModel.GetCityWallWoundedDetail(m_last_troop_id);
            AddParam(hash_param, "detail", m_detail);

            TroopBuff buff = BuffModel.GetTotalWallBuffById(m_last_troop_id);
            AddParam(hash_param, "buff", buff);
        }

        // Kept so the wall window can be reopened with the same train_status after an abandon.
        if (hash_param.Contains("cur_status"))
        {
            m_cur_status = (int)hash_param["cur_status"];
        }

        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    // -----------------------------------------------------
    // 点击关闭按钮
    // -----------------------------------------------------
    IEnumerator action_close_btn(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    // -----------------------------------------------------
    // 点击放弃按钮
    // -----------------------------------------------------
    IEnumerator action_abandon_btn(Hashtable map)
    {
        // The count arrives in num_lb as comma-formatted text. Util.CommaStringToLongValue turns
        // it into a long, which is then parsed as an int.
        int num = int.Parse(Util.CommaStringToLongValue((string)map["num_lb"]).ToString());

        MdNetParam mdnp = CityWallModel.RequestDefendAbandon(m_last_troop_id, num);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        // On any nonzero error code, no window is closed or reopened.
        if (0 != NetProtocol.GetErrCode(mdnp, true))
        {
            yield break;
        }

        // 刷新解散界面
        MsgManager.Broadcast(MsgHelper.Action("CitywallWoundedDetail", "action_close"), new Hashtable());
        // There is no caller-supplied callback in this flow, so on success the close and reopen
        // messages are always sent.
        MsgManager.Broadcast(MsgHelper.Action("CitywallHeal", "action_close"), new Hashtable());

        Hashtable hash_param = new Hashtable();
        hash_param.Add("train_status", m_cur_status);
        MsgManager.Broadcast(MsgHelper.Action("Citywall", "action_open"), hash_param);

        RenderView(map);
        yield break;
    }
}
