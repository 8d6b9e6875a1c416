/*
 * Renders the language picker. Init builds an InstantianObjList over the list panel and root, and
 * SetDynamic makes SetLanguageItemValue fill each item by index. Open plays the tween forward and
 * applies the selected index and language list, and close plays it in reverse. Each item's name
 * encodes its index. That lets the controller parse a click back into an index, and lets the click
 * views find which item to highlight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllianceSelectLanguageView : WindowBaseView
{
    private UIPlayTween m_play_tween;

    private InstantianObjList m_language_obj_list;
    private List<string> m_language_list;

    /// <summary>
    /// -1 matches no index, so nothing is highlighted until a select_id arrives.
    /// </summary>
    private int m_select_id = -1;
    public override void view_init(Hashtable map)
    {
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_language_obj_list = new InstantianObjList();
        m_language_obj_list.Init(m_ui_container["select_language_list_panel"].transform, m_ui_container["select_language_list_root"].transform, null, 118.0f, 0.0f, 1, InstantianObjList.ScrollDirection.Vertical, false);
        m_language_obj_list.SetDynamic(SetLanguageItemValue);
    }

    public override IEnumerator view_open(Hashtable map)
    {
        // The window is made clickable and active before the tween plays and the content is
        // filled.
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        if (m_play_tween != null)
        {
            m_play_tween.Play(true);
        }
        SetContent(map);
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

    private void SetContent(Hashtable map)
    {
        if (map.ContainsKey("select_id"))
        {
            m_select_id = (int)map["select_id"];
        }
        if (map.ContainsKey("language_list"))
        {
            m_language_list = (List<string>)map["language_list"];
            // Sets the item count to the list length, and SetLanguageItemValue fills each item.
            // Missing keys leave the previous selection and list in place.
            m_language_obj_list.SetLayerMaxIdx(m_language_list.Count, true, false);
        }
    }

    private void SetLanguageItemValue(Transform tran, int idx)
    {
        string language = m_language_list[idx];
        // The index is encoded with Util.AddParam, so a click decoded with Util.GetParamList
        // yields it as the first parameter. For example, item 2 carries index 2.
        tran.name = Util.AddParam(idx) + "alliance_language_item";
        m_ui_container[tran]["language_lb"].text = language;
        // selected_bg is set either way, so an item shows the highlight only when its index equals
        // the current selection.
        if (idx == m_select_id)
        {
            m_ui_container[tran]["selected_bg"].active = true;
        }
        else
        {
            m_ui_container[tran]["selected_bg"].active = false;
        }
    }

    public void view_item_click_btn(Hashtable map)
    {
        // Updates the highlight on the existing items without rebuilding the list. A name that
        // does not parse is treated as index 0.
        m_select_id = (int)map["select_id"];
        UnityEngine.Transform language_tran;
        List<UnityEngine.Transform> tran_list = m_language_obj_list.GetTransfromList();
        for (int i = 0, icnt = tran_list.Count; i < icnt; i++)
        {
            UnityEngine.Transform tran = tran_list[i];
            List<string> param = Util.GetParamList(tran.name);
            int language_id = 0;
            int.TryParse(param[0], out language_id);
            language_tran = tran;
            m_ui_container[language_tran]["selected_bg"].active = (language_id == m_select_id);
        }
    }
    public void view__d_alliance_language_item(Hashtable map)
    {
        m_select_id = (int)map["select_id"];
        UnityEngine.Transform language_tran;
        List<UnityEngine.Transform> tran_list = m_language_obj_list.GetTransfromList();
        for(int i = 0, icnt = tran_list.Count; i < icnt; i++)
        {
            UnityEngine.Transform tran = tran_list[i];
            List<string> param = Util.GetParamList(tran.name);
            int language_id = 0;
            // Items whose name yields no parameters are skipped rather than indexed, and their
            // highlight is left unchanged.
            if (param.Count > 0)
            {
                int.TryParse(param[0], out language_id);

                language_tran = tran;
                m_ui_container[language_tran]["selected_bg"].active = (language_id == m_select_id);
            }
        }
    }
}
