// A step of the new hand guide, read from the guide config (GuidUtil.GetGuid)
public class GuideStep
{
    public string m_click_object;
    public string m_sub_click_object;
    /// <summary>
    /// Several switches here are ints, not bools, so they can hold numbers other than 0 and 1;
    /// treat them as numbers when reading or writing them.
    /// </summary>
    public int m_black_layer;
    public int m_caption_status;
    public int m_caption_pos_y;
    public bool m_show_caption_button;
    public int m_show_arrow;
    public int m_arrow_direction;
    public int m_show_fake_click;
    public int m_show_mask_layer;
    public int m_label_id;
    public string m_target;
    public int m_target_border;
    public string m_target_go_param;
    public bool m_force_check;
    public string m_camera;
    public int m_action;
    public string m_param;
    public string m_icon_name;
    public string m_msg_recev_obj;
    public int m_finish_task;
    public int m_show_task_reward;
    public int m_finish_quest_id;
    public bool m_encourage_flag;
    public string m_encourage_ani;
    public float m_encourage_ani_time;
    public string m_end_encourage_ani;
    /// <summary>
    /// These two keep raw JSONObject data unparsed, unlike the typed fields around them.
    /// </summary>
    public JSONObject hide_trans;
    public JSONObject display_trans;
    public bool m_get_action_time;
    /// <summary>
    /// The only long field; the other numbers are int or float.
    /// </summary>
    public long m_wait_next_time;
}
