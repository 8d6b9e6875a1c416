/*
 * Handles the alliance store buy popup. Open stores the selected AllianceStoreItem and the page
 * state for the view. The two buy buttons each send a request for that item with the quantity
 * typed on their page: the manage path uses RequestShopCatalogItemBuy and the member path uses
 * RequestShopCatalogItemExchange. After a request the popup closes and the store window is told to
 * refresh.
 */
using System.Collections;

public class AllianceStoreBuyCtl : WindowBaseCtl
{
	private AllianceStoreItem m_asi;

	public AllianceStoreBuyCtl()
	{

	}
	
	IEnumerator action_init( Hashtable hash_param )
	{
		yield return StartCoroutine( base.action_init( hash_param ) );
	}
	
	public override IEnumerator action_open( Hashtable hash_param )
	{
		yield return StartCoroutine( base.action_open( hash_param ) );
		
		// page_state and asi are required keys, and unboxing a missing page_state throws. In the
		// view, 0 selects the manage page and 1 the member page.
		int page_state = (int)hash_param["page_state"];
        m_asi = (AllianceStoreItem)hash_param["asi"];
		
		AddParam( hash_param, "asi", m_asi );
		AddParam( hash_param, "page_state", page_state );
		RenderView( hash_param );
	}
	
	public override IEnumerator action_close( Hashtable hash_param )
	{
		yield return StartCoroutine( base.action_close( hash_param ) );
		
		RenderView( hash_param );
	}

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, Const.ACTION_CLOSE), null);
        yield break;
    }

    public IEnumerator action_manage_buy_btn(Hashtable hash_param)
    {
        string num_str = (string)hash_param["manage_desc"];
        int num;
        // If the text does not parse, TryParse leaves num at 0, and the request then carries that
        // value.
        int.TryParse(num_str, out num);

        MdNetParam mdnp = AllianceModel.RequestShopCatalogItemBuy(m_asi.m_id,num);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int errcode = NetProtocol.GetErrCode(mdnp);
        bool has_net_error = (errcode != ErrCodeConst.NOERR);

        // After a failed buy, a login_get request is sent. If that also fails, the popup closes
        // without refreshing the store. Otherwise it falls through to the normal close and
        // refresh.
        if (has_net_error)
        {
            MdNetParam mdnp2 = new MdNetParam(Const.s_server_url, "login_get", 0, false, false, false, false, false);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp2));
            int errcode2 = NetProtocol.GetErrCode(mdnp2);
            if (errcode2 != ErrCodeConst.NOERR)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, Const.ACTION_CLOSE), null);
                yield break;
            }
        }

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, Const.ACTION_CLOSE), null);
        MsgManager.Broadcast(MsgHelper.Action("AllianceStore", Const.ACTION_REFRESH_WINDOW), null);
    }

    public IEnumerator action_member_buy_btn(Hashtable hash_param)
    {
        string num_str = (string)hash_param["member_desc"];

        int num;
        int.TryParse(num_str, out num);

        // The result code does not change the flow here. The popup closes and the store gets
        // ACTION_REFRESH_STORE_WINDOW either way.
        MdNetParam mdnp = AllianceModel.RequestShopCatalogItemExchange(m_asi.m_id, num);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int errcode = NetProtocol.GetErrCode(mdnp);
        bool has_net_error = (errcode != ErrCodeConst.NOERR);

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, Const.ACTION_CLOSE), null);
        MsgManager.Broadcast(MsgHelper.Action("AllianceStore", Const.ACTION_REFRESH_STORE_WINDOW), null);
    }

}
