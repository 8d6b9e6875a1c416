/*
 * Fills the header area of a report detail page. Each Set...Title method takes the page root
 * transform and hides detail_icon_info_root. It then picks one status node under the root with
 * SetTab and writes time, id, title, participant names and coordinates from the shared
 * m_report_detail into that node's children through m_ui_container lookups. Which node and which
 * strings are used depends on m_report_detail.m_result, m_is_active and, in some methods, the
 * report or display type. Non-zero results mostly share the report_invaild_status node and take
 * their reason text from GetReportResultInfo. Hero and throne headers also read
 * m_report_param_hero_dispose and m_report_param_throne_state, so those must be filled before
 * their methods run.
 */
using System;

public partial class ReportView : WindowBaseView
{
    /// <summary>
    /// Chooses among three header layouts by m_report_detail.m_result. Result 0 fills
    /// be_scout_status when m_is_active is false, or common_pos_status when it is true. Result 31
    /// is handed entirely to SetAntiScoutTitle. Every other code fills report_invaild_status with
    /// the reason text from GetReportResultInfo.
    /// </summary>
    private void SetScoutTitle(UnityEngine.Transform cur_tran)
    {
        // Hidden before branching, so every result code starts with this root off, including 31;
        // SetAntiScoutTitle hides it a second time.
        m_ui_container[cur_tran]["detail_icon_info_root"].active = false;
        if (m_report_detail.m_result == 0)
        {
            // Passive side: describe_desc2 names the source user and describe_desc4 the target
            // city, between the fixed captions 38341 and 38342.
            if (!m_is_active)
            {
                m_ui_container[cur_tran]["be_scout_status"].SetTab();
                // The same time, id and title trio recurs in every layout in this file: the time
                // comes from seconds through Util.SecToYMDHMS, and the id goes through
                // Util.LongValueToCommaString as the argument of label 38003.
                m_ui_container[cur_tran]["be_scout_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
                m_ui_container[cur_tran]["be_scout_status"]["report_detial_title_lb"].text = m_report_detail.m_title;
                m_ui_container[cur_tran]["be_scout_status"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
                m_ui_container[cur_tran]["be_scout_status"]["describe_desc1"].text = DocmData.GetLabel(38341);
                m_ui_container[cur_tran]["be_scout_status"]["describe_desc3"].text = DocmData.GetLabel(38342);
                // m_source_alliance_name must not be null here, because Equals is called on it.
                // The last argument tells GetFullUserName whether to include the alliance and is
                // true only for a non-empty name.
                m_ui_container[cur_tran]["be_scout_status"]["describe_desc2"].text = DataUtil.GetFullUserName(m_report_detail.m_source_user_name, m_report_detail.m_source_kindom_id, m_report_detail.m_source_alliance_name, !m_report_detail.m_source_alliance_name.Equals(string.Empty));
                m_ui_container[cur_tran]["be_scout_status"]["describe_desc4"].text = m_report_detail.m_target_city_name;
                // The position argument is the string server&x&y, built by concatenation: server 5
                // at (120, 340) gives label 86 the argument "5&120&340". Every coordinate line in
                // this file uses this pattern.
                m_ui_container[cur_tran]["be_scout_status"]["common_pos"].text = DocmData.GetEscLabel(86, m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y);
            }
            else
            {
                // Active side: the header names the target in describe_desc1 under label 38082 and
                // shows the target position.
                m_ui_container[cur_tran]["common_pos_status"].SetTab();
                m_ui_container[cur_tran]["common_pos_status"]["report_detial_title_lb"].text = m_report_detail.m_title;
                m_ui_container[cur_tran]["common_pos_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
                m_ui_container[cur_tran]["common_pos_status"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
                m_ui_container[cur_tran]["common_pos_status"]["describe_desc1"].text = DocmData.GetLabel(38082);
                // For report type 16 the target is named by the throne of its server. If
                // DocmData.TryGetWorldById finds the server, the world's throne_name is used;
                // otherwise the server id as text is used, e.g. "7" for server 7. No alliance is
                // included.
                if (m_report_type == 16)
                {
                    string name = m_report_detail.m_target_server_id.ToString();
                    DocmBaseData.World info = default(DocmBaseData.World);
                    if (DocmData.TryGetWorldById(m_report_detail.m_target_server_id, ref info) == true)
                    {
                        name = info.throne_name;
                    }
                    m_ui_container[cur_tran]["common_pos_status"]["describe_desc1"].text = DocmData.GetEscLabel(38082, DataUtil.GetFullUserName(name, m_report_detail.m_target_kindom_id, string.Empty, false));
                }
                else
                {
                    m_ui_container[cur_tran]["common_pos_status"]["describe_desc1"].text = DocmData.GetEscLabel(38082, DataUtil.GetFullUserName(m_report_detail.m_target_user_name, m_report_detail.m_target_kindom_id, m_report_detail.m_target_alliance_name, !m_report_detail.m_target_alliance_name.Equals(string.Empty)));
                }
                m_ui_container[cur_tran]["common_pos_status"]["common_pos"].text = DocmData.GetEscLabel(86, m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y);
            }
        }
        else if (m_report_detail.m_result == 31)
        {
            // The anti-scout method picks its own status node and writes fixed result texts. These
            // are the same two labels GetReportResultInfo returns for code 31.
            SetAntiScoutTitle(cur_tran);
        }
        else
        {
            // Any other result code shows the invalid layout: the target user is named in label
            // 38119, followed by the target position and the reason text.
            m_ui_container[cur_tran]["report_invaild_status"].SetTab();
            m_ui_container[cur_tran]["report_invaild_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
            m_ui_container[cur_tran]["report_invaild_status"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
            m_ui_container[cur_tran]["report_invaild_status"]["report_detial_title_lb"].text = m_report_detail.m_title;
            m_ui_container[cur_tran]["report_invaild_status"]["describe_desc1"].text = DocmData.GetEscLabel(38119, m_report_detail.m_target_user_name);
            m_ui_container[cur_tran]["report_invaild_status"]["report_invaild_pos"].text = DocmData.GetEscLabel(86, m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y);
            m_ui_container[cur_tran]["report_invaild_status"]["describe_desc2"].text = GetReportResultInfo(m_report_detail.m_result);
        }
    }

    /// <summary>
    /// Maps a result code to localized reason text; callers put it in describe_desc2 of
    /// report_invaild_status. The switch reads m_report_detail.m_result rather than result_code.
    /// Every caller in this file passes m_report_detail.m_result, so both hold the same value.
    /// </summary>
    private string GetReportResultInfo(int result_code)
    {
        string result = string.Empty;
        switch (m_report_detail.m_result)
        {
            case 2:
                result = DocmData.GetLabel(38074);
                break;
            case 3:
                result = DocmData.GetLabel(38073);
                break;
            case 4:
                result = DocmData.GetLabel(38075);
                break;
            case 5:
                result = DocmData.GetLabel(38096);
                break;
            case 6:
                result = DocmData.GetLabel(38088);
                break;
            case 7:
                result = DocmData.GetLabel(38087);
                break;
            // Code 8 depends on the side: the active side sees 38089, the other side 38310, which
            // is the same text code 13 gives.
            case 8:
                if (m_is_active)
                    result = DocmData.GetLabel(38089);
                else
                    result = DocmData.GetLabel(38310);
                break;
            case 9:
                result = DocmData.GetLabel(38076);
                break;
            case 10:
                result = DocmData.GetLabel(38172);
                break;
            case 11:
                result = DocmData.GetLabel(38283);
                break;
            case 12:
                result = DocmData.GetLabel(38255);
                break;
            case 13:
                result = DocmData.GetLabel(38310);
                break;
            case 17:
                result = DocmData.GetLabel(38311);
                break;
            case 18:
                result = DocmData.GetLabel(39008);
                break;
            case 19:
                result = DocmData.GetLabel(38315);
                break;
            case 20:
                result = DocmData.GetLabel(38314);
                break;
            case 28:
                result = DocmData.GetLabel(38435);
                break;
            case 29:
                result = DocmData.GetLabel(38436);
                break;
            case 26:
                result = DocmData.GetLabel(38433);
                break;
            case 27:
                result = DocmData.GetLabel(38434);
                break;
            // Code 31 also depends on m_is_active. The active text 38469 is shared with code 32.
            case 31:
                if (!m_is_active)
                {
                    result = DocmData.GetLabel(38466);
                }
                else
                {
                    result = DocmData.GetLabel(38469);
                }
                break;
            case 32:
                result = DocmData.GetLabel(38469);
                break;
            // Codes without a case return the fixed, untranslated string "no code info". These
            // include 1, 14 to 16, 21 to 25, 30 and anything above 32.
            default:
                result = "no code info";
                break;
        }
        return result;
    }

    /// <summary>
    /// Builds the anti-scout header under anti_scout_status. The passive side fills
    /// defender_info_root and the active side fills attack_info_root. Both write a fixed result
    /// text into result_status_root.
    /// </summary>
    private void SetAntiScoutTitle(UnityEngine.Transform cur_tran)
    {
        m_ui_container[cur_tran]["detail_icon_info_root"].active = false;
        m_ui_container[cur_tran]["anti_scout_status"].SetTab();
        if (!m_is_active)
        {
            // Set while cur_tran is still the page root, so this background icon is looked up
            // directly under the page, not under anti_scout_status. The active branch leaves the
            // icon untouched.
            m_ui_container[cur_tran]["detail_report_bg_icon"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 4);
            // From here on cur_tran points at the anti_scout_status node, so every following
            // lookup, including result_status_root, resolves relative to that node. The
            // reassignment only affects this method's parameter.
            cur_tran = m_ui_container[cur_tran]["anti_scout_status"].transform;
            m_ui_container[cur_tran]["defender_info_root"].SetTab();
            m_ui_container[cur_tran]["defender_info_root"]["time_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
            m_ui_container[cur_tran]["defender_info_root"]["id_desc"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
            m_ui_container[cur_tran]["defender_info_root"]["alliance_desc"].text = m_report_detail.m_source_alliance_name;
            m_ui_container[cur_tran]["defender_info_root"]["player_desc"].text = m_report_detail.m_target_city_name;
            // Uses string.IsNullOrEmpty, so a null alliance name counts as absent here, unlike the
            // Equals checks elsewhere in this file.
            m_ui_container[cur_tran]["defender_info_root"]["alliance_desc"].text = DataUtil.GetFullUserName(m_report_detail.m_source_user_name, m_report_detail.m_source_kindom_id, m_report_detail.m_source_alliance_name, !string.IsNullOrEmpty(m_report_detail.m_source_alliance_name));
            m_ui_container[cur_tran]["defender_info_root"]["coord_desc"].text = DocmData.GetEscLabel(86, m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y);
            m_ui_container[cur_tran]["result_status_root"]["result_desc"].text = DocmData.GetLabel(38466);
        }
        else
        {
            // Same switch to lookups relative to anti_scout_status as on the passive side.
            cur_tran = m_ui_container[cur_tran]["anti_scout_status"].transform;
            m_ui_container[cur_tran]["attack_info_root"].SetTab();
            m_ui_container[cur_tran]["attack_info_root"]["time_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
            m_ui_container[cur_tran]["attack_info_root"]["id_desc"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
            // The active side names the target user with alliance, where the passive side shows
            // the target city.
            m_ui_container[cur_tran]["attack_info_root"]["player_desc"].text = DataUtil.GetFullUserName(m_report_detail.m_target_user_name, m_report_detail.m_target_kindom_id, m_report_detail.m_target_alliance_name, !string.IsNullOrEmpty(m_report_detail.m_target_alliance_name));
            m_ui_container[cur_tran]["attack_info_root"]["coord_desc"].text = DocmData.GetEscLabel(86, m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y);
            m_ui_container[cur_tran]["result_status_root"]["result_desc"].text = DocmData.GetLabel(38469);
        }
    }

    private void SetOccupyTitle(UnityEngine.Transform cur_tran)
    {
    }

    private void SetHeroOcuppyTitle(UnityEngine.Transform cur_tran)
    {

    }

    /// <summary>
    /// Throne-state header on hero_dispose_status. The title label takes m_report_detail.m_desc
    /// rather than m_title. hero_desc is chosen by m_report_detail.m_type among four REPORT_TYPE
    /// values.
    /// </summary>
    private void SetThroneStateTitle(UnityEngine.Transform cur_tran)
    {
        m_ui_container[cur_tran]["detail_icon_info_root"].active = false;
        m_ui_container[cur_tran]["hero_dispose_status"].SetTab();
        m_ui_container[cur_tran]["hero_dispose_status"]["report_detial_title_lb"].text = m_report_detail.m_desc;
        m_ui_container[cur_tran]["hero_dispose_status"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
        m_ui_container[cur_tran]["hero_dispose_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
        // THRONE_ALIVE and THRONE_DEAD include a duration from m_report_param_throne_state.m_time,
        // formatted by Util.SecToHourTime. The _END types use fixed labels. Any other type leaves
        // hero_desc with whatever text it already had.
        if (m_report_detail.m_type == (int)REPORT_TYPE.THRONE_ALIVE)
        {
            m_ui_container[cur_tran]["hero_desc"].text = DocmData.GetEscLabel(38423, Util.SecToHourTime(m_report_param_throne_state.m_time));
        }
        else if (m_report_detail.m_type == (int)REPORT_TYPE.THRONE_ALIVE_END)
        {
            m_ui_container[cur_tran]["hero_desc"].text = DocmData.GetLabel(38421);
        }
        else if (m_report_detail.m_type == (int)REPORT_TYPE.THRONE_DEAD)
        {
            m_ui_container[cur_tran]["hero_desc"].text = DocmData.GetEscLabel(38425, Util.SecToHourTime(m_report_param_throne_state.m_time));
        }
        else if (m_report_detail.m_type == (int)REPORT_TYPE.THRONE_DEAD_END)
        {
            m_ui_container[cur_tran]["hero_desc"].text = DocmData.GetLabel(38427);
        }
        // Runs after every hero_desc assignment. The background height is set from hero_desc and
        // bg with the values 40 and 5. SetWidgetUpDown is then applied from bg_top to bg with 4
        // and to hero_desc with 24.
        UiUtil.SetBackgroundHeight(m_ui_container[cur_tran]["hero_desc"].transform, m_ui_container[cur_tran]["bg"].transform, 40, 5);
        UiUtil.SetWidgetUpDown(m_ui_container[cur_tran]["bg_top"].transform, m_ui_container[cur_tran]["bg"].transform, 4, true);
        UiUtil.SetWidgetUpDown(m_ui_container[cur_tran]["bg_top"].transform, m_ui_container[cur_tran]["hero_desc"].transform, 24, true);
    }

    /// <summary>
    /// Camp header. Result 0 fills common_pos_status with fixed text 38395. Any non-zero result
    /// fills report_invaild_status, sets report illustration icon 18 and adds label 38394 plus a
    /// coordinate-only line.
    /// </summary>
    private void SetCampTitle(UnityEngine.Transform cur_tran)
    {
        m_ui_container[cur_tran]["detail_icon_info_root"].active = false;
        if (m_report_detail.m_result == 0)
        {
            m_ui_container[cur_tran]["common_pos_status"].SetTab();
            m_ui_container[cur_tran]["common_pos_status"]["report_detial_title_lb"].text = m_report_detail.m_title;
            m_ui_container[cur_tran]["common_pos_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
            m_ui_container[cur_tran]["common_pos_status"]["describe_desc1"].text = DocmData.GetLabel(38395);
            m_ui_container[cur_tran]["common_pos_status"]["common_pos"].text = DocmData.GetEscLabel(86, m_report_detail.m_source_sever_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y);
            m_ui_container[cur_tran]["common_pos_status"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
        }
        else
        {
            m_ui_container[cur_tran]["report_invaild_status"].SetTab();
            m_ui_container[cur_tran]["detail_report_bg_icon"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 18);
            m_ui_container[cur_tran]["report_invaild_status"]["report_detial_title_lb"].text = m_report_detail.m_title;
            m_ui_container[cur_tran]["report_invaild_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
            m_ui_container[cur_tran]["report_invaild_status"]["describe_desc1"].text = DocmData.GetLabel(38394);
            m_ui_container[cur_tran]["report_invaild_status"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
            m_ui_container[cur_tran]["report_invaild_status"]["report_invaild_pos"].text = DocmData.GetEscLabel(86, m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y);
            // describe_desc2 gets only x&y, e.g. "120&340" with no server id, instead of the
            // GetReportResultInfo text the other invalid layouts use.
            m_ui_container[cur_tran]["report_invaild_status"]["describe_desc2"].text = DocmData.GetEscLabel(38398, m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y);
        }
    }

    /// <summary>
    /// Reinforce header with three layouts: result 0, result 11, and any other code on
    /// report_invaild_status.
    /// </summary>
    private void SetReinforceTitle(UnityEngine.Transform cur_tran)
    {
        m_ui_container[cur_tran]["detail_icon_info_root"].active = false;
        if (m_report_detail.m_result == 0)
        {
            m_ui_container[cur_tran]["common_pos_status"].SetTab();
            m_ui_container[cur_tran]["common_pos_status"]["report_detial_title_lb"].text = m_report_detail.m_title;
            m_ui_container[cur_tran]["common_pos_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
            m_ui_container[cur_tran]["common_pos_status"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
            // The passive side ends with the source's name under label 38093 and the source
            // position built from m_source_sever_id and m_source_coord.
            if (!m_is_active)
            {
                m_ui_container[cur_tran]["common_pos_status"]["describe_desc1"].text = DocmData.GetEscLabel(38093, DataUtil.GetFullUserName(m_report_detail.m_target_user_name, m_report_detail.m_target_kindom_id, m_report_detail.m_target_alliance_name, !m_report_detail.m_target_alliance_name.Equals(string.Empty)));
                m_ui_container[cur_tran]["common_pos_status"]["describe_desc1"].text = DocmData.GetEscLabel(38093, DataUtil.GetFullUserName(m_report_detail.m_source_user_name, m_report_detail.m_source_kindom_id, m_report_detail.m_source_alliance_name, !m_report_detail.m_source_alliance_name.Equals(string.Empty)));
                m_ui_container[cur_tran]["common_pos_status"]["common_pos"].text = DocmData.GetEscLabel(86, m_report_detail.m_source_sever_id + "&" + m_report_detail.m_source_coord.m_x + "&" + m_report_detail.m_source_coord.m_y);
            }
            else
            {
                // The active side names the target under 38091 and shows the target position.
                m_ui_container[cur_tran]["common_pos_status"]["describe_desc1"].text = DocmData.GetEscLabel(38091, DataUtil.GetFullUserName(m_report_detail.m_target_user_name, m_report_detail.m_target_kindom_id, m_report_detail.m_target_alliance_name, !m_report_detail.m_target_alliance_name.Equals(string.Empty)));
                m_ui_container[cur_tran]["common_pos_status"]["common_pos"].text = DocmData.GetEscLabel(86, m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y);
            }
        }
        else if (m_report_detail.m_result == 11)
        {
            // Result 11 reuses the success layout and the 38091 wording with the target name.
            // SetDemissedReinforceStatus is called after the description and before the position
            // line is written.
            m_ui_container[cur_tran]["common_pos_status"].SetTab();
            m_ui_container[cur_tran]["common_pos_status"]["report_detial_title_lb"].text = m_report_detail.m_title;
            m_ui_container[cur_tran]["common_pos_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
            m_ui_container[cur_tran]["common_pos_status"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
            m_ui_container[cur_tran]["common_pos_status"]["describe_desc1"].text = DocmData.GetEscLabel(38091, DataUtil.GetFullUserName(m_report_detail.m_target_user_name, m_report_detail.m_target_kindom_id, m_report_detail.m_target_alliance_name, !m_report_detail.m_target_alliance_name.Equals(string.Empty)));
            SetDemissedReinforceStatus(cur_tran);
            m_ui_container[cur_tran]["common_pos_status"]["common_pos"].text = DocmData.GetEscLabel(86, m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y);
        }
        else
        {
            m_ui_container[cur_tran]["report_invaild_status"].SetTab();
            m_ui_container[cur_tran]["report_invaild_status"]["report_detial_title_lb"].text = m_report_detail.m_title;
            m_ui_container[cur_tran]["report_invaild_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
            m_ui_container[cur_tran]["report_invaild_status"]["describe_desc1"].text = DocmData.GetEscLabel(38132, m_report_detail.m_target_user_name);
            m_ui_container[cur_tran]["report_invaild_status"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
            m_ui_container[cur_tran]["report_invaild_status"]["report_invaild_pos"].text = DocmData.GetEscLabel(86, m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y);
            // The reason text comes from GetReportResultInfo, so codes without a case there show
            // "no code info".
            m_ui_container[cur_tran]["report_invaild_status"]["describe_desc2"].text = GetReportResultInfo(m_report_detail.m_result);
            // Unlike the other invalid layouts in this file, this one resizes. bg height follows
            // describe_desc2 with the values 50 and 5, then SetWidgetUpDown links top_info_root
            // and bottom_info_root with offset 0.
            UiUtil.SetBackgroundHeight(m_ui_container[cur_tran]["report_invaild_status"]["describe_desc2"].transform, m_ui_container[cur_tran]["report_invaild_status"]["bg"].transform, 50, 5);
            UiUtil.SetWidgetUpDown(m_ui_container[cur_tran]["top_info_root"].transform, m_ui_container[cur_tran]["bottom_info_root"].transform, 0, true);
        }
    }

    /// <summary>
    /// Transport header. Result 0 shows common_pos_status with the other party's name and position:
    /// source fields under 38100 on the passive side, target fields under 38098 on the active side.
    /// Other codes show report_invaild_status with label 38133 and the reason text.
    /// </summary>
    private void SetTransportTitle(UnityEngine.Transform cur_tran)
    {
        m_ui_container[cur_tran]["detail_icon_info_root"].active = false;
        if (m_report_detail.m_result == 0)
        {
            m_ui_container[cur_tran]["common_pos_status"].SetTab();
            if (!m_is_active)
            {
                m_ui_container[cur_tran]["common_pos_status"]["describe_desc1"].text = DocmData.GetEscLabel(38100, DataUtil.GetFullUserName(m_report_detail.m_source_user_name, m_report_detail.m_source_kindom_id, m_report_detail.m_source_alliance_name, !m_report_detail.m_source_alliance_name.Equals(string.Empty)));
                m_ui_container[cur_tran]["common_pos_status"]["common_pos"].text = DocmData.GetEscLabel(86, m_report_detail.m_source_sever_id + "&" + m_report_detail.m_source_coord.m_x + "&" + m_report_detail.m_source_coord.m_y);
            }
            else
            {
                m_ui_container[cur_tran]["common_pos_status"]["describe_desc1"].text = DocmData.GetEscLabel(38098, DataUtil.GetFullUserName(m_report_detail.m_target_user_name, m_report_detail.m_target_kindom_id, m_report_detail.m_target_alliance_name, !m_report_detail.m_target_alliance_name.Equals(string.Empty)));
                m_ui_container[cur_tran]["common_pos_status"]["common_pos"].text = DocmData.GetEscLabel(86, m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y);
            }

            // Runs after the side-specific text, so a target wild type of 20 replaces
            // describe_desc1 with fixed label 38367 on both sides. The position line stays as
            // written.
            if (m_report_detail.m_target_wild_type == 20)
            {
                m_ui_container[cur_tran]["common_pos_status"]["describe_desc1"].text = DocmData.GetLabel(38367);
            }
        }
        else
        {
            m_ui_container[cur_tran]["report_invaild_status"].SetTab();
            m_ui_container[cur_tran]["report_invaild_status"]["describe_desc1"].text = DocmData.GetEscLabel(38133, m_report_detail.m_target_user_name);
            m_ui_container[cur_tran]["report_invaild_status"]["report_invaild_pos"].text = DocmData.GetEscLabel(86, m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y);
            m_ui_container[cur_tran]["report_invaild_status"]["describe_desc2"].text = GetReportResultInfo(m_report_detail.m_result);
        }
    }

    /// <summary>
    /// Hero header on hero_dispose_status. hero_desc is built from m_report_param_hero_dispose
    /// according to m_report_detail.m_result (14, 15 or 16). A DRAGON_KILLED display type then
    /// rebuilds it. Other result codes leave hero_desc unchanged unless that display type applies.
    /// </summary>
    private void SetHeroTitle(UnityEngine.Transform cur_tran)
    {
        m_ui_container[cur_tran]["detail_icon_info_root"].active = false;
        m_ui_container[cur_tran]["hero_dispose_status"].SetTab();
        m_ui_container[cur_tran]["hero_dispose_status"]["report_detial_title_lb"].text = m_report_detail.m_title;
        m_ui_container[cur_tran]["hero_dispose_status"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
        m_ui_container[cur_tran]["hero_dispose_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
        // target is the captor record. It is used in the non-self branches of 14 and 16 and in the
        // DRAGON_KILLED block.
        ReportParamPlayerDragon target = m_report_param_hero_dispose.m_captor;
        string str = string.Empty;
        switch (m_report_detail.m_result)
        {
            case 14:

                // When m_is_self is set, hero_desc lists one line per entry of m_dragon_hash in
                // key enumeration order. i counts entries so that "\n" only goes between lines:
                // with three entries, newlines follow the first two and none follows the last.
                if (m_report_param_hero_dispose.m_is_self)
                {
                    str = string.Empty;
                    int i = 0;
                    foreach (int key in m_report_param_hero_dispose.m_dragon_hash.Keys)
                    {
                        ReportParamCaptorDragon p = m_report_param_hero_dispose.m_dragon_hash[key];
                        // Each entry becomes a full user name from its m_name, m_ksid and
                        // m_alnick. The alliance is included only when m_alnick is non-empty.
                        str += DocmData.GetEscLabel(38245, DataUtil.GetFullUserName(p.m_name, p.m_ksid, p.m_alnick, !string.IsNullOrEmpty(p.m_alnick)));
                        if (i < m_report_param_hero_dispose.m_dragon_hash.Keys.Count - 1)
                        {
                            str += "\n";
                        }
                        ++i;
                    }
                    m_ui_container[cur_tran]["hero_desc"].text = str;
                }
                else
                {
                    // Not self: a single line names the captor under label 38246.
                    m_ui_container[cur_tran]["hero_desc"].text = DocmData.GetEscLabel(38246, DataUtil.GetFullUserName(target.m_name, target.m_ksid, target.m_alnick, !string.IsNullOrEmpty(target.m_alnick)));
                }

                break;
            // Result 16 has four outcomes. Self lists every entry under 38243. status equal to 0,
            // or the current user's id being a key of m_dragon_hash, shows the captor under 38244.
            // Otherwise every entry is listed under 38482 and the title is replaced.
            case 16:
                if (m_report_param_hero_dispose.m_is_self)
                {
                    str = string.Empty;
                    int i = 0;
                    foreach (int key in m_report_param_hero_dispose.m_dragon_hash.Keys)
                    {
                        ReportParamCaptorDragon p = m_report_param_hero_dispose.m_dragon_hash[key];
                        str += DocmData.GetEscLabel(38243, DataUtil.GetFullUserName(p.m_name, p.m_ksid, p.m_alnick, !string.IsNullOrEmpty(p.m_alnick)));
                        if (i < m_report_param_hero_dispose.m_dragon_hash.Keys.Count - 1)
                        {
                            str += "\n";
                        }
                        ++i;
                    }
                    m_ui_container[cur_tran]["hero_desc"].text = str;
                }
                else if (status == 0)
                {
                    m_ui_container[cur_tran]["hero_desc"].text = DocmData.GetEscLabel(38244, DataUtil.GetFullUserName(target.m_name, target.m_ksid, target.m_alnick, !string.IsNullOrEmpty(target.m_alnick)));
                }
                else if (m_report_param_hero_dispose.m_dragon_hash.ContainsKey(UserData.GetUserId()))
                {
                    m_ui_container[cur_tran]["hero_desc"].text = DocmData.GetEscLabel(38244, DataUtil.GetFullUserName(target.m_name, target.m_ksid, target.m_alnick, !string.IsNullOrEmpty(target.m_alnick)));
                }
                else
                {
                    str = string.Empty;
                    int i = 0;
                    foreach (int key in m_report_param_hero_dispose.m_dragon_hash.Keys)
                    {
                        ReportParamCaptorDragon p = m_report_param_hero_dispose.m_dragon_hash[key];
                        str += DocmData.GetEscLabel(38482, DataUtil.GetFullUserName(p.m_name, p.m_ksid, p.m_alnick, !string.IsNullOrEmpty(p.m_alnick)));
                        if (i < m_report_param_hero_dispose.m_dragon_hash.Keys.Count - 1)
                        {
                            str += "\n";
                        }
                        ++i;
                    }
                    m_ui_container[cur_tran]["hero_desc"].text = str;
                    // This outcome also overrides the title written at the top of the method with
                    // label 38481.
                    m_ui_container[cur_tran]["hero_dispose_status"]["report_detial_title_lb"].text = DocmData.GetLabel(38481);
                }
                break;
            // Result 15 brings in the rescuer me from m_rescue. Self lists each entry together
            // with the rescuer. If the rescuer is the current user, the text depends on whether
            // that user is also a key. Otherwise one line names the rescuer under 38248.
            case 15:
                ReportParamPlayerDragon me = m_report_param_hero_dispose.m_rescue;
                if (m_report_param_hero_dispose.m_is_self)
                {
                    str = string.Empty;
                    int i = 0;
                    foreach (int key in m_report_param_hero_dispose.m_dragon_hash.Keys)
                    {
                        ReportParamCaptorDragon p = m_report_param_hero_dispose.m_dragon_hash[key];
                        // Label 38247 receives two names joined by '&': the entry's name first,
                        // the rescuer's second.
                        str += DocmData.GetEscLabel(38247, DataUtil.GetFullUserName(p.m_name, p.m_ksid, p.m_alnick, !string.IsNullOrEmpty(p.m_alnick)) + "&" + DataUtil.GetFullUserName(me.m_name, me.m_ksid, me.m_alnick, !string.IsNullOrEmpty(me.m_alnick)));
                        if (i < m_report_param_hero_dispose.m_dragon_hash.Keys.Count - 1)
                        {
                            str += "\n";
                        }
                        ++i;
                    }
                    m_ui_container[cur_tran]["hero_desc"].text = str;
                }
                else if (me.m_uid == UserData.GetUserId())
                {
                    // If the rescuing current user is also a key, the text is the fixed label
                    // 38271; otherwise each entry is listed under 38308.
                    if (m_report_param_hero_dispose.m_dragon_hash.ContainsKey((int)me.m_uid))
                    {
                        m_ui_container[cur_tran]["hero_desc"].text = DocmData.GetLabel(38271);
                    }
                    else
                    {
                        str = string.Empty;
                        int i = 0;
                        foreach (int key in m_report_param_hero_dispose.m_dragon_hash.Keys)
                        {
                            ReportParamCaptorDragon p = m_report_param_hero_dispose.m_dragon_hash[key];
                            // Alliance names here are written as a prefix in parentheses instead
                            // of through GetFullUserName: alliance "AL" and name "Knight" give
                            // "(AL)Knight". Without an alliance only the name is used.
                            if (!string.IsNullOrEmpty(p.m_alnick) && p.m_alnick != string.Empty)
                            {
                                str += DocmData.GetEscLabel(38308, "(" + p.m_alnick + ")" + p.m_name);
                            }
                            else
                            {
                                str += DocmData.GetEscLabel(38308, p.m_name);
                            }
                            if (i < m_report_param_hero_dispose.m_dragon_hash.Keys.Count - 1)
                            {
                                str += "\n";
                            }
                            ++i;
                        }
                        m_ui_container[cur_tran]["hero_desc"].text = str;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(me.m_alnick) && me.m_alnick != string.Empty)
                    {
                        m_ui_container[cur_tran]["hero_desc"].text = DocmData.GetEscLabel(38248, "(" + me.m_alnick + ")" + me.m_name);
                    }
                    else
                    {
                        m_ui_container[cur_tran]["hero_desc"].text = DocmData.GetEscLabel(38248, me.m_name);
                    }
                }
                break;
        }

        // Checked after the switch, so for DRAGON_KILLED this block overwrites any hero_desc text
        // the result cases produced. Self lists every entry under 38251; otherwise one line names
        // the captor under 38252.
        if (m_report_detail.m_display_type == REPORT_DISPLAY_TYPE.DRAGON_KILLED)
        {
            if (m_report_param_hero_dispose.m_is_self)
            {
                str = string.Empty;
                int i = 0;
                foreach (int key in m_report_param_hero_dispose.m_dragon_hash.Keys)
                {
                    ReportParamCaptorDragon p = m_report_param_hero_dispose.m_dragon_hash[key];
                    if (!string.IsNullOrEmpty(p.m_alnick) && p.m_alnick != string.Empty)
                    {
                        str += DocmData.GetEscLabel(38251, "(" + p.m_alnick + ")" + p.m_name);
                    }
                    else
                    {
                        str += DocmData.GetEscLabel(38251, p.m_name);
                    }
                    if (i < m_report_param_hero_dispose.m_dragon_hash.Keys.Count - 1)
                    {
                        str += "\n";
                    }
                    ++i;
                }
                m_ui_container[cur_tran]["hero_desc"].text = str;
            }
            else
            {
                // Same parenthesized alliance prefix as above, applied to the captor.
                if (!string.IsNullOrEmpty(target.m_alnick) && target.m_alnick != string.Empty)
                {
                    m_ui_container[cur_tran]["hero_desc"].text = DocmData.GetEscLabel(38252, "(" + target.m_alnick + ")" + target.m_name);
                }
                else
                {
                    m_ui_container[cur_tran]["hero_desc"].text = DocmData.GetEscLabel(38252, target.m_name);
                }
            }
        }
        // Runs after hero_desc is final. bg height follows hero_desc with the values 20 and 5,
        // then SetWidgetUpDown links bg_top and bg with offset -4. Here bg and bg_top are looked
        // up under hero_dispose_status, whereas SetThroneStateTitle looks them up directly under
        // the page root.
        UiUtil.SetBackgroundHeight(m_ui_container[cur_tran]["hero_desc"].transform, m_ui_container[cur_tran]["hero_dispose_status"]["bg"].transform, 20, 5);
        UiUtil.SetWidgetUpDown(m_ui_container[cur_tran]["hero_dispose_status"]["bg_top"].transform, m_ui_container[cur_tran]["hero_dispose_status"]["bg"].transform, -4, true);
    }

    /// <summary>
    /// Looks up the page by its name string rather than a transform. Exactly one of last_page_btn
    /// and no_last_page_btn under its page_status ends up active: the first when show_last is true,
    /// the second when it is false.
    /// </summary>
    private void SetLastPageBtn(string page_name, bool show_last)
    {
        if (show_last)
        {
            m_ui_container[page_name]["page_status"]["last_page_btn"].active = true;
            m_ui_container[page_name]["page_status"]["no_last_page_btn"].active = false;
        }
        else
        {
            m_ui_container[page_name]["page_status"]["last_page_btn"].active = false;
            m_ui_container[page_name]["page_status"]["no_last_page_btn"].active = true;
        }
    }
}
