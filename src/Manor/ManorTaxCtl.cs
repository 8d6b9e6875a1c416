/*
 * Drives a tax-setting window. On open it shows the tile data passed in and the current tax from
 * ManorModel, and keeps that tax level in the level field. Selecting a box reads a new level from
 * the button's parent name. If the level equals the current one nothing happens; otherwise it
 * sends a set-tax request and, on success, requests manor info for a fixed tile id and re-renders
 * with fresh tax and tile data. Any failed request broadcasts action_close to the current plugin.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ManorTaxCtl : WindowBaseCtl
{
    private ManorTileNeedData m_map_tile_data;
    private int level = 0;

    public ManorTaxCtl()
    {
    }

    /// <summary>
    /// 打开界面时，执行相关处理
    /// </summary>
    /// <returns></returns>
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        // Without tile data the window broadcasts its own close, but the tax data is still fetched
        // and rendered below.
        if (hash_param.ContainsKey("map_tile_data"))
        {
            m_map_tile_data = (ManorTileNeedData)hash_param["map_tile_data"];
            AddParam(hash_param, "map_tile_data", m_map_tile_data);
        }
        else
        {
            
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        }
        TaxData tex_data = ManorModel.GetTaxData();
        // level caches the current tax so that action_select_box_btn can skip choosing the same
        // level again.
        level = tex_data.m_cur_tax;
        AddParam(hash_param, "tex_data", tex_data);
        RenderView(hash_param);
    }

    /// <summary>
    /// 关闭界面时，执行相关处理
    /// </summary>
    /// <returns></returns>
    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));

        RenderView(hash_param);
    }

    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_select_box_btn(Hashtable hash_param)
    {
        UnityEngine.Transform click_btn = (UnityEngine.Transform)hash_param["button"];
        // The level is the text before the first underscore of the clicked button's parent name;
        // for a parent named 3_box, cur_level is 3. int.Parse throws if that text is not a number.
        string btn_name = click_btn.parent.name;
        string[] temp = btn_name.Split('_');
        int cur_level = int.Parse(temp[0]);

        if (level == cur_level)
        {
            yield break;
        }
        // level is updated before the request, so it holds the chosen value even when the request
        // fails and the window closes.
        level = cur_level;

        MdNetParam md_param = ManorModel.RequestSetTax(level);
        yield return StartCoroutine(NetProtocol.SyncRequest(md_param));
        int err_code = NetProtocol.GetErrCode(md_param, true);
        if (err_code == 0)
        {
            // After a successful set, manor info is requested again so that GetTaxData and
            // GetManorTileNeedData below return the values after the change.
            MdNetParam mdnp = ManorModel.RequestManorInfo(2500600);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            err_code = NetProtocol.GetErrCode(mdnp, true);
            if (err_code == 0)
            {
                TaxData tex_data = ManorModel.GetTaxData();
                m_map_tile_data = ManorModel.GetManorTileNeedData(2500600);

                AddParam(hash_param, "map_tile_data", m_map_tile_data);
                AddParam(hash_param, "tex_data", tex_data);
                RenderView(hash_param);
                yield break;
            }
            else
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
                yield break;
            }
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            yield break;
        }
    }
}
