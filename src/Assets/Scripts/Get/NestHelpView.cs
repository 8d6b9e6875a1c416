/*
 * Shows reward details for the tile that NestHelpCtl passes in. view_init caches six reward slot
 * transforms from the reward_detail_page widget, and view_open plays the open tween and fills the
 * page. The prompt and reward lines are DocmData labels formatted with the tile name, and the
 * slots are filled from equip_reward_list. Close plays the tween backwards or, when there is no
 * tween, hides the window directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class NestHelpView : WindowBaseView
{
		private static string[] needAddWidgetObj = new string[]{
		"reward_detail_page"
	};
		
		private UIPlayTween m_play_tween;
		
		
		private TabGroup m_world_pve_reward_tab_group = new TabGroup();
		
		/// <summary>
		/// Fixed number of slots, so rewards past the sixth are never shown.
		/// </summary>
		private int reward_trans_count = 6;
		private List<Transform> m_reward_trans_list = new List<Transform>();
		
		
		public override void view_init(Hashtable hash_param)
		{
			base.view_init(hash_param);	
			this.m_ui_container.Prepare(needAddWidgetObj);			
			this.m_play_tween = this.m_trans.GetComponent<UIPlayTween>();
			this.m_play_tween.tweenTarget = this.m_trans.gameObject;			
			this.m_world_pve_reward_tab_group.AddTab(this.m_ui_container["reward_detail_page"].transform);
			
			for(int i=0; i<this.reward_trans_count; i++)
			{			
				// Slot names join the index param to reward_item, so the page needs one such child
				// for each index from 0 to 5.
				this.m_reward_trans_list.Add(this.m_ui_container["reward_detail_page"]["reward_list_info"][Util.AddParam(i) + "reward_item"].transform);
			}
		}
		
		public override IEnumerator view_open(Hashtable hash_param)
		{

			UiUtil.SetClickable(this.m_trans, true);
			this.m_ui_container[this.m_trans].active = true;
		    this.m_play_tween.Play(true);		
			
			// The page state is fixed at 0, so open always shows the reward detail page.
			int page_state = (int)0;
			switch(page_state)
			{
			case 0:
				this.SetRewardDetailPage(hash_param);
				break;
			}
			yield break;
		}
		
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
		
		//=========================显示奖励详细===========================		
		private void SetRewardDetailPage(Hashtable hash_param)
		{
			m_world_pve_reward_tab_group.SetTab("reward_detail_page");
			
			MapTileBase cur_mtb = (MapTileBase)hash_param["map_tile_base"];
			// Passed by ref so the tile's name and description are refreshed before m_tile_name is
			// read below.
			MapModel.UpdateTileNameDesc(ref cur_mtb);
			
			m_ui_container["detail_info"]["prompt_desc"].text = DocmData.GetEscLabel(61002, cur_mtb.m_tile_name);
			List<Reward> equip_reward_list = (List<Reward>)hash_param["equip_reward_list"];
			
			// Only the first entry of the tile's own reward list is named. An empty list hides the
			// line.
			if(cur_mtb.m_wild_base.m_reward_list.Count > 0)
			{
				m_ui_container["detail_info"]["reward_desc"].active = true;
				m_ui_container["detail_info"]["reward_desc"].text = DocmData.GetEscLabel(61001, cur_mtb.m_tile_name + "&" + cur_mtb.m_wild_base.m_reward_list[0].m_name);
			}
			
			else
			{
				m_ui_container["detail_info"]["reward_desc"].active = false;
			}
			
			
			SetRewardDetailInfo(this.m_reward_trans_list, equip_reward_list);
		}
		
		//设置奖励的格子
		private void SetRewardDetailInfo(List<Transform> trans_list, List<Reward> reward_list)
		{			
			for(int i=0; i<trans_list.Count; i++)
			{
				Transform child_tran = trans_list[i];
				// Slots beyond the reward count are hidden. For example, three rewards fill slots
				// 0 to 2 and hide slots 3 to 5. Type 1 rewards go through RewardUtil.SetReward,
				// and other types are assigned to the icon's reward property.
				if(i<reward_list.Count){
					Reward re_re = reward_list[i];				
					m_ui_container[child_tran].active = true;
					m_ui_container[child_tran]["reward_item_name_desc"].text = re_re.m_name;
					if(re_re.m_type == 1) 
					{
						RewardUtil.SetReward(m_ui_container[child_tran]["reward_item_icon"].transform, re_re, true, true, false);
					}
					else
					{
						m_ui_container[child_tran]["reward_item_icon"].reward = re_re;
					}
				}else{
					m_ui_container[child_tran].active = false;					
				}
			}				
		}
		
		//每次更新奖励堡垒的详细界面
		private void UpdateRewardDetailPage()
		{
			// Cancels its own repeating invoke once the page is hidden.
			if(this.m_ui_container["reward_detail_page"].active == false)
			{
				this.CancelInvoke("UpdateRewardDetailPage");
				return;
			}
		}
		
		public void view_close_btn(Hashtable hash_param)
		{
		}
		
		public void view_back_btn(Hashtable hash_param)
		{
		}
		
		public void view_get_crystal_material_btn(Hashtable hash_param)
		{
		}
}
