/*
 * Runs the market building's controller: opening gathers the marketplace brief and level help info
 * into the parameter map and renders the view, closing clears the map and renders again, and the
 * transport button routes to an alliance window. action_open always chains to base.action_open
 * before it reads m_building_detail, and every handler communicates only through the shared
 * Hashtable and MsgManager broadcasts.
 */
using System.Collections;

public class MarketCtl : BuildingBaseCtl
{

	/// <summary>
	/// Latest brief fetched in action_open; it is overwritten on every open and is also sent to the
	/// view as "market_brief".
	/// </summary>
	private MarketplaceBrief m_market_brief = default(MarketplaceBrief);

	public override System.Collections.IEnumerator action_init(System.Collections.Hashtable map)
	{
		yield return StartCoroutine(base.action_init(map));
	}

	public override System.Collections.IEnumerator action_open(System.Collections.Hashtable map)
	{
		// Callers may pass an explicit position; otherwise the position of the market-type
		// building is looked up, so base.action_open always receives a "building_pos" key.
		if (!map.ContainsKey("building_pos"))
		{
			int building_pos = BuildingModel.GetPosByType(BuildingType.MarketType);
			map.Add("building_pos", building_pos);
		}
		yield return StartCoroutine(base.action_open(map));
		m_market_brief = MarketplaceModel.GetMarketplaceBrief();
		AddParam(map, "market_brief", m_market_brief);
		// Reads m_building_detail only after the base open has finished, so the id and level match
		// the building that was just opened.
		LevelHelpInfo help_info = HelpModel.GetHelpInfo(1000, m_building_detail.m_id, m_building_detail.m_level);
		AddParam(map, "help_info", help_info);
		RenderView(map);
	}

	public override System.Collections.IEnumerator action_close(System.Collections.Hashtable map)
	{
		yield return StartCoroutine(base.action_close(map));
		// Parameters are cleared before rendering, so the close render carries no leftover brief
		// or help info from the last open.
		ClearParam(map);
		RenderView(map);
		yield return null;
	}

	private System.Collections.IEnumerator action_back_btn(System.Collections.Hashtable map)
	{
		ClearParam(map);
		yield return MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
	}

	IEnumerator action_transport_btn(Hashtable map)
	{
		PlayerDetail detail = PlayerModel.GetSelfPlayerDetail();
		// Any alliance id above 0 counts as membership and opens AllianceMember with "aid" and a
		// "newhand_alliance" flag that is true only when the status equals 1; an id of 0 or below
		// opens the plain Alliance window with an empty map.
		if (detail.m_alliance_id > 0)
		{
			Hashtable hash_table = new Hashtable();
			hash_table.Add("aid", detail.m_alliance_id);
			hash_table.Add("newhand_alliance", (detail.m_newhand_alliance_status == 1));
			MsgManager.Broadcast(MsgHelper.Action("AllianceMember", "action_open"), hash_table);
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), new Hashtable());
		}
		yield break;
	}//action_transport_btn
}
