/*
 * Renders the chest detail window as two tab pages. Normal chests fill a pooled list of
 * fixed-height rows with every reward at once. Castle chests, chosen by the item's function type,
 * use a dynamic scroll list that calls SetCastleChestReward for each visible row index and reads
 * m_reward_list. view_open plays the window tween forward and view_close plays it backward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemChestDetailView : WindowBaseView
{
    private string m_item_name = "ItemChestDetail_list_item";

    private int m_item_hight = 126;

    private UIPlayTween play_tween;

    private InstantianObjList m_item_list = new InstantianObjList();

    private DynamicScrollObjList m_castle_chest_list = new DynamicScrollObjList();

    private TabGroup m_page_tab_group = new TabGroup();

    private List<Reward> m_reward_list;

    public override void view_init(Hashtable map)
    {
        // Registers child names with the container before any of the lookups by name below.
        m_ui_container.Prepare(new string[7]
        {
            "ItemChestDetail_list_panel",
            "ItemChestDetail_list_root",
            "item_title",
            "ok_btn",
            "ItemChestDetail_lb",
            "has_lv_status_tab",
            "has_not_lv_status_tab"
        });
        GameObject gameObject = (GameObject)ResourceManager.Load(m_item_path + m_item_name);
        // Rows are 126 units tall, in one column, scrolling vertically.
        m_item_list.Init(m_ui_container["ItemChestDetail_list_panel"].transform, m_ui_container["ItemChestDetail_list_root"].transform, gameObject, m_item_hight, 0f, 1, InstantianObjList.ScrollDirection.Vertical);
        m_castle_chest_list.Init(m_ui_container["CastleChestDetail_page"]["chest_item_list_panel"].transform, m_ui_container["CastleChestDetail_page"]["chest_item_list_root"].transform, SetCastleChestReward, DynamicScrollObjList.ScrollDirection.Vertical);
        play_tween = ((m_trans).GetComponent<UIPlayTween>());
        m_page_tab_group.AddTab((m_ui_container["ItemChestDetail_page"]).transform);
        m_page_tab_group.AddTab((m_ui_container["CastleChestDetail_page"]).transform);
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, active: true);
        if (play_tween != null)
        {
            play_tween.Play(forward: true);
        }
        Chest chest_item = (Chest)map["chest"];
        Item itemById = ItemModel.GetItemById(chest_item.m_id);
        if (itemById.m_function_type != 10053 && itemById.m_function_type != 10054)
        {
            InitNormalChestPageStatus(chest_item);
        }
        else
        {
            InitCastlePageStatus(chest_item);
        }
        yield return null;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        if (play_tween != null)
        {
            play_tween.Play(forward: false);
        }
        yield return null;
    }

    public void view_ok_btn(Hashtable map)
    {
    }

    private void InitCastlePageStatus(Chest chest_item)
    {
        m_page_tab_group.SetTab("CastleChestDetail_page");
        InitCastlePageLabel();
        m_reward_list = chest_item.m_reward_list;
        // m_reward_list must be set before SetLayerMaxIdx, because the list's row callback reads
        // it by index.
        m_castle_chest_list.SetLayerMaxIdx(chest_item.m_reward_list.Count);
    }

    private void InitNormalChestPageStatus(Chest chest_item)
    {
        m_page_tab_group.SetTab("ItemChestDetail_page");
        // The extra label is shown only for chests of type 4.
        m_ui_container["ItemChestDetail_page"]["ItemChestDetail_lb"].active = (chest_item.m_type == 4);
        InitStaticLabel();
        InitRewardList(chest_item);
    }

    private void InitRewardList(Chest cur_chest)
    {
        List<Transform> list = new List<Transform>();
        // Fetches as many row transforms as there are rewards; row i is filled from reward i.
        m_item_list.GopInstantiate(cur_chest.m_reward_list.Count, ref list);
        for (int i = 0; i < list.Count; i = i + 1)
        {
            SetReward(list[i], cur_chest.m_reward_list[i]);
        }
    }

    /// <summary>
    /// Rows on this page always show the has_not_lv_status_tab and hide the has_lv_status_tab,
    /// whatever the reward is.
    /// </summary>
    private void SetReward(Transform trans, Reward cur_reward)
    {
        TransContainer transContainer = new TransContainer(trans);
        RewardUtil.SetReward((transContainer["item_icon"]).transform, cur_reward);
        (transContainer["item_icon"]).addDragCamera(m_item_list);
        (transContainer["item_neme"]).text = cur_reward.m_name;
        (transContainer["item_number"]).text = DocmData.GetEscLabel(48, cur_reward.m_num.ToString());
        (transContainer["has_lv_status_tab"]).selfActive = false;
        (transContainer["has_not_lv_status_tab"]).selfActive = true;
    }

    private void InitStaticLabel()
    {
        (m_ui_container["ItemChestDetail_page"]["item_title"]["Label"]).text = DocmData.GetLabel(26000);
        (m_ui_container["ItemChestDetail_page"]["ok_btn"]["Label"]).text = DocmData.GetLabel(26001);
        (m_ui_container["ItemChestDetail_page"]["ItemChestDetail_lb"]).text = DocmData.GetLabel(26024);
        Debug.Log(DocmData.GetLabel(26024));
    }

    private void SetCastleChestReward(Transform trans, int index)
    {
        // The count text is an asterisk followed by the number; for example, 5 becomes "*5".
        RewardUtil.SetReward((m_ui_container[trans]["item_icon"]).transform, m_reward_list[index]);
        (m_ui_container[trans]["item_name"]).text = m_reward_list[index].m_name;
        (m_ui_container[trans]["item_num"]).text = "*" + m_reward_list[index].m_num;
    }

    /// <summary>
    /// The castle page uses a different OK button label from the normal page.
    /// </summary>
    private void InitCastlePageLabel()
    {
        (m_ui_container["CastleChestDetail_page"]["item_title"]["Label"]).text = DocmData.GetLabel(26000);
        (m_ui_container["CastleChestDetail_page"]["ok_btn"]["Label"]).text = DocmData.GetLabel(21014);
    }
}
