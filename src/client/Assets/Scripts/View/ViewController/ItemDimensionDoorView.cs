/*
 * Renders the province list for ItemDimensionDoorCtl. Init loads a row prefab and sets up a
 * vertical list. Open titles the window from the item name and lays out one row per province, each
 * with a server-name label and a selected or unselected state. Both open and the selection event
 * go through InitProvinceList, which replaces the stored list only when the map carries
 * "province_list".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemDimensionDoorView : WindowBaseView
{
    private UIPlayTween play_tween;

    private string m_item_name = "itemdimensiondoor_list_item";
    private string m_svr_name = string.Empty;
    private GameObject m_item_gb = null;
    private int m_last_select_id = 0;
    private int m_item_hight = 60;

    private InstantianObjList m_item_list = new InstantianObjList();
    private List<province> m_province_list = new List<province>();

    public override void view_init(Hashtable map)
    {
        m_ui_container.Prepare(new string[] { 
            "itemdimensiondoor_list_panel",
            "itemdimensiondoor_list_root",
            "title_desc",
        });
        // The row prefab loads from m_item_path plus the item name, and rows are laid out 60 units
        // high.
        m_item_gb = (GameObject)ResourceManager.Load(m_item_path + m_item_name, null);
        m_item_list.Init(m_ui_container["itemdimensiondoor_list_panel"].transform,
            m_ui_container["itemdimensiondoor_list_root"].transform, m_item_gb, m_item_hight, 0f, 1,
            InstantianObjList.ScrollDirection.Vertical, false);

        play_tween = m_trans.GetComponent<UIPlayTween>();
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        if (play_tween != null)
        {
            play_tween.Play(true);
        }

        Item UseItem = ItemModel.GetItemById((int)MyItem.Item.ITEM_DIMENSIONDOOR);
        // The title is the second '-' segment of the item name: "A-B-C" gives "B". A name without
        // '-' is used whole.
        string[] name = UseItem.m_name.Split('-');
        if (name.Length >= 2)
        {
            m_ui_container["title_desc"].text = name[1];
        }
        else
        {
            m_ui_container["title_desc"].text = UseItem.m_name;
        }

        InitProvinceList(map);

        yield break;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        if (play_tween != null)
        {
            play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        yield return false;
    }

    IEnumerator view__d_province_item(Hashtable map)
    {
        // Payloads without a selection leave the list as it is.
        if (!map.ContainsKey("m_last_select_id"))
        {
            yield break;
        }

        InitProvinceList(map);

        yield return false;
    }

    private void InitProvinceList(Hashtable map)
    {
        // Sorting is requested only when a full list arrives; selection-only refreshes redraw the
        // stored list as is.
        bool sort = false;
        if (map.ContainsKey("province_list"))
        {
            m_province_list = (List<province>)map["province_list"];
            sort = true;
        }
        DocmBaseData.World world = new DocmBaseData.World();
        int self_svr_id = PlayerModel.GetSelfPlayerDetail().m_svr_id;
        // Falls back to the numeric server id when no world entry matches.
        if (DocmData.TryGetWorldById(self_svr_id, ref world))
        {
            m_svr_name = world.svr_name;
        }
        else
        {
            m_svr_name = self_svr_id.ToString();
        }
        // Both callers supply this key: the controller's open adds it, and view__d_province_item
        // checks for it first.
        m_last_select_id = (int)map["m_last_select_id"];

        List<Transform> clist = new List<Transform>();
        m_item_list.SetDynamic(SetProvinceValue);
        m_item_list.SetLayerMaxIdx(m_province_list.Count, sort, false);
    }
    private void SetProvinceValue(Transform cur_transform, int idx)
    {
        province dic = m_province_list[idx];
        // The row name encodes the province id, which the controller's click handler decodes.
        cur_transform.name = Util.AddParam(dic.id) + "province_item";
        // The label id is offset by the row index, so row 0 uses 33212 and row 1 uses 33213, each
        // formatted with the server name.
        m_ui_container[cur_transform]["name_desc"].text = DocmData.GetEscLabel((33212 + idx), m_svr_name);

        // Only the row whose id matches the selection shows the selected state; every other row
        // shows unselected.
        if (int.Parse(dic.id) == m_last_select_id)
        {
            m_ui_container[cur_transform]["select_status"].selfActive = true;
            m_ui_container[cur_transform]["unselect_status"].selfActive = false;
        }
        else
        {
            m_ui_container[cur_transform]["select_status"].selfActive = false;
            m_ui_container[cur_transform]["unselect_status"].selfActive = true;
        }
    }
}
