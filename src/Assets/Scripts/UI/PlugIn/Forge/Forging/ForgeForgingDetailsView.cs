/*
 * Renders the forging details window for one piece of equipment from the Hashtable the controller
 * sends: gold cost, four selected material slots, six quality-chance bars, a buff summary, a
 * scrolling grid of owned materials and the footer costs. Opening broadcasts
 * action_forging_details_page, and the reply arrives in view_forging_details_page, which runs the
 * Set* steps in a fixed order. The flag m_is_show_buff_list chooses between the compact buff list
 * with the material grid and an expanded buff list. The buff buttons only flip that flag and
 * broadcast action_refresh instead of redrawing here. The two dynamic lists fill their cells from
 * fields cached by SetEquipQualityRoot and SetMatterListStatus.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ForgeForgingDetailsView : WindowBaseView {
    private enum PAGE_STATE { FORGE_PAGE = 0 }  // the view's own pages (page_state 0), not the march window's PAGE_STATE
    private UIPlayTween m_play_tween;
    private TabGroup m_forge_forging_details_window_tab_group = new TabGroup();
    private TabGroup m_forge_detail_tab_group = new TabGroup();
    /// <summary>
    /// Scrolling grid of material cells, filled cell by cell through SetMaterialItem.
    /// </summary>
    private InstantianObjList m_matter_list_panel_inst = new InstantianObjList();
    /// <summary>
    /// One-column scrolling list used only when the expanded view has 10 or more buffs;
    /// SetBuffListItem fills its rows.
    /// </summary>
    private InstantianObjList m_expanded_buff_inst = new InstantianObjList();
    /// <summary>
    /// Loaded under the equipment icon while forging. Its last segment, forging_effect01, is the
    /// child name SetForgingAnimation searches for when removing the effect.
    /// </summary>
    private string forging_ani_name_path = "animation/forge/forging_effect01";
    /// <summary>
    /// Set by SetEquipQualityRoot whenever the expanded view is on. SetMatterListStatus checks its
    /// count and SetBuffListItem indexes it, so it must be assigned before either of them runs.
    /// </summary>
    private List<EquipBuffBrief> m_expand_buff_list = new List<EquipBuffBrief>();

    private List<EquipBuffBrief> m_equip_buff_list = new List<EquipBuffBrief>();
    /// <summary>
    /// True while the expanded buff view is shown. view_open clears it, so every open starts with
    /// the compact list.
    /// </summary>
    private bool m_is_show_buff_list = false;
    private int m_forge_status = 0;
    /// <summary>
    /// Widget names handed to m_ui_container.Prepare before any lookup in view_init.
    /// </summary>
    private static string[] needAddWidgetObj = new string[] { "forging_details_page", "forge_detail_tab_group", "matter_tab_status", "buff_tab_status", 
                                                                         "forging_progress_bar", "equip_quality_root", "buff_list_root", "materials_btn_group",
                                                                         "matter_list_panel", "material_list_bg", "expanded_buff_list_panel", "expanded_buff_list_root",
                                                                         "buff_expanded_root", "buff_info_root_bg", "gold_require_root"};
    /// <summary>
    /// These three fields are cached by SetMatterListStatus for SetMaterialItem, which reads them
    /// later as the grid fills cells. They must be assigned before SetLayerMaxIdx triggers that
    /// fill.
    /// </summary>
    private List<Matter> m_own_mat_list = null;
    private int m_select_mats_idx = 0;
    private List<Matter> m_select_mats_list = null;
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        // Prepare runs first because every lookup below goes through m_ui_container.
        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();  
        m_play_tween.tweenTarget = m_trans.gameObject;
        // resetOnPlay makes each open play the tween from its starting state.
        m_play_tween.resetOnPlay = true;

        m_forge_forging_details_window_tab_group.AddTab(m_ui_container["forging_details_page"].transform);
        // The two status tabs are later chosen by name: matter_tab_status for the material grid
        // and expand_buff_status for the long buff list.
        m_forge_detail_tab_group.AddTab(m_ui_container["forge_detail_tab_group"]["matter_tab_status"].transform);
        m_forge_detail_tab_group.AddTab(m_ui_container["forge_detail_tab_group"]["expand_buff_status"].transform);
        // The 4 passed here matches the multiple of four that SetMatterListStatus rounds the cell
        // count to.
        m_matter_list_panel_inst.Init(m_ui_container["matter_list_panel"].transform, m_ui_container["matter_list_root"].transform, null, 186, 188, 4, InstantianObjList.ScrollDirection.Vertical, false);
        m_matter_list_panel_inst.SetDynamic(SetMaterialItem);
        m_expanded_buff_inst.Init(m_ui_container["expanded_buff_list_panel"].transform, m_ui_container["expanded_buff_list_root"].transform, null, 50, 0, 1, InstantianObjList.ScrollDirection.Vertical, false);
        m_expanded_buff_inst.SetDynamic(SetBuffListItem);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        // Nothing is drawn here. The page is filled only when the controller answers the broadcast
        // below with view_forging_details_page.
        UiUtil.SetClickable(m_trans, true);

        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        // page_state is fixed at 0, so only the FORGE_PAGE branch can run.
        int page_state = 0;
        switch ((PAGE_STATE)page_state)
        {
            case PAGE_STATE.FORGE_PAGE:
                {
                    m_is_show_buff_list = false;
                    // hash_param is forwarded unchanged as the request payload.
                    MsgManager.Broadcast(MsgHelper.Action("ForgeForgingDetails", "action_forging_details_page"), hash_param);
                }  
            break;              
            default: break;
        }
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
            max_box_collider.enabled = true;

        m_ui_container[m_trans].active = false;
        // Stops any Invoke still scheduled on this behaviour so nothing updates the hidden window.
        CancelInvoke();

        yield break;
    }

   /// <summary>
   /// hash_param must carry game_equip, select_mats_list (at least four entries), select_mats_idx,
   /// forge_chance_list (indices up to 6), select_quality_idx, equip_buff_list, own_mat_list and
   /// equip_cost. A missing key fails on the casts below.
   /// </summary>
   public void view_forging_details_page(Hashtable hash_param)
   {
       SetForgingDetailsPage(hash_param);
   }

   private void SetForgingDetailsPage(Hashtable hash_param)
   {
       m_forge_forging_details_window_tab_group.SetTab("forging_details_page");

       // The order matters. SetEquipQualityRoot stores m_expand_buff_list, and SetMatterListStatus
       // reads that list's count when the expanded view is on.
       SetBaseInfoRoot(hash_param);
       SetSelectMaterialRoot(hash_param);
       SetEquipQualityRoot(hash_param);
       SetMaterialListViewport();
       SetMatterListStatus(hash_param);
       SetFooterForgeStatus(hash_param);
   }

   private void SetMaterialListViewport()
   {
       Transform equip_quality_root = m_ui_container["equip_quality_root"].transform;
       Transform buff_item_list = m_ui_container["buff_list_root"]["buff_item_list"].transform;
       Transform materials_btn_group = m_ui_container["materials_btn_group"].transform;
   }

   public void view_forging_details_page_back_btn(Hashtable hash_param)
   {
   }

   /// <summary>
   /// Fills the title, the icons and the required gold from game_equip, then starts or stops the
   /// forging effect.
   /// </summary>
   private void SetBaseInfoRoot(Hashtable hash_param)
   {
       GameEquipment game_equip = (GameEquipment)hash_param["game_equip"];

       m_ui_container["window_top_root"]["title_desc"].text = game_equip.m_baisc.m_name;

       m_ui_container["base_info_root"]["forge_equip_icon"].icon = game_equip.m_baisc.m_icon_name;
       m_ui_container["base_info_root"]["forge_normal_title_bg_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 3);
       m_ui_container["gold_require_root"]["gold_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, (int)DefineConst.PLAYER_RESOURCE_TYPE.GOLD);
       m_ui_container["gold_require_root"]["gold_num_desc"].text = Util.LongValueToCommaString(game_equip.m_cost_gold);

       // The cost turns red only when total gold is strictly below it. With a cost of 5,000,
       // holding 4,999 shows red and holding exactly 5,000 shows white.
       long cur_gold = ResourceModel.GetTotalResourceById((int)DefineConst.PLAYER_RESOURCE_TYPE.GOLD);
       if (cur_gold < game_equip.m_cost_gold)
           m_ui_container["gold_require_root"]["gold_num_desc"].labelStyle = LabelStyle.Red24N;
       else
           m_ui_container["gold_require_root"]["gold_num_desc"].labelStyle = LabelStyle.White24N;

       SetForgingAnimation(hash_param);
   }

   /// <summary>
   /// is_forging defaults to false when the key is absent, so any call without it removes the
   /// effect and stops the icon's position tween.
   /// </summary>
   private void SetForgingAnimation(Hashtable hash_param)
   {
       bool is_forging = false;
       if(hash_param.Contains("is_forging"))
            is_forging = (bool)hash_param["is_forging"];

       Transform tran = m_ui_container["base_info_root"]["forge_equip_icon"].transform;

       if (is_forging)
       {
           // Starting plays the start sound, loads the effect under the icon and restarts the
           // TweenPosition from its beginning.
           MusicManager.Play(((Enum_Music.Start_to_Forge).ToString()), true, 1, false);
           ResourceManager.LoadAnimation(tran, forging_ani_name_path);
           TweenPosition tweenPosition = tran.GetComponent<TweenPosition>();
           if (tweenPosition != null)
           {
               tweenPosition.enabled = true;
               tweenPosition.ResetToBeginning();
           }
       }
       else
       {
           // Takes the last path segment, here forging_effect01, as the child name to look for
           // under the icon.
           string[] str_list = forging_ani_name_path.Split('/');
           string ani_name = str_list[str_list.Length - 1];

           Transform ani_tran = Util.GetTrans(tran, ani_name);
           // DestroyImmediate removes the effect object during this call, not at the end of the
           // frame.
           if (ani_tran != null)
               GameObject.DestroyImmediate(ani_tran.gameObject);

           TweenPosition tweenPosition = tran.GetComponent<TweenPosition>();
           if (tweenPosition != null)
           {
               tweenPosition.enabled = false;
           }
       }
   }

   public void view_forge_equip_btn(Hashtable hash_param)
   {     
   }

   public void view_show_buff_desc_btn(Hashtable hash_param)
   {
       // Only sets the flag. The view redraws when the action_refresh broadcast brings fresh
       // parameters back.
       m_is_show_buff_list = true;
       MsgManager.Broadcast(MsgHelper.Action("ForgeForgingDetails", "action_refresh"),new Hashtable());
   }

   public void view_hide_buff_desc_btn(Hashtable hash_param)
   {
       m_is_show_buff_list = false;
       MsgManager.Broadcast(MsgHelper.Action("ForgeForgingDetails", "action_refresh"), new Hashtable());
   }

   /// <summary>
   /// Always draws exactly four slots, so select_mats_list must hold at least four materials or the
   /// indexer throws. The slot at select_mats_idx gets the selected background.
   /// </summary>
   private void SetSelectMaterialRoot(Hashtable hash_param)
   {
       List<Matter> select_mats_list = (List<Matter>)hash_param["select_mats_list"];
       int select_mats_idx = (int)hash_param["select_mats_idx"];

       Transform material_info_root = m_ui_container["material_info_root"].transform;
       for (int i = 0; i < 4; i++)
       {
           string str = Util.AddParam(i) + "forge_material_btn";
           m_ui_container[material_info_root][str]["icon"].icon = select_mats_list[i].m_icon_name;
           m_ui_container[material_info_root][str]["icon"].limit_tex_size = 70;
           m_ui_container[material_info_root][str]["quality_icon"].icon = select_mats_list[i].m_quality_icon;

           bool is_active = select_mats_idx == i;
           m_ui_container[material_info_root][str]["tab_selected_bg"].active = is_active;
           m_ui_container[material_info_root][str]["tab_unselect_bg"].active = !is_active;
       }

       // Clicking the group's tab with the same index keeps the button group's selection in step
       // with the highlighted slot.
       ButtonGroupGameobject button_group = m_ui_container["materials_btn_group"].transform.GetComponent<ButtonGroupGameobject>();
       button_group.ClickOnObject("[" + select_mats_idx + "]material_tab_btn");
   }

   /// <summary>
   /// Draws six quality buttons from forge_chance_list entries 1 to 6; entry 0 is never shown. With
   /// set_size false, widths and positions are left as they are and only the text and highlight
   /// change. The method also redraws the buff section in compact or expanded form.
   /// </summary>
   private void SetEquipQualityRoot(Hashtable hash_param, bool set_size = true)
   {
       List<float> quality_chance_list = (List<float>)hash_param["forge_chance_list"];
       int quality_idx = (int)hash_param["select_quality_idx"];

       // Widths come from the chance list, with 665 passed as the total width.
       List<int> quality_size_list = EquipmentModel.GetQualityBgSize(quality_chance_list, 665);
       Transform equip_quality_root = m_ui_container["equip_quality_root"].transform;

       UITransform max_tran = null;
       for (int i = 1; i <= 6; i++)
       {
           Transform equip_quality_btn = m_ui_container[equip_quality_root][Util.AddParam(i) + "equip_quality_btn"].transform;

           m_ui_container[equip_quality_btn]["desc"].text = DocmData.GetEscLabel((int)EscDescType.equip, quality_chance_list[i].ToString());

           bool is_active = (quality_idx == i);
           if (is_active)
               max_tran = m_ui_container[equip_quality_btn]["tab_selected_bg"];

           // Both backgrounds start hidden on every button. After the loop only the chosen
           // button's selected background is shown, so an index outside 1 to 6 highlights nothing.
           m_ui_container[equip_quality_btn]["tab_selected_bg"].active = false;
           m_ui_container[equip_quality_btn]["tab_unselect_bg"].active = false;

           if (set_size)
           {
               // The selected background is 12 wider and 50 tall, against the button's own 38.
               m_ui_container[equip_quality_btn]["tab_selected_bg"].tex_size = new Vector2(quality_size_list[i] + 12, 50);

               m_ui_container[equip_quality_btn].tex_size = new Vector2(quality_size_list[i], 38);
               m_ui_container[equip_quality_btn].boxcollider.size = new Vector3(quality_size_list[i], 50, 0);
               if (i == 1)
               {
                   // Centres the first button from an offset of 69, with integer division. A width
                   // of 120 gives 69 + 15 = 84, and a width of 91 gives 69 + 0 = 69.
                   m_ui_container[equip_quality_btn].transform.localPosition = new Vector3(69 + (quality_size_list[i] - 90)/2, 0, 0);
               }
               else
               {
                   // Each later button is placed against the previous one, with 3 passed as the
                   // spacing.
                   UiUtil.SetWidgetLeftRight(m_ui_container[equip_quality_root][Util.AddParam(i - 1) + "equip_quality_btn"].transform, m_ui_container[equip_quality_btn].transform, 3, true);
               }
           }
       }

       if (max_tran != null)
           max_tran.active = true;

       List<EquipBuffBrief> equip_buff_list = (List<EquipBuffBrief>)hash_param["equip_buff_list"];
       // The expanded view hides the compact list, its background and the material buttons.
       if (m_is_show_buff_list)
       {
           m_ui_container["buff_list_root"]["buff_item_list"].active = false;
           m_ui_container["buff_info_root_bg"].active = false;

           m_ui_container["buff_expanded_root"].active = true;
           m_ui_container["materials_btn_group"].active = false;

           // Fewer than 10 buffs are laid out as a static list in 28-unit rows. Ten or more go to
           // the scrolling list set up in SetMatterListStatus.
           if (equip_buff_list.Count < 10)
           {
               m_expand_buff_list = equip_buff_list;
               m_ui_container["buff_expanded_root"]["expanded_buff_static_list"].active = true;
               List<ObjInstantian.Item> items = new List<ObjInstantian.Item>();              
               items.Add(new ObjInstantian.Item() { m_name = "buff_item", m_height = 28, m_line_num = 1 });

               ObjInstantian buff_static_list = new ObjInstantian();
               buff_static_list.Init(m_ui_container["expanded_buff_static_list"].transform, items);
               List<Transform> Instance = new List<Transform>();
               buff_static_list.GopInstantiate(equip_buff_list.Count, ref Instance, 0, true);

               for (int i = 0; i < equip_buff_list.Count; i++)
               {
                   Instance[i].localScale = Vector3.one;
                   Transform tran_item = Instance[i];

                   EquipBuffBrief ebb = equip_buff_list[i];
                   m_ui_container[tran_item]["name_desc"].text = ebb.m_name;
                   m_ui_container[tran_item]["num_desc"].text = DataUtil.GetBuffNumDesc(ebb.m_id, ebb.m_type, ebb.m_min_num);
               }

               Bounds ex_buff_list_bounds = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["buff_expanded_root"]["expanded_buff_static_list"].transform);
               Vector2 old_size = m_ui_container["buff_expanded_root"]["expanded_buff_list_bg"].tex_size;
               // The background is resized to the built rows' height plus 70.
               m_ui_container["buff_expanded_root"]["expanded_buff_list_bg"].tex_size = new Vector2(old_size.x, ex_buff_list_bounds.size.y + 70);

               Vector3 old_pos = m_ui_container["buff_expanded_root"]["hide_buff_desc_btn"].transform.localPosition;
               // The hide button sits below the last row. With 4 buffs it lands at -4 * 28 - 10 =
               // -122.
               m_ui_container["buff_expanded_root"]["hide_buff_desc_btn"].transform.localPosition = new Vector3(old_pos.x, -equip_buff_list.Count * 28 - 10, old_pos.z);
           }
           else
           {
               m_expand_buff_list = equip_buff_list;
               m_ui_container["buff_expanded_root"]["expanded_buff_static_list"].active = false;
           }
       }
       else
       {
           m_ui_container["buff_list_root"]["buff_item_list"].active = true;
           m_ui_container["buff_info_root_bg"].active = true;

           m_ui_container["buff_expanded_root"].active = false;

           // Every compact slot is hidden first, so entries left over from a longer previous list
           // do not stay visible.
           for (int i = 0; i < m_ui_container["buff_list_root"]["buff_item_list"].transform.childCount; i++)
               Util.SetActive(m_ui_container["buff_list_root"]["buff_item_list"].transform.GetChild(i), false);

           // The layout may have one slot or three. A [1]buff_item child means [2]buff_item is
           // expected too.
           bool isExistItem_1 = m_ui_container["buff_list_root"]["buff_item_list"]["[1]buff_item"] != null;

           m_ui_container["buff_list_root"]["show_buff_desc_btn"].active = false;
           // With three slots, up to three buffs show and the show button appears from the fourth;
           // 5 buffs show 0 to 2 plus the button. With one slot, the button appears once there are
           // 2 buffs. An empty list shows nothing.
           if (equip_buff_list.Count > 0)
           {
               SetBuffItem(m_ui_container["buff_list_root"]["buff_item_list"]["[0]buff_item"].transform, equip_buff_list[0]);

               if (isExistItem_1)
               {
                   if (equip_buff_list.Count > 1)
                       SetBuffItem(m_ui_container["buff_list_root"]["buff_item_list"]["[1]buff_item"].transform, equip_buff_list[1]);

                   if (equip_buff_list.Count > 2)
                       SetBuffItem(m_ui_container["buff_list_root"]["buff_item_list"]["[2]buff_item"].transform, equip_buff_list[2]);

                   if (equip_buff_list.Count > 3)
                       m_ui_container["buff_list_root"]["show_buff_desc_btn"].active = true;
               }
               else
               {
                   if (equip_buff_list.Count > 1)
                       m_ui_container["buff_list_root"]["show_buff_desc_btn"].active = true;
               }
           }
       }
   }

   private void SetBuffItem(Transform tran, EquipBuffBrief ebb)
   {
       m_ui_container[tran].active = true;
       m_ui_container[tran]["name_desc"].text = ebb.m_name;
       m_ui_container[tran]["num_desc"].text = DataUtil.GetBuffNumDesc(ebb.m_id, ebb.m_type, ebb.m_min_num); 
   }

   private void SetMaterialBtnGroup(Hashtable hash_param)
   {
   }

   /// <summary>
   /// While the expanded view is open, tapping a slot only collapses it through action_refresh.
   /// Otherwise it redraws the grid and then the slots from the new selection.
   /// </summary>
   public void view__d_forge_material_btn(Hashtable hash_param)
   {
       if (m_is_show_buff_list)
       {
           m_is_show_buff_list = false;
           MsgManager.Broadcast(MsgHelper.Action("ForgeForgingDetails", "action_refresh"), new Hashtable());
       }
       else
       {
           SetMatterListStatus(hash_param);
           SetSelectMaterialRoot(hash_param);
       }
   }

   /// <summary>
   /// Needs own_mat_list, select_mats_idx and select_mats_list in hash_param, like the full page.
   /// </summary>
   public void view__d_material_tab_btn(Hashtable hash_param)
   {
       SetMatterListStatus(hash_param);
       SetSelectMaterialRoot(hash_param);
   }

   public void view__d_equip_quality_btn(Hashtable hash_param)
   {
       // Passes false to keep the already computed button widths and positions; only the text, the
       // highlight and the buff section are redrawn.
       SetEquipQualityRoot(hash_param, false);
       SetSelectMaterialRoot(hash_param);
   }

   /// <summary>
   /// Shows the gem cost and time from equip_cost and picks the instant status from
   /// m_is_gold_meeted. forging_footer_status is always hidden here.
   /// </summary>
   private void SetFooterForgeStatus(Hashtable hash_param)
   {
       EquipCost equip_cost = (EquipCost)hash_param["equip_cost"];
       Transform footer_status_tran = m_ui_container["forge_footer_status"].transform;

       long cur_gold = ResourceModel.GetTotalResourceById((int)DefineConst.PLAYER_RESOURCE_TYPE.GOLD);

       m_ui_container[footer_status_tran]["gem_info"]["gem_num_desc"].text = Util.LongValueToCommaString(equip_cost.m_cost_gem);
       // The cost time is given in seconds and formatted by SecToDHMS.
       m_ui_container[footer_status_tran]["time_info"]["time_desc"].text = Util.SecToDHMS(equip_cost.m_cost_time);

       if (equip_cost.m_is_gold_meeted)
       {
           m_ui_container[footer_status_tran]["cannot_instant_status"].active = false;
           m_ui_container[footer_status_tran]["can_instant_status"].active = true;
       }
       else
       {
           m_ui_container[footer_status_tran]["cannot_instant_status"].active = true;
           m_ui_container[footer_status_tran]["can_instant_status"].active = false;
       }

       m_ui_container["forging_footer_status"].active = false;
   }

   /// <summary>
   /// Called after resources change. It redraws the footer and the gold label from
   /// equip_cost.m_cost_gold and applies the same red-below-cost rule as SetBaseInfoRoot.
   /// </summary>
   public void view_add_resource_callback(Hashtable hash_param)
   {
       SetFooterForgeStatus(hash_param);

       EquipCost equip_cost = (EquipCost)hash_param["equip_cost"];
       m_ui_container["gold_require_root"]["gold_num_desc"].text = Util.LongValueToCommaString(equip_cost.m_cost_gold);
       long cur_gold = ResourceModel.GetTotalResourceById((int)DefineConst.PLAYER_RESOURCE_TYPE.GOLD);
       if (cur_gold < equip_cost.m_cost_gold)
           m_ui_container["gold_require_root"]["gold_num_desc"].labelStyle = LabelStyle.Red24N;
       else
           m_ui_container["gold_require_root"]["gold_num_desc"].labelStyle = LabelStyle.White24N;
   }

   private void SetMatterListStatus(Hashtable hash_param)
   {
       if (m_is_show_buff_list)
       {
           if (m_expand_buff_list.Count < 10)
           {
               // Fewer than 10 buffs: no named tab is chosen, because the static list built in
               // SetEquipQualityRoot is used instead.
               m_forge_detail_tab_group.SetTab(string.Empty);
           }
           else
           {
               m_forge_detail_tab_group.SetTab("expand_buff_status");

               // The row count equals the buff count, so SetBuffListItem never indexes past
               // m_expand_buff_list.
               m_expanded_buff_inst.SetLayerMaxIdx(m_expand_buff_list.Count, true);
               m_expanded_buff_inst.ConstrainToBounds();

               Bounds ex_buff_list_bounds = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["expanded_buff_list_root"].transform);
               // Height comes from the panel's corner markers. With corners at y 200 and -100, the
               // height is 300, the background 370 and the hide button at -320.
               float panel_height = m_ui_container["expanded_buff_list_panel"]["top_left"].transform.localPosition.y - m_ui_container["expanded_buff_list_panel"]["bottom_right"].transform.localPosition.y;
               Vector2 old_size = m_ui_container["buff_expanded_root"]["expanded_buff_list_bg"].tex_size;
               m_ui_container["buff_expanded_root"]["expanded_buff_list_bg"].tex_size = new Vector2(old_size.x, panel_height + 70);

               Vector3 old_pos = m_ui_container["buff_expanded_root"]["hide_buff_desc_btn"].transform.localPosition;
               m_ui_container["buff_expanded_root"]["hide_buff_desc_btn"].transform.localPosition = new Vector3(old_pos.x, -panel_height - 20, old_pos.z);
           }
       }
       else
       {
           m_forge_detail_tab_group.SetTab("matter_tab_status");

           m_own_mat_list = (List<Matter>)hash_param["own_mat_list"];
           m_select_mats_idx = (int)hash_param["select_mats_idx"];
           m_select_mats_list = (List<Matter>)hash_param["select_mats_list"];
           // re_pos defaults to true when the key is absent; only an explicit false keeps the
           // current scroll position.
           bool re_pos = !hash_param.ContainsKey("re_pos") || ((bool)hash_param["re_pos"] == true);

           // Shows at least 16 cells and otherwise rounds up to a full row of four. 5 owned gives
           // 16, 17 gives 20 / 4 * 4 = 20, and 20 stays 20. Cells past the owned count show the
           // empty placeholder.
           int total = m_own_mat_list.Count <= 16 ? 16 : (m_own_mat_list.Count + 3) / 4 * 4;
           m_matter_list_panel_inst.SetLayerMaxIdx(total, re_pos);
           m_matter_list_panel_inst.ConstrainToBounds();
       }
   }

   /// <summary>
   /// Fills one expanded-buff row from m_expand_buff_list, with the same name and number text as
   /// SetBuffItem.
   /// </summary>
   private void SetBuffListItem(Transform trans, int index)
   {
       m_ui_container[trans].active = true;
       m_ui_container[trans]["name_desc"].text = m_expand_buff_list[index].m_name;
       m_ui_container[trans]["num_desc"].text = DataUtil.GetBuffNumDesc(m_expand_buff_list[index].m_id, m_expand_buff_list[index].m_type, m_expand_buff_list[index].m_min_num);
   }

   /// <summary>
   /// Indices past the owned list draw the empty cell. Otherwise the material's data is shown and
   /// it is highlighted when it is the material in the currently chosen slot.
   /// </summary>
   private void SetMaterialItem(Transform trans, int index)
   {
       if (index < m_own_mat_list.Count)
       {
           m_ui_container[trans]["mat_root"].SetTab();

           Matter m = m_own_mat_list[index];

           // The cell's name is rebuilt from the material id each time, because the cell object is
           // reused for other indices.
           m_ui_container[trans].transform.name = Util.AddParam(m.m_id) + "material_item";
           m_ui_container[trans]["icon"].icon = m.m_icon_name;
           //大图防止出界
           m_ui_container[trans]["icon"].limit_tex_size = 98;
           m_ui_container[trans]["quality_icon"].icon = DataUtil.GetIconName(ICON_TYPE.EQUIPMENT_QUALITY, m.m_level);          
           m_ui_container[trans]["level_desc"].text = DocmData.GetEscLabel((int)EscDescType.equip_quality, m.m_level.ToString());
           m_ui_container[trans]["name_desc"].text = m.m_name;

           Matter select_mat = m_select_mats_list[m_select_mats_idx];
           bool is_active = (select_mat.m_id == m.m_id);
           m_ui_container[trans]["tab_selected_bg"].active = is_active;
           m_ui_container[trans]["tab_unselect_bg"].active = !is_active;

           // The count shown is owned minus the number of slots holding this material. 5 owned and
           // chosen in two slots shows 3.
           int select_num = 0;
           for (int i = 0; i < m_select_mats_list.Count; ++i)
           {
               if (m.m_id == m_select_mats_list[i].m_id)
               {
                   select_num++;
               }
           }
           m_ui_container[trans]["num_desc"].text = (m.m_num - select_num).ToString();
       }
       else
       {
           m_ui_container[trans]["empty_mat_root"].SetTab();
       }
   }

   /// <summary>
   /// Chooses one of three footer states from the time left, clamped at 0. Free applies when the
   /// free instant time covers what is left; 300 free against 120 left shows free. Help applies
   /// when the player is in an alliance and m_total_can_help and m_source_alliance_id are both 0.
   /// Otherwise speed-up shows.
   /// </summary>
   private void SetFooterForgingStatus(ActionDetail action)
   {
       long forging_time = action.m_time_end - TimerManager.GameTime();
       if (forging_time < 0)
           forging_time = 0;

       int free_speed_up_time = DataUtil.GetFreeInstantTime();

       if (free_speed_up_time >= forging_time)
       {
           m_ui_container["forging_footer_status"]["speed_up_status"].active = false;
           m_ui_container["forging_footer_status"]["free_status"].active = true;
           m_ui_container["forging_footer_status"]["help_status"].active = false;

       }
       else if (AllianceModel.HasJoin() && action.m_total_can_help == 0 && action.m_source_alliance_id == 0)
       {
           m_ui_container["forging_footer_status"]["speed_up_status"].active = false;
           m_ui_container["forging_footer_status"]["free_status"].active = false;
           m_ui_container["forging_footer_status"]["help_status"].active = true;
       }
       else
       {
           m_ui_container["forging_footer_status"]["speed_up_status"].active = true;
           m_ui_container["forging_footer_status"]["free_status"].active = false;
           m_ui_container["forging_footer_status"]["help_status"].active = false;
       }
   }

   public void view_compose_material_btn(Hashtable hash_param)
   {}

   public void view_forging_details_help_btn(Hashtable hash_param)
   {}

   public void view_forging_btn(Hashtable hash_param)
   {
       // The is_forging key decides whether the effect starts or stops; without it the effect is
       // removed.
       SetForgingAnimation(hash_param);
   }

    public void view_instant_forging_btn_callback(Hashtable hash_param)
    {
        SetForgingAnimation(hash_param);
    }

   public void view_instant_forging_btn(Hashtable hash_param)
   {
   }

   public void view_cancel_btn(Hashtable hash_param)
   {
   }

   public void view_forge_help_btn(Hashtable hash_param)
   {
   }

   public void view_forge_free_btn(Hashtable hash_param)
   {
   }

   public void view_speed_up_btn(Hashtable hash_param)
   {
   }

}
