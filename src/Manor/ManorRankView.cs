/*
 * Shows a scrolling ranking of alliances by accumulated occupation time on a manor tile, with a
 * live counter for the alliance currently holding it. view_init prepares the widgets and has the
 * scroll list call SetAllValue for each row it shows. view_open lays out the tip panel and calls
 * SetRankPage, which picks a background icon and passes the data to SetInfoRoot to build one title
 * row plus the rank rows. Binding a row whose start time is positive makes it the counting row and
 * starts a once-per-second UpdateTime repeat. That repeat broadcasts a refresh when the order
 * changes and a close when the time cap is reached.
 */
using System.Collections;
using System;
using System.Collections.Generic;

public class ManorRankView : WindowBaseView
{
	private const string RANK_TITLE = "rank_title";
	private const string RANK_ITEM = "rank_item";
	
    private static string[] needAddWidgetObj = new string[] { "manor_rank_page", "manor_rank_scroll_view", "rank_detail_list_root"};
    
    /// <summary>
    /// 是否显示，界面动态出现消失
    /// </summary>
	private UIPlayTween m_play_tween = null;

    private DynamicScrollObjList m_rank_list_obj = new DynamicScrollObjList();
    private TabGroup m_manor_pop_tab_group = new TabGroup();

    /// <summary>
    /// Parallel to m_data_list: entry k holds the template name for scroll item k, and
    /// m_data_list[k] holds the m_mrl index used to fill it.
    /// </summary>
    private List<string> m_str_list;

    private List<int> m_data_list;

	private List<ManorRank> m_mrl = new List<ManorRank>();
	/// <summary>
	/// The rank being counted live, read by SetTime; it is replaced only when SetItemValue binds a
	/// row whose m_start_time is positive.
	/// </summary>
	private ManorRank m_manor_rank = new ManorRank();

    private Dictionary<int, ManorRank> manor_rank_dic = new Dictionary<int, ManorRank>();

    private ManorTileNeedData m_tile_data;
    private int page_state = 0;

    /// <summary>
    /// Row whose score label SetTime rewrites every second; it is assigned together with
    /// m_manor_rank, before the first SetTime call.
    /// </summary>
    private UnityEngine.Transform cur_count_trans = null;

    private int last_aid = 0;
    private int cur_aid = 0;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="hash_param"></param>
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        
        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        // SetAllValue is the per-item fill callback, so rows are bound lazily as they scroll into
        // view rather than all at once.
        m_rank_list_obj.Init(m_ui_container["manor_rank_scroll_view"].transform, m_ui_container["rank_detail_list_root"].transform, SetAllValue, DynamicScrollObjList.ScrollDirection.Vertical, null, null, null, 0, 50);
		m_manor_pop_tab_group.AddTab(m_ui_container["manor_rank_page"].transform);
    }

    /// <summary>
    /// 界面打开时，控件或数据属性等相关的设置
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
	public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;

        m_play_tween.Play(true);
        // The tip background is sized to its label before the two placement calls below, which
        // stack top_info, the tip root and the scroll view's top_left (gap 5).
        UiUtil.SetBackgroundHeight(m_ui_container["rank_pop_info_root"]["rank_tips_lb"].transform, m_ui_container["rank_pop_info_root"]["rank_tip_bg"].transform);
        UiUtil.SetWidgetUpDown(m_ui_container["top_info"].transform, m_ui_container["rank_pop_info_root"].transform,0);
        UiUtil.SetWidgetUpDown(m_ui_container["rank_pop_info_root"].transform, m_ui_container["manor_rank_scroll_view"]["top_left"].transform,5);
        
        SetRankPage(hash_param);
        yield break;
    }

    /// <summary>
    /// 界面关闭时，控件或数据属性等相关的设置
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public override IEnumerator view_close(Hashtable hash_param)
    {
        manor_rank_dic.Clear();
        // SetClickable returns a BoxCollider here, and that collider is switched back on if one is
        // returned.
        UnityEngine.BoxCollider max_box_collider = UiUtil.SetClickable(this.transform, false);
        if (max_box_collider != null)
            max_box_collider.enabled = true;
        
        // The UpdateTime repeat is not cancelled here; it cancels itself once manor_rank_page is
        // no longer active.
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
            m_ui_container[m_trans].active = false;
        yield break;
    }

    private void SetRankPage(Hashtable hash_param)
    {
        m_manor_pop_tab_group.SetTab("manor_rank_page");
        // The hash must carry a ManorTileNeedData under map_tile_data; m_type is read straight
        // away with no null check.
        m_tile_data = (ManorTileNeedData)hash_param["map_tile_data"];
        if (m_tile_data.m_type == ManorType.EMPIRE)
        {
            m_ui_container["manor_rank_page"]["manor_rank_bg"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 25);
        }
        else
        {
            m_ui_container["manor_rank_page"]["manor_rank_bg"].icon = DataUtil.GetIconName(ICON_TYPE.MAP_PROVINCE_ICON, 0);
        }


        SetInfoRoot(hash_param);
    }

    /// <summary>
    /// 设置信息界面(联盟：排名，微盟头像，联盟名字，占领时间)
    /// </summary>
    /// <param name="hash"></param>
    private void SetInfoRoot(Hashtable hash_param)
    {

		// re_pos must be present as a boxed bool, since unboxing a missing entry throws; it is
		// passed on to the scroll list.
		bool re_pos =  (bool)hash_param["re_pos"];

        m_str_list = new List<string>();
        m_data_list = new List<int>();

        // The caller's list order is the rank order: index 0 is drawn as first place.
        m_mrl = (List<ManorRank>)hash_param["manor_rank_list"];
        // Example: with three ranks the names become [title, item, item, item] and the data [0, 0,
        // 1, 2], so scroll item k (k ≥ 1) shows rank k-1.
        m_str_list.Add(RANK_TITLE);
        m_data_list.Add(0);
        if (m_mrl.Count > 0)
        {
            for (int i = 0; i < m_mrl.Count; i++)
            {
                m_str_list.Add(RANK_ITEM);
                m_data_list.Add(i);
            }
        }
        else
        {
            // With no ranks, a single placeholder row is shown; its data value 1 is only used for
            // shadow depth, because SetItemValue takes the empty branch.
            m_str_list.Add(RANK_ITEM);
            m_data_list.Add(1);
        }


        m_rank_list_obj.SetItemListByMaxIdx(m_str_list, re_pos);

    }

    private void SetAllValue(UnityEngine.Transform trans, int item_idx)
    {
        // Rows are told apart by a substring of the transform name, so the prefix added in
        // SetItemValue still leaves rank_item matchable.
        if (trans.name.Contains(RANK_TITLE))
        {
            return;
        }
        else if (trans.name.Contains(RANK_ITEM))
        {
            SetItemValue(trans, m_data_list[item_idx]);
        }
    }

    private void SetItemValue(UnityEngine.Transform trans, int index)
    {
        UITransform ui_trans = m_ui_container[trans];
        if (m_mrl.Count > 0)
        {
            ui_trans.transform.name = Util.AddParam(m_mrl[index].m_aid) + trans.name;
            ui_trans["rank_name_desc"].text = "(" +m_mrl[index].m_al_nick_name + ")" + m_mrl[index].m_al_name;
            ui_trans["rank_score_desc"].text = Util.SecToHMS((int)m_mrl[index].m_total_time);

            // Example: index 0 to 2 show the first three COMMON_OTHER1 medal icons; index 5 hides
            // the icon and shows the text "6".
            if (index < 3)
            {
                ui_trans["rank_num_desc"].active = false;
                ui_trans["rank_icon"].active = true;
                ui_trans["rank_icon"].icon = DataUtil.GetIconName(ICON_TYPE.COMMON_OTHER1, index);
            }
            else
            {
                ui_trans["rank_icon"].active = false;
                ui_trans["rank_num_desc"].active = true;
                ui_trans["rank_num_desc"].text = (index+1).ToString();
            }

            // A positive start time marks the current holder; that row is highlighted and becomes
            // the counter target. If several rows qualify, the last one bound wins, because
            // CancelInvoke drops the earlier repeat. SetTime runs once now so the label is current
            // before the first tick one second later.
            if (m_mrl[index].m_start_time > 0)
            {
                ui_trans["rank_num_desc"].labelStyle = LabelStyle.Brown24B;
                ui_trans["rank_name_desc"].labelStyle = LabelStyle.Brown24B;
                ui_trans["rank_score_desc"].labelStyle = LabelStyle.Brown24B;
                ui_trans["highlight_bg"].active = true;
                ui_trans["bg"].active = false;
                m_manor_rank = m_mrl[index];
                cur_aid = m_manor_rank.m_aid;
                cur_count_trans = trans;
                CancelInvoke("UpdateTime");
                SetTime();
                InvokeRepeating("UpdateTime", 1, 1);
            }
            else
            {
                ui_trans["highlight_bg"].active = false;
                ui_trans["bg"].active = true;
                UiUtil.SetLabelStyle(ui_trans["rank_num_desc"].transform, LabelStyle.Brown24N);
                UiUtil.SetLabelStyle(ui_trans["rank_name_desc"].transform, LabelStyle.Brown24N);
                UiUtil.SetLabelStyle(ui_trans["rank_score_desc"].transform, LabelStyle.Brown24N);
            }


        }
        //为空时显示
        else
        {
            ui_trans["rank_num_desc"].text = DocmData.GetLabel(25);
            ui_trans["rank_name_desc"].text = DocmData.GetLabel(25);
            ui_trans["rank_score_desc"].text = Util.SecToHMS(0);

            ui_trans["rank_icon"].active = false;
            ui_trans["highlight_bg"].active = false;
            ui_trans["bg"].active = true;
        }

        // Shadow depth follows the data index, so in the empty case it uses 1.
        UiUtil.SetShadowItemDepth(ui_trans["bg"].transform, index);
        UiUtil.SetShadowItemDepth(ui_trans["highlight_bg"].transform, index);
    }

	/// <summary>
	/// Starts at 1 because each counting rank is compared with the stored total of the rank above
	/// it. Example: a rank with 500 s stored, counting for 100 s, projects 600 &gt; 550 above it,
	/// so a refresh is broadcast and the scan stops.
	/// </summary>
	private void SetRankOrder(){
		for(int i=1;i<m_mrl.Count;i++){
			ManorRank manor_rank = m_mrl[i];
			if(manor_rank.m_start_time>0){
				ManorRank manor_rank1 = m_mrl[i];
				if(manor_rank1.m_total_time + (TimerManager.GameTime()-m_mrl[i].m_start_time) > m_mrl[i-1].m_total_time){
                    MsgManager.Broadcast(MsgHelper.Action("ManorRank", "action_refresh_detail"), new Hashtable());
					break;
				}
			}
		}
	}


    /// <summary>
    /// Refresh handler: the hash must again carry manor_rank_list and re_pos, and the rows are
    /// rebuilt from that new list.
    /// </summary>
    private IEnumerator view_refresh_detail(Hashtable hash_param)
    {
        manor_rank_dic.Clear();
        SetInfoRoot(hash_param);
        yield break;
    }

    private void UpdateTime(){
		// The repeat ends itself once the page is hidden, which is the only place it stops besides
		// a row rebind.
		if(!m_ui_container["manor_rank_page"].active){
			CancelInvoke("UpdateTime");
			return;
		}
		SetRankOrder();
		// While the cap holds, this broadcasts a close on every tick until the page goes inactive.
		if(SetTime()){
            MsgManager.Broadcast(MsgHelper.Action("ManorRank", "action_close"), new Hashtable());
		}

	}

	private bool SetTime(){
		bool flag = false;
		// Live time is stored total plus seconds since start. Example: 3000 + 200 = 3200, shown as
		// is if below the factor 70 value; otherwise the label is clamped to that value and true
		// is returned.
		int time = (int)m_manor_rank.m_total_time + (int)(TimerManager.GameTime() - m_manor_rank.m_start_time);
		if(time >= GameData.GetBasicFactor(70)){
			flag = true;
			time = GameData.GetBasicFactor(70);
		}
		m_ui_container[cur_count_trans]["rank_score_desc"].text = Util.SecToHMS(time);
		return flag;
	}
}
