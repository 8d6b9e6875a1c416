/*
 * Shows the rally field stats. view_init wraps the scroll view in a vertical CameraView and
 * records the starting positions of the scroll view and its bottom_right child. view_open plays
 * the tween and broadcasts a request for building info to its own plugin. It then writes five
 * figures from the brief with their buff icons and hides the defend row when it has nothing to
 * show. Last, it refreshes the camera view. Close matches the other windows: it re-enables the
 * collider and reverses the tween, or hides the root when there is no tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RallyFieldView : BuildingBaseView 
{
    UIPlayTween play_tween;

    CameraView m_camera_view;
    /// <summary>
    /// Captured once in view_init as layout starting positions.
    /// </summary>
    Vector3 m_rallyfield_scroll_view_default_pos;
    Vector3 m_rallyfield_scroll_view_bottom_right_default_pos;
    LevelHelpInfo m_help_info;
    public RallyFieldView()
    {
        
    }
    
    public override void view_init(Hashtable map)
    {
        base.view_init(map);
        // No extra widgets are prepared for this screen.
        m_ui_container.Prepare(new string[] 
                               {
                              });
        play_tween = m_trans.GetComponent<UIPlayTween>();
        m_camera_view = new CameraView();
        m_camera_view.Init(m_ui_container["rallyfield_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        m_rallyfield_scroll_view_default_pos = m_ui_container["rallyfield_scroll_view"].transform.localPosition;
        m_rallyfield_scroll_view_bottom_right_default_pos = m_ui_container["rallyfield_scroll_view"]["bottom_right"].transform.localPosition;
    }
    
    public override IEnumerator view_open(Hashtable map)
    {
        UiUtil.SetClickable(transform, true);
        Util.SetActive(m_trans, true);

        if (play_tween != null)
        {
            play_tween.Play(true);
        }

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), new Hashtable());
        // The controller stores the brief under this key before RenderView. A missing key gives
        // null and throws on the next line.
        RallyFieldBrief rally_field_brief = (RallyFieldBrief)map["rally_field_brief"];

        m_ui_container["march_num_item"]["desc"].text = rally_field_brief.m_march_count.ToString();
        m_ui_container["troops_num_item"]["desc"].text = Util.LongValueToCommaString(rally_field_brief.m_troops_num);
        m_ui_container["rally_war_num_item"]["desc"].text = Util.LongValueToCommaString(rally_field_brief.m_rally_war_num);
        // The max march size is comma-formatted, then placed into the ESC_MIXED_STRING label. The
        // defend value on the next line is passed as a plain number to the percent label.
        m_ui_container["max_march_size_item"]["desc"].text = DocmData.GetEscLabel((int)ESC.ESC_MIXED_STRING, Util.LongValueToCommaString(rally_field_brief.m_max_march_size));
        m_ui_container["troops_defend_item"]["desc"].text = DocmData.GetEscLabel((int)ESC.ESC_NUM_PERCENT, rally_field_brief.m_troops_defend.ToString());

        m_ui_container["march_num_item"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, (int)NORMAL_BUFF_ID.TROOP_NUM);
        m_ui_container["troops_num_item"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, (int)NORMAL_BUFF_ID.TROOPS_AMOUNT);
        m_ui_container["rally_war_num_item"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, (int)NORMAL_BUFF_ID.RALLY_WAR_NUM);
        m_ui_container["max_march_size_item"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, (int)NORMAL_BUFF_ID.MAX_MARCH_SIZE);
        m_ui_container["troops_defend_item"]["text_box"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.BUFF_SMALL_ICON, (int)NORMAL_BUFF_ID.TROOP_DEFEND);

        // A defend value of 0 or less hides the row. A value of 5, for example, shows it.
        if (rally_field_brief.m_troops_defend <= 0)
        {
            m_ui_container["troops_defend_item"].active = false;
        }
        else
        {
            m_ui_container["troops_defend_item"].active = true;
        }

        // The scroll view is refreshed once all rows are filled and their visibility is set.
        m_camera_view.UpdateView(true, false, true);

        // Yielding a value Unity does not recognise resumes the coroutine on the next frame, so it
        // ends one frame later.
        yield return false;
    }

    public override IEnumerator view_close(Hashtable map)
    {        
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }

        if (play_tween != null)
        {
            play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        yield return false;
    }
}
