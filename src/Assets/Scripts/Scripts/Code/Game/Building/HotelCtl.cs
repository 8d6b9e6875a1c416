/*
 * Drives the hotel building window. On open it fetches the current HotelBrief and passes it to the
 * view under "hotel_brief". On close it clears the parameter table and renders again. The back
 * button does not close the window directly but broadcasts action_close to the current plugin.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class HotelCtl : BuildingBaseCtl
{
	/// <summary>
	/// Starts as an empty brief, so the field is not null before the first open.
	/// </summary>
	private HotelBrief	m_hotel_brief = new HotelBrief();

	public HotelCtl()
		: base()
    {
    }

    public override IEnumerator action_init(Hashtable map)
    {
        yield return StartCoroutine(base.action_init(map));
    }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));

		m_hotel_brief					= HoteldModel.GetHotelBrief();
		AddParam(map, "hotel_brief", m_hotel_brief);

        // 界面渲染
        RenderView(map);
    }

    public override IEnumerator action_close(Hashtable map)
    {
        yield return StartCoroutine(base.action_close(map));

		ClearParam(map);
        // 界面渲染
        RenderView(map);
        yield return null;
    }

    IEnumerator action_back_btn(Hashtable map)
    {
		ClearParam(map);
		// Yields whatever Broadcast returns and sends a null table with the close message.
		yield return MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
    }
}
