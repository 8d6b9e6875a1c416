/*
 * Controller for the chest detail window. On open it loads the chest by id, stores an optional
 * callback message, and passes the chest and its rewards to the view through RenderView. The OK
 * handler closes the window and broadcasts the stored callback. A shop open-success reply either
 * reopens this window or closes the current plugin.
 */
using System.Collections;

public class ItemChestDetailCtl : WindowBaseCtl
{
    private Chest m_cur_chest;

    private string m_call_back = string.Empty;

    public static void Init()
    {
        // Routes the asynchronous reply of the shop's item-open success action to this
        // controller's callback handler.
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("Shop", "action_item_open_success_callback"), MsgHelper.Action("ItemChestDetail", "action_item_open_success_callback"), isMark: true);
    }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));
        if (!base.gameObject.activeSelf)
        {
            base.gameObject.SetActive(value: true);
        }
        MusicManager.Play(Enum_Music.Open_Chest.ToString());
        int chest_id = (int)map["chest_id"];
        m_cur_chest = ItemModel.GetChestById(chest_id);
        // If the call_back key is missing, an empty string is stored, so action_ok_btn broadcasts
        // nothing.
        m_call_back = ((map["call_back"] != null) ? ((string)map["call_back"]) : string.Empty);
        ClearParam(map);
        // For these two function types the shop window is closed first; the view shows such chests
        // on the castle page.
        if (m_cur_chest.m_function_type == 10053 || m_cur_chest.m_function_type == 10054)
        {
            MsgManager.Broadcast(MsgHelper.Action("Shop", "action_close"), new Hashtable());
        }
        // A reward list passed in the map replaces the chest's own list; otherwise the model
        // supplies the chest together with its rewards.
        if (map.ContainsKey("reward_list"))
        {
            Chest chest = m_cur_chest;
            chest.m_reward_list = (System.Collections.Generic.List<Reward>)map["reward_list"];
            AddParam(map, "chest", chest);
        }
        else
        {
            AddParam(map, "chest", ItemModel.GetUseChestReward(m_cur_chest.m_id));
        }

        RenderView(map);
    }

    public override IEnumerator action_close(Hashtable map)
    {
        ClearParam(map);
        RenderView(map);
        yield return null;
    }

    private IEnumerator action_ok_btn(Hashtable map)
    {
        MusicManager.Play(Enum_Music.tongyong.ToString());
        UnityEngine.Transform trans = (UnityEngine.Transform)map["button"];
        MsgManager.Broadcast(MsgHelper.Action("ItemChestDetail", "action_close"), new Hashtable());
        if (!string.IsNullOrEmpty(m_call_back))
        {
            MsgManager.Broadcast(m_call_back, null);
        }
        RenderView(map);
        yield break;
    }

    private IEnumerator action_item_open_success_callback(Hashtable map)
    {
        // Status 4 reopens the detail window with the same map, but only when ChestDetailOpen is
        // true. Any other status closes the current plugin.
        switch ((int)map["call_back_status"])
        {
            case 4:
                if ((bool)map["ChestDetailOpen"])
                {
                    MsgManager.Broadcast(MsgHelper.Action("ItemChestDetail", "action_open"), map);
                }
                break;
            default:
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), map);
                break;
        }
        yield break;
    }
}
