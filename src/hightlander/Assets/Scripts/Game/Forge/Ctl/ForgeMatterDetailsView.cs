/*
 * Shows a detail popup for one forge ingredient (a Matter), picking either a plain material page
 * or a crystal page from the "page_state" open parameter. view_init prepares the widgets, puts
 * both pages in one tab group and builds a vertical list whose rows are filled by
 * SetMatterBuffItem. view_open plays the show tween and passes the parameters to one page setter.
 * Each setter stores the Matter in m_cur_mat, which the base-info fillers and the row callback
 * read afterwards. The crystal page also starts a once-a-second repeating update that cancels
 * itself when its page is no longer active.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ForgeMatterDetailsView : WindowBaseView
{

    /// <summary>
    /// Set up in view_init to tween this view's own object; played forward on open and backward on
    /// close.
    /// </summary>
    UIPlayTween m_play_tween;

    /// <summary>
    /// Holds both detail pages; SetTab with a page name switches which one is shown.
    /// </summary>
    TabGroup m_forge_ingredient_details_tab_group = new TabGroup();

    static string[] needAddWidgetObj = { "material_detail_page", "crystal_soul_parts_detail_page" };
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);

        // The indexer lookups below depend on these names being prepared first.
        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_forge_ingredient_details_tab_group.AddTab(m_ui_container["material_detail_page"].transform);
        m_forge_ingredient_details_tab_group.AddTab(m_ui_container["crystal_soul_parts_detail_page"].transform);

        // The list lives under matter_buff_root inside matter_buff_panel; its row content comes
        // from the SetDynamic callback registered next.
        m_matter_buff_panel_obj.Init(m_ui_container["matter_buff_panel"].transform, m_ui_container["matter_buff_root"].transform, null, 34f, 0f, 1, InstantianObjList.ScrollDirection.Vertical, false);
        m_matter_buff_panel_obj.SetDynamic(SetMatterBuffItem);
    }

    /// <summary>
    /// Initialized at construction, so it already exists when view_init calls Init on it.
    /// </summary>
    InstantianObjList m_matter_buff_panel_obj = new InstantianObjList();


    public override IEnumerator view_open(Hashtable hash_param)
    {
        // Turns clicks back on; view_close turns them off.
        UiUtil.SetClickable(m_trans, true);

        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        // "page_state" must be present as a boxed int, or the cast throws; values other than the
        // two pages leave both pages untouched.
        int page_state = (int)hash_param["page_state"];
        switch (page_state)
        {
            case (int)ForgeCtl.IngredientDetailsPage.Material:
                SetMaterialDetailPage(hash_param);
                break;
            case (int)ForgeCtl.IngredientDetailsPage.CrystalSoul:
                SetCrystalSoulPartsDetailPage(hash_param);
                break;
            default:
                break;
        }
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // Clicks are switched off, and only the collider that SetClickable returns is switched
        // back on.
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (null != max_box_collider)
            max_box_collider.enabled = true;

        // With a tween the close is animated in reverse; without one the view is hidden at once.
        if (m_play_tween != null)
            m_play_tween.Play(false);
        else
            m_ui_container[m_trans].active = false;

        yield break;
    }

    /// <summary>
    /// Read by SetMaterialBaseInfoRoot, SetMatterBaseInfoRoot and SetMatterBuffItem, so each setter
    /// assigns it before calling them.
    /// </summary>
    Matter m_cur_mat = new Matter();
    void SetMaterialDetailPage(Hashtable hash_param)
    {
        // Clears any repeat still pending under this name before the page is shown again.
        CancelInvoke("UpdateMaterialDetailPage");
        m_forge_ingredient_details_tab_group.SetTab("material_detail_page");

        // "cur_mat" must hold a Matter, or the cast throws.
        m_cur_mat = (Matter)hash_param["cur_mat"];

        m_ui_container["material_detail_page"]["material_title_desc"].text = GetMatterTypeName(m_cur_mat);

        SetMaterialBaseInfoRoot(hash_param);
    }

    /// <summary>
    /// Returns without work while the page is active; once the page is hidden it cancels its own
    /// repeat.
    /// </summary>
    void UpdateMaterialDetailPage()
    {
        if (!m_ui_container["material_detail_page"].active)
        {
            CancelInvoke("UpdateMaterialDetailPage");
            return;
        }

    }


    public void view_close_btn(Hashtable hash_param)
    {
        
    }



    /// <summary>
    /// Name label 43 receives the level and the name joined by "&amp;", for example level 3 and
    /// name "Ore" give "3&amp;Ore".
    /// </summary>
    void SetMaterialBaseInfoRoot(Hashtable hash_param)
    {
        m_ui_container["material_base_info_root"]["material_info"]["icon"].icon = m_cur_mat.m_icon_name;
        m_ui_container["material_base_info_root"]["material_info"]["quality_icon"].icon = DataUtil.GetIconName(ICON_TYPE.EQUIPMENT_QUALITY, m_cur_mat.m_level);
        m_ui_container["material_base_info_root"]["name_desc"].text = DocmData.GetEscLabel(43, m_cur_mat.m_level + "&" + m_cur_mat.m_name);
        m_ui_container["material_base_info_root"]["desc"].text = m_cur_mat.m_desc;
    }

    /// <summary>
    /// Unknown matter types fall through to an empty title; for example FIRE_CRYSTAL returns label
    /// 49198.
    /// </summary>
    string GetMatterTypeName(Matter mat)
    {
        string mat_type_name = string.Empty;

        switch (mat.m_matter_type)
        {
            //从Docm获取
            case (int)FORGE_MATERIAL_TYPE.NORMAL_FROGE_MATERIAL:
                mat_type_name = DocmData.GetLabel(49202);
                break;
            case (int)FORGE_MATERIAL_TYPE.ICE_CRYSTAL:
                mat_type_name = DocmData.GetLabel(49200);
                break;
            case (int)FORGE_MATERIAL_TYPE.WIND_CRYSTAL:
                mat_type_name = DocmData.GetLabel(49199);
                break;
            case (int)FORGE_MATERIAL_TYPE.FIRE_CRYSTAL:
                mat_type_name = DocmData.GetLabel(49198);
                break;
            case (int)FORGE_MATERIAL_TYPE.THUNDER_CRYSTAL:
                mat_type_name = DocmData.GetLabel(49201);
                break;
            default:
                mat_type_name = string.Empty;
                break;
        }

        return mat_type_name;
    }

    /// <summary>
    /// Same flow as the material page, plus the buff list and a repeating update.
    /// </summary>
    void SetCrystalSoulPartsDetailPage(Hashtable hash_param)
    {
        CancelInvoke("UpdateCrystalSoulPartsDetailPage");
        m_forge_ingredient_details_tab_group.SetTab("crystal_soul_parts_detail_page");

        m_cur_mat = (Matter)hash_param["cur_mat"];

        m_ui_container["crystal_soul_parts_detail_page"]["matter_title_desc"].text = GetMatterTypeName(m_cur_mat);

        SetMatterBaseInfoRoot(hash_param);

        // The list length comes from the buff count, so the row callback receives indices into
        // m_ebb_list; m_cur_mat must already be the new Matter here.
        m_matter_buff_panel_obj.SetLayerMaxIdx(m_cur_mat.m_ebb_list.Count, true, false);

        // First call after one second, then every second, until the update sees the page hidden or
        // the next setter cancels it.
        InvokeRepeating("UpdateCrystalSoulPartsDetailPage", 1f, 1f);
    }

    void UpdateCrystalSoulPartsDetailPage()
    {
        if (!m_ui_container["crystal_soul_parts_detail_page"].active)
        {
            CancelInvoke("UpdateCrystalSoulPartsDetailPage");
            return;
        }

    }

    /// <summary>
    /// Unlike the material page, this also shows the quality name under boost_title.
    /// </summary>
    void SetMatterBaseInfoRoot(Hashtable hash_param)
    {
        m_ui_container["matter_base_info_root"]["matter_info"]["icon"].icon = m_cur_mat.m_icon_name;
        m_ui_container["matter_base_info_root"]["matter_info"]["quality_icon"].icon = DataUtil.GetIconName(ICON_TYPE.EQUIPMENT_QUALITY, m_cur_mat.m_level);
        m_ui_container["matter_base_info_root"]["name_desc"].text = DocmData.GetEscLabel(43, m_cur_mat.m_level + "&" + m_cur_mat.m_name);
        m_ui_container["matter_base_info_root"]["desc"].text = m_cur_mat.m_desc;

        m_ui_container["matter_base_info_root"]["boost_title"]["quality_desc"].text = EquipmentModel.GetEquipmentQualityName(m_cur_mat.m_level);
    }



    void SetMatterBuffItem(Transform trans, int index)
    {
        EquipBuffBrief ebb = m_cur_mat.m_ebb_list[index];
        m_ui_container[trans]["name_desc"].text = ebb.m_name;
        // Fire and wind crystals show a min-to-max range through label 96, for example min 5 and
        // max 10 pass the two descriptions joined by "&"; other types show only the minimum.
        if (m_cur_mat.m_matter_type == (int)FORGE_MATERIAL_TYPE.FIRE_CRYSTAL || m_cur_mat.m_matter_type == (int)FORGE_MATERIAL_TYPE.WIND_CRYSTAL)
            m_ui_container[trans]["num_desc"].text = DocmData.GetEscLabel(96, DataUtil.GetBuffNumDesc(ebb.m_id, ebb.m_type, ebb.m_min_num) + "&" + DataUtil.GetBuffNumDesc(ebb.m_id, ebb.m_type, ebb.m_max_num));
        else
            m_ui_container[trans]["num_desc"].text = DataUtil.GetBuffNumDesc(ebb.m_id, ebb.m_type, ebb.m_min_num);
    }
}
