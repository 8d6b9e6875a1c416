using System.Collections;
using System.Collections.Generic;

using UnityEngine;

//联盟成员列表View
public class AllianceMemberView : WindowBaseView
{
    // 标题项名，成员列表项名
    private const string c_title_item_name = "member_title_item";
    private const string c_member_item_name = "member_list_item";

    // 窗口动画
    private UIPlayTween m_play_tween;

    // 动态列表
    private DynamicScrollObjList m_member_obj_list = new DynamicScrollObjList();

    private Dictionary<int, List<PlayerBrief>> m_member_pos_dic = new Dictionary<int, List<PlayerBrief>>();

    private List<object> m_data_list;

    private bool m_is_self_al;

    private bool m_can_manage;

    private bool m_for_newhand;

    public AllianceMemberView()
    {

    }

    public override void view_init(Hashtable map)
    {
        base.view_init(map);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();

        m_member_obj_list.Init(m_ui_container["member_list_panel"].transform, m_ui_container["member_list_panel"]["member_list_root"].transform, SetItemValue,
            DynamicScrollObjList.ScrollDirection.Vertical, null, null, DragBottomCallback, 0, 50, false);

    }

    public override IEnumerator view_open(Hashtable map)
    {
        StartCoroutine(base.view_open(map));

        Util.SetActive(m_trans, true);

        m_play_tween.Play(true);

        int aid = (int)map["aid"];

        m_can_manage = AllianceModel.CanManageAlliance() && aid > 0;

        m_is_self_al = aid > 0 && aid == UserData.GetAllianceId();

        // 设置联盟成员列表。
        SetMemberContent(map);

        yield break;
    }

    public IEnumerator preview_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);

        m_play_tween.Play(true);

        int aid = (int)map["aid"];

        m_can_manage = AllianceModel.CanManageAlliance() && aid > 0;

        m_is_self_al = aid > 0 && aid == UserData.GetAllianceId();

        // 设置联盟成员列表
        SetMemberContent(map);

        yield break;
    }

    //设置成员页面
    private void SetMemberContent(Hashtable map)
    {
        m_member_pos_dic = (Dictionary<int, List<PlayerBrief>>)map["mp_dic"];

        bool re_pos = (bool)map["re_pos"];

        m_for_newhand = (bool)map["for_newhand"];

        List<string> play_name_list = new List<string>();

        m_data_list = new List<object>();
        for (int pos_id = 6; pos_id > 0; pos_id--)
        {
            if (!m_member_pos_dic.ContainsKey(pos_id)) continue;

            m_data_list.Add(pos_id);
            play_name_list.Add(c_title_item_name);

            List<PlayerBrief> pb_list = m_member_pos_dic[pos_id];
            foreach (PlayerBrief item in pb_list)
            {
                m_data_list.Add(item);
                play_name_list.Add(c_member_item_name);
            }
        }

        m_member_obj_list.SetItemListByMaxIdx(play_name_list, re_pos, false, null, true);
    }

    public override IEnumerator view_close(Hashtable map)
    {
        m_play_tween.Play(false);
        yield break;
    }

    private void SetItemValue(Transform go, int index)
    {
        if (go.name.Contains(c_title_item_name))
        {
            SetAllianceMemberTitleItemValue(go, index);
        }
        else if (go.name.Contains(c_member_item_name))
        {
            SetAllianceMemberItemValue(go, index);
        }
    }

    private void SetAllianceMemberTitleItemValue(Transform tran, int index)
    {
        int pos_id = (int)m_data_list[index];
        int member_count = m_member_pos_dic[pos_id].Count;

        DocmBaseData.AlliancePosition alliance_position = new DocmBaseData.AlliancePosition();
        string pos_str = string.Empty;

        if (DocmData.TryAlliancePositionById(pos_id, ref alliance_position))
        {
            pos_str = alliance_position.name;
        }

        m_ui_container[tran]["pos_desc"].text = pos_str;
        m_ui_container[tran]["pos_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_POSITION, pos_id);
        m_ui_container[tran]["population"].text = DocmData.GetEscLabel(8, member_count.ToString() + "&" + AllianceModel.GetAlliancePosNumLimit(pos_id, m_for_newhand));
        m_ui_container[tran]["population_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 20);

        m_ui_container[tran]["bg"].transform.GetComponent<UISprite>().depth = index - 10000;
    }

    private void SetAllianceMemberItemValue(Transform tran, int index)
    {
        PlayerBrief p_detail = (PlayerBrief)m_data_list[index];

        tran.name = Util.AddParam(p_detail.m_user_id) + c_member_item_name;

        m_ui_container[tran]["name_desc"].text = UiUtil.ConstrainStringSafe(p_detail.m_user_name, 15, true);
        m_ui_container[tran]["force_desc"].text = DocmData.GetEscLabel(28215, Util.LongValueToCommaString(p_detail.m_force));
        m_ui_container[tran]["head_icon"].icon = p_detail.m_player_icon_name;
        m_ui_container[tran]["head_icon"].limit_tex_size = 100f;
        m_ui_container[tran]["online_time_desc"].active = false;

        if (p_detail.m_user_id == UserData.GetUserId())
        {
            m_ui_container[tran]["arrow"].active = false;
            m_ui_container[tran]["state_icon"].active = false;
        }
        else if (m_is_self_al)
        {
            m_ui_container[tran]["arrow"].active = true;
            m_ui_container[tran]["state_icon"].active = true;
            if (p_detail.m_is_on_line)
            {
                m_ui_container[tran]["state_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 70);
                if (m_can_manage)
                {
                    m_ui_container[tran]["online_time_desc"].active = true;
                    m_ui_container[tran]["online_time_desc"].text = DocmData.GetLabel(28226);
                }
            }
            else
            {
                m_ui_container[tran]["state_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 71);
                if (m_can_manage)
                {
                    m_ui_container[tran]["online_time_desc"].active = true;
                    m_ui_container[tran]["online_time_desc"].text = Util.TimeToFormatString((int)(TimerManager.GameTime() - p_detail.m_last_online_time));
                }
            }


            m_ui_container[tran]["state_icon"].limit_tex_size = 28f;
        }

        else
        {
            m_ui_container[tran]["state_icon"].active = false;
        }

        m_ui_container[tran]["item_bg"].transform.GetComponent<UISprite>().depth = index - 10000;

    }

    private void DragBottomCallback()
    {
    }

    private void view_bottom_refresh(Hashtable map)
    {
    }
}
