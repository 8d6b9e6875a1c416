/*
 * Controller for a help window tied to a map tile. On open it collects the tile and its position
 * id, looks up equipment rewards for the tile's sub series, and passes all three to the view
 * through RenderView. The close and back buttons both broadcast this plugin's action_close. The
 * crystal material button opens the Get plugin with the EquipCrystalMaterial chest type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class NestHelpCtl : WindowBaseCtl
{
	public NestHelpCtl()
	{
	}
	
	private int m_position_id;
	private MapTileBase m_mtb;
	private IEnumerator action_init(Hashtable hash_param)
	{	
		yield return StartCoroutine(base.action_init(hash_param));
		yield break;
	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		
		// Both values are kept in fields, so an open without these keys reuses the previous tile
		// and position. The first open must supply map_tile_base, because its m_sub_series is read
		// below.
		if(hash_param.ContainsKey("map_tile_base")){
			m_mtb = (MapTileBase)hash_param["map_tile_base"];
		}

		if(hash_param.ContainsKey("position_id")){
			m_position_id = (int)hash_param["position_id"];
		}
		
		AddParam(hash_param, "position_id", m_position_id);
		AddParam(hash_param, "map_tile_base", m_mtb);
		List<Reward> equip_reward_list = EquipmentModel.GetEquipRewardBySubSeries(m_mtb.m_sub_series);
		AddParam(hash_param, "equip_reward_list", equip_reward_list);
		
		RenderView(hash_param);
		
		yield break;
	}
	
	public override IEnumerator action_close(Hashtable hash_param)
	{	
		yield return StartCoroutine(base.action_close(hash_param));
		
		RenderView(hash_param);
		yield break;
	}
	
	public IEnumerator action_close_btn(Hashtable hash_param)
	{
		RenderView(hash_param);

		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		yield break;
	}
	
	public IEnumerator action_back_btn(Hashtable hash_param)
	{
		RenderView(hash_param);
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		yield break;
	}
	
	public IEnumerator action_get_crystal_material_btn(Hashtable hash_param)
	{
		
		Hashtable param = new Hashtable();
		param.Add("chest_type", Get.GetType.EquipCrystalMaterial);
		param.Add ("is_get_own", true);
		MsgManager.Broadcast(MsgHelper.Action("Get", "action_open"), param);
		
		RenderView(hash_param);
		yield break;
	}
	
	
}
