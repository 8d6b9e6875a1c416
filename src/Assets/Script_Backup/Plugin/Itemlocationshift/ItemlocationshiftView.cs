/*
 * Renders the relocation window from the values the controller puts in the map: the player's
 * current position label, the server and coordinate inputs with their defaults, the item title and
 * a use or buy button state. view_init must run first, because view_open uses the cached tween,
 * the tab group and the prepared container entries. Input callbacks clamp typed coordinates as the
 * player edits them.
 */
using System.Collections;
using UnityEngine;

public class ItemlocationshiftView : WindowBaseView
{
    private UIPlayTween m_play_tween;
    private TabGroupGameobject m_submit_btn_tab_group;

    public override void view_init(Hashtable map)
    {
        m_ui_container.Prepare("cur_pos_content", "cordinate", "item_desc", "title_desc", "submit_btn_status_group", "submit_use_status", "submit_buy_use_status",
            "gems_cost_lb", "item_info", "own_num_lb", "gem_num");
        // The tween may be absent; open and close then fall back to toggling the object directly.
        m_play_tween = this.m_trans.GetComponent<UIPlayTween>();
        m_submit_btn_tab_group = m_ui_container["submit_btn_status_group"].transform.GetComponent<TabGroupGameobject>();
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        if (m_play_tween != null)
        {
            m_play_tween.Play(true);
        }

        // The controller's action_open sets these keys; a missing one makes the unboxing cast
        // throw.
        int cur_svr = (int)map["cur_svr"];
        Coord coord = (Coord)map["cur_coord"];
        Coord d_coord = (Coord)map["default_coord"];

        string loc = coord.m_x.ToString() + '&' + coord.m_y.ToString();

        UITransform l_label = m_ui_container["cur_pos_content"]["cur_pos"];
        int docm_id = 60048;
        PlayerDetail detail = PlayerModel.GetSelfPlayerDetail();
        // The label always shows the player's own server followed by x and y, joined by '&',
        // whatever target server is chosen.
        l_label.text = DocmData.GetEscLabel(docm_id,detail.m_svr_id.ToString()+"&"+loc);

        m_ui_container["cordinate"]["k_root"]["k_input"].inputCallBack = InputCheckK;
        m_ui_container["cordinate"]["x_root"]["x_input"].inputCallBack = InputCheckX;
        m_ui_container["cordinate"]["y_root"]["y_input"].inputCallBack = InputCheckY;

        // The server value goes into both the editable input and the read-only label, so whichever
        // one is shown already holds it.
        m_ui_container["cordinate"]["k_root"]["k_input"].input.value = cur_svr.ToString();
        m_ui_container["cordinate"]["k_root"]["k_cannot_input"]["input_desc"].text = cur_svr.ToString();

        m_ui_container["cordinate"]["x_root"]["x_input"].input.value = d_coord.m_x.ToString();
        m_ui_container["cordinate"]["y_root"]["y_input"].input.value = d_coord.m_y.ToString();
        m_ui_container["cordinate"]["y_root"]["y_input"].input.SetInputHide(true);
        m_ui_container["cordinate"]["x_root"]["x_input"].input.SetInputHide(true);
        m_ui_container["cordinate"]["k_root"]["k_input"].input.SetInputHide(true);

        int item_id = (int)map["item_id"];
        Item UseItem = ItemModel.GetItemById(item_id);
        // A name like "A-B" shows "B". With more parts the second one is still used, and a name
        // without '-' is shown whole.
        string[] name = UseItem.m_name.Split('-');
		if(name.Length >= 2)
		{
			m_ui_container["title_desc"].text = name[1];
		}
		else
		{
			m_ui_container["title_desc"].text = UseItem.m_name;
		}

        // For these items and for item id 1 the server is fixed: the read-only label replaces the
        // input.
        if(item_id == 1 || item_id == ItemModel.MAP_ITEM_ID_CHANGE_SVR_ONLY_TO_CITY ||
            item_id == ItemModel.MAP_ITEM_ID_1 || item_id == ItemModel.MAP_ITEM_ID_CHANGE_SVR_ONLY_TO_WILD)
        {
            m_ui_container["cordinate"]["k_root"]["k_cannot_input"].active = true;
            m_ui_container["cordinate"]["k_root"]["k_input"].active = false;
        }
        else
        {
            m_ui_container["cordinate"]["k_root"]["k_cannot_input"].active = false;
            m_ui_container["cordinate"]["k_root"]["k_input"].active = true;
            m_ui_container["cordinate"]["k_root"]["k_input"].clickable = true;
        }


        // Owned items show the use state with the owned count. Otherwise the buy state shows the
        // current price formatted by Util.LongValueToCommaString.
        if(UseItem.m_own > 0)
        {
            m_submit_btn_tab_group.SetTab(m_ui_container["submit_use_status"].transform);
            m_ui_container["own_num_lb"].text = DocmData.GetEscLabel(123, UseItem.m_own.ToString());
            DataUtil.SetBtnInnerInfo( m_ui_container["item_info"].transform);
        }
        else
        {
            m_submit_btn_tab_group.SetTab(m_ui_container["submit_buy_use_status"].transform);
            //设置按钮显示的物品的信息
            long n_price = ItemModel.GetItemNowPrice(UseItem.m_id);
            m_ui_container["gems_cost_lb"].text = Util.LongValueToCommaString(n_price);
            DataUtil.SetBtnInnerInfo(m_ui_container["gem_num"].transform);
        }
        yield break;
    }

    //window_close
    public override IEnumerator view_close(Hashtable map)
    {        
        // Closing plays the open tween in reverse; without a tween the root object is simply
        // deactivated.
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        yield return false;
    }


    public void InputCheckK()
    {
        CheckSvr(m_ui_container["cordinate"]["k_root"]["k_input"].text, m_ui_container["cordinate"]["k_root"]["k_input"].input);
    }

    public void InputCheckX()
    {
        CheckPosX(m_ui_container["cordinate"]["x_root"]["x_input"].text, m_ui_container["cordinate"]["x_root"]["x_input"].input);
    }

    public void InputCheckY()
    {
        CheckPosY(m_ui_container["cordinate"]["y_root"]["y_input"].text, m_ui_container["cordinate"]["y_root"]["y_input"].input);
    }

    public void CheckPosX(string str_pos, UIInput input)
    {
        bool changed = false;

        int pos;
        int.TryParse(str_pos, out pos);

        // Non-numeric text parses to 0 and becomes 1, and 650 becomes 500. The input is rewritten
        // only when clamped, so valid typing is left alone.
        if (pos < 1) { pos = 1; changed = true; }
        else if (pos > 500) { pos = 500; changed = true; }

        if (changed) { input.value = pos.ToString(); }
    }

    public void CheckPosY(string str_pos, UIInput input)
    {
        bool changed = false;

        int pos;
        int.TryParse(str_pos, out pos);

        // Same clamp as CheckPosX, with 1200 as the upper bound.
        if (pos < 1) { pos = 1; changed = true; }
        else if (pos > 1200) { pos = 1200; changed = true; }

        if (changed) { input.value = pos.ToString(); }
    }

    public void CheckSvr(string str_pos, UIInput input)
    {
        bool changed = false;

        int svr_id;
        int.TryParse(str_pos,out svr_id);

        changed = MdUtil.CheckSvrIdVaild(svr_id);

        if (changed) { input.value = svr_id.ToString(); }
    }
}
