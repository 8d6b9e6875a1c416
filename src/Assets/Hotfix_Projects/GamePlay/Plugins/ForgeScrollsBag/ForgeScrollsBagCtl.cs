/*
 * Runs the scrolls bag window. action_open stores an optional close callback.
 * action_srolls_bag_page builds the bag brief from EquipmentModel and renders it, with re_pos
 * defaulting to true. Clicking a scroll opens ForgeScrollsDetail with that scroll's brief and a
 * callback to action_refresh. action_refresh redraws the page with re_pos false. Closing clears
 * the scroll status in EquipmentModel and then broadcasts the callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForgeScrollsBagCtl : WindowBaseCtl
{	
    /// <summary>
    /// An empty string means no callback; action_close tests it with IsNullOrEmpty.
    /// </summary>
    private string m_callback = string.Empty;

    public ForgeScrollsBagCtl()
    {
    }
    
    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
	}

    public override IEnumerator  action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        
        m_callback = !hash_param.ContainsKey("callback") ? string.Empty : (string )hash_param["callback"];

        RenderView(hash_param);
    }

    public override IEnumerator  action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));

        // Runs before the callback broadcast, so the scroll status is already cleared when the
        // callback is handled.
        EquipmentModel.ClearScrollStatus();

        if (!string.IsNullOrEmpty(m_callback))
        {
            MsgManager.Broadcast(m_callback, new Hashtable());
        }

        m_callback = string.Empty;
        RenderView(hash_param);
    }

    public IEnumerator action_srolls_bag_page(Hashtable hash_param)
    {
        // The brief is rebuilt on every page action, so redraws reflect the current model.
        SrollsBagBrief sbb = EquipmentModel.GetSrollsBagBrief(false);

        AddParam(hash_param, "srolls_bag_brief", sbb);

        // re_pos is true unless the caller passes it; action_refresh passes false.
        bool re_pos = !hash_param.ContainsKey("re_pos") ? true : (bool)hash_param["re_pos"];

        AddParam(hash_param, "re_pos", re_pos);

        RenderView(hash_param);

        yield break;
    }

    public IEnumerator action_refresh(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        // Redrawing with re_pos false after the detail window returns hands the view a different
        // flag from a fresh open.
        param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_srolls_bag_page"), param);

        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_srolls_bag_page_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action__d_srolls_bag_item(Hashtable hash_param)
    {
        Transform tran = (Transform )hash_param["button"];
        // Here the scroll id is read from the clicked object's own name, not from an ancestor.
        List<string> param_list = Util.GetParamList(tran.name);

        int scrolls_id = 0;
        if(false == int.TryParse(param_list[0], out scrolls_id) )
        {
            Debug.LogError("param error");
            yield break;
        }

        ScrollsEquipBrief sb = EquipmentModel.GetScrollsEquipBriefById(scrolls_id);

        {
            Hashtable param = new Hashtable();
            param.Add("srolls_brief", sb);
            // The detail window calls back into action_refresh, so the bag redraws after changes
            // made there.
            param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh"));

            MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsDetail", "action_open"), param);       
        }

        RenderView(hash_param);
    }

    public IEnumerator action_srolls_bag_help_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        // Help ids travel as ints under "src_type".
        param.Add("src_type", (int)HELP_INFO_TYPE.HITYPE_FORGE_BAG);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), param);

        RenderView(hash_param);
        yield break;
    }
}
