/*
 * Renders the rename dialog: a title plus an input field prefilled with the current name, and
 * three button states chosen from the typed text and the item supplied on open. Each edit picks a
 * disabled state when the text equals the original name, a use state showing the owned count when
 * the item is owned, and a buy-and-use state showing the current gem price otherwise. Opening
 * plays the window tween forward and closing plays it backward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EditNameView : WindowBaseView
{
    static string[] needAddWidgetObj = { "gem_lb", "own_num", 
        "buy_use_status", "use_status", "change_name_input",
        "change_name_title", "cant_change_status", "buy_use_gem" };

    private UIPlayTween play_tween;

    /// <summary>
    /// Holds the three status roots added in view_init; SetTab selects which one is shown.
    /// </summary>
    private TabGroup m_btn_tab = new TabGroup ();
    /// <summary>
    /// Name shown at open; typed text equal to it means nothing would change.
    /// </summary>
    private string m_name = "";
    private Item m_item;

    /// <summary>
    /// Set from the open parameters and cleared on close; OnTouchCallback wipes the prefilled text
    /// once while it is true.
    /// </summary>
    private bool first_open = false;

    public override void view_init (Hashtable map)
    {
        play_tween = m_trans.GetComponent<UIPlayTween> ();

        m_ui_container.Prepare (needAddWidgetObj);

        m_btn_tab.AddTab (m_ui_container ["buy_use_status"].transform);
        m_btn_tab.AddTab (m_ui_container ["use_status"].transform);
        m_btn_tab.AddTab (m_ui_container ["cant_change_status"].transform);

        // Both input hooks point at OnChangeCallback, so either event re-evaluates the button
        // state.
        m_ui_container ["change_name_input"].inputCallBack = OnChangeCallback;
        m_ui_container ["change_name_input"].inputChange = OnChangeCallback;
    }

    /// <summary>
    /// On the first touch after opening, empties every place that holds the text (widget text,
    /// input value, default text, native edit box) so the prefilled name disappears; later touches
    /// do nothing.
    /// </summary>
    void OnTouchCallback ()
    {
        if (first_open) {
            first_open = false;            
            m_ui_container["change_name_input"].text = "";
            m_ui_container["change_name_input"].input.value = "";
            m_ui_container["change_name_input"].input.defaultText = "";
            m_ui_container["change_name_input"].nativeEdit.SetTextNative( "" );
        }
    }

    void OnChangeCallback ()
    {
        string str = m_ui_container ["change_name_input"].input.value;
        // The comparison is exact and case-sensitive, so typing "bob" over "Bob" counts as a
        // change.
        if (str == m_name) {
            m_btn_tab.SetTab (m_ui_container ["cant_change_status"].transform);
        } else {
            // m_item is set in view_open, so this callback expects the window to have been opened
            // first.
            if (m_item.m_own > 0) {
                m_btn_tab.SetTab (m_ui_container ["use_status"].transform);

                m_ui_container ["own_num_desc"].text = DocmData.GetEscLabel(123, m_item.m_own.ToString());
                DataUtil.SetBtnInnerInfo (m_ui_container ["item_info"].transform);
            } else {
                m_btn_tab.SetTab (m_ui_container ["buy_use_status"].transform);

                m_ui_container ["gem_desc"].text = ItemModel.GetItemNowPrice(m_item.m_id).ToString();
                DataUtil.SetBtnInnerInfo (m_ui_container ["buy_use_gem"].transform);
            }
        }
    }

    public override IEnumerator view_open (Hashtable map)
    {
        Util.SetActive(m_trans, true);

        play_tween.Play (true);

        m_item = (Item)map ["item"];

        string title = (string)map ["title"];

        m_name = (string)map ["name"];

        first_open = (bool)map ["first_open"];

        m_ui_container ["change_name_input"].text = m_name;
        m_ui_container ["change_name_input"].input.value = m_name;
        m_ui_container ["change_name_input"].input.defaultText = m_name;
        m_ui_container ["change_name_title"].text = title;

        m_ui_container ["change_name_input"].input.OnClick();
        
        // Starts in the disabled state because the field still holds the original name.
        m_btn_tab.SetTab (m_ui_container ["cant_change_status"].transform);

        yield break;
    }

    public override IEnumerator view_close (Hashtable hash_param)
    {
        // Cleared so a touch after closing cannot wipe the field.
        first_open = false;
        if (play_tween != null) {            
            play_tween.Play (false);
        } else {
            // Without a tween the root is hidden directly.
            m_ui_container [m_trans].active = false;
        }

        yield break;
    }

    IEnumerator view_topright_btn (Hashtable hash_param)
    {
        if (play_tween != null) {
            play_tween.Play (false);
        } else {
            m_ui_container [m_trans].active = false;
        }

        yield break;
    }
}
