/*
 * Shows the alliance notice and lets managers edit it. Init attaches a vertical scroll view and
 * three text box callbacks. Open fills the label and the input with the notice and keeps it as the
 * comparison baseline. It disables the input's collider so the text can't be tapped. Managers also
 * get the edit button tab. The edit action switches to the edit tab, enables the collider and
 * focuses the input. While typing, the save and no-save buttons swap depending on whether the text
 * differs from the baseline.
 */
using System.Collections;

public class AllianceNoticeBoardView : WindowBaseView
{
    UIPlayTween m_play_tween;
    CameraView m_camera_view;

    string m_original_con = string.Empty;

    public override void view_init(Hashtable map)
    {
        m_play_tween = m_trans.GetComponent<UIPlayTween>();

        m_camera_view = new CameraView();
        m_camera_view.Init(m_ui_container["alliancenoticeboard_scroll_view"].transform, CameraView.ScrollDirection.Vertical);

        m_ui_container["itme_text_box"].inputCallBack = TextBoxInputCallback;
        m_ui_container["itme_text_box"].touchCallBack = TextBoxTouchCallback;
        m_ui_container["itme_text_box"].inputChange = TextBoxInputChangeCallback;
    }

    void TextBoxInputCallback()
    {
        // Returns the window to offset 0 after input ends, undoing the 200 shift applied on touch.
        Util.ChangeWindowPos("AllianceNoticeBoard", 0);
    }

    void TextBoxTouchCallback()
    {
        // Shifts the window by 200 while editing, and matches the native edit box's rect to
        // display_desc.
        Util.ChangeWindowPos("AllianceNoticeBoard", 200);
        m_ui_container["itme_text_box"].nativeEdit.SetRectNative(m_ui_container["display_desc"].transform);
    }

    void TextBoxInputChangeCallback()
    {
        string label = m_ui_container["itme_text_box"].input.value;
        // Exactly one of the two buttons is active. Text identical to the notice shown at open
        // counts as unchanged and shows no-save.
        if (label.Equals(m_original_con))
        {
            m_ui_container["desc_save_button"].active = false;
            m_ui_container["desc_no_save_button"].active = true;
        }
        else
        {
            m_ui_container["desc_save_button"].active = true;
            m_ui_container["desc_no_save_button"].active = false;
        }
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        if (m_play_tween != null)
        {
            m_play_tween.Play(true);
        }

        AllianceDetail alliance_detail = (AllianceDetail)map["alliance_detail"];
        m_ui_container["alliance_desc_lb"].text = alliance_detail.m_notice;
        m_ui_container["itme_text_box"].input.value = alliance_detail.m_notice;
        // The baseline for TextBoxInputChangeCallback, reset on every open.
        m_original_con = alliance_detail.m_notice;

        if (AllianceModel.CanManageAlliance())
        {
            m_ui_container["basic_detail_btn"].active = true;
            SetDescEditBtnTab();
        }
        else
        {
            // Non-managers get neither the edit button nor the edit tab, and their text box can't
            // be touched.
            m_ui_container["basic_detail_btn"].active = false;
            UnityEngine.BoxCollider box = m_ui_container["itme_text_box"].gameObject.GetComponent<UnityEngine.BoxCollider>();
            box.enabled = false;
        }

        m_camera_view.UpdateView(true, false, true);
        yield break;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        yield break;
    }

    // 设置按钮组显示
    void SetDescEditBtnTab()
    {
        m_ui_container["desc_edit_button"].SetTab();
        UnityEngine.BoxCollider box = m_ui_container["itme_text_box"].gameObject.GetComponent<UnityEngine.BoxCollider>();
        // In the read-only tab the collider is off, so touching the text does not start input.
        box.enabled = false;
    }

    void SetEditPartentTab()
    {
        m_ui_container["edit_partent"].SetTab();
        UnityEngine.BoxCollider box = m_ui_container["itme_text_box"].gameObject.GetComponent<UnityEngine.BoxCollider>();
        box.enabled = true;
        // Editing starts with unchanged text, so the no-save button is shown first.
        m_ui_container["desc_save_button"].active = false;
        m_ui_container["desc_no_save_button"].active = true;
    }

    void view_desc_edit_button(Hashtable map)
    {
        SetEditPartentTab();
        // Simulates a click on the input so editing begins right after the edit button is pressed.
        m_ui_container["itme_text_box"].input.OnClick();
    }

    void view_desc_save_button(Hashtable map)
    {

    }

    void view_desc_cancel_button(Hashtable map)
    {

    }
}
