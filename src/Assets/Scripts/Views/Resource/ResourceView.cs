/*
 * Drives a window with five resource tabs, with ids gold 0, food 1, wood 2, stone 3 and iron 4,
 * and a scrolling item list for the selected tab. Opening sets the tab icons and broadcasts a
 * Resource refresh. The reply reaches view_refresh, which enables unlocked tabs, labels them and
 * broadcasts the chosen tab's action. The matching view_*_tab then builds the list from the
 * item_list it receives. Use and buy clicks grey the window and swap the pressed button for a
 * loading animation until view_reset_btn restores it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using System.Collections;

public class ResourceView : WindowBaseView {

    UIPlayTween play_tween;
    /// <summary>
    /// Request type of the current contents. It is set on open and by every tab fill, compared in
    /// view_refresh and view_reset_btn, and used as the key for the loading animation.
    /// </summary>
    private BUTTON_TYPE m_cur_btn_type;
    private InstantianObjList m_resource_item_list = new InstantianObjList();
    private ButtonGroup resource_group_btn = new ButtonGroup();
    /// <summary>
    /// Holds one loading animation per button type, added in SetBtnGrayRequest and cleared through
    /// CleanLoadAnim.
    /// </summary>
    private Dictionary<BUTTON_TYPE, GameObject> m_load_list = new Dictionary<BUTTON_TYPE, GameObject>();

    private List<ResourceItemBrief> m_resource_list = new List<ResourceItemBrief>();
    private List<Item> m_resource_item_info_list= new List<Item>();
    /// <summary>
    /// Required amount per resource id. Resources without an entry show the plain owned amount and
    /// the yellow style.
    /// </summary>
    private Dictionary<int, long> m_require_dic = new Dictionary<int, long>(){};
    private List<Item> m_boost_item_list = new List<Item>();
    private ResourceItemBrief m_brief;
    private List<Transform> m_refresh_trans_list = new List<Transform>();

    public override void view_init(Hashtable map) {
        play_tween = m_trans.GetComponent<UIPlayTween>();

        m_ui_container.Prepare("food_tab", "iron_tab", "stone_tab", "wood_tab", "gold_tab",
                            "resource_list_panel", "full_screen_window_frame");

        m_resource_item_list.Init(m_ui_container["resource_list_panel"].transform, m_ui_container["resource_list_root"].transform, null,
            182, 0f, 1, InstantianObjList.ScrollDirection.Vertical, false);
        resource_group_btn.InitGroup(UiUtil.GetEnumColor(ITEMTYPE.NONE), UiUtil.GetEnumColor(ITEMTYPE.NONE));
        resource_group_btn.AddButtonInGroup(m_ui_container["food_tab"].transform);
        resource_group_btn.AddButtonInGroup(m_ui_container["wood_tab"].transform);
        resource_group_btn.AddButtonInGroup(m_ui_container["stone_tab"].transform);
        resource_group_btn.AddButtonInGroup(m_ui_container["iron_tab"].transform);
        resource_group_btn.AddButtonInGroup(m_ui_container["gold_tab"].transform);
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);

        play_tween.Play(true);
        var table = new Hashtable();
        table.Add("re_pos", true);

        m_ui_container["food_tab"]["icon_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 1);
        m_ui_container["wood_tab"]["icon_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 2);
        m_ui_container["stone_tab"]["icon_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 3);
        m_ui_container["iron_tab"]["icon_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 4);
        m_ui_container["gold_tab"]["icon_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 0);

        m_cur_btn_type = (BUTTON_TYPE)((int)map["btn_type"]);
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);
        // re_pos true is passed along so the refresh reply can carry it through to the tab list.
        MsgManager.Broadcast(MsgHelper.Action("Resource", "action_refresh"), table);
        yield break;
    }

    private  IEnumerator view_refresh(Hashtable map)
    {
        ResourceListBrief resource_list_brief = (ResourceListBrief)map["recource_list_brief"];
        List<int> unlock_resource_list = (List<int>)map["recource_id_list"];
        m_require_dic = (Dictionary<int, long>)map["require_dic"];

        // First pass over ids 0 to 4. A tab is clickable only when its id is in the unlocked list;
        // otherwise it gets the not-clickable status.
        for (int i = 0; i <= 4; i++){
            string name = IdToString(i);
            if (unlock_resource_list.Contains(i)){
                m_ui_container[name]["can_click_status"].SetTab();
                m_ui_container[name].clickable = true;
            }
            else
            {
                m_ui_container[name]["not_click_status"].SetTab();
                m_ui_container[name].clickable = false;
            }
        }
        int id = unlock_resource_list[0];

        var resouce_tab_name = String.Empty;
        // Second pass over the same ids under btn_group. Locked tabs are hidden. Unlocked ones get
        // the owned amount found by scanning the brief's list, which stays 0 when the id is
        // absent.
        for (int i = 0; i <= 4; i++)
        {
            resouce_tab_name = IdToString(i);
            UITransform re_trans = m_ui_container["btn_group"][resouce_tab_name];
            if (!unlock_resource_list.Contains(i)){
                m_ui_container["btn_group"][resouce_tab_name].active = false;
                continue;
            }
            re_trans.active = true;
            long resource_own = 0;
            foreach (ResourceItemBrief rib in resource_list_brief.m_resource_list)
            {
                if (rib.m_id == i){
                    resource_own = rib.m_own;
                    break;
                }
            }

            // With a requirement, the label shows the signed difference. Own 1500 against 1000
            // needed gives "+" and the formatted 500. Own 800 gives "-" and the formatted 200.
            // Equal amounts give "+" and 0. UpdateResourceColor later reads this sign.
            if (m_require_dic.ContainsKey(i)){
                if (resource_own >= m_require_dic[i]){
                    re_trans["tab_unselect_bg"]["Label"].text = "+" + Util.LongValueToString(resource_own - m_require_dic[i], 1);
                    re_trans["tab_selected_bg"]["Label"].text = "+" + Util.LongValueToString(resource_own - m_require_dic[i], 1);
                }
                else {
                    re_trans["tab_unselect_bg"]["Label"].text = "-" + Util.LongValueToString(m_require_dic[i] - resource_own, 1);
                    re_trans["tab_selected_bg"]["Label"].text = "-" + Util.LongValueToString(m_require_dic[i] - resource_own, 1);
                }
            }
            else{
                re_trans["tab_unselect_bg"]["Label"].text = Util.LongValueToString(resource_own, 1);
                re_trans["tab_selected_bg"]["Label"].text = Util.LongValueToString(resource_own, 1);
            }
        }
        // re_pos and resource_id must both be present. Unboxing a missing entry throws.
        var re_pos = (bool)map["re_pos"];
        var resource_id = (int)map["resource_id"];

        resource_group_btn.ClickOnObject(m_ui_container[IdToString(resource_id)].transform);

        // Runs after every label is written, because it reads the sign back from the label text.
        UpdateResourceColor();

        // A reply for a different button type still updates the tabs but doesn't load any items. A
        // reply with no btn_type always goes on.
        if ( map.ContainsKey("btn_type") && (int)map["btn_type"] != (int)m_cur_btn_type){
            yield break;
        }

        var param = new Hashtable();
        param.Add("re_pos", re_pos);
        // Broadcasts the selected tab's action, carrying re_pos. Ids outside 0 to 4 broadcast
        // nothing.
        switch (resource_id){
            case 0:
                MsgManager.Broadcast(MsgHelper.Action("Resource", "action_gold_tab"), param);
                break;
            case 1:
                MsgManager.Broadcast(MsgHelper.Action("Resource", "action_food_tab"), param);
                break;
            case 2:
                MsgManager.Broadcast(MsgHelper.Action("Resource", "action_wood_tab"), param);
                break;
            case 3:
                MsgManager.Broadcast(MsgHelper.Action("Resource", "action_stone_tab"), param);
                break;
            case 4:
                MsgManager.Broadcast(MsgHelper.Action("Resource", "action_iron_tab"), param);
                break;
        }
    }

    /// <summary>
    /// Maps an id to its tab name. Ids outside 0 to 4 return an empty string.
    /// </summary>
    private string IdToString(int id)
    {
        string tab_name = String.Empty;
        switch (id){
            case 0:
                tab_name = "gold_tab";
                break;
            case 1:
                tab_name = "food_tab";
                break;
            case 2:
                tab_name = "wood_tab";
                break;
            case 3:
                tab_name = "stone_tab";
                break;
            case 4:
                tab_name = "iron_tab";
                break;
        }
        return tab_name;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        if (play_tween != null){
            play_tween.Play(false);
        }
        else{
            Util.SetActive(m_trans, false);
        }
        yield break;
    }

    void UpdateResourceColor()
    {
        for (int i = 0; i <= 4; i++){
            var id_str = IdToString(i);
            UITransform re_trans = m_ui_container["btn_group"][id_str];
            
            // Skips tabs that view_refresh hid as locked.
            if (!re_trans.active){
                continue;
            }
            // Tabs without a requirement get the yellow style, with the lighter variant on the
            // selected background.
            if (!m_require_dic.ContainsKey(i)){
                UiUtil.SetLabelStyle(re_trans["tab_selected_bg"]["Label"].transform, LabelStyle.LightYellow24BOutline);
                UiUtil.SetLabelStyle(re_trans["tab_unselect_bg"]["Label"].transform, LabelStyle.Yellow24BOutline);
                continue;
            }
            // Only the unselected label is read. view_refresh writes the same text to both labels,
            // so either one gives the sign. A label with no sign keeps its current style.
            var label = UiUtil.GetLabel(re_trans["tab_unselect_bg"]["Label"].transform);
            if (label.StartsWith("+")) {
                UiUtil.SetLabelStyle(re_trans["tab_selected_bg"]["Label"].transform, LabelStyle.Green22BOutline);
                UiUtil.SetLabelStyle(re_trans["tab_unselect_bg"]["Label"].transform, LabelStyle.Green22BOutline);
                re_trans["tab_selected_bg"]["Label"].fnt_size = 24;
                re_trans["tab_unselect_bg"]["Label"].fnt_size = 24;
            }
            if (label.StartsWith("-")) {
                UiUtil.SetLabelStyle(re_trans["tab_selected_bg"]["Label"].transform, LabelStyle.Red22BOutline);
                UiUtil.SetLabelStyle(re_trans["tab_unselect_bg"]["Label"].transform, LabelStyle.Red22BOutline);
                re_trans["tab_selected_bg"]["Label"].fnt_size = 24;
                re_trans["tab_unselect_bg"]["Label"].fnt_size = 24;
            }
        }
    }

    private void SetResourceItemValue(Transform trans, int idx) {
        // Prepends the item's id and price, built with Util.AddParam, to the row's existing name.
        trans.name = Util.AddParam(m_resource_item_info_list[idx].m_id) + Util.AddParam(m_resource_item_info_list[idx].m_price) + trans.name;
        m_ui_container[trans]["title_lb"].text = m_resource_item_info_list[idx].m_name;
        m_ui_container[trans]["icon_sp"].icon = m_resource_item_info_list[idx].m_icon_name;
        m_ui_container[trans]["resource_desc"].text = m_resource_item_info_list[idx].m_desc;
        m_ui_container[trans]["own_desc"].text = DocmData.GetEscLabel(PARAM_ID.RESOURCE_OWN_DESC, Util.LongValueToCommaString(m_resource_item_info_list[idx].m_own));

        // Status order: an owned item shows use. An unowned item with m_is_show offers a purchase
        // at m_price. Anything else is shown as unusable. For example, own 0 with m_is_show true
        // gives buy_status.
        if (m_resource_item_info_list[idx].m_own > 0){
            m_ui_container[trans]["use_status"].SetTab();
        }else if (m_resource_item_info_list[idx].m_is_show){
            m_ui_container[trans]["buy_status"].SetTab();
            m_ui_container[trans]["gem_num"].text = Util.LongValueToCommaString(m_resource_item_info_list[idx].m_price);
        }else{
            m_ui_container[trans]["cant_use_status"].SetTab();
        }

        // Greys the row's buttons while a request of the current type is pending, so rows built
        // mid-request match the rest of the window.
        var grays = trans.GetComponentsInChildren<RestoreGrayColor>();
        this.SetGrayBtn(grays);
    }
    /// <summary>
    /// Greys or restores the given buttons depending on whether a request of m_cur_btn_type is
    /// still waiting.
    /// </summary>
    private void SetGrayBtn(RestoreGrayColor[] grays){
        if (NetParamCtlModel.IsWaitingForReq(m_cur_btn_type)){
            foreach (var gray in grays) {
                gray.SetGray();
            }
        }else{
            foreach (var gray in grays) {
                gray.Reset();
            }
        }
    }

    /// <summary>
    /// The five tab views differ only in the tab they select. GopInstantiate fills
    /// m_refresh_trans_list with transforms, and row i is filled from item i, so it must return at
    /// least one transform per item.
    /// </summary>
    IEnumerator view_food_tab(Hashtable map)
    {
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);
        resource_group_btn.ClickOnObject(m_ui_container["food_tab"].transform);
        m_resource_item_info_list = (List<Item>)map["item_list"];
        m_cur_btn_type = (BUTTON_TYPE)((int)map["btn_type"]);
        var re_pos = (bool)map["re_pos"];
        // Cleared first, so stale transforms from the previous tab don't remain in the list ahead
        // of the new rows.
        m_refresh_trans_list.Clear();
        m_resource_item_list.GopInstantiate(m_resource_item_info_list.Count, ref m_refresh_trans_list, re_pos);
        for (int i = 0, imax = m_resource_item_info_list.Count; i < imax; i++)
        {
            SetResourceItemValue(m_refresh_trans_list[i], i);
        }
        UpdateResourceColor();
        yield break;
    }

    IEnumerator view_iron_tab(Hashtable map)
    {
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);
        resource_group_btn.ClickOnObject(m_ui_container["iron_tab"].transform);
        m_resource_item_info_list = (List<Item>)map["item_list"];
        m_cur_btn_type = (BUTTON_TYPE)((int)map["btn_type"]);
        bool re_pos = (bool)map["re_pos"];
        m_refresh_trans_list.Clear();
        m_resource_item_list.GopInstantiate(m_resource_item_info_list.Count, ref m_refresh_trans_list, re_pos);
        for (int i = 0, imax = m_resource_item_info_list.Count; i < imax; i++)
        {
            SetResourceItemValue(m_refresh_trans_list[i], i);
        }
        UpdateResourceColor();
        yield break;
    }

    IEnumerator view_stone_tab(Hashtable map)
    {
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);
        resource_group_btn.ClickOnObject(m_ui_container["stone_tab"].transform);
        m_resource_item_info_list = (List<Item>)map["item_list"];
        m_cur_btn_type = (BUTTON_TYPE)((int)map["btn_type"]);
        var re_pos = (bool)map["re_pos"];
        m_refresh_trans_list.Clear();
        m_resource_item_list.GopInstantiate(m_resource_item_info_list.Count, ref m_refresh_trans_list, re_pos);
        for (int i = 0, imax = m_resource_item_info_list.Count; i < imax; i++)
        {
            SetResourceItemValue(m_refresh_trans_list[i], i);
        }
        UpdateResourceColor();
        yield break;
    }

    IEnumerator view_wood_tab(Hashtable map)
    {
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);
        resource_group_btn.ClickOnObject(m_ui_container["wood_tab"].transform);
        m_resource_item_info_list = (List<Item>)map["item_list"];
        m_cur_btn_type = (BUTTON_TYPE)((int)map["btn_type"]);
        var re_pos = (bool)map["re_pos"];
        m_refresh_trans_list.Clear();
        m_resource_item_list.GopInstantiate(m_resource_item_info_list.Count, ref m_refresh_trans_list, re_pos);
        for (int i = 0, imax = m_resource_item_info_list.Count; i < imax; i++)
        {
            SetResourceItemValue(m_refresh_trans_list[i], i);
        }
        UpdateResourceColor();
        yield break;
    }

    IEnumerator view_gold_tab(Hashtable map)
    {
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);
        resource_group_btn.ClickOnObject(m_ui_container["gold_tab"].transform);
        m_resource_item_info_list = (List<Item>)map["item_list"];
        m_cur_btn_type = (BUTTON_TYPE)((int)map["btn_type"]);
        bool re_pos = (bool)map["re_pos"];
        m_refresh_trans_list.Clear();
        m_resource_item_list.GopInstantiate(m_resource_item_info_list.Count, ref m_refresh_trans_list, re_pos);
        for (int i = 0, imax = m_resource_item_info_list.Count; i < imax; i++)
        {
            SetResourceItemValue(m_refresh_trans_list[i], i);
        }
        UpdateResourceColor();
        yield break;
    }

    void view_use_btn(Hashtable map) {
        SetBtnGrayRequest(map);
    }

    void view_buy_btn_callback(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }
    /// <summary>
    /// Greys every button in the window, measures the pressed button, hides it, and places a
    /// loading animation at its local position sized to the measured bounds.
    /// </summary>
    void SetBtnGrayRequest(Hashtable map) {
        var obj_trans = (Transform)map["button"];
        var grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();

        foreach (var gray in grays) {
            gray.SetGray();
        }
        var button_bound = NGUIMath.CalculateRelativeWidgetBounds(obj_trans);
        m_ui_container[obj_trans].active = false;
        var load_anim = UiUtil.LoadWeadLoad(m_ui_container[obj_trans].parent, obj_trans.localPosition, button_bound);
        // Clears any animation already stored for this type before Add. Dictionary.Add throws if
        // the key is still present.
        NetParamCtlModel.CleanLoadAnim(m_load_list, m_cur_btn_type);
        m_load_list.Add(m_cur_btn_type, load_anim);
    }
    /// <summary>
    /// Buttons are restored only when the finished request matches the current button type. The
    /// loading animation for that request's type is cleared either way.
    /// </summary>
    IEnumerator view_reset_btn(Hashtable map)
    {
        SeqType type = (SeqType)map["type"];
        if (m_cur_btn_type == type.m_type)
        {
            // Passing false returns only components on active objects, so greyed parts under
            // inactive objects stay grey.
            var grays = m_trans.GetComponentsInChildren<RestoreGrayColor>(false);
            foreach (var gray in grays) {
                gray.Reset();
            }
            // When m_btn is null, no button is shown again.
            if (type.m_btn != null) {
                m_ui_container[type.m_btn].active = true;
            }
        }
        NetParamCtlModel.CleanLoadAnim(m_load_list, type.m_type);
        yield break;
    }
}
