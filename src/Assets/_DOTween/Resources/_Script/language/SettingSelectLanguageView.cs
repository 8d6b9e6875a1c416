/*
 * Shows the language list in a vertical InstantianObjList whose rows are filled through the
 * SetLanguageItemValue callback. SetContent takes select_id and language_list from the
 * controller's table and sizes the list to the language count. Each row's name carries its
 * language id, so clicks can be resolved back to an id. Click handlers only change the selected id
 * and toggle each active row's "selected_bg"; they do not rebuild the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine; 

public class SettingSelectLanguageView:WindowBaseView
{
	UIPlayTween m_play_tween;
	InstantianObjList m_language_obj_list;
	List<PlayerLanguageItem> m_language_list = new List<PlayerLanguageItem>();
	int m_select_id = -1;
	
	public SettingSelectLanguageView()
	{
	}
	
	public override void view_init(Hashtable map)
	{
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_language_obj_list = new InstantianObjList();
		m_language_obj_list.Init(m_ui_container["select_language_list_panel"].transform,m_ui_container["select_language_list_root"].transform,null,118f,0f,1,InstantianObjList.ScrollDirection.Vertical,false);
		m_language_obj_list.SetDynamic(SetLanguageItemValue);
	}
	
	public override IEnumerator view_open(Hashtable map)
	{
		Util.SetActive(m_trans, true);
		if(m_play_tween != null)
		{
			m_play_tween.Play(true);
		}
		SetContent(map);
		yield return false;
	}
	
	public override IEnumerator view_close(Hashtable map)
	{
		if(m_play_tween != null)
		{
			m_play_tween.Play(false);
		}
		yield return false;
	}
	
	private void SetContent(Hashtable map)
	{
		m_select_id = (int)map["select_id"];
		m_language_list = (List<PlayerLanguageItem>)map["language_list"];
		// The list length follows the language count, so SetLanguageItemValue indexes
		// m_language_list with idx in the range 0 to Count-1.
		m_language_obj_list.SetLayerMaxIdx(m_language_list.Count,true,false);
	}
	
	private void SetLanguageItemValue(Transform tran,int idx)
	{
		PlayerLanguageItem  item = m_language_list[idx];
		// Putting the id into the name is what lets SwitchLanguage and the controller's click
		// handlers recover it later through Util.GetParamList.
		tran.name = Util.AddParam(item.m_id) + "language_item";
		m_ui_container[tran]["language_lb"].text = item.m_name;
		if(item.m_id == m_select_id)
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
		m_select_id = (int)map["select_id"];
		SwitchLanguage();
	}

	public void view__d_language_item(Hashtable map)
	{
		m_select_id = (int)map["select_id"];
		SwitchLanguage();
	}

	/// <summary>
	/// Updates the highlight in place. Each active row's id is parsed back from its name, and its
	/// selected_bg is shown only when that id equals m_select_id, so exactly the matching row stays
	/// highlighted.
	/// </summary>
	private void SwitchLanguage()
	{
		List<Transform> imteList = m_language_obj_list.GetTransfromList();
		for(int i=0,icount = imteList.Count; i<icount;++i)
		{
			bool active = m_ui_container[imteList[i]].active;
			if(active)
			{
				List<string> param = Util.GetParamList(imteList[i].name);
				int tmp = 0;
				int.TryParse(param[0],out tmp);
				m_ui_container[imteList[i]]["selected_bg"].active = (tmp == m_select_id );
			}
		}
	}
}
