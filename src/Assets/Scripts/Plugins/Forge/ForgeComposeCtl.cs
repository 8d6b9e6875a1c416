/*
 * Drives the Forge compose window, where four or more units of one owned matter are combined into
 * the matter that its m_upgrade_id points to. Every handler is a coroutine reached by a broadcast
 * action name. Each one rebuilds state from MatterModel, copies it into the shared Hashtable with
 * AddParam, and hands that table to RenderView. The selection, its upgrade target, the current
 * matter type and the owned list live in fields shared by all handlers, and an m_id of -1 means
 * nothing is selected. Composing takes two steps: a button or a prompt sets m_is_compose_all, then
 * action_ok_compose sends the request and refreshes the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ForgeComposeCtl : WindowBaseCtl
{
    /// <summary>
    /// Matter type whose list is shown. A value of 1 lists soul matter by position, 2 lists parts
    /// matter by buff, and any other value goes straight to MatterModel.GetMatterList; the tab
    /// buttons set 3 and 0.
    /// </summary>
    private int m_cur_matter_type = 0;

    /// <summary>
    /// Filter passed to the soul list query; it is reset to 0 when the page opens and not changed
    /// elsewhere in this class.
    /// </summary>
    private int m_soul_pos_type = 0;
    /// <summary>
    /// Filter passed to the parts list query; like the soul filter, it is reset to 0 when the page
    /// opens.
    /// </summary>
    private int m_parts_buff_type = 0;

    /// <summary>
    /// Action name broadcast once when the window closes, taken from the open parameters; an empty
    /// value means no callback.
    /// </summary>
    private string m_callback = string.Empty;
    /// <summary>
    /// Selected source matter. An m_id of -1 marks no selection, and the compose buttons refuse to
    /// act in that case.
    /// </summary>
    private Matter m_cur_selected_matter = new Matter();
    /// <summary>
    /// Matter that the selection composes into, looked up with the same type and the selection's
    /// m_upgrade_id as the id.
    /// </summary>
    private Matter m_cur_target_matter = new Matter();
    /// <summary>
    /// Owned matters listed for the current type; every handler that changes the type or the
    /// selection reloads it.
    /// </summary>
    private List<Matter> m_own_mat_list = new List<Matter>();

    //flag
    private bool m_is_compose_all = false;

    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        // A missing key yields an empty string, so action_close then broadcasts no extra callback.
        m_callback = !hash_param.ContainsKey("callback") ? string.Empty : (string)hash_param["callback"];
        if (hash_param.ContainsKey("cur_selected_matter"))
        {
            Matter matter = (Matter)hash_param["cur_selected_matter"];
            // The target has the same type as the selection and its id equals the selection's
            // m_upgrade_id; both are written back so the view can show the source and the result
            // together.
            Matter matter_next = MatterModel.GetMatterById(matter.m_matter_type, matter.m_upgrade_id);

            AddParam(hash_param, "cur_selected_matter", matter);
            AddParam(hash_param, "cur_target_matter", matter_next);
        }

        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        // When the Forge window is open, its main page is told to redraw so that counts changed by
        // composing show there too.
        if (WindowManager.GetAtive("Forge"))
        {
            MsgManager.Broadcast(MsgHelper.Action("Forge", "action_forge_main_page"), new Hashtable());
        }

        if (!string.IsNullOrEmpty(m_callback))
        {
            MsgManager.Broadcast(m_callback, new Hashtable());
        }
        // Cleared after use so that a later close without a callback does not replay it.
        m_callback = string.Empty;
        RenderView(hash_param);
    }

    private IEnumerator action_forge_compose_page(Hashtable hash_param)
    {
        // Start from a blank state so values from an earlier visit do not carry over; ids of -1
        // mean nothing is selected.
        m_cur_selected_matter = new Matter();
        m_cur_selected_matter.m_id = -1;
        m_cur_target_matter = new Matter();
        m_cur_target_matter.m_id = -1;
        m_cur_matter_type = 0;
        m_soul_pos_type = 0;
        m_parts_buff_type = 0;

        if (hash_param.ContainsKey("cur_selected_matter"))
        {
            m_cur_selected_matter = (Matter)hash_param["cur_selected_matter"];
            m_cur_target_matter = MatterModel.GetMatterById(m_cur_selected_matter.m_matter_type, m_cur_selected_matter.m_upgrade_id);
            m_cur_matter_type = m_cur_selected_matter.m_matter_type;
        }

        // parts and soul
        if (m_cur_matter_type == 1)
        {
            // The soul and parts queries use filters that were just reset to 0. For example, a
            // passed-in matter of type 2 lists every parts matter under buff 0.
            m_own_mat_list = MatterModel.GetSoulMatterListByPos(m_soul_pos_type);
        }
        else if (m_cur_matter_type == 2)
        {
            m_own_mat_list = MatterModel.GetPartsMatterListByBuff(m_parts_buff_type);
        }
        else
        {
            m_own_mat_list = MatterModel.GetMatterList(m_cur_matter_type);
        }

        if (hash_param.ContainsKey("cur_selected_matter"))
        {
            // Finds where the passed-in selection sits in the list. preview_idx is only written on
            // a match, so when nothing matches, the key keeps whatever value the caller's table
            // already held, if any.
            int preview_idx = 0;
            for (int i = 0; i < m_own_mat_list.Count; i++)
            {
                if (m_cur_selected_matter.m_matter_type == m_own_mat_list[i].m_matter_type &&
                    m_cur_selected_matter.m_id == m_own_mat_list[i].m_id)
                {
                    preview_idx = i;
                    AddParam(hash_param, "preview_idx", preview_idx);
                    break;
                }
            }
        }

        // Publishes the whole state under fixed keys, which RenderView receives in the same table.
        AddParam(hash_param, "cur_selected_matter", m_cur_selected_matter);
        AddParam(hash_param, "cur_target_matter", m_cur_target_matter);
        AddParam(hash_param, "cur_matter_type", m_cur_matter_type);
        AddParam(hash_param, "soul_pos_type", m_soul_pos_type);
        AddParam(hash_param, "own_mat_list", m_own_mat_list);
        AddParam(hash_param, "parts_buff_type", m_parts_buff_type);

        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }

    /// <summary>
    /// Reloads the list and the selection from MatterModel so that counts reflect the latest data.
    /// It runs after composing, after an invalid item click, and as the callback of every Get
    /// window opened here.
    /// </summary>
    public IEnumerator action_refresh(Hashtable hash_param)
    {
        // parts and soul
        if (m_cur_matter_type == 1)
        {
            m_own_mat_list = MatterModel.GetSoulMatterListByPos(m_soul_pos_type);
        }
        else if (m_cur_matter_type == 2)
        {
            m_own_mat_list = MatterModel.GetPartsMatterListByBuff(m_parts_buff_type);
        }
        else
        {
            m_own_mat_list = MatterModel.GetMatterList(m_cur_matter_type);
        }

        if (m_cur_selected_matter.m_id != -1)
        {
            // Re-reads the selection by id to pick up its new m_num, then derives the target again
            // from the re-read matter.
            m_cur_selected_matter = MatterModel.GetMatterById(m_cur_selected_matter.m_matter_type, m_cur_selected_matter.m_id);
            m_cur_target_matter = MatterModel.GetMatterById(m_cur_selected_matter.m_matter_type, m_cur_selected_matter.m_upgrade_id);
        }

        // A selection that is missing or has no units left is dropped. For example, a matter whose
        // count fell to 0 after composing resets to -1, and the compose buttons then refuse until
        // another matter is clicked.
        if (m_cur_selected_matter.m_id == -1 ||
            m_cur_selected_matter.m_id != -1 && m_cur_selected_matter.m_num <= 0)
        {
            m_cur_selected_matter = new Matter();
            m_cur_selected_matter.m_id = -1;
        }

        // The index search here matches the upgrade target rather than the source, so after
        // composing, preview_idx points at the matter that was produced.
        int preview_idx = 0;
        for (int i = 0; i < m_own_mat_list.Count; i++)
        {
            if (m_cur_target_matter.m_matter_type == m_own_mat_list[i].m_matter_type &&
                m_cur_target_matter.m_id == m_own_mat_list[i].m_id)
            {
                preview_idx = i;
                AddParam(hash_param, "preview_idx", preview_idx);
                break;
            }
        }

        // re_pos defaults to true when the key is absent, and an explicit value passes through
        // unchanged. The refreshes sent from this class all pass false.
        bool re_pos = !hash_param.ContainsKey ("re_pos") || (bool)hash_param ["re_pos"];
        AddParam (hash_param, "re_pos", re_pos);

        AddParam(hash_param, "cur_selected_matter", m_cur_selected_matter);
        AddParam(hash_param, "cur_target_matter", m_cur_target_matter);
        AddParam(hash_param, "cur_matter_type", m_cur_matter_type);
        AddParam(hash_param, "soul_pos_type", m_soul_pos_type);
        AddParam(hash_param, "own_mat_list", m_own_mat_list);
        AddParam(hash_param, "parts_buff_type", m_parts_buff_type);

        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_help_info_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        // Opens HelpInfo with a fixed src_type, then redraws this window with the parameters it
        // received.
        param.Add("src_type", 15);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), param);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_crystal_mat_tab_btn(Hashtable hash_param)
    {
        m_cur_matter_type = 3;
        // When the selection's id is not 0 and its type differs from the new tab, both the
        // selection id and the target id are set to -1, so the compose buttons see no selection.
        if (m_cur_selected_matter.m_id != 0 &&
            m_cur_selected_matter.m_matter_type != m_cur_matter_type)
        {
            m_cur_selected_matter.m_id = m_cur_target_matter.m_id = -1;
        }

        // Only the type key and the list key are added here before rendering.
        m_own_mat_list = MatterModel.GetMatterList(m_cur_matter_type);

        AddParam(hash_param, "cur_matter_type", m_cur_matter_type);
        AddParam(hash_param, "own_mat_list", m_own_mat_list);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_material_mat_tab_btn(Hashtable hash_param)
    {
        m_cur_matter_type = 0;
        if (m_cur_selected_matter.m_id != 0 &&
            m_cur_selected_matter.m_matter_type != m_cur_matter_type)
        {
            m_cur_selected_matter.m_id = m_cur_target_matter.m_id = -1;
        }

        m_own_mat_list = MatterModel.GetMatterList(m_cur_matter_type);
        AddParam(hash_param, "cur_matter_type", m_cur_matter_type);
        AddParam(hash_param, "own_mat_list", m_own_mat_list);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action__d__d_parts_mat_item(Hashtable hash_param)
    {
        // The clicked button's name carries the matter's parameters, split by Util.GetParamList:
        // element 0 is the matter type and element 1 is the id.
        Transform tran = (Transform)hash_param["button"];
        List<string> param_list = Util.GetParamList(tran.name);
        int mat_type = 0;
        // A part that is not numeric logs an error and stops before any state changes.
        if (!int.TryParse(param_list[0], out mat_type))
        {
            Debug.LogError("param error");
            yield break;
        }

        int mat_id = 0;
        if (!int.TryParse(param_list[1], out mat_id))
        {
            Debug.LogError("param error");
            yield break;
        }

        // Clicking the matter that is already selected does nothing.
        if (m_cur_selected_matter.m_id != -1 &&
            m_cur_selected_matter.m_matter_type == mat_type &&
            m_cur_selected_matter.m_id == mat_id)
        {
            Debug.Log("selected same matter");
            yield break;
        }

        Matter matter = MatterModel.GetMatterById(mat_type, mat_id);
        // A matter that no longer exists or has no units is not selected; instead, a refresh
        // without repositioning is broadcast.
        if (matter.m_id == -1 || matter.m_id != -1 && matter.m_num <= 0)
        {
            Hashtable param = new Hashtable();
            param.Add("re_pos", false);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh"), param);
            yield break;
        }

        m_cur_selected_matter = matter;
        m_cur_target_matter = MatterModel.GetMatterById(mat_type, matter.m_upgrade_id);
        AddParam(hash_param, "cur_selected_matter", m_cur_selected_matter);
        AddParam(hash_param, "cur_target_matter", m_cur_target_matter);

        // Reloads the parts list with the current buff filter; re_pos false tells the view not to
        // reposition the list.
        m_own_mat_list = MatterModel.GetPartsMatterListByBuff(m_parts_buff_type);
        AddParam(hash_param, "own_mat_list", m_own_mat_list);
        bool re_pos = false;
        AddParam (hash_param, "re_pos", re_pos);
        RenderView(hash_param);
    }

    public IEnumerator action__d__d_crystal_mat_item(Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];
        List<string> param_list = Util.GetParamList(tran.name);
        int mat_type = 0;
        if (!int.TryParse(param_list[0], out mat_type))
        {
            Debug.LogError("param error");
            yield break;
        }

        int mat_id = 0;
        if (!int.TryParse(param_list[1], out mat_id))
        {
            Debug.LogError("param error");
            yield break;
        }

        if (m_cur_selected_matter.m_id != -1 &&
            m_cur_selected_matter.m_matter_type == mat_type &&
            m_cur_selected_matter.m_id == mat_id)
        {
            Debug.Log("selected same matter");
            yield break;
        }

        Matter matter = MatterModel.GetMatterById(mat_type, mat_id);
        if (matter.m_id == -1 || matter.m_id != -1 && matter.m_num <= 0)
        {
            Hashtable param = new Hashtable();
            param.Add("re_pos", false);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh"), param);
            yield break;
        }

        m_cur_selected_matter = matter;
        m_cur_target_matter = MatterModel.GetMatterById(mat_type, matter.m_upgrade_id);
        AddParam(hash_param, "cur_selected_matter", m_cur_selected_matter);
        AddParam(hash_param, "cur_target_matter", m_cur_target_matter);

        // Reloads by the current matter type rather than a fixed type, so the list matches the
        // active tab.
        m_own_mat_list = MatterModel.GetMatterList(m_cur_matter_type);
        AddParam(hash_param, "own_mat_list", m_own_mat_list);
        bool re_pos = false;
        AddParam (hash_param, "re_pos", re_pos);
        RenderView(hash_param);
    }

    /// <summary>
    /// Composes once after checking for a selection with at least 4 units; for example, an m_num of
    /// 3 logs "not enough compose" and stops. The flag must be set before the broadcast because
    /// action_ok_compose reads it.
    /// </summary>
    public IEnumerator action_compose_btn(Hashtable hash_param)
    {
        if (m_cur_selected_matter.m_id == -1)
        {
            Debug.LogError("must select compose matter");
            yield break;
        }

        if (m_cur_selected_matter.m_num < 4)
        {
            Debug.LogError("not enough compose");
            yield break;
        }

        m_is_compose_all = false;

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_ok_compose"), new Hashtable());
    }

    /// <summary>
    /// Runs the same checks as the single compose, but sets the flag so the request asks to compose
    /// all units.
    /// </summary>
    public IEnumerator action_compose_all_btn(Hashtable hash_param)
    {
        if (m_cur_selected_matter.m_id == -1)
        {
            Debug.LogError("must select compose matter");
            yield break;
        }

        if (m_cur_selected_matter.m_num < 4)
        {
            Debug.LogError("not enough compose");
            yield break;
        }

        m_is_compose_all = true;
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_ok_compose"), new Hashtable());
    }

    /// <summary>
    /// Asks for confirmation in a PromptInfo window whose right button broadcasts
    /// action_ok_compose. The flag is set now because the confirmation arrives later, and the
    /// request reads the flag only at that point.
    /// </summary>
    public IEnumerator action_compose_one(Hashtable hash_param)
    {
        m_is_compose_all = false;
        Hashtable err_param = new Hashtable();
        err_param.Add("status", 0);
        err_param.Add("title", DocmData.GetLabel(49192));
        err_param.Add("content", DocmData.GetLabel(49244));
        err_param.Add("button_num", 2);
        err_param.Add("left_btn_lb", DocmData.GetLabel(17));
        err_param.Add("right_btn_lb", DocmData.GetLabel(49192));
        err_param.Add("right_callback", MsgHelper.Action(m_cur_plugin, "action_ok_compose"));
        MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), err_param);
        yield break;
    }

    /// <summary>
    /// Same confirmation prompt as action_compose_one, but it marks the request as compose-all.
    /// </summary>
    public IEnumerator action_compose_all(Hashtable hash_param)
    {
        m_is_compose_all = true;
        Hashtable err_param = new Hashtable();
        err_param.Add("status", 0);
        err_param.Add("title", DocmData.GetLabel(49192));
        err_param.Add("content", DocmData.GetLabel(49244));
        err_param.Add("button_num", 2);
        err_param.Add("left_btn_lb", DocmData.GetLabel(17));
        err_param.Add("right_btn_lb", DocmData.GetLabel(49192));
        err_param.Add("right_callback", MsgHelper.Action(m_cur_plugin, "action_ok_compose"));
        MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), err_param);
        yield break;
    }

    public IEnumerator action_ok_compose(Hashtable hash_param)
    {
        // Sends the compose request for the selected matter's type and id, with the flag chosen
        // earlier, and waits for the reply before going on.
        MdNetParam mdnp = EquipmentModel.RequestComposeMatter(m_cur_selected_matter.m_matter_type,
            m_cur_selected_matter.m_id, m_is_compose_all);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp, true);
        // Any nonzero error code closes the window and skips the animation.
        if (err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
            yield break;
        }

        // Opens a Mask with status 1, then redraws, plays the sound, waits 1.2 s, refreshes
        // without repositioning, waits another 1.2 s, and closes the Mask, about 2.4 s in all.
        Hashtable mask_param = new Hashtable();
        mask_param.Add("status", 1);
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), mask_param);

        RenderView(hash_param);

        MusicManager.Play(Enum_Music.ronghe.ToString(), true, 1f, false);
        yield return new WaitForSeconds(1.2f);

        Hashtable param = new Hashtable();
        param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh"), param);
        yield return new WaitForSeconds(1.2f);

        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), new Hashtable());
    }

    /// <summary>
    /// Opens the Get window with a list of chest types and a title. Its callback is action_refresh,
    /// so the owned list and counts update when that window reports back.
    /// </summary>
    public IEnumerator action_get_soul_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("chest_type_status", 1);
        List<int> chest_type_list = new List<int>();
        chest_type_list.Add(7);
        chest_type_list.Add(5);
        param.Add("chest_type_list", chest_type_list);
        param.Add("window_title", DocmData.GetLabel(61003));
        param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh"));
        MsgManager.Broadcast(MsgHelper.Action("Get", "action_open"), param);
        yield break;
    }

    /// <summary>
    /// Same as the soul button, except for the second chest type in the list.
    /// </summary>
    public IEnumerator action_get_parts_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("chest_type_status", 1);
        List<int> chest_type_list = new List<int>();
        chest_type_list.Add(7);
        chest_type_list.Add(6);
        param.Add("chest_type_list", chest_type_list);
        param.Add("window_title", DocmData.GetLabel(61003));
        param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh"));
        MsgManager.Broadcast(MsgHelper.Action("Get", "action_open"), param);
        yield break;
    }

    /// <summary>
    /// Sends a single chest_type key with no list, status or title; it still refreshes on return.
    /// </summary>
    public IEnumerator action_get_crystal_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("chest_type", 3);
        param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh"));
        MsgManager.Broadcast(MsgHelper.Action("Get", "action_open"), param);
        yield break;
    }

    /// <summary>
    /// Same form as the soul and parts buttons, with its own second chest type.
    /// </summary>
    public IEnumerator action_get_material_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("chest_type_status", 1);
        List<int> chest_type_list = new List<int>();
        chest_type_list.Add(7);
        chest_type_list.Add(2);
        param.Add("chest_type_list", chest_type_list);
        param.Add("window_title", DocmData.GetLabel(61003));
        param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh"));
        MsgManager.Broadcast(MsgHelper.Action("Get", "action_open"), param);
        yield break;
    }

    /// <summary>
    /// Sends exactly the same parameters as action_get_crystal_btn.
    /// </summary>
    public IEnumerator action_get_special_crystal_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("chest_type", 3);
        param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh"));
        MsgManager.Broadcast(MsgHelper.Action("Get", "action_open"), param);
        yield break;
    }
}
