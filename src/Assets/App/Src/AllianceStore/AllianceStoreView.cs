/*
 * Drives the alliance store window, which has three top-level sections: a shop priced in the
 * player's own loyalty, a catalog priced in alliance funds, and history lists. Each tab handler
 * gets its data through a Hashtable and redraws the matching list. Opening the window or switching
 * section broadcasts an "AllianceStore" action with a re_pos flag, and the matching view_ handler
 * reads its item list and re_pos from its map. Shop rows are filled eagerly in a loop, while the
 * catalog and history lists are filled lazily by per-row callbacks registered in view_init. Star
 * and unstar requests gray out the whole window and put a loading placeholder, keyed by
 * m_cur_btn_type in m_load_list, where the pressed button was, until view_reset_btn restores them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AllianceStoreView : WindowBaseView
{
	/// <summary>
	/// Tween on the window root, played forward on open and backward on close.
	/// </summary>
	private UIPlayTween m_play_tween;

	/// <summary>
	/// Management permission seen at the last catalog draw; SetCatalogList compares it with the
	/// current value to detect a switch between the chancellor and member lists.
	/// </summary>
	private bool       m_can_manage ;
	
	
	//按钮组件
	private ButtonGroup m_alliance_store_type_btn_group = new ButtonGroup();//联盟标题选择按钮组
	/// <summary>
	/// Shop sub-tabs in the order basic, then alliance items.
	/// </summary>
	private ButtonGroup m_shop_type_btn_group = new ButtonGroup();//商城内容标题按钮组
	/// <summary>
	/// Catalog category buttons in the order combat, resource, speed, misc.
	/// </summary>
	private ButtonGroup m_catalog_type_btn_group = new ButtonGroup();//目录内容标题按钮组
	/// <summary>
	/// History sub-tabs in the order purchase, then funds.
	/// </summary>
	private ButtonGroup m_History_type_btn_group = new ButtonGroup();//同盟历史标题按钮组
	
	/// <summary>
	/// Row template handed to m_shop_obj_list.Init, which uses a 165-unit row spacing.
	/// </summary>
	private GameObject m_shop_item;
	
	private GameObject m_member_catalog_item;//联盟目录用的类型
	
	private GameObject m_chancellorr_catalog_item;//联盟目录用的类型
	
	/// <summary>
	/// Row template for the purchase history list, which uses a 65-unit row spacing.
	/// </summary>
	private GameObject m_history_item;//历史购买

	private GameObject m_history_funds_item;//联盟资金历史
	
	
	//TabGroup存储
	private TabGroup m_alliance_store_head_tab = new TabGroup();
	/// <summary>
	/// Switches the body between the history, catalog and store panels.
	/// </summary>
	private TabGroup m_alliance_store_content_tab = new TabGroup();
	private TabGroup m_alliance_buy_history_tab = new TabGroup();
	/// <summary>
	/// Registered in view_init but never added to or switched; SetCatalogList toggles the two
	/// catalog panels directly instead.
	/// </summary>
	private TabGroup m_alliance_catalog_tab = new TabGroup();
	private TabGroup m_alliance_roots_catalog_tab = new TabGroup();

	/// <summary>
	/// Shop list with no per-row callback, so view_basic_tab_btn writes every row itself after
	/// GopInstantiate.
	/// </summary>
	private InstantianObjList             m_shop_obj_list           = new InstantianObjList ();//基础物品使用链表

	/// <summary>
	/// Replaced by whichever tab handler ran last, so it holds either the basic or the
	/// alliance-item list.
	/// </summary>
	private List<AllianceStoreItem>       m_shop_item_list          = new List<AllianceStoreItem>();//联盟列表

	/// <summary>
	/// Filled by GopInstantiate; index i is the row for m_shop_item_list[i], and
	/// UpdateBasicItemTime relies on that pairing.
	/// </summary>
	private List<Transform>               m_shop_tran_list          = new List<Transform> ();//联盟transform缓存

	/// <summary>
	/// Current catalog category; both catalog callbacks index it, so it must be assigned before
	/// SetLayerMaxIdx is called.
	/// </summary>
	private List<AllianceStoreItem>       m_catalog_item_list  = new List<AllianceStoreItem>();//联盟列表

	private InstantianObjList             m_member_catalog_obj_list     = new InstantianObjList ();//普通成员目录物品使用链表
	
	private List<Transform>               m_member_catalog_tran_list    = new List<Transform> ();//普通成员目录transform缓存

	
	private InstantianObjList             m_chancellor_catalog_obj_list     = new InstantianObjList ();//盟主目录物品使用链表
	
	private List<Transform>               m_chancellor_catalog_tran_list    = new List<Transform> ();//盟主目录transform缓存
	
	
	
	/// <summary>
	/// Indexed by SetAllianceHistoryItemValue.
	/// </summary>
	private List<AllianceShopPurchaseHistory>       m_historyitem_list        = new List<AllianceShopPurchaseHistory>();//联盟历史列表
	
	private InstantianObjList             m_history_obj_list        = new InstantianObjList ();//联盟历史使用链表
	
	private List<Transform>               m_history_tran_list       = new List<Transform> ();//联盟历史transform缓存

	/// <summary>
	/// Indexed by SetAllianceHistoryLoyaltyValue.
	/// </summary>
	private List<PlayerBrief>       m_history_loyalty_item_list        = new List<PlayerBrief>();//联盟忠诚度
	
	private InstantianObjList             m_history_funds_obj_list        = new InstantianObjList ();//联盟忠诚度使用链表
	
	private List<Transform>               m_history_funds_tran_list       = new List<Transform> ();//联盟忠诚度transform缓存


	// 选择的游戏按钮item
	
	private int                            m_selected_shop_type      = -1 ;

	/// <summary>
	/// Catalog category code: 2 for combat, 3 for resource, 1 for speed, 0 for misc, and -1 while
	/// the history section is shown.
	/// </summary>
	private int                            m_selected_catalog_type      = -1 ;
	
	/// <summary>
	/// Catalog category used as the key both for NetParamCtlModel's pending-request check and for
	/// m_load_list; NONE outside the catalog.
	/// </summary>
	private BUTTON_TYPE          m_cur_btn_type;
	
	//加载按钮的字典
	private Dictionary<BUTTON_TYPE,GameObject> m_load_list = new Dictionary<BUTTON_TYPE, GameObject>();
	
	
	/// <summary>
	/// Catalog item id of the last star or unstar request; -1 means no request has been made yet.
	/// </summary>
	private int                  m_last_request_id = -1;


	public AllianceStoreView()
	{


	}
	
	/// <summary>
	/// Each button group gets InitGroup before its buttons are added, and each lazy list gets Init
	/// before SetDynamic. Later SetLayerMaxIdx calls only pass a count and then call back into
	/// these setters for each row.
	/// </summary>
	public override void view_init(Hashtable map)
	{
		base.view_init(map);

		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		
		m_alliance_store_type_btn_group.InitGroup();
		m_alliance_store_type_btn_group.AddButtonInGroup(m_ui_container["store_tab_btn"].transform);
		m_alliance_store_type_btn_group.AddButtonInGroup(m_ui_container["catalog_tab_btn"].transform);
		m_alliance_store_type_btn_group.AddButtonInGroup(m_ui_container["history_tab_btn"].transform);
		
		m_shop_type_btn_group.InitGroup();
		m_shop_type_btn_group.AddButtonInGroup(m_ui_container["basic_tab_btn"].transform);
		m_shop_type_btn_group.AddButtonInGroup(m_ui_container["alliance_items_tab_btn"].transform);
		
		m_catalog_type_btn_group.InitGroup();
		m_catalog_type_btn_group.AddButtonInGroup(m_ui_container["combat_tab_btn"].transform);
		m_catalog_type_btn_group.AddButtonInGroup(m_ui_container["resource_tab_btn"].transform);
		m_catalog_type_btn_group.AddButtonInGroup(m_ui_container["speed_tab_btn"].transform);
		m_catalog_type_btn_group.AddButtonInGroup(m_ui_container["misc_tab_btn"].transform);

		m_History_type_btn_group.InitGroup();
		m_History_type_btn_group.AddButtonInGroup(m_ui_container["purchase_tab_btn"].transform);
		m_History_type_btn_group.AddButtonInGroup(m_ui_container["funds_tab_btn"].transform);
		
		//为各个tab push值
		m_alliance_store_head_tab.AddTab(m_ui_container["history_header_tab"].transform);
		// The header tab and content tab groups are both filled in history, catalog, store order,
		// and each is switched by passing one of the transforms added here.
		m_alliance_store_head_tab.AddTab(m_ui_container["catalog_header_tab"].transform);
		m_alliance_store_head_tab.AddTab(m_ui_container["store_header_tab"].transform);
		
		m_alliance_store_content_tab.AddTab(m_ui_container["history_tab"].transform);
		m_alliance_store_content_tab.AddTab(m_ui_container["catalog_tab"].transform);
		m_alliance_store_content_tab.AddTab(m_ui_container["store_tab"].transform);
		
		m_alliance_buy_history_tab.AddTab(m_ui_container["purchase_list_status"].transform);
		m_alliance_buy_history_tab.AddTab(m_ui_container["funds_loyalty_status"].transform);
		

		
		//商城资源物品控制区
		m_shop_obj_list.Init(  m_ui_container["shop_list_panel"].transform, 
			m_ui_container["shop_list_root"].transform,  
			m_shop_item, 165.0f, 0.0f, 1 ,InstantianObjList.ScrollDirection.Vertical, false);

		//目录资源物品控制区
		m_alliance_roots_catalog_tab.AddTab(m_ui_container["chancellor_calalog_status"].transform);
		// Chancellor and member catalogs share one item list, m_catalog_item_list, but have
		// separate templates and callbacks.
		m_alliance_roots_catalog_tab.AddTab(m_ui_container["member_calalog_status"].transform);
		
		m_member_catalog_obj_list.Init(  m_ui_container["catalog_list_panel"].transform, 
			m_ui_container["catalog_list_root"].transform,  
			m_member_catalog_item, 165.0f, 0.0f, 1 ,InstantianObjList.ScrollDirection.Vertical, false);
		// Member rows are filled by SetMemberAllianceCatalogItemValue(tran, idx) as the list asks
		// for them.
		m_member_catalog_obj_list.SetDynamic(SetMemberAllianceCatalogItemValue);
		
		m_chancellor_catalog_obj_list.Init(  m_ui_container["chancellor_catalog_list_panel"].transform, 
			m_ui_container["chancellor_catalog_list_root"].transform,  
			m_chancellorr_catalog_item, 165.0f, 0.0f, 1 ,InstantianObjList.ScrollDirection.Vertical, false);
		// Chancellor rows are filled by SetChancellorAllianceCatalogItemValue.
		m_chancellor_catalog_obj_list.SetDynamic(SetChancellorAllianceCatalogItemValue);
		
		//联盟历史记录记录区
		m_history_obj_list.Init(  m_ui_container["purchase_list_panel"].transform, 
			m_ui_container["purchase_list_root"].transform,  
			m_history_item, 65.0f, 0.0f, 1 ,InstantianObjList.ScrollDirection.Vertical, false);
		
		// History rows are 65 units apart, against 165 for shop and catalog rows.
		m_history_obj_list.SetDynamic (SetAllianceHistoryItemValue);
		
		m_history_funds_obj_list.Init(  m_ui_container["funds_loyalty_list_panel"].transform, 
			m_ui_container["funds_loyalty_list_root"].transform,  
			m_history_funds_item, 65.0f, 0.0f, 1 ,InstantianObjList.ScrollDirection.Vertical, false);
		m_history_funds_obj_list.SetDynamic (SetAllianceHistoryLoyaltyValue);
		
		

	}
	
	public override IEnumerator view_open(Hashtable map)
	{
		Util.SetActive(m_trans, true);
		
		m_play_tween.Play (true);
		
		//初始化shop_type ，防止Update中出现bug
		m_selected_shop_type = 2;
		
		// Highlights the store button and header, matching what view_store_tab_btn does on a
		// click.
		m_alliance_store_type_btn_group.ClickOnObject(m_ui_container["store_tab_btn"].transform );
		
		m_alliance_store_head_tab.SetTab(m_ui_container["store_header_tab"].transform);
		
		//set interface
		m_selected_shop_type = 2;
		// NONE keeps catalog-only request state out of the store section.
		m_cur_btn_type = BUTTON_TYPE.NONE;

		//对基础物品手动设置一下action
	
		Hashtable table = new Hashtable();
		// re_pos true is sent on every tab switch, while the countdown refresh sends false.
		table.Add("re_pos" ,true);
		// The handler for this action, view_basic_tab_btn, needs both "basic_item_list" and
		// "re_pos" in its map and casts them without checking.
		MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_basic_tab_btn"),table);

		
		yield break;
	}
	//view关闭
	public  override IEnumerator view_close(Hashtable map)
	{
		m_play_tween.Play (false);
		yield break;
	}
	
	
	//联盟商店
	private void view_store_tab_btn(Hashtable map) //商店
	{
		//初始化shop_type ，防止Update中出现bug
		m_selected_shop_type = 2;
		
		// Clears the catalog button type, so SetGrayBtn and the load-placeholder bookkeeping no
		// longer refer to a catalog category.
		m_cur_btn_type = BUTTON_TYPE.NONE;
		
		m_alliance_store_type_btn_group.ClickOnObject(m_ui_container["store_tab_btn"].transform );
		
		m_alliance_store_head_tab.SetTab(m_ui_container["store_header_tab"].transform);

		PlayerDetail self = PlayerModel.GetSelfPlayerDetail();
		
		// Shows the player's own loyalty, which is the currency for this section; catalog tabs
		// show alliance funds in "funds_num" instead.
		m_ui_container["loyalty_num"].text =  Util.LongValueToCommaString(self.m_cur_loyalty);
		m_selected_shop_type = 2;
		
		Hashtable table = new Hashtable();
		
		table.Add("re_pos" ,true);
		MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_basic_tab_btn"),table);
		
	}
	
	//联盟历史商店
	private void view_history_tab_btn(Hashtable map)
	{
		
		// -1 stops a running UpdateBasicItemTime on its next tick, because that method cancels
		// itself whenever the type is not 2.
		m_selected_shop_type = -1;
		
		m_selected_catalog_type = -1;
		
		m_cur_btn_type = BUTTON_TYPE.NONE;
		
		// Only the button is highlighted here; the header and content tabs are switched by
		// preview_funds_tab_btn.
		m_alliance_store_type_btn_group.ClickOnObject(m_ui_container["history_tab_btn"].transform );
		
		Hashtable table = new Hashtable();
		
		table.Add("re_pos" ,true);
		
		// Opens the history section on its funds sub-tab, not the purchase list.
		MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_funds_tab_btn"),table);

	}
	
	//基础物品
	private void view_basic_tab_btn(Hashtable map)
	{
		
		// Switches the body to the store panel, because this handler is also reached by broadcast
		// and not only by a click.
		m_alliance_store_content_tab.SetTab(m_ui_container["store_tab"].transform);
		
		m_shop_type_btn_group.ClickOnObject(m_ui_container["basic_tab_btn"].transform );
		
		m_selected_shop_type = 2;
		
		//接收shop_item数据
		m_shop_item_list = (List<AllianceStoreItem>)map["basic_item_list"];
		//获取reset数据
		bool re_pos = (bool)map["re_pos"];
			
		PlayerDetail self = PlayerModel.GetSelfPlayerDetail();
		
		m_ui_container["loyalty_num"].text =  Util.LongValueToCommaString(self.m_cur_loyalty);

		
		// An empty list shows the empty-state panel, and no rows are created and no timer is
		// started.
		if (m_shop_item_list.Count > 0)
		{
			m_ui_container["store_tab"]["shop_calalog_status"].SetTab();
			//实例化，传入想要的个数，
			m_shop_obj_list.GopInstantiate (m_shop_item_list.Count, ref m_shop_tran_list , re_pos);
			
			// Reads m_shop_tran_list[ii], so GopInstantiate must have produced at least Count
			// transforms.
			for (int ii = 0; ii < m_shop_item_list.Count; ++ii)
			{
				
				Transform item = m_shop_tran_list [ii];
				
				AllianceStoreItem shop_item = m_shop_item_list[ii];

				// The row name carries the item id and index, presumably so a click handler can
				// read them back from the transform.
				item.name = Util.AddParam(shop_item.m_id) + Util.AddParam(ii)+ "alliance_shop_item";
				
				m_ui_container[item]["basic_item_icon"].icon = shop_item.m_icon_name;
				
				m_ui_container[item]["name_desc"].text = shop_item.m_name;
				
				m_ui_container[item]["info_desc"].text = shop_item.m_desc;

				
				//倒计时
				if (shop_item.m_end_time != 0)
				{
					// Only items with a non-zero end time get a countdown. For example, m_end_time
					// 1000 at game time 940 shows the text for 60 seconds.
					m_ui_container[item]["time_info"].active = true;
					m_ui_container[item]["refresh_time"].active = true;
					// The long difference is cast to int, and an already expired item gives zero
					// or a negative value.
					m_ui_container[item]["refresh_time"].text =  Util.SecToHMS((int)(shop_item.m_end_time - TimerManager.GameTime()));
					m_ui_container[item]["item_num"].text = DocmData.GetEscLabel( 28070 , shop_item.m_total_supply.ToString() );
					
					
					
				}
				else
				{
					// Zero means no time limit, so the timer text is hidden and a fixed label
					// replaces the supply count.
					m_ui_container[item]["time_info"].active = false;
					
					m_ui_container[item]["item_num"].text = DocmData.GetLabel(28071);
				}

				
				// Rows may keep state from an earlier fill, so both buttons are switched on before
				// one is hidden.
				m_ui_container[item]["can_buy_tab_btn"].active = true;
				m_ui_container[item]["no_buy_tab_btn"].active = true;
				// Strict less-than, so loyalty equal to the price still counts as affordable. For
				// example, loyalty 500 against price 800 shows only the disabled button with "800"
				// formatted with commas.
				if(PlayerModel.GetSelfPlayerDetail().m_cur_loyalty < shop_item.m_price)
				{
					

					m_ui_container[item]["can_buy_tab_btn"].active = false;
					
					m_ui_container[item]["no_buy_item_price"].text= Util.LongValueToCommaString(shop_item.m_price);
					
					
				}
				else
				{
					
					m_ui_container[item]["no_buy_tab_btn"].active = false;

					m_ui_container[item]["can_buy_item_price"].text = Util.LongValueToCommaString(shop_item.m_price);
				}
				

				
			}
			
			// Ticks once per second after a one-second delay, and UpdateBasicItemTime stops itself
			// once the section changes or no timed item is left.
			InvokeRepeating("UpdateBasicItemTime", 1.0f, 1.0f);


		}
		else
		{
			//没物品
			m_ui_container["store_tab"]["no_calalog_status"].SetTab();
			
			// The empty-state text has one label for managers and another for everyone else.
			m_ui_container["store_tab"]["no_item_desc"].text = (AllianceModel.CanManageAlliance() == false) ?DocmData.GetLabel(28199) : DocmData.GetLabel( 28290 );

		}
	}
	
	
	/// <summary>
	/// Per-second countdown for basic shop rows, started by view_basic_tab_btn. It relies on
	/// m_shop_tran_list still matching m_shop_item_list by index.
	/// </summary>
	private void UpdateBasicItemTime()
	{
		
		// Stops the timer once the user has moved to alliance items or history, because the rows
		// no longer show basic items.
		if (m_selected_shop_type != 2)
		{
			CancelInvoke("UpdateBasicItemTime");
			return;
		}

		// Stays false when every item has m_end_time 0, and the timer then cancels itself after
		// the loop.
		bool haveVaildSaleItem = false;

		for (int i = 0, size = m_shop_item_list.Count; i < size; ++i)
		{
			
			
			AllianceStoreItem shopItem = m_shop_item_list[i];
			


			// Untimed items have no visible countdown text to update.
			if (shopItem.m_end_time == 0)
			{
				continue;
			}
			
			haveVaildSaleItem = true;

			long leftTime = m_shop_item_list[i].m_end_time - TimerManager.GameTime() ;
			
			m_ui_container[ m_shop_tran_list[i]]["refresh_time"].text = Util.SecToHMS( (int)leftTime );
			
			
			
			// Expiry stops this timer and asks for the basic list again with re_pos false. The
			// loop keeps going, so several rows expiring in the same tick each send a broadcast.
			if( leftTime <= 0 )
			{
				CancelInvoke("UpdateBasicItemTime");
				//重新请求商店列表
				
				Hashtable table = new Hashtable();
				
				// False, unlike a tab switch, so the list is redrawn with re_pos off.
				table.Add("re_pos" ,false);
				
				MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_basic_tab_btn"),table);
				
				
				
			}


			
		}


		// No timed item is left, so the per-second callback stops.
		if (haveVaildSaleItem == false)
		{
			CancelInvoke("UpdateBasicItemTime");
			return;
		}	

		
	
		
	}
	
	//联盟物品
	private void view_alliance_items_tab_btn(Hashtable map)
	{
		// Same row layout as the basic tab, but every row hides its timer and always shows the
		// supply count. No countdown is started from this handler.
		m_alliance_store_content_tab.SetTab(m_ui_container["store_tab"].transform);
		
		m_shop_type_btn_group.ClickOnObject(m_ui_container["alliance_items_tab_btn"].transform );
		
		// 4 marks the alliance-items shop tab, and UpdateBasicItemTime cancels itself for any
		// value other than 2.
		m_selected_shop_type = 4;
		

		PlayerDetail self = PlayerModel.GetSelfPlayerDetail();
		
		m_ui_container["loyalty_num"].text =  Util.LongValueToCommaString(self.m_cur_loyalty);

		//接收shop_item数据
		m_shop_item_list = (List<AllianceStoreItem>)map["alliance_item_list"];
		//获取reset数据
		bool re_pos = (bool)map["re_pos"];

		if (m_shop_item_list.Count > 0)
		{
			m_ui_container["store_tab"]["shop_calalog_status"].SetTab();
			//实例化，传入想要的个数，
			m_shop_obj_list.GopInstantiate (m_shop_item_list.Count, ref m_shop_tran_list , re_pos);
			
			// Rows are written in full on every call, with no per-row callback, as in the basic
			// tab.
			for (int ii = 0; ii < m_shop_item_list.Count; ++ii)
			{
				
				Transform item = m_shop_tran_list [ii];
				
				AllianceStoreItem shop_item = m_shop_item_list[ii];

				item.name = Util.AddParam(shop_item.m_id) + Util.AddParam(ii)+"alliance_shop_item";
				
				m_ui_container[item]["basic_item_icon"].icon = shop_item.m_icon_name;
				
				m_ui_container[item]["name_desc"].text = shop_item.m_name;
				
				m_ui_container[item]["info_desc"].text = shop_item.m_desc;
				
				//倒计时
				m_ui_container[item]["refresh_time"].active = false;
				//时间提示
				m_ui_container[item]["time_info"].active = false;

				// The supply label is used here whatever m_end_time holds.
				m_ui_container[item]["item_num"].text = DocmData.GetEscLabel( 28070 , shop_item.m_total_supply.ToString() );
				
				
				// Re-enables both buttons first so a hidden one from a previous fill comes back.
				m_ui_container[item]["can_buy_tab_btn"].active = true;
				m_ui_container[item]["no_buy_tab_btn"].active = true;
				// Compares with the player's own loyalty using strict less-than, so an equal
				// balance can buy.
				if( PlayerModel.GetSelfPlayerDetail().m_cur_loyalty < shop_item.m_price)
				{
					
					m_ui_container[item]["can_buy_tab_btn"].active = false;
					
					m_ui_container[item]["no_buy_item_price"].text= Util.LongValueToCommaString(shop_item.m_price);
					
				}
				else
				{
					
					m_ui_container[item]["no_buy_tab_btn"].active = false;
					
					m_ui_container[item]["can_buy_item_price"].text = Util.LongValueToCommaString(shop_item.m_price);
				}
				
				
			}
			
			
		}
		else
		{
			
			//没物品
			m_ui_container["store_tab"]["no_calalog_status"].SetTab();
			m_ui_container["store_tab"]["no_item_desc"].text = (AllianceModel.CanManageAlliance() == false) ?DocmData.GetLabel(28199) : DocmData.GetLabel( 28290 );

		}
		
		
	}
	
	private void UpdateAllianceItemTime()
	{
		
		if (m_selected_shop_type != 4)
		{
			CancelInvoke("UpdateAllianceItemTime");
			return;
		}
		
		for (int i = 0, size = m_shop_item_list.Count; i < size; ++ i)
		{
			
			long leftTime = m_shop_item_list[i].m_end_time - TimerManager.GameTime() ;
			
			m_ui_container[ m_shop_tran_list[i]]["refresh_time"].text = Util.SecToHMS( (int)leftTime );
			
			
			
			if( leftTime <= 0 )
			{
				CancelInvoke("UpdateAllianceItemTime");
				//重新请求商店列表
				
				Hashtable table = new Hashtable();
				
				table.Add("re_pos" ,false);
				
				MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_alliance_items_tab_btn"),table);
				
				
				
			}
			
		}
		
	}
	
	
	
	//联盟目录
	private void view_catalog_tab_btn(Hashtable map) //目录
	{

		// Picks combat as the default category on entering the catalog, and its handler receives
		// re_pos true.
		m_alliance_store_type_btn_group.ClickOnObject(m_ui_container["catalog_tab_btn"].transform );
		
		m_alliance_store_head_tab.SetTab (m_ui_container["catalog_header_tab"].transform );
		
		m_selected_catalog_type = 2;
		m_cur_btn_type = BUTTON_TYPE.ALLIANCE_STORE_COMBAT;
		
		// Records the permission now, so the first SetCatalogList call sees no change unless it
		// changes before the data arrives.
		m_can_manage = AllianceModel.CanManageAlliance();
		
		Hashtable table = new Hashtable();
		
		table.Add("re_pos" ,true);
		MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_combat_tab_btn"),table);
		
	}

	/// <summary>
	/// Shows either the chancellor or the member catalog, depending on permission, and sets its row
	/// count to the current category's size. The registered callback then fills each row.
	/// </summary>
	private void SetCatalogList( bool re_pos )
	{
		
		bool canManage = AllianceModel.CanManageAlliance();
		
		
		// A change of permission since the last draw means the other list is now shown, so its
		// position is reset whatever the caller passed.
		if( canManage != m_can_manage )
		{
			m_can_manage = canManage;

			re_pos = true;
		}

		
		// Clears load placeholders using the NONE key, which is not the current category's key.
		NetParamCtlModel.CleanLoadAnim(m_load_list , BUTTON_TYPE.NONE);

		
		// Only one of the two catalog panels is active at a time.
		if( canManage )
		{
			m_ui_container ["chancellor_calalog_status"].active = true;
			m_ui_container ["member_calalog_status"].active = false;
			
			//实例化，传入想要的个数，
			m_chancellor_catalog_obj_list.SetLayerMaxIdx( m_catalog_item_list.Count , re_pos);
			
			
		}
		else
		{
			
			m_ui_container ["chancellor_calalog_status"].active = false;
			m_ui_container ["member_calalog_status"].active = true;
			//实例化，传入想要的个数，
			m_member_catalog_obj_list.SetLayerMaxIdx( m_catalog_item_list.Count , re_pos);
			
		
		}
	}
	
	/// <summary>
	/// Catalog category handlers differ only in the button, the list key read from the map, and the
	/// category codes they set.
	/// </summary>
	private void view_combat_tab_btn(Hashtable map) //战斗
	{
		
		// The header tab is switched only by view_catalog_tab_btn.
		m_alliance_store_content_tab.SetTab (m_ui_container["catalog_tab"].transform );
		
		m_catalog_type_btn_group.ClickOnObject(m_ui_container["combat_tab_btn"].transform );
		
		m_selected_catalog_type = 2;
		m_cur_btn_type = BUTTON_TYPE.ALLIANCE_STORE_COMBAT;
		
		
		AllianceDetail alliance = AllianceModel.GetSelfAlliance();
		m_ui_container["funds_num"].text = Util.LongValueToCommaString(alliance.m_cur_loyalty);

		//接收shop_item数据
		m_catalog_item_list = (List<AllianceStoreItem>)map["combat_item_list"];
		//获取reset数据
		bool re_pos = (bool)map["re_pos"];
		
		
		
		// m_catalog_item_list must be replaced before this call, because the row callbacks index
		// it.
		SetCatalogList(re_pos);
		
	}
	
	
	/// <summary>
	/// Resource category, code 3; reads "resource_item_list".
	/// </summary>
	private void view_resource_tab_btn(Hashtable map) //资源
	{
		m_alliance_store_content_tab.SetTab(m_ui_container["catalog_tab"].transform);
		
		m_catalog_type_btn_group.ClickOnObject(m_ui_container["resource_tab_btn"].transform );
		
		m_selected_catalog_type = 3;
		m_cur_btn_type = BUTTON_TYPE.ALLIANCE_STORE_RESOURCE;
		
		
		AllianceDetail alliance = AllianceModel.GetSelfAlliance();
		// Alliance funds are read from the alliance's m_cur_loyalty field and are the currency
		// chancellor rows are compared against.
		m_ui_container["funds_num"].text = Util.LongValueToCommaString(alliance.m_cur_loyalty);

		//接收shop_item数据
		m_catalog_item_list = (List<AllianceStoreItem>)map["resource_item_list"];
		//获取reset数据
		bool re_pos = (bool)map["re_pos"];
		
		
		
		SetCatalogList(re_pos);

	}
	
	/// <summary>
	/// Speed category, code 1; reads "speed_item_list".
	/// </summary>
	private void view_speed_tab_btn(Hashtable map) //加速
	{
		m_alliance_store_content_tab.SetTab(m_ui_container["catalog_tab"].transform);
		
		m_catalog_type_btn_group.ClickOnObject(m_ui_container["speed_tab_btn"].transform );
		
		// The codes do not follow button order: speed is 1 while combat is 2.
		m_selected_catalog_type = 1;
		
		m_cur_btn_type = BUTTON_TYPE.ALLIANCE_STORE_SPEEDUP;
		
		AllianceDetail alliance = AllianceModel.GetSelfAlliance();
		
		m_ui_container["funds_num"].text = Util.LongValueToCommaString(alliance.m_cur_loyalty);
		//接收shop_item数据
		m_catalog_item_list = (List<AllianceStoreItem>)map["speed_item_list"];
		//获取reset数据
		bool re_pos = (bool)map["re_pos"];
		
		
		
		SetCatalogList(re_pos);

	}
	
	/// <summary>
	/// Misc category, code 0; reads "misc_item_list".
	/// </summary>
	private void view_misc_tab_btn(Hashtable map) //杂物
	{
		m_alliance_store_content_tab.SetTab(m_ui_container["catalog_tab"].transform);
		
		m_catalog_type_btn_group.ClickOnObject(m_ui_container["misc_tab_btn"].transform );
		
		
		
		m_selected_catalog_type = 0;
		m_cur_btn_type = BUTTON_TYPE.ALLIANCE_STORE_MISC;
		
	
		AllianceDetail alliance = AllianceModel.GetSelfAlliance();
		
		m_ui_container["funds_num"].text = Util.LongValueToCommaString(alliance.m_cur_loyalty);
		//接收shop_item数据
		m_catalog_item_list = (List<AllianceStoreItem>)map["misc_item_list"];
		//获取reset数据
		bool re_pos = (bool)map["re_pos"];
		
		
		
		SetCatalogList(re_pos);

		
		
		
	}
	
	/// <summary>
	/// Row callback for members, who can only star or unstar. idx must be within
	/// m_catalog_item_list, which holds when SetLayerMaxIdx was given its Count.
	/// </summary>
	private void SetMemberAllianceCatalogItemValue (Transform tran, int idx)
	{
		
		AllianceStoreItem catalogItem = m_catalog_item_list[idx];

		// The row name encodes the item id and index, as shop rows do.
		tran.name = Util.AddParam(catalogItem.m_id) + Util.AddParam(idx)+"member_catalog_list_item";
		
		m_ui_container [tran]["name_desc"].text = catalogItem.m_name;
		m_ui_container [tran]["info_desc"].text = catalogItem.m_desc;
		m_ui_container [tran]["catalog_item_icon"].icon  = catalogItem.m_icon_name;
		
		// Both star controls are re-enabled first because rows are reused, and the branch below
		// then hides one of them.
		m_ui_container [tran]["member_unstar_tab"].active = true;
		m_ui_container [tran]["member_star_tab"].active = true;
		// When m_self_star is set and the star count is 0 only the star control is left; with a
		// non-zero count only the unstar control is left. Without the flag, unstar is always
		// hidden.
		if( catalogItem.m_self_star )
		{
			
			if(catalogItem.m_star_num == 0)
			{
				m_ui_container [tran]["member_unstar_tab"].active = false;
			}
			else
			{
				m_ui_container [tran]["member_star_tab"].active = false;
			}
			
			// Both controls get the price text because which one is visible depends on the branch
			// above.
			m_ui_container [tran]["member_unstar_tab"]["funds_desc"].text = Util.LongValueToCommaString(catalogItem.m_price);
			m_ui_container [tran]["member_star_tab"]["funds_desc"].text = Util.LongValueToCommaString(catalogItem.m_price);

		}
		else
		{
			
			// Without the flag only the star control shows, so only its price is written.
			m_ui_container [tran]["member_unstar_tab"].active = false;
			m_ui_container [tran]["member_star_tab"]["funds_desc"].text = Util.LongValueToCommaString(catalogItem.m_price);
		}
		
		//同盟商店物品被点赞量
		m_ui_container[tran]["item_catalog_num"].text = catalogItem.m_star_num.ToString();
		
		
		// Collects every gray-able widget under this row, including inactive ones, since the
		// parameterless GetComponentsInChildren includes inactive children.
		RestoreGrayColor[] grays = tran.GetComponentsInChildren<RestoreGrayColor>();
		
		

		// Rows drawn while a request is pending come out gray, so scrolling cannot re-enable
		// buttons in the middle of a request.
		SetGrayBtn(grays);

		// Removes any load placeholder under rows other than the one last requested, so a reused
		// row does not keep a spinner meant for another item.
		if( catalogItem.m_id != m_last_request_id )
		{
			UiUtil.CleanWeakLoad(tran);			
		}


	}

	/// <summary>
	/// Row callback for managers, who buy with alliance funds and can clear stars.
	/// </summary>
	private void SetChancellorAllianceCatalogItemValue (Transform tran, int idx)
	{
		AllianceStoreItem catalogItem = m_catalog_item_list[idx];
		
		tran.name = Util.AddParam(catalogItem.m_id) + Util.AddParam(idx)+"Chancellor_catalog_list_item";
		
		m_ui_container [tran]["name_desc"].text = catalogItem.m_name;
		m_ui_container [tran]["info_desc"].text = catalogItem.m_desc;
		m_ui_container [tran]["catalog_item_icon"].icon  = catalogItem.m_icon_name;
		
		// Alliance funds are looked up for every row; each item's price is compared with them.
		AllianceDetail alliance = AllianceModel.GetSelfAlliance();
		
		// Both buttons are re-enabled before one is hidden, for reused rows.
		m_ui_container [tran]["can_buy_tab_btn"].active = true;
		m_ui_container [tran]["no_buy_tab_btn"].active = true;
		// Strict greater-than, so a price equal to the funds can be bought. For example, price 300
		// with funds 250 shows only the disabled button.
		if (catalogItem.m_price > alliance.m_cur_loyalty)
		{
			
			m_ui_container [tran]["can_buy_tab_btn"].active = false;

			m_ui_container [tran]["no_buy_tab_btn"]["funds_desc"].text = Util.LongValueToCommaString(catalogItem.m_price);
			
		}
		else
		{
			

			m_ui_container [tran]["no_buy_tab_btn"].active = false;
			
			m_ui_container [tran]["can_buy_tab_btn"]["funds_desc"].text = Util.LongValueToCommaString(catalogItem.m_price);
			
			
		}
		
		//同盟商店物品被点赞量
		m_ui_container[tran]["item_catalog_num"].text = catalogItem.m_star_num.ToString();

		// Clearing is offered only when the item has at least one star; otherwise the disabled
		// clear button is shown.
		if( catalogItem.m_star_num > 0 )
		{
			m_ui_container[tran]["clear_btn"].active = true;
			m_ui_container[tran]["can_not_clear_btn"].active = false ;
		}
		else
		{
			
			m_ui_container[tran]["clear_btn"].active = false;
			m_ui_container[tran]["can_not_clear_btn"].active = true ;
		}
		
	}
	
	
	/// <summary>
	/// Star and unstar go through the same gray-out and placeholder path; the map must hold
	/// "last_select_id" and "button".
	/// </summary>
	private void view_member_star_tab_btn(Hashtable map)							//点赞
	{
		SetBtnGrayRequest(map);
		
	}
	
	
	private void view_member_unstar_tab_btn(Hashtable map)							//取消点赞
	{
		
		SetBtnGrayRequest(map);
		
	}
	
	
	/// <summary>
	/// Grays the given widgets while a request for the current catalog category is pending, and
	/// resets them otherwise.
	/// </summary>
	private void SetGrayBtn( RestoreGrayColor[] grays )
	{
		// Pending state is checked per category, so a pending request in one category does not
		// gray rows drawn for another.
		if(NetParamCtlModel.IsWaitingForReq( m_cur_btn_type ) )
		{
			
			
			foreach(RestoreGrayColor gray in grays)
			{
				
				gray.SetGray();
				
				
				
			}
			
			
		}
		else
		{
			
			foreach(RestoreGrayColor gray in grays)
			{
				
				gray.Reset();
				
				
				
			}
			
		}
		
	}
	
	
	/// <summary>
	/// Ends the waiting state set by SetBtnGrayRequest; the map must hold a SeqType under "type".
	/// </summary>
	private IEnumerator view_reset_btn (Hashtable map)		//重置一些按钮按钮，防止等待的时候，
	{
		
		SeqType type = (SeqType)map["type"];
		
		// Widgets and the hidden button are restored only if the user is still on the category
		// that made the request; otherwise the current view is left alone.
		if (m_cur_btn_type == type.m_type)
		{
			
			// Resets every gray-able widget in the whole window, mirroring the window-wide SetGray
			// in SetBtnGrayRequest.
			RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
			
			foreach(RestoreGrayColor gray in grays)
			{
				
				gray.Reset();
				
			}
			
			// Shows the button hidden by SetBtnGrayRequest again, if the SeqType names one.
			if(type.m_btn != null)
			{
				m_ui_container[type.m_btn].active = true;
			}
			
		}
		
		// Runs for every reset, even when the category no longer matches, so that type's
		// placeholder is not left behind.
		NetParamCtlModel.CleanLoadAnim(m_load_list, type.m_type);
		
		yield break;
	}

	
	/// <summary>
	/// Starts the waiting state for a star or unstar press: it records the item id, grays the whole
	/// window, and swaps the pressed button for a load placeholder.
	/// </summary>
	private void SetBtnGrayRequest( Hashtable map )
	{
		
		
		// Compared with each row's id by SetMemberAllianceCatalogItemValue to decide which row
		// keeps its placeholder.
		m_last_request_id = (int)map["last_select_id"];
	
		Transform btn = (Transform)map["button"];
		
		// Grays every widget in the window, not only the pressed row, so nothing else can be
		// pressed while waiting.
		RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
		
		foreach(RestoreGrayColor gray in grays)
		{
			
			gray.SetGray();
			
		}


		{		
			// The button's bounds are taken before it is hidden, and the placeholder is placed at
			// its local position inside its parent.
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(btn);
			
			m_ui_container[btn].active = false;
			
			GameObject adapterui = UiUtil.LoadWeadLoad(m_ui_container[btn].parent, btn.localPosition, b);
			
			
			
			// Dictionary.Add throws when the key already exists, so the entry for this category
			// has to be gone before the next line; this clean call comes right before it.
			NetParamCtlModel.CleanLoadAnim(m_load_list, m_cur_btn_type);
			
			// Keyed by category, so there is at most one placeholder per category.
			m_load_list.Add(m_cur_btn_type, adapterui);
			
		}
	}
	
	
	//各种历史记录触发事件
	private void preview_funds_tab_btn(Hashtable map) 	//联盟忠诚度
	{
		// Switches header, body and sub-tab to the funds view and hides the list until
		// view_funds_tab_btn brings data.
		m_alliance_store_head_tab.SetTab(m_ui_container["history_header_tab"].transform);
		
		m_alliance_store_content_tab.SetTab(m_ui_container["history_tab"].transform);
		
		m_History_type_btn_group.ClickOnObject( m_ui_container["funds_tab_btn"].transform );
		
		m_alliance_buy_history_tab.SetTab( m_ui_container["funds_loyalty_status"].transform );
		
		m_ui_container[ "purchase_title_info" ].active = false;
		
		m_ui_container[ "funds_title_info" ].active = true;
		
		// Hidden so that stale loyalty rows are not shown before member data arrives.
		m_ui_container["funds_loyalty_list_panel"].active = false;
		
	}
	
	
	/// <summary>
	/// Shows the loyalty list only when the map carries "member_list"; re_pos defaults to true when
	/// the key is missing.
	/// </summary>
	private void view_funds_tab_btn(Hashtable map) 	//联盟忠诚度
	{
		
		
		bool re_pos = true;
		
		// ContainsKey is checked before the casts because this handler can be called without these
		// keys.
		if(map.ContainsKey( "re_pos" ) )
		{
			re_pos = (bool)map["re_pos"];
		}
		
		if(map.ContainsKey("member_list") )
		{
			// The panel hidden by preview_funds_tab_btn is shown again now that data is present.
			m_ui_container["funds_loyalty_list_panel"].active = true;
			
			// Must be replaced before SetLayerMaxIdx, because SetAllianceHistoryLoyaltyValue
			// indexes this list.
			m_history_loyalty_item_list = (List<PlayerBrief>)map["member_list"];
			
			//实例化，传入想要的个数，
			
			m_history_funds_obj_list.SetLayerMaxIdx( m_history_loyalty_item_list.Count , re_pos);
			
		}
	}
	
	/// <summary>
	/// Switches the history section to purchases. Unlike funds, it has no separate preview step and
	/// does not hide the list before data arrives.
	/// </summary>
	private void view_purchase_tab_btn(Hashtable map) //历史购买
	{
		
		m_alliance_store_head_tab.SetTab(m_ui_container["history_header_tab"].transform);
		
		m_alliance_store_content_tab.SetTab(m_ui_container["history_tab"].transform);
		
		m_History_type_btn_group.ClickOnObject(m_ui_container["purchase_tab_btn"].transform );
		
		m_alliance_buy_history_tab.SetTab( m_ui_container["purchase_list_status"].transform  );
		
		
		
		m_ui_container[ "funds_title_info" ].active = false;
		
		m_ui_container[ "purchase_title_info" ].active = true;
		
		// Defaults to resetting the position when the caller sends no re_pos.
		bool re_pos = true;
		
		if(map.ContainsKey( "re_pos" ) )
		{
			re_pos = (bool)map["re_pos"];
		}
		
		// Without "purchase_history_list" the list keeps its previous rows and count.
		if(map.ContainsKey("purchase_history_list") )
		{
			
			// Replaced before the count is set, because SetAllianceHistoryItemValue indexes this
			// list.
			m_historyitem_list = (List<AllianceShopPurchaseHistory>)map["purchase_history_list"];
			
			//实例化，传入想要的个数，
			
			m_history_obj_list.SetLayerMaxIdx( m_historyitem_list.Count , re_pos);
			
		}
		
		
	}
	
	//赋于每物品的一系列值
	private void SetAllianceHistoryItemValue (Transform tran, int idx)
	{
		// idx must be below the count passed to SetLayerMaxIdx.
		AllianceShopPurchaseHistory catalogItem = m_historyitem_list[idx];
		
		// Unlike catalog rows, the name uses the item name and no index, so two rows for the same
		// item get the same name.
		tran.name = Util.AddParam(catalogItem.m_item_name) + "history_purchase_list_item";
		
		m_ui_container [tran]["name_desc"].text = catalogItem.m_user_name;
		m_ui_container [tran]["item_desc"].text = catalogItem.m_item_name;
		m_ui_container [tran]["time_desc"].text = Util.SecToYMDHMS(catalogItem.m_time);	 	
		
	}
	
	//赋于每物品的一系列值
	private void SetAllianceHistoryLoyaltyValue (Transform tran, int idx)
	{
		// Rows are named after the member's user name.
		PlayerBrief catalogItem = m_history_loyalty_item_list[idx];
		
		tran.name = Util.AddParam(catalogItem.m_user_name) + "history_loyalty_list_item";
		
		m_ui_container [tran]["name_desc"].text = catalogItem.m_user_name;
		// "funds_desc" shows the member's total loyalty, and the next label shows the loyalty they
		// have spent.
		m_ui_container [tran]["funds_desc"].text = Util.LongValueToCommaString(catalogItem.m_total_loyalty);	 	
		m_ui_container [tran]["lotalty_desc"].text = Util.LongValueToCommaString(catalogItem.m_cost_loyalty);	 	
	}
}
