/*
 * Controls the city wall troop detail window. Opening it looks up the troop's brief, detail and
 * total wall buff by troop_id and passes them on to the view. The dismiss action sends the chosen
 * count to the server and then refreshes the wall windows. The troop id, the status and an
 * optional dismiss callback are kept from the open, so a dismiss relies on an earlier open having
 * set them.
 */
using System.Collections;
using System.Collections.Generic;

public class CitywallTroopDetailCtl : WindowBaseCtl
{
    /// <summary>
    /// Set only by an open that carries troop_id, so the dismiss request always uses the most
    /// recently opened troop.
    /// </summary>
    int m_last_troop_id;
    int m_cur_status;
    /// <summary>
    /// Message name broadcast after a successful dismiss in place of the default close-and-reopen
    /// of the wall windows. Empty means the default is used.
    /// </summary>
    private string m_dismiss_callback = string.Empty;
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

            CityWallBrief brief = CityWallModel.GetCityWallBrief(m_last_troop_id);
            // Adding the looked-up values to hash_param carries them on to RenderView, and the
            // view's view_open reads these same brief, detail and buff keys.
            AddParam(hash_param, "brief", brief);

            CityWallDetail detail = CityWallModel.GetCityWallDetail(m_last_troop_id);
            AddParam(hash_param, "detail", detail);

            TroopBuff buff = BuffModel.GetTotalWallBuffById(m_last_troop_id);
            AddParam(hash_param, "buff", buff);

            if (hash_param.ContainsKey("dismiss_callback"))
            {
                m_dismiss_callback = (string)hash_param["dismiss_callback"];
            }
        }

        if(hash_param.Contains("cur_status"))
        {
            m_cur_status = (int)hash_param["cur_status"];
        }

        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        // Cleared here because action_open only overwrites it when dismiss_callback is supplied.
        // Without this, a later open with no callback would reuse the previous one.
        m_dismiss_callback = string.Empty;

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
    // 点击解散按钮
    // -----------------------------------------------------
    IEnumerator action_dismiss_btn(Hashtable map)
    {
        // num_lb holds the count as comma-formatted text. Util.CommaStringToLongValue turns it
        // into a long, which is then printed and parsed again as an int for the request.
        int num = int.Parse(Util.CommaStringToLongValue((string)map["num_lb"]).ToString());

        MdNetParam mdnp = CityWallModel.RequestDefendDismiss(m_last_troop_id, num);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        // On any nonzero error code the method stops here, so no refresh or close messages are
        // sent and the window stays open.
        if (0 != NetProtocol.GetErrCode(mdnp, true))
        {
            yield break;
        }

        if(false == string.IsNullOrEmpty(m_dismiss_callback))
        {
            MsgManager.Broadcast(m_dismiss_callback, new Hashtable());
        }
        else
        {
            // 刷新解散界面
            MsgManager.Broadcast(MsgHelper.Action("CitywallTrain", "action_close"), new Hashtable());
            // Reopens the wall window with the status saved at open time as train_status.
            Hashtable hash_param = new Hashtable();
            hash_param.Add("train_status", m_cur_status);
            MsgManager.Broadcast(MsgHelper.Action("Citywall", "action_open"), hash_param);
        }

        // This window is closed in both branches, after the refresh messages have gone out.
        MsgManager.Broadcast(MsgHelper.Action("CitywallTroopDetail", "action_close"), new Hashtable());

        RenderView(map);
        yield break;
    }
}
