/*
 * Controls the warehouse building window. On open it makes sure a building position is in the
 * parameters, runs the base open and activates the object if it is inactive. It then fetches the
 * current WareHouseBrief from WareHouseModel and passes it to the view under "warehouse_brief"
 * before rendering.
 */
using System.Collections;
using UnityEngine;

public class WareHouseCtl : BuildingBaseCtl {
	private WareHouseBrief m_warehouse_brief = new WareHouseBrief();

	override public IEnumerator action_init(Hashtable map)
	{
		yield return StartCoroutine( base.action_init(map) );
	}

    override public IEnumerator action_open(Hashtable map) {

        // A building_pos supplied by the caller is kept. Otherwise the position of the warehouse
        // building type is looked up.
        if (!map.ContainsKey("building_pos")) {
            int building_pos = BuildingModel.GetPosByType((int)BUILDING_TYPE.WAREHOUSE);
            map.Add("building_pos", building_pos);
        }
		yield return StartCoroutine( base.action_open(map) );
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        m_warehouse_brief = WareHouseModel.GetWareHouseBrief();
        AddParam(map, "warehouse_brief", m_warehouse_brief);
        RenderView(map);
    }

    override public IEnumerator action_close(Hashtable map) {
        yield return StartCoroutine( base.action_close(map) );
        RenderView(map);
    }

    public IEnumerator action_back_btn(Hashtable map) {

        MsgManager.Broadcast(MsgHelper.Action("WareHouse", "action_close"), null);


        yield break;
    }
}
