/*
 * Marks the relation chosen in the diplomacy dialog by turning on one of three markers, and shows
 * either the confirm button or the disabled one. Open and each select button all call
 * SetAllianceRelation, which reads the "al_relation" and "not_change" values that
 * AllianceDiplomacyCtl puts in the map.
 */
using System.Collections;

public class AllianceDiplomacyView : WindowBaseView
{
    UIPlayTween m_play_tween;
    public override void view_init(Hashtable map)
    {
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
    }
    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        if (m_play_tween != null)
        {
            m_play_tween.Play(true);
        }

        SetAllianceRelation(map);
        yield return false;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }

        yield return false;
    }

    void view_friend_select_btn(Hashtable map)
    {
        SetAllianceRelation(map);
    }

    void view_hostility_select_btn(Hashtable map)
    {
        SetAllianceRelation(map);
    }

    void view_normal_select_btn(Hashtable map)
    {
        SetAllianceRelation(map);
    }

    void SetAllianceRelation(Hashtable map)
    {
        // Both keys must be present; unboxing a missing key throws.
        int relation = (int)map["al_relation"];
        bool not_change = (bool)map["not_change"];

        switch (relation)
        {
            case 0:
                {
                    m_ui_container["friend_sp"].active = false;
                    m_ui_container["hostility_sp"].active = false;
                    m_ui_container["normal_sp"].active = true;
                }
                break;
            // Relations 2 and 3 share the friend marker, just as the controller treats a change
            // from 2 to 3 as no change.
            case 2:
            case 3:
                {
                    m_ui_container["friend_sp"].active = true;
                    m_ui_container["hostility_sp"].active = false;
                    m_ui_container["normal_sp"].active = false;
                }
                break;
            case 1:
                {
                    m_ui_container["friend_sp"].active = false;
                    m_ui_container["hostility_sp"].active = true;
                    m_ui_container["normal_sp"].active = false;
                }
                break;
            // Any other value leaves all three markers as they were.
            default:
                break;
        }

        // Exactly one of the two buttons is active: the disabled one when nothing would change.
        m_ui_container["cant_confirm_btn"].active = not_change;
        m_ui_container["confirm_btn"].active = !not_change;

    }
}
