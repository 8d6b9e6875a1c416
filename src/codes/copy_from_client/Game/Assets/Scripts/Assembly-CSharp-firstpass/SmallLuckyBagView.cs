/*
 * Draws the lucky-bag window from the maps that SmallLuckyBagCtl renders.
 * SetSmallLuckyBagPageDetail shows three closed bags until has_collect is true. After that it
 * marks the picked bag with reward 0 tinted white and spreads the remaining rewards over the other
 * bags, tinted black. view_can_collect_btn follows request_step: 0 greys the window and opens a
 * Mask around the clicked button, 1 undoes that, and 2 redraws the collected state. view_close_btn
 * depends on m_cur_select and m_reward_list kept from the last collected render to launch the
 * collect effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

public class SmallLuckyBagView : WindowBaseView
{
	private UIPlayTween m_play_tween;
	private bool m_has_collect;
	private List<Reward> m_reward_list;
	private int m_cur_select = -1;
	
	/// <summary>
	/// Bag nodes are named Util.AddParam(index) + this suffix, for indexes 0 to LUCKY_BAG_NUM - 1.
	/// </summary>
	private static string REWARD_ITEM_NAME = "reward_item";
	private static int LUCKY_BAG_NUM = 3;
	
	public SmallLuckyBagView()
	{
	}
	
	public override void view_init(Hashtable map)
	{
		base.view_init(map);
		// May be null, in which case view_close deactivates the root instead of playing the tween.
		m_play_tween = m_trans.GetComponent<UIPlayTween>(); 
		m_ui_container.Prepare("lucky_bag_page", "info_root","reward_root");
	}
	
	public override IEnumerator view_open(Hashtable map)
	{
		Util.SetActive(m_trans, true);
		m_play_tween.Play(true);
		SetSmallLuckyBagPageDetail(map);
		yield break;
	}
	
	public override IEnumerator view_close(Hashtable map)
	{
		if (m_play_tween != null)
		{
			m_play_tween.Play(false);
		}
		else
		{
			m_ui_container[m_trans].active = false;
		}
		yield break;
	}
	
	public void view_can_collect_btn(Hashtable map)
	{
		int req_step = (int)map["request_step"];
		Hashtable action_param = (Hashtable)map["action_param"];
		Transform btn = (Transform)action_param["button"];
		if (req_step == 0)    //发送请求前不能点
		{
			RestoreGrayColor[] all_gray_posts = m_trans.transform.GetComponentsInChildren<RestoreGrayColor>(true); 
			foreach (RestoreGrayColor child in all_gray_posts)
			{ 
				child.SetGray();
			}
			//屏蔽其他不使用道具
			Hashtable hash_table = new Hashtable();
			Camera camera = m_camera_obj.m_camera.GetComponent<Camera>();
			
			// The button's screen position comes from this window's camera and is passed to Mask
			// together with the button, its widget bounds and the camera.
			Vector3 screen_pos = camera.WorldToScreenPoint(btn.position);
			
			hash_table.Add("status", 2);
			hash_table.Add("button", btn);
			hash_table.Add("bounds", NGUIMath.CalculateRelativeWidgetBounds(btn));
			hash_table.Add("screen_pos", screen_pos);
			hash_table.Add("camera", camera);
			// Hides the clicked button while the request runs; step 1 makes it visible again.
			m_ui_container[btn].active = false;
			MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), hash_table);
		}    //发送请求后状态
		else if (req_step == 1)
		{
			RestoreGrayColor[] all_gray_posts = m_trans.transform.GetComponentsInChildren<RestoreGrayColor>(true); 
			foreach (RestoreGrayColor child in all_gray_posts)
			{ 
				child.Reset();
			}
			//将按钮设置成可见
			m_ui_container[btn].active = true;
			MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), null);
		}
		else if (req_step == 2)    //请求成功
		{
			SetSmallLuckyBagPageDetail(map);
		}
	}
	
	public void SetSmallLuckyBagPageDetail(Hashtable map)
	{
		m_has_collect = (bool)map["has_collect"];
		m_cur_select = (int)map["cur_select"];
		SetEncourageLable();
		if (m_has_collect)     //已经领取过
		{
			//关闭按钮设置成可见
			m_ui_container["close_btn"].active = true;
			// "reward_list" is read only in this branch; the controller adds it only at step 2.
			m_reward_list = (List<Reward>)map["reward_list"];
			string item_name = Util.AddParam(m_cur_select)+ REWARD_ITEM_NAME;
			m_ui_container[item_name]["collect_status"].SetTab();
			m_ui_container[item_name]["select_status"].SetTab();
			m_ui_container[item_name]["anim_root"].active = true;
			ResourceManager.LoadAnimation(m_ui_container[item_name]["anim_root"].transform, "animation/SmallLuckyBag_effect_01", () =>
			{
				m_ui_container[item_name]["anim_root"].sortingOrder = 4;
			});
			m_ui_container[item_name]["collect_img"].reward = m_reward_list[0];
			m_ui_container[item_name]["desc"].text = m_reward_list[0].m_num + "*" + m_reward_list[0].m_name;
			// If the image's first child has children, only those whose names contain "icon" are
			// tinted; otherwise that child itself is tinted. White marks the won reward.
			var icon_tran = m_ui_container[item_name]["collect_img"].transform.GetChild(0);
			if (icon_tran.childCount != 0)
			{
				for (int i = 0; i < icon_tran.childCount; i++)
				{
					if (icon_tran.GetChild(i).name.Contains("icon"))
					{
						m_ui_container[icon_tran.GetChild(i)].color = Color.white;
					}
				}
			}
			else
			{
				m_ui_container[icon_tran].color = Color.white;
			}
			// item_list records which bags are already filled, so each remaining reward goes to
			// the next unfilled bag other than the selected one. Example: selection 1 with rewards
			// [A, B, C] puts A on bag 1, B on bag 0 and C on bag 2. Rewards beyond the available
			// bags find no free bag and are not shown.
			List<int> item_list = new List<int>();
			for (int i = 1; i < m_reward_list.Count; i++)
			{
				for (int j = 0; j < LUCKY_BAG_NUM; j++)
				{
					string temp_item_name = Util.AddParam(j) + REWARD_ITEM_NAME;
					if (m_cur_select == j || item_list.Contains(j))
					{
						continue;
					}
					m_ui_container[temp_item_name]["collect_status"].SetTab();
					m_ui_container[temp_item_name]["unselect_status"].SetTab();
					m_ui_container[temp_item_name]["collect_img"].reward = m_reward_list[i];
					m_ui_container[temp_item_name]["desc"].text = m_reward_list[i].m_num + "*" + m_reward_list[i].m_name;
					var icon_tran1 = m_ui_container[temp_item_name]["collect_img"].transform.GetChild(0);
					if (icon_tran1.childCount != 0)
					{
						for (int k = 0; k < icon_tran1.childCount; k++)
						{
							if (icon_tran1.GetChild(k).name.Contains("icon"))
							{
								// The other bags' rewards are tinted black to set them apart from
								// the won one.
								m_ui_container[icon_tran1.GetChild(k)].color = Color.black;
							}
						}
					}
					else
					{
						m_ui_container[icon_tran1].color = Color.black;
					}
					item_list.Add(j);
					break;
				}
			}
		}
		else
		{
			// Before collection the close button is hidden, the glow is off, and every bag shows
			// the closed icon.
			m_ui_container["close_btn"].active = false;
			//先将发光效果隐藏
			for (int i = 0; i < LUCKY_BAG_NUM; i++)
			{
				string item_name = Util.AddParam(i) + REWARD_ITEM_NAME;
				m_ui_container[item_name]["anim_root"].active = false;
				m_ui_container[item_name]["uncollect_status"].SetTab();
				m_ui_container[item_name]["unselect_status"].SetTab();
				m_ui_container[item_name]["uncollect_img"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 117);
			}
		}
	}
	
	public void view_close_btn(Hashtable hash_param)
	{
		//触发特效 获取特效参数
		string item_name = Util.AddParam(m_cur_select) + REWARD_ITEM_NAME;
		Hashtable map = new Hashtable();
		Transform tran1 = m_ui_container[item_name]["collect_img"].transform;
		List<Reward> reward_list = new List<Reward>();
		reward_list.Add(m_reward_list[0]);
		// Converts the image position to screen space with the UI camera from UICameraManeger, not
		// the window camera used by view_can_collect_btn.
		Vector3 start_pos = UICameraManeger.GetInstance().GetUICamera().WorldToScreenPoint(tran1.position);
		List<Vector3> res_icon_pos_list = new List<Vector3>();
		res_icon_pos_list.Add(start_pos);
		CollectEffectParam collect_param = EffectModel.GetSimpleCollectParam(res_icon_pos_list, reward_list, (List<BuffReward>)null, default(Vector3), true, true);
		map.Add("collect_effect_parma", collect_param);
		MsgManager.Broadcast(MsgHelper.Action("Effect","action_lucky_bag_collect_effect"), map);
	}
	
	public void SetEncourageLable()
	{
		// Chooses the title label by collection state.
		if (m_has_collect)
		{
			m_ui_container["lucky_bag_page"]["title_desc"].text = DocmData.GetLabel(65025);
		}
		else
		{
			m_ui_container["lucky_bag_page"]["title_desc"].text = DocmData.GetLabel(65024);
		}
	}
}
