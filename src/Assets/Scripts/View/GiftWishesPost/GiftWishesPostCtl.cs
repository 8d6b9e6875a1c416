/*
 * Drives the wish message step of gift sending: action_open stores the recipients and gift id
 * chosen in the member selection window, plus an optional callback. action_send_btn posts the gift
 * with the typed text and, on success, closes both windows and refreshes the shop.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class GiftWishesPostCtl : WindowBaseCtl
{
    /// <summary>
    /// Message broadcast with m_call_back_param when the back button is pressed; an empty string
    /// means no callback.
    /// </summary>
    string m_action_callback;
    
    Hashtable m_call_back_param;

    Dictionary<int, PlayerBrief> m_selected_member_dic = new Dictionary<int, PlayerBrief>();

    int m_cur_gift_id = -1;
    
    public override IEnumerator action_open(Hashtable map)
    {
        m_action_callback = string.Empty;
        if (map.ContainsKey("callback"))
        {
            m_action_callback = (string)map["callback"];
        }
        
        m_call_back_param = new Hashtable();
        if (map.ContainsKey("callback_param"))
        {
            m_call_back_param = (Hashtable)map["callback_param"];
        }

        // Required; the user-id-keyed selection handed over from the member selection window.
        m_selected_member_dic = (Dictionary<int, PlayerBrief>)map["member_list"];
        
        if (map.ContainsKey("gift_id"))
        {
            m_cur_gift_id = (int)map["gift_id"];
        }
        
        // Base opening finishes before the view is rendered with the same map.
        yield return StartCoroutine(base.action_open(map));
        RenderView(map);
    }

    public IEnumerator action_send_btn(Hashtable hash_param)
    {
        string content = (string)hash_param["wishes_desc"];

        // Only the user ids are sent, in the dictionary's enumeration order.
        List<int> user_list = new List<int>();
        user_list.Clear();
        foreach (KeyValuePair<int, PlayerBrief> user in m_selected_member_dic)
        {
            user_list.Add(user.Key);
        }

        
        MdNetParam mdnp = GiftModel.RequestGiftSendAdd(m_cur_gift_id, content, user_list);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        // On a nonzero error code both windows stay open so the user can retry.
        int err_code = NetProtocol.GetErrCode(mdnp, true);
        if (err_code == 0)
        {
            MsgManager.Broadcast(MsgHelper.Action("GiftSelectMember", MsgHelper.action_close), null);
            MsgManager.Broadcast(MsgHelper.Action("GiftWishesPost", MsgHelper.action_close), null);
            
            // 刷新背包
            {
                Hashtable rparam = new Hashtable();
                rparam.Add("need_re_pos", false);
                MsgManager.Broadcast(MsgHelper.Action("Shop", MsgHelper.action_refresh), rparam);
            }
        }
        yield break;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// Back fires the stored callback first, if any, then renders the close through the map.
    /// </summary>
    public IEnumerator action_wishes_back_btn(Hashtable map)
    {
        if (!string.IsNullOrEmpty(m_action_callback))
        {
            MsgManager.Broadcast(m_action_callback, m_call_back_param);
        }
        
        RenderView(map);
        yield break;
    }
}
