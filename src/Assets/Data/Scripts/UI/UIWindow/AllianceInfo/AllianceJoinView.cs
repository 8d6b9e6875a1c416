/*
 * Shows the join notice, using the "is_first" flag from the controller to choose between the
 * first-join and normal-join panels. view_init prepares the three roots and registers both panels
 * in one TabGroup. view_open sets the header and guide icons, selects the panel, and fills the
 * reward label only on a first join.
 */
using System.Collections;

public class AllianceJoinView : WindowBaseView
{
    UIPlayTween m_play_tween;
    TabGroup m_advatage_tab;
    public override void view_init(Hashtable map)
    {
        base.view_init(map);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_ui_container.Prepare("itme_info_root",
                                "first_time_join_alliance_status",
                                "normal_join_alliance_status");
        m_advatage_tab = new TabGroup();
        m_advatage_tab.AddTab(m_ui_container["normal_join_alliance_status"].transform);
        m_advatage_tab.AddTab(m_ui_container["first_time_join_alliance_status"].transform);
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        m_play_tween.Play(true);

        m_ui_container["itme_info_root"]["title_right_bg"].icon = DataUtil.GetIconName(1001, 33);
        m_ui_container["guide_pople_icon"].icon = DataUtil.GetIconName(86, 0);

        // The flag must be present in the map; unboxing a missing key throws.
        bool is_first = (bool)(map["is_first"]);
        if (is_first)
        {
            m_advatage_tab.SetTab(m_ui_container["first_time_join_alliance_status"].transform);
            m_ui_container["first_time_join_alliance_status"]["reward_gem_lb"].text = DocmData.GetLabel(28150);
        }
        else
        {
            m_advatage_tab.SetTab(m_ui_container["normal_join_alliance_status"].transform);
        }


        yield break;
    }


    public override IEnumerator view_close(Hashtable map)
    {
        m_play_tween.Play(false);
        yield break;
    }


}
