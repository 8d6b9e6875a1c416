/*
 * Fills the alliance details window from the AllianceBrief that the controller puts in the map
 * under "alliance_brief", and picks which buttons the viewer sees. view_init builds three
 * TabGroups: the role panel, the join or no-join button, and the enabled or disabled diplomacy
 * button. SetAllianceDetailContent sets the texts and icons. It then chooses tabs by three things:
 * whether the player is in an alliance, whether they can manage it, and whether the shown alliance
 * is their own.
 */
using System.Collections;

public class AllianceDetailsView : WindowBaseView
{
    UIPlayTween m_play_tween;

    /// <summary>
    /// Holds the four role panels; SetAllianceDetailContent selects exactly one of them on each
    /// open.
    /// </summary>
    TabGroup m_basic_detail_btn = new TabGroup();
    TabGroup m_request_join_status = new TabGroup();

    TabGroup m_diplomacy_btn_tab = new TabGroup();

    CameraView m_camera = new CameraView();

    public override void view_init(Hashtable map)
    {
       
        m_ui_container["bg_root"]["title_lb"].text = DocmData.GetLabel(28363);
        base.view_init(map);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_basic_detail_btn.AddTab(m_ui_container["chancellor_view_other_alliance"].transform);
        m_basic_detail_btn.AddTab(m_ui_container["chancellor_view_his_alliance"].transform);
        m_basic_detail_btn.AddTab(m_ui_container["member_view_alliance"].transform);
        m_basic_detail_btn.AddTab(m_ui_container["no_alliance_player_view_alliance"].transform);
        m_request_join_status.AddTab(m_ui_container["can_request_to_jion_btn"].transform);
        m_request_join_status.AddTab(m_ui_container["no_request_to_jion_btn"].transform);

        m_diplomacy_btn_tab.AddTab(m_ui_container["unable_diplomacy_btn"].transform);
        m_diplomacy_btn_tab.AddTab(m_ui_container["diplomacy_btn"].transform);

        m_camera.Init(m_ui_container["text_box"].transform, CameraView.ScrollDirection.Vertical);
    }
    public override IEnumerator view_open(Hashtable map)
    {
        // The base open is started without waiting for it to finish, so the content below is set
        // in the same call.
        StartCoroutine(base.view_open(map));
        Util.SetActive(m_trans, true);
        m_play_tween.Play(true);

        SetAllianceDetailContent(map);

        yield break;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        m_play_tween.Play(false);
        yield break;
    }

    void SetAllianceDetailContent(Hashtable map)
    {
        
        AllianceBrief brief = (AllianceBrief)map["alliance_brief"];
        
        // The nick and name are joined by '&' through label 76, and the result is limited to 17 by
        // ConstrainStringSafe. The description further down is limited to 150 the same way.
        m_ui_container["alliance_name"].text = UiUtil.ConstrainStringSafe(DocmData.GetEscLabel(76, brief.m_nick_name+"&"+brief.m_name), 17,true);
        
        m_ui_container["alliance_leader_name"].text = DocmData.GetEscLabel(28109, DataUtil.GetFullUserName(brief.m_owner_name, brief.m_kid, brief.m_nick_name, true));
        
        m_ui_container["alliance_icon"].icon = brief.m_flag_big_icon_name;
        
        m_ui_container["force_lb"].text = Util.LongValueToCommaString(brief.m_force);
        
        m_ui_container["kills_lb"].text = Util.LongValueToCommaString(brief.m_force_kill);
        
        m_ui_container["gift_level_lb"].text = brief.m_gift_level.ToString();
        
        m_ui_container["member_num_lb"].text = brief.m_member_num.ToString();
        
        m_ui_container["alliance_language"].text = AllianceModel.GetLanguageDesc(brief.m_language_id);

        m_ui_container["alliance_diplomacy"].text = AllianceModel.GetAllianceRelationDesc(brief.m_relation);

        m_ui_container["alliance_desc"].text = UiUtil.ConstrainStringSafe(brief.m_desc, 150, true);

        AllianceModel.SetAllianceStar(m_ui_container["alliance_level_root"].transform, brief.m_al_star);
        
        // Refreshed after the description text is set, so the scroll view fits it.
        m_camera.UpdateView(true, false, true);

        AllianceDetail sel_alliance_detail = AllianceModel.GetSelfAlliance();
        PlayerDetail sel_player_detail = PlayerModel.GetSelfPlayerDetail();
 
        // A player in no alliance gets the outsider panel. Joining is refused if this is the
        // alliance in m_beg_alliance_id, or if the alliance has m_for_newhand set and the player's
        // m_newhand_alliance_status isn't 2. Otherwise the join button is shown.
        if(!AllianceModel.HasJoin() )
        {
            m_basic_detail_btn.SetTab(m_ui_container["no_alliance_player_view_alliance"].transform);
            PlayerDetail self = PlayerModel.GetSelfPlayerDetail();
            if (brief.m_id == self.m_beg_alliance_id || (brief.m_for_newhand && self.m_newhand_alliance_status != 2))
            {
                m_request_join_status.SetTab(m_ui_container["no_request_to_jion_btn"].transform);
            }
            else
            {
                m_request_join_status.SetTab(m_ui_container["can_request_to_jion_btn"].transform);
            }

        }
        else if( AllianceModel.CanManageAlliance())
        {
            // A manager viewing their own alliance gets the his_alliance panel only with position
            // id 6. Any other manager of it gets the other_alliance panel with diplomacy disabled.
            if(sel_alliance_detail.m_id == brief.m_id)
            {
                if(sel_player_detail.m_alliance_position_id == 6)
                {
                    m_basic_detail_btn.SetTab(m_ui_container["chancellor_view_his_alliance"].transform);
                }
                else
                {
                    m_basic_detail_btn.SetTab(m_ui_container["chancellor_view_other_alliance"].transform);
                    m_diplomacy_btn_tab.SetTab(m_ui_container["unable_diplomacy_btn"].transform);
                }
            }
            else
            {
                // For a different alliance, managers get the other_alliance panel, and diplomacy
                // is disabled when that alliance has m_for_newhand set.
                m_basic_detail_btn.SetTab(m_ui_container["chancellor_view_other_alliance"].transform);
                if (brief.m_for_newhand)
                {
                    m_diplomacy_btn_tab.SetTab(m_ui_container["unable_diplomacy_btn"].transform);
                }
                else
                {
                    m_diplomacy_btn_tab.SetTab(m_ui_container["diplomacy_btn"].transform);
                }            
            }
        }
        else
        {
            // Members who can't manage get the member panel; the join and diplomacy tabs are not
            // touched on this path.
            m_basic_detail_btn.SetTab(m_ui_container["member_view_alliance"].transform);
        }
    }
}
