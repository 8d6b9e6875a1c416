/*
 * 市场：运输上限、税率、求援容量、运输队列、负重加成，都来自玩家的 buff
 * */
public class MarketplaceModel
{
	/// <summary>
	/// Builds a new MarketplaceBrief on every call from BuffModel.GetTotalBuff, always passing
	/// true; the transport limit, request capacity and queue count are copied unscaled.
	/// </summary>
	public static MarketplaceBrief GetMarketplaceBrief()
	{
		MarketplaceBrief brief = new MarketplaceBrief();
		brief.m_transport_limit = BuffModel.GetTotalBuff((int)BUFF_TYPE.TRANSPORT_LIMIT, true);
		// buff 为万分比，税率和负重用百分比
		brief.m_cur_tax_rate = BuffModel.GetTotalBuff((int)BUFF_TYPE.REDUCE_TRANSPORT_RATE, true) / 100f;
		brief.m_request_capacity = BuffModel.GetTotalBuff((int)BUFF_TYPE.MARKET_REQUEST_RESOURCE, true);
		brief.m_transport_queue_num = BuffModel.GetTotalBuff((int)BUFF_TYPE.TRANSPORT_QUEUE_NUM, true);
		// A TROOP_LOAD total of 1500 gives 15f; dividing by 100f keeps fractions, so 1250 gives
		// 12.5f.
		brief.m_troop_load_percent = BuffModel.GetTotalBuff((int)BUFF_TYPE.TROOP_LOAD, true) / 100f;
		return brief;
	}
}
