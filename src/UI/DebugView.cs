/*
 * Shows a debug window with two tabs. The basic info tab copies identity, account and build values
 * from the user, player and account models into labels. The log tab parses LogManager's full log
 * text with LOG_REGEX and shows the entries whose type toggle is on and whose message contains the
 * keyword, ignoring case. m_type_check_status and m_keyword keep the filter state across tab
 * switches, and FillContent rebuilds the whole text whenever either changes or a refresh arrives
 * while the window is visible.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using LY.ThinkingData.Analytics;

public class DebugView : WindowBaseView
{
    /// <summary>
    /// Horizontal spacing of the type toggles: toggle i sits at x = 120 * i, so the two types are
    /// at 0 and 120.
    /// </summary>
    static readonly int ITEM_WIDTH = 120;

    static readonly string TYPE_ITEM_LIST_ROOT = "type_item_list_root";
    static readonly string TYPE_ITEM = "type_item";
    static readonly string TYPE_ITEM_LB = "type_item_lb";

    static readonly string LOG_CONTENT_SCROLL_VIEW = "log_content_scroll_view";
    static readonly string LOG_CONTENT_LB = "log_content_lb";

    static readonly string CHECKED_STATUS = "checked_status";
    static readonly string UNCHECKED_STATUS = "unchecked_status";

    static readonly string KEYWORD_INPUT = "keyword_input";
    static readonly string KEYWORD_LB = "keyword_lb";

    static string[] needAddWidgetObj = new string[]{
        TYPE_ITEM_LIST_ROOT, TYPE_ITEM,
        LOG_CONTENT_SCROLL_VIEW, LOG_CONTENT_LB,
        KEYWORD_INPUT, KEYWORD_LB,
    };

    bool m_type_list_init = false;
    /// <summary>
    /// One flag per log type, indexed by the LOG_TYPE value; view_init sets both to true, so every
    /// type shows at first.
    /// </summary>
    bool[] m_type_check_status = new bool[2];

    ObjInstantian m_type_list = new ObjInstantian();

    CameraView m_log_content_view = new CameraView();

    /// <summary>
    /// Reused across FillContent calls and emptied at the start of each one.
    /// </summary>
    System.Text.StringBuilder m_content = new System.Text.StringBuilder();

    /// <summary>
    /// An empty keyword means no keyword filtering.
    /// </summary>
    string m_keyword = string.Empty;

    ButtonGroup m_type_btn_group = new ButtonGroup();
    TabGroup m_item_list_tab_group = new TabGroup();

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);

        m_type_list.Init(m_ui_container[TYPE_ITEM_LIST_ROOT].transform, 0.0f, 0.0f, 1, false);
        m_log_content_view.Init(m_ui_container[LOG_CONTENT_SCROLL_VIEW].transform, CameraView.ScrollDirection.Vertical);

        for (int i = 0; i < m_type_check_status.Length; ++i)
        {
            m_type_check_status[i] = true;
        }

        m_type_btn_group.InitGroup(UiUtil.StaticColor.White, UiUtil.StaticColor.White);
        m_type_btn_group.AddButtonInGroup(m_ui_container["basic_info_group_btn"].transform);
        m_type_btn_group.AddButtonInGroup(m_ui_container["log_group_btn"].transform);

        m_item_list_tab_group.AddTab(m_ui_container["log_tab"].transform);
        m_item_list_tab_group.AddTab(m_ui_container["basic_info_tab"].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        m_ui_container[m_trans].active = true;

        // Opening always lands on the basic info tab, by going through the controller's action for
        // that tab.
        MsgManager.Broadcast(MsgHelper.Action("Debug", "action_basic_info_group_btn"));
        m_ui_container["frame_root"]["frame_front_bg_root"].icon = DataUtil.GetIconName(1001, 32);

        yield break;
    }

    public void view_basic_info_group_btn(Hashtable hash_param)
    {
        m_item_list_tab_group.SetTab(m_ui_container["basic_info_tab"].transform);

        m_type_btn_group.ClickOnObject(m_ui_container["basic_info_group_btn"].transform);

        m_ui_container["uid_desc"].text = System.Convert.ToString(UserData.GetUserId());
        m_ui_container["did_desc"].text = Util.GetDeviceId();
        m_ui_container["cid_desc"].text = System.Convert.ToString(UserData.GetCityId());
        m_ui_container["sid_desc"].text = System.Convert.ToString(UserData.GetServerId());
        m_ui_container["kid_desc"].text = System.Convert.ToString(PlayerModel.GetSelfPlayerDetail().m_kindom_id);
        m_ui_container["csid_desc"].text = System.Convert.ToString(PlayerModel.GetSelfPlayerDetail().m_csid);
        m_ui_container["aid_desc"].text = System.Convert.ToString(UserData.GetAllianceId());
        m_ui_container["aname_desc"].text = UserData.GetAllianceName();
        m_ui_container["uname_desc"].text = UserData.GetUserName();
        m_ui_container["cname_desc"].text = UserData.GetCityName();
        m_ui_container["hero_lv_desc"].text = System.Convert.ToString(UserData.GetUserLevel());
        m_ui_container["ly_account_desc"].text = AccountUtil.AccountMail;
        m_ui_container["ly_password_desc"].text = AccountUtil.AccountPassword;
        m_ui_container["build_time_desc"].text = Util.SecToYMDHMS(Const.BUILD_VERSION_TIME);
    }

    public void view_log_group_btn(Hashtable hash_param)
    {
        m_item_list_tab_group.SetTab(m_ui_container["log_tab"].transform);

        m_type_btn_group.ClickOnObject(m_ui_container["log_group_btn"].transform);

        // The two toggles are instantiated only once, on the first visit to the log tab; the index
        // in each name is what view__d_type_item reads back.
        if (!m_type_list_init)
        {
            List<Transform> types = new List<Transform>();
            m_type_list.Instantiate(2, ref types, true);
            for (int i = 0; i < 2; ++i)
            {
                types[i].name = Util.AddParam(i) + TYPE_ITEM;
                m_ui_container[types[i]][TYPE_ITEM_LB].text = System.Convert.ToString((LOG_TYPE)i);
                m_ui_container[types[i]].transform.localPosition = new Vector3(ITEM_WIDTH * i, 0.0f, 0.0f);
            }
            m_type_list_init = true;
        }

        // The checked and unchecked visuals are resynced from m_type_check_status on every visit,
        // because the flags survive tab switches.
        for (int i = 0; i < 2; ++i)
        {
            m_ui_container[Util.AddParam(i) + TYPE_ITEM][CHECKED_STATUS].active = m_type_check_status[i];
            m_ui_container[Util.AddParam(i) + TYPE_ITEM][UNCHECKED_STATUS].active = !m_type_check_status[i];
        }

        FillContent();

        m_log_content_view.UpdateView(skipAnimaiton: true);
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        m_ui_container[m_trans].active = false;

        yield break;
    }

    public IEnumerator view_refresh(Hashtable hash_param)
    {
        // A refresh while the window is hidden does nothing; the text is rebuilt only when the
        // window is visible.
        if (m_ui_container[m_trans].active)
        {
            FillContent();
        }
        yield break;
    }

    public IEnumerator view__d_type_item(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];
        // The first name parameter is the toggle index set in view_log_group_btn; a click flips
        // that type's flag and rebuilds the text.
        int type_id = System.Convert.ToInt32(Util.GetParamList(button.name)[0]);
        m_type_check_status[type_id] = !m_type_check_status[type_id];

        m_ui_container[button][CHECKED_STATUS].active = m_type_check_status[type_id];
        m_ui_container[button][UNCHECKED_STATUS].active = !m_type_check_status[type_id];

        FillContent();

        yield break;
    }

    public void FillContent()
    {
        m_content.Remove(0, m_content.Length);

        // Every call reparses the whole log, so the cost grows with the size of the log.
        string strLog = LogManager.Instance.GetAllLog();
        MatchCollection mc = LogManager.LOG_REGEX.Matches(strLog);

        int logType = 0;
        for (int i = 0; i < mc.Count; ++i)
        {
            // Group 1 is the type index, group 2 a UTC value and group 3 the message; the type
            // must be 0 or 1 to index m_type_check_status.
            logType = System.Convert.ToInt32(mc[i].Groups[1].Value);
            if (m_type_check_status[logType])
            {
                // Both sides are upper-cased, so the keyword "err" matches a message containing
                // "Error".
                if (m_keyword == string.Empty || mc[i].Groups[3].Value.ToUpper().Contains(m_keyword.ToUpper()))
                {
                    long utc = System.Convert.ToInt64(mc[i].Groups[2].Value);
                    // Each entry becomes "<type><date>", then a newline, the message and a blank
                    // line.
                    m_content.Append("<" + System.Convert.ToString((LOG_TYPE)logType) + "><" + Util.GetYearMonthDayTime(utc) + ">\n"
                                    + mc[i].Groups[3].Value + "\n\n");
                }
            }
        }

        m_ui_container[LOG_CONTENT_LB].text = m_content.ToString();
    }

    void KeywordCallback()
    {
        {
            // An empty label leaves m_keyword empty, which lets every message through;
            // view_filter_btn applies the same rule.
            m_keyword = m_ui_container[KEYWORD_LB].text.Length > 0 ? m_ui_container[KEYWORD_LB].text : string.Empty;
            FillContent();
        }
    }

    public IEnumerator view_filter_btn(Hashtable hash_param)
    {
        m_keyword = m_ui_container[KEYWORD_LB].text.Length > 0 ? m_ui_container[KEYWORD_LB].text : string.Empty;
        FillContent();

        yield break;
    }
}
