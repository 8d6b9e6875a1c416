/*
 * Shows an alliance's description in a scrollable label and an editable text box; only members who
 * can manage the alliance can edit it. view_init wires the text box's input, touch and change
 * callbacks and reads the character limit from the input. view_open fills the label and box from
 * the AllianceDetail in the map and enables or disables the controls. Each text change runs the
 * row check, which cuts the text to SEND_MAX_LINE rows. Touching the box moves the window and
 * places the native editor over the display label, and finishing input moves the window back.
 */
using UnityEngine;
using System.Collections;

public class AllianceDescriptionView : WindowBaseView
{
    UIPlayTween m_play_tween;
    private CameraView m_camera_view;

    UIInput m_input;
    private int SEND_MAX_LINE = 15;
    /// <summary>
    /// Default only; view_init replaces it with the input's own characterLimit.
    /// </summary>
    private int SEND_MAX_CHAR = 200;
    public override void view_init(Hashtable map)
    {
        m_play_tween = m_trans.GetComponent<UIPlayTween>();

        m_camera_view = new CameraView();
        m_camera_view.Init(m_ui_container["alliancedescription_scroll_view"].transform, CameraView.ScrollDirection.Vertical);

        m_ui_container["text_box"].inputCallBack = TextBoxInputCallback;
        m_ui_container["text_box"].touchCallBack = TextBoxTouchCallback;
        m_ui_container["text_box"].inputChange = TextBoxChangeCallback;

        SEND_MAX_CHAR = m_ui_container["text_box"].input.characterLimit;
    }

    void TextBoxInputCallback()
    {
        Util.ChangeWindowPos("AllianceDescription", 0, false);
    }
    
    void TextBoxTouchCallback()
    {
        // The window is offset by 150 while the box is touched, and TextBoxInputCallback passes 0
        // when input ends. The native edit field is fitted to the display label's transform.
        Util.ChangeWindowPos("AllianceDescription", 150, false);
        m_ui_container["text_box"].nativeEdit.SetRectNative(m_ui_container["display_desc"].transform);
    }
    
    void TextBoxChangeCallback()
    {
        CheckInputValueRows();
    }
    
    void CheckInputValueRows()
    {
        string src_str = m_ui_container["text_box"].input.value;
        // Rows are counted by '\n'. Text with 16 lines gives 16 rows, which meets the cap of 15,
        // so the box is rewritten with rows 0 to 14 and the 16th line is dropped. At exactly 15
        // rows, the rewrite keeps every row and the text is unchanged.
        string[] rows = src_str.Split('\n');

        if (rows.Length >= SEND_MAX_LINE)
        {
            m_ui_container["text_box"].input.value = LimitText(rows);
            m_ui_container["text_box"].input.label.text = LimitText(rows);
        }
    }

    void CheckInputLimitChar()
    {
        string src_str = m_ui_container["text_box"].input.value;

        if (src_str.Length > SEND_MAX_CHAR)
        {
            src_str = src_str.Substring(0, SEND_MAX_CHAR);
            m_ui_container["text_box"].input.value = src_str;
        }
    }

    string LimitText(string[] arr)
    {
        string str = string.Empty;
        // Reads indices 0 to SEND_MAX_LINE-1, so the array must hold at least SEND_MAX_LINE rows,
        // which CheckInputValueRows ensures before calling. Rows are rejoined with '\n' and no
        // trailing newline.
        for (int i = 0; i < SEND_MAX_LINE; i++)
        {
            if (i == 0)
            {
                str += arr[i];
            }
            else
            {
                str = str + "\n" + arr[i];
            }
        }
        return str;
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        if (m_play_tween != null)
        {
            m_play_tween.Play(true);
        }
        
        // The map must carry an AllianceDetail under "alliance_detail". The same description goes
        // to the display label, the second label and the text box.
        AllianceDetail alliance_detail = (AllianceDetail)map["alliance_detail"];
        m_ui_container["display_desc"].text = alliance_detail.m_desc;
        m_ui_container["alliance_desc_lb"].text = alliance_detail.m_desc;
        m_ui_container["text_box"].input.value = alliance_detail.m_desc;
        // Managers see basic_detail_btn and start on the desc_edit_btn tab with the box's collider
        // off. Other players never get the button, and the collider stays off, so the box can't be
        // touched.
        if (AllianceModel.CanManageAlliance())
        {
            m_ui_container["basic_detail_btn"].active = true;
            SetDescEditBtnTab();
        }
        else
        {
            m_ui_container["basic_detail_btn"].active = false;
            BoxCollider box = m_ui_container["text_box"].gameObject.GetComponent<BoxCollider>();
            box.enabled = false;
        }

        // Refreshed after the labels are filled, so the scroll view is measured with the new
        // description.
        m_camera_view.UpdateView(true, false, true);
        yield break;
    }

    void SetDescEditBtnTab()
    {
        m_ui_container["desc_edit_btn"].SetTab();
        BoxCollider box = m_ui_container["text_box"].gameObject.GetComponent<BoxCollider>();
        box.enabled = false;
    }

    void SetEditPartentTab()
    {
        m_ui_container["edit_partent"].SetTab();
        BoxCollider box = m_ui_container["text_box"].gameObject.GetComponent<BoxCollider>();
        box.enabled = true;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        yield break;
    }
    /// <summary>
    /// Switching to edit_partent turns the box's collider back on, then OnClick is sent to the
    /// input to start editing.
    /// </summary>
    void view_desc_edit_btn(Hashtable map)
    {
        SetEditPartentTab();
        m_ui_container["text_box"].input.OnClick();
    }

    void view_desc_save_button(Hashtable map)
    {
    }


    void view_desc_cancel_button(Hashtable map)
    {

    }

}
