/*
 * Builds the More window: a vertical scrolling list of entries, each with an icon, a description
 * and an optional red count badge, plus an optional ad strip above the list. view_init records the
 * list panel's default positions. On each open, DealWithAD either inserts an ad object and pushes
 * the list down by its height, or restores those defaults. The current ad is then sent to the More
 * plugin. SetMorePage and view_set_subscript_active rebuild the list from item_list in the same
 * way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MoreView : WindowBaseView{
	private static string[] needAddWidgetObj = new string[]{
		"more_page"
	};
	
	private UIPlayTween m_play_tween;
	

	private TabGroup m_more_tab_group = new TabGroup();
	
	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);	
		this.m_ui_container.Prepare(needAddWidgetObj);
		
		this.m_play_tween = this.m_trans.GetComponent<UIPlayTween>();
		this.m_play_tween.tweenTarget = this.m_trans.gameObject;

		this.m_more_tab_group.AddTab(this.m_ui_container["more_page"].transform);

		
		this.m_item_dyn_list_panel_inst.Init(
			this.m_ui_container["item_dyn_list_panel"].transform,
			this.m_ui_container["item_list_root"].transform,
			null,
			0f,
			0f,
			4,
			InstantianObjList.ScrollDirection.Vertical,
			false
		);	
		
		// Captured before any ad has moved the panel. Both ad layouts are computed from these
		// values, so repeated opens do not add up offsets.
		this.m_scroll_view_default_pos = this.m_ui_container["item_dyn_list_panel"].transform.localPosition;
		this.m_scroll_view_bottom_right_default_pos = this.m_ui_container["item_dyn_list_panel"]["bottom_right"].transform.localPosition;	
	}
	
	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(this.m_trans, true);
		this.m_ui_container[this.m_trans].active = true;
	    this.m_play_tween.Play(true);		
		
		this.DealWithAD(hash_param);
		
		// Fixed at 0, so open always shows the More page.
		int page_state = (int)0;
		switch(page_state)
		{
		case 0:
			this.SetMorePage(hash_param);
			break;
		}
		yield break;
	}
	
	
	Vector3 m_scroll_view_default_pos;
	Vector3 m_scroll_view_bottom_right_default_pos;
	AdvDetail m_adv_detail;
	private void DealWithAD(Hashtable map)
	{
		// Defaults to true. Passing refresh_adv false keeps the ad from the previous open and
		// skips the broadcast, so the first open must carry adv_detail.
		bool refresh_adv = true;
		if(map.ContainsKey("refresh_adv") == true)
		{
			refresh_adv = (bool)map["refresh_adv"];
		}
		if(refresh_adv == true)
		{
			this.m_adv_detail = (AdvDetail)map["adv_detail"];
		}
		// An id equal to AdvModel.INVALID_ID means no ad, which clears the strip.
		if(this.m_adv_detail.m_id!=AdvModel.INVALID_ID)
		{
			this.SetHasAdvStatus();
		}
		else
		{
			this.SetNoAdvStatus();
		}
		//将当前广告的数据信息发过去，以便广告组件作出动作的反馈
		if(refresh_adv == true)
		{
			Hashtable ht_param = new Hashtable();
			ht_param.Add("adv_detail", this.m_adv_detail);
			ht_param.Add("cur_plugin", "More");
			MsgManager.Broadcast(MsgHelper.Action("More", "action_set_adv_info"), ht_param);		
		}
	}
	
	private void SetHasAdvStatus()
	{
		this.m_ui_container["adv_info_content_root"].active = true;
		string cur_adv_type_string = string.Empty;
		//获取当前栏位的广告种类
		if(this.m_ui_container["adv_info_content_root"].transform.childCount > 0)
		{
			// The shown ad's type is read back from the first param of the child's name. A reopen
			// with the same type therefore leaves the existing object untouched.
			Transform cur_go_child = this.m_ui_container["adv_info_content_root"].transform.GetChild(0);
			List<string> params_list = Util.GetParamList(cur_go_child.name);
			if(params_list.Count > 0)
			{
				cur_adv_type_string = params_list[0];
			}		
		}
		
		if(cur_adv_type_string == this.m_adv_detail.m_type.ToString()) return;// 跟目前正在显示中的广告是一样的种类则不进行任何刷新
		//如果没有广告或者是与目前的广告滚动种类没有一致则销毁
		Transform cur_go;
		if(this.m_ui_container["adv_info_content_root"].transform.childCount > 0)
		{
			cur_go = this.m_ui_container["adv_info_content_root"].transform.GetChild(0);
			cur_go.gameObject.SetActive(false);
			// DestroyImmediate removes the child at once, so the bounds measured below cover only
			// the new ad.
			GameObject.DestroyImmediate(cur_go.gameObject);		
		}
		GameObject new_adv_go = AdvUtil.GetAdItemObject(this.m_adv_detail.m_type, this.m_trans.gameObject.layer, this.m_ui_container["adv_info_content_root"].transform);
		if (new_adv_go == null)
		{
			Debug.Log("Can't find " + AdvUtil.adv_item_name + "_" + this.m_adv_detail.m_type + "prefab!");
			return;
		}
		this.m_ui_container["adv_info_content_root"].active = true;		
		// Example: an ad 100 high and a default panel y of 200 put the ad at y -50 and the panel
		// at y 100, and move bottom_right 100 above its default. Because bottom_right is looked up
		// under the panel, the two moves cancel, so the list's bottom stays put while its top
		// moves down.
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.m_ui_container["adv_info_content_root"].transform);
		float size_y = bounds.size.y;
		new_adv_go.transform.localPosition = new Vector3(0, -size_y*0.5f, 0.0f);
		Vector3 dyn_list_new_pos = this.m_ui_container["item_dyn_list_panel"].transform.localPosition;
		dyn_list_new_pos.y = this.m_scroll_view_default_pos.y - size_y;
		this.m_ui_container["item_dyn_list_panel"].transform.localPosition =  dyn_list_new_pos;

		this.m_ui_container["item_dyn_list_panel"]["bottom_right"].transform.localPosition = this.m_scroll_view_bottom_right_default_pos + new Vector3(0,size_y, 0);
	}
	
	private void SetNoAdvStatus()
	{
		// Restores both default positions and destroys any shown ad, undoing SetHasAdvStatus.
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.m_ui_container["adv_info_content_root"].transform);
		float size_y = bounds.size.y;
		Vector3 dyn_list_new_pos = this.m_ui_container["item_dyn_list_panel"].transform.localPosition;
		dyn_list_new_pos.y = this.m_scroll_view_default_pos.y;
		this.m_ui_container["item_dyn_list_panel"].transform.localPosition =  dyn_list_new_pos;
		this.m_ui_container["item_dyn_list_panel"]["bottom_right"].transform.localPosition = this.m_scroll_view_bottom_right_default_pos;
		if(this.m_ui_container["adv_info_content_root"].transform.childCount > 0)
		{
			Transform cur_go;
			cur_go = this.m_ui_container["adv_info_content_root"].transform.GetChild(0);
			cur_go.gameObject.SetActive(false);
			GameObject.DestroyImmediate(cur_go.gameObject);		
		}
	}
	
	
	
	//后面添加的列表元素
	InstantianObjList m_item_dyn_list_panel_inst = new InstantianObjList();
	List<MoreBrief> m_item_list = new List<MoreBrief>();
	
	
	public override IEnumerator view_close(Hashtable hash_param)
	{
		BoxCollider max_box_collider = UiUtil.SetClickable(this.transform, false);
		if(max_box_collider != null)
		{
			max_box_collider.enabled = true;//暂时解决收halo不可点击效果的问题
		}
	    if(this.m_play_tween != null)
	    {
		     this.m_play_tween.Play(false);	
	    }
	    else
	    {
		     this.m_ui_container[this.m_trans].active = false;			
	    }
	    yield break;			
	}
	
	private void SetMorePage(Hashtable hash_param)
	{
		// Cancelled first so that a reopen does not stack a second repeating update.
		this.CancelInvoke("UpdateMorePage");
		this.m_more_tab_group.SetTab("more_page");
			
		this.m_ui_container["window_top_root"]["window_title_desc"].text = DocmData.GetLabel(47005);
		
		this.m_item_list = (List<MoreBrief>)hash_param["item_list"];
		List<Transform> inst_trans_list = new List<Transform>();
		// Requests one instance per item. The loop below expects inst_trans_list to hold at least
		// that many transforms.
		this.m_item_dyn_list_panel_inst.GopInstantiate(							
			m_item_list.Count,//要创建的对象个数
			ref inst_trans_list,//可以访问创建对象的数组			
			true,
			false,  null);
		Transform item_tran;        
		for(int i=0; i<m_item_list.Count; i++)
		{
			item_tran = inst_trans_list[i];
			this.SetItemValue(item_tran, i);
		} 	
			
		// Runs every second after a one-second delay, until UpdateMorePage finds the page hidden
		// and cancels itself.
		this.InvokeRepeating("UpdateMorePage", 1f, 1f);
	}
	

	private void UpdateMorePage()
	{
		if(this.m_ui_container["more_page"].active == false)
		{
			this.CancelInvoke("UpdateMorePage");
			return;
		}
	}
	
	public void view_back_btn(Hashtable hash_param)
	{
	}
	
	#region 更多物品动态列表相关

	private void SetItemValue(Transform tran, int index)
	{
		MoreBrief cur_item = m_item_list[index];
		// Prefixes the instance name with its index param, the same helper used to build indexed
		// widget names.
		tran.name = Util.AddParam(index) + tran.name;
		
		this.m_ui_container[tran]["item_icon"].icon = cur_item.m_icon_name;
		this.m_ui_container[tran]["item_desc"].text = cur_item.m_desc;

		// The badge shows m_subscripts_num and is styled by DataUtil.SetRedTipInfo. Without
		// m_show_subscriptes the whole badge root is hidden.
		if(cur_item.m_show_subscriptes == true)
		{
			this.m_ui_container[tran]["subscripts_root"].active = true;
			this.m_ui_container[tran]["subscripts_root"]["lb"].text = cur_item.m_subscripts_num.ToString();
			DataUtil.SetRedTipInfo(this.m_ui_container[tran]["subscripts_root"]["lb"].transform, this.m_ui_container[tran]["subscripts_root"]["bg"].transform);
		}
		else
		{
			this.m_ui_container[tran]["subscripts_root"].active = false;
		}
	}

	
	#endregion	
	
	public void view_set_subscript_active(Hashtable hash_param)
	{
		// Rebuilds the list from a fresh item_list without touching the tab, title or timer, so
		// badges can change while the window stays open.
		this.m_item_list = (List<MoreBrief>)hash_param["item_list"];
		List<Transform> inst_trans_list = new List<Transform>();
		this.m_item_dyn_list_panel_inst.GopInstantiate(							
			m_item_list.Count,//要创建的对象个数
			ref inst_trans_list,//可以访问创建对象的数组			
			true,
			false,  null);
		Transform item_tran;        
		for(int i=0; i<m_item_list.Count; i++)
		{
			item_tran = inst_trans_list[i];
			this.SetItemValue(item_tran, i);
		} 	
	}
}
