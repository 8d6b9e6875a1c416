/*
 * Shows the kick confirmation window, plays its open or close tween when one is attached, and sets
 * the warning icon on each open.
 */
using System.Collections;


public class AllianceKickMembersView : WindowBaseView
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

        m_ui_container[m_trans]["warning_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 18);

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
}
