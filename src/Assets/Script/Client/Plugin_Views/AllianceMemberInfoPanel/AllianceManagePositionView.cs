/*
 * Renders the position-picking dialog. It builds one row per assignable rank, marks the member's
 * current rank, and toggles between a disabled and an enabled assign button as the selection
 * changes. The rank list depends on the viewer's own rank read from UserData. Each row's name
 * carries its rank, so clicks and re-selection can parse it back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllianceManagePositionView : WindowBaseView
{
    private UIPlayTween m_play_tween = null;
    private PlayerDetail m_player;
    ObjInstantian m_obj = new ObjInstantian();
    List<Transform> m_trans_list = null;

    public override void view_init(Hashtable map)
    {
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // Rows are placed under pos_list_root by ObjInstantian.
        m_obj.Init(m_ui_container["pos_list_root"].transform, 90, 0, 1, false);
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        if (m_play_tween != null)
            m_play_tween.Play(true);

        SetContent(map);
        yield return false;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        if (m_play_tween != null)
            m_play_tween.Play(false);
        yield return false;
    }

    void SetContent(Hashtable map)
    {
        m_player = (PlayerDetail)map[ActionParam.PLAYER];

        int self_pos = UserData.GetAlliancePos();
        // Non-chancellors can assign ranks up to ALLIANCE_LIEUTENANT_GEN; a chancellor's list also
        // includes the chancellor rank.
        int pos_num = (int)ALLIANCE_RANK.ALLIANCE_LIEUTENANT_GEN;
        m_trans_list = new List<Transform>();
        if (self_pos == (int)ALLIANCE_RANK.ALLIANCE_CHANCELLOR)
        {
            pos_num = (int)ALLIANCE_RANK.ALLIANCE_CHANCELLOR;
            // Both branches move pos_list_root to the height of chancellor_pos, keeping its x and
            // z.
            Vector3 old_pos = m_ui_container["pos_list_root"].transform.localPosition;
            Vector3 new_pos = m_ui_container["chancellor_pos"].transform.localPosition;
            old_pos.y = new_pos.y;
            m_ui_container["pos_list_root"].transform.localPosition = old_pos;
        }
        else
        {
            pos_num = (int)ALLIANCE_RANK.ALLIANCE_LIEUTENANT_GEN;
            Vector3 old_pos = m_ui_container["pos_list_root"].transform.localPosition;
            old_pos.y = m_ui_container["chancellor_pos"].transform.localPosition.y;
            m_ui_container["pos_list_root"].transform.localPosition = old_pos;
        }

        // Creates pos_num - 1 rows, which the loop below fills.
        int count = pos_num - 1;
        m_obj.Instantiate(count, ref m_trans_list, true);
        // Ranks below ALLIANCE_CHANNEL_GENERAL shift down by one and ranks above it by two, so
        // slot numbers are consecutive with no gap for the skipped rank. Indexing from count - 1
        // then places higher ranks earlier in the list.
        for (int i = (int)ALLIANCE_RANK.ALLIANCE_GENERAL; i <= pos_num; i++)
        {
            int temp_pos = i;
            if (temp_pos == (int)ALLIANCE_RANK.ALLIANCE_CHANNEL_GENERAL)
            {
                continue;
            }
            else if (temp_pos > (int)ALLIANCE_RANK.ALLIANCE_CHANNEL_GENERAL)
            {
                temp_pos -= 2;
            }
            else
            {
                temp_pos--;
            }
            SetPosInfo(m_trans_list[count - 1 - temp_pos], i);
        }
        // Assign starts disabled until a rank other than the member's own is picked.
        m_ui_container["cant_assign_btn"].active = true;
        m_ui_container["assign_btn"].active = false;
    }

    void SetPosInfo(Transform trans, int pos)
    {
        // The rank is stored in the name through Util.AddParam and read back by the controller's
        // action__d_pos_item and by view__d_pos_item.
        trans.name = Util.AddParam(pos) + StringDefines.POS_ITEM;
        m_ui_container[trans]["select_sp"].active = (m_player.m_alliance_position_id == pos ? true : false);

        DocmBaseData.AlliancePosition alliance_position = new DocmBaseData.AlliancePosition();
        string name = string.Empty;
        // A rank without a position record shows an empty name.
        if (DocmData.TryAlliancePositionById(pos, ref alliance_position))
        {
            name = alliance_position.name;
        }
        m_ui_container[trans]["pos_desc"].text = name;
        m_ui_container[trans]["pos_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_POSITION, pos);
    }

    void view__d_pos_item(Hashtable map)
    {
        int pos = (int)map[ActionParam.POS];

        foreach (Transform tran in m_trans_list)
        {
            string item_name = tran.name;
            System.Collections.Generic.List<string> param_list = Util.GetParamList(item_name);
            int temp_pos = 0;
            int.TryParse(param_list[0], out temp_pos);
            // Only the row whose parsed rank equals the chosen one shows its selection sprite.
            m_ui_container[tran]["select_sp"].active = (pos == temp_pos ? true : false);
        }

        // Picking the member's current rank disables assign again.
        bool same_pos = (m_player.m_alliance_position_id == pos ? true : false);
        m_ui_container["cant_assign_btn"].active = same_pos;
        m_ui_container["assign_btn"].active = !same_pos;
    }
}
