using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ForgeForgingDetailsCtl : WindowBaseCtl
{
    private string m_callback = string.Empty;
    
    private  bool                       m_is_forge            = false;
    private  int                        m_forge_status        = 0;
    private GameEquipment               m_game_equip          = new GameEquipment();
    private List<Matter>                m_select_mats_list    = new List<Matter>();
    private int                         m_select_mats_idx     = 0;
    private List<float>                 m_forge_chance_list   = new List<float>();
    private int                         m_select_quality_idx  = 1;
    private ScrollsEquipBrief           m_scrolls_equip_brief;
    private EquipCost                   m_equip_cost;
    private List<EquipBuffBrief>        m_equip_buff_list     = new List<EquipBuffBrief>();
    private List<Matter>                m_own_mat_list        = new List<Matter>();
    private ActionDetail                m_action_detail;
    
    public ForgeForgingDetailsCtl()
    {

    }

    //初始化
    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    //打开
    public override IEnumerator action_open(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_open ---->>>");
#endif
        yield return StartCoroutine(base.action_open(hash_param));
        ScrollsEquipBrief scrolls_equip_brief =(ScrollsEquipBrief)hash_param["scrolls_equip_brief"];
        AddParam(hash_param,"scrolls_equip_brief",        scrolls_equip_brief);
        m_callback =!hash_param.ContainsKey("callback") ? string.Empty :(string)hash_param["callback"];
        m_is_forge = false;
#if UNITY_EDITOR
        UnityEngine.Debug.Log("m_callback =  " + m_callback);
#endif
        RenderView(hash_param);
        yield break;

    }

    //关闭
    public override IEnumerator action_close(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_close ---->>>");
#endif
        yield return StartCoroutine(base.action_close(hash_param));
        if(!string.IsNullOrEmpty(m_callback))
        {
            Hashtable param = new Hashtable();
            param.Add("is_forge", m_is_forge);
            MsgManager.Broadcast(m_callback,param);
        }

        m_callback = string.Empty;
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 命令_精准打击页面
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_forging_details_page(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_forging_details_page ---->>>");
#endif
        m_scrolls_equip_brief       = (ScrollsEquipBrief)hash_param["scrolls_equip_brief"];
        m_equip_cost                = m_scrolls_equip_brief.m_equip_cost;
        AddParam(hash_param, "equip_cost", m_equip_cost);
        m_game_equip                = m_scrolls_equip_brief.m_ge;
        m_select_mats_list          = m_scrolls_equip_brief.m_mat_list;
        m_select_mats_idx           = !hash_param.ContainsKey("select_mats_idx") ? m_select_mats_idx
                                                                   : (int)hash_param["select_mats_idx"];
        m_forge_chance_list         = m_scrolls_equip_brief.m_forge_chance_list;
        m_select_quality_idx        = !hash_param.ContainsKey("select_quality_idx") ? m_scrolls_equip_brief.m_max_chance_index
                                                                 : (int)hash_param["select_quality_idx"];
        m_own_mat_list              = MatterModel.GetMatterListByType(m_select_mats_list[m_select_mats_idx].m_matter_type,
                                                                      m_select_mats_list[m_select_mats_idx].m_type);
        AddParam(hash_param, "own_mat_list", m_own_mat_list);
        bool re_pos                 = !hash_param.ContainsKey("re_pos") ||(bool)hash_param["re_pos"];
        AddParam(hash_param, "re_pos",      re_pos);
        AddParam(hash_param, "game_equip",  m_game_equip);
        AddParam(hash_param, "select_mats_list", m_select_mats_list);
        AddParam(hash_param, "select_mats_idx",  m_select_mats_idx);
        AddParam(hash_param, "forge_chance_list", m_forge_chance_list);
        AddParam(hash_param, "select_quality_idx", m_select_quality_idx);
        m_equip_buff_list              = m_game_equip.m_buff_list[m_select_quality_idx -1];
        AddParam(hash_param, "equip_buff_list", m_equip_buff_list);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 命令_刷新锻造详情页面
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_refresh(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_refresh ---->>>");
#endif
        Hashtable param = new Hashtable();
        param.Add("scrolls_equip_brief", m_scrolls_equip_brief);
        param.Add("re_pos", true);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_forging_details_page"), param);
        yield break;
    }

    /// <summary>
    /// 命令_物品匹配饰板-返回按钮
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_forging_details_page_back_btn(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_forging_details_page_back_btn ---->>>");
#endif
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 命令_装备锻造-锻造饰板-锻造按钮
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_forge_equip_btn(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_forge_equip_btn ---->>>");
#endif
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 命令_物品匹配饰板-显示BUFF描述按钮
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_show_buff_desc_btn(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_show_buff_desc_btn ---->>>");
#endif
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 命令_物品匹配饰板:点击装备品质按钮时显示/隐藏buf描述
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_hide_buff_desc_btn(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_hide_buff_desc_btn ---->>>");
#endif
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 命令_点击锻造页角落物品按钮,替换掉hashtable param里所有参数
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action__d_forge_material_btn(Hashtable hash_param)
    {
        if(m_forge_status == 1)
        {
            UnityEngine.Debug.Log("now is forging");
            yield break;
        }
        Transform tran = (Transform)hash_param["button"];
        List<string> param_list = Util.GetParamList(tran.name);
        int forge_selected_mat_index = 0;
        if (!int.TryParse(param_list[0],out forge_selected_mat_index))
        {
            UnityEngine.Debug.LogError("param error");
            yield break;
        }

        m_select_mats_idx = forge_selected_mat_index;
        m_own_mat_list = MatterModel.GetMatterListByType(m_select_mats_list[m_select_mats_idx].m_matter_type,
                                                              m_select_mats_list[m_select_mats_idx].m_type);
        AddParam(hash_param, "select_mats_list", m_select_mats_list);
        AddParam(hash_param, "own_mat_list", m_own_mat_list);
        AddParam(hash_param, "select_mats_idx", m_select_mats_idx);
        AddParam(hash_param, "re_pos", true);
        RenderView(hash_param);
    }

    /// <summary>
    /// 命令_点击锻造页物品替换tab按钮,替换掉hashtable param里所有参数
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action__d_material_tab_btn(Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];
        List<string> param_list = Util.GetParamList(tran.name);
        int forge_selected_mat_index = 0;
        if (!int.TryParse(param_list[0], out forge_selected_mat_index))
        {
            UnityEngine.Debug.LogError("param error");
            yield break;
        }

        m_select_mats_idx = forge_selected_mat_index;
        m_own_mat_list = MatterModel.GetMatterListByType(m_select_mats_list[m_select_mats_idx].m_matter_type,
                                                              m_select_mats_list[m_select_mats_idx].m_type);
        AddParam(hash_param, "select_mats_list", m_select_mats_list);
        AddParam(hash_param, "own_mat_list", m_own_mat_list);
        AddParam(hash_param, "select_mats_idx", m_select_mats_idx);
        AddParam(hash_param, "re_pos", true);
        RenderView(hash_param);
    }

    /// <summary>
    /// 命令点击锻造页装备质量按钮,改变装备质量
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action__d_equip_quality_btn(Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];
        List<string> param_list = Util.GetParamList(tran.name);
        int selected_quality_type = 0;
        if (!int.TryParse(param_list[0], out selected_quality_type))
        {
            UnityEngine.Debug.LogError("param error");
            yield break;
        }
        m_select_quality_idx = selected_quality_type;
        m_equip_buff_list = m_game_equip.m_buff_list[m_select_quality_idx - 1];
        AddParam(hash_param, "forge_chance_list", m_forge_chance_list);
        AddParam(hash_param, "select_quality_idx", m_select_quality_idx);
        AddParam(hash_param, "equip_buff_list", m_equip_buff_list);
        AddParam(hash_param, "select_mats_list", m_select_mats_list);
        AddParam(hash_param, "select_mats_idx", m_select_mats_idx);
        RenderView(hash_param);
    }

    /// <summary>
    /// 命令-点击材料物品匹配页替代原材料item
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action__d_material_item(Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];
        List<string> param_list = Util.GetParamList(tran.name);
        int selected_matter_id = 0;
        if (!int.TryParse(param_list[0], out selected_matter_id))
        {
            UnityEngine.Debug.LogError("param error");
            yield break;
        }

        if(selected_matter_id == m_select_mats_list[m_select_mats_idx].m_id)
        {
            UnityEngine.Debug.Log("select same matter");
            yield break;
        }
        Matter cur_select_matter = MatterModel.GetMatterById(0, selected_matter_id);
        int select_num = 0;
        for(int i = 0;i < m_select_mats_list.Count;i++)
        {
            if(i != m_select_mats_idx)
            {
                if(m_select_mats_list[i].m_id == cur_select_matter.m_id)
                {
                    select_num ++;
                }
            }
        }
        if(cur_select_matter.m_num <= select_num)
        {
            UnityEngine.Debug.Log("the matter num not enough");
            yield break;
        }
        m_select_mats_list.RemoveAt(m_select_mats_idx);
        m_select_mats_list.Insert(m_select_mats_idx, cur_select_matter);
        m_equip_cost = EquipmentModel.GetEquipCost(m_select_mats_list,m_game_equip.m_id);
        m_forge_chance_list = EquipmentModel.GetEquipForgeChance(m_select_mats_list);
        m_scrolls_equip_brief.m_mat_list = m_select_mats_list;
        m_scrolls_equip_brief.m_equip_cost = m_equip_cost;
        m_scrolls_equip_brief.m_forge_chance_list = m_forge_chance_list;

        Hashtable param = new Hashtable();
        param.Add("scrolls_equip_brief", m_scrolls_equip_brief);
        param.Add("select_mats_idx", m_select_mats_idx);
        param.Add("select_quality_idx", m_select_quality_idx);
        param.Add("re_pos",false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_forging_details_page"),param);
    }

    /// <summary>
    /// 命令_物品匹配饰板-材料合成按钮
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_compose_material_btn(Hashtable hash_param)
    {
#if UNITY_EDITOR    
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_compose_material_btn ---->>>");
#endif
        Hashtable param = new Hashtable();
        param.Add("cur_selected_matter", m_select_mats_list[m_select_mats_idx]);
        param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_compose_material_btn_callback"));
        MsgManager.Broadcast(MsgHelper.Action("ForgeCompose", "action_open"), param);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 命令_物品匹配饰板-材料合成按钮_回调
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_compose_material_btn_callback(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_compose_material_btn_callback ---->>>");
#endif
        ScrollsEquipBrief scrolls_equip_brief = EquipmentModel.GetScrollsEquipBriefById(m_scrolls_equip_brief.m_sb.m_id,false);
        if(scrolls_equip_brief.m_can_forge)
        {
            Hashtable param = new Hashtable();
            param.Add("scrolls_equip_brief", scrolls_equip_brief);
            param.Add("select_mats_idx", m_select_mats_idx);
            param.Add("select_quality_idx", m_select_quality_idx);
            param.Add("re_pos", true);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_forging_details_page"),param);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"),new Hashtable());
        }
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 命令_物品匹配饰板-详情--帮助按钮
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_forging_details_help_btn(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_forging_details_help_btn ---->>>");
#endif
        Hashtable param = new Hashtable();
        param.Add("src_type",35);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), param);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 命令_物品匹配饰板-锻造按钮
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_forging_btn(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_forging_btn ---->>>");
#endif
        if(!IsCanForge(false))
        {
            yield break;
        }
        TipModel.AddDelayTipsContentType(58);
        MdNetParam mdnp = EquipmentModel.RequestComposeEquip(m_game_equip,
                                                             m_select_mats_list,
                                                             m_equip_cost,
                                                             false);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp, true);
        if(err_code != 0)
        {
            TipModel.AddDelayTipsContentType(58);
            UnityEngine.Debug.LogError("the equip forge failed");
            yield break;
        }

        Hashtable mask_param = new Hashtable();
        mask_param.Add("status",1);
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), mask_param);
        m_is_forge = true;
        AddParam(hash_param, "is_forging", m_is_forge);
        RenderView(hash_param);
        yield return new WaitForSeconds(2f);
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), new Hashtable());
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        MsgManager.Broadcast(MsgHelper.Action("Forge", "action_close"), new Hashtable());
        TipModel.DeleteDelayTipsContentType(58);
    }

    /// <summary>
    /// 命令_物品匹配饰板-立即锻造按钮
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_instant_forging_btn(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_instant_forging_btn ---->>>");
#endif
        if(!IsCanForge(true))
        {
            yield break;
        }

        if(m_equip_cost.m_cost_gem < DataUtil.GetConsumeRemind())
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_instant_forging_btn_callback"),new Hashtable());
            yield break;
        }

        string call_back = MsgHelper.Action(m_cur_plugin, "action_instant_forging_btn_callback");
        string content = DocmData.GetLabel(16030);
        MdUtil.ConsumeRemind(call_back,
                             content,
                             new Hashtable(),
                             string.Empty,
                             string.Empty,
                             string.Empty);
    }

    /// <summary>
    /// 命令_物品匹配饰板-立即锻造按钮_回调
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_instant_forging_btn_callback(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_instant_forging_btn_callback ---->>>");
#endif
        TipModel.AddDelayTipsContentType(34);
        MdNetParam mdnp = EquipmentModel.RequestComposeEquip(m_game_equip,
                                                             m_select_mats_list,
                                                             m_equip_cost,
                                                             true);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp, true);
        if(err_code != 0)
        {
            UnityEngine.Debug.LogError("the equip forge failed");
            TipModel.AddDelayTipsContentType(34);
            yield break;
        }

        Hashtable mask_param = new Hashtable();
        mask_param.Add("status", 1);
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), mask_param);
        m_is_forge = true;
        AddParam(hash_param, "is_forging", m_is_forge);
        RenderView(hash_param);
        yield return new WaitForSeconds(2f);
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), new Hashtable());
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        MsgManager.Broadcast(MsgHelper.Action("Forge", "action_close"), new Hashtable());
        TipModel.DeleteDelayTipsContentType(34);
    }

    /// <summary>
    /// 当前装备是否能被锻造
    /// </summary>
    /// <param name="is_instant"></param>
    /// <returns></returns>
    private bool IsCanForge(bool is_instant = false)
    {
        if(EquipmentModel.GetPlayerGridLimit() <= EquipmentModel.GetPlayerCostGrid())
        {
            Hashtable param = new Hashtable();
            MsgManager.Broadcast(MsgHelper.Action("ForgeUnlockEquipGride", "action_open"),param);
            return false;
        }
        
        long player_gold = ResourceModel.GetTotalResourceById(0);
        if(!is_instant  && (player_gold < m_equip_cost.m_cost_gold))
        {
            Hashtable prompt_info_param = new Hashtable();
            prompt_info_param.Add("button_num", 2);
            prompt_info_param.Add("title", DocmData.GetLabel(49249));
            prompt_info_param.Add("content", DocmData.GetLabel(49250));
            prompt_info_param.Add("left_btn_lb", DocmData.GetLabel(17));
            prompt_info_param.Add("right_btn_lb", DocmData.GetLabel(49251));
            prompt_info_param.Add("right_callback", MsgHelper.Action(m_cur_plugin, "action_ok_add_reource"));
            MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), prompt_info_param);
            return false;
        }
        return true;
    }

    /// <summary>
    /// 命令_ok添加资源
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_ok_add_reource(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_ok_add_reource ---->>>");
#endif
        Hashtable param = new Hashtable();
        param.Add("resource_id", 0);
        Dictionary<int, long> req_list = new Dictionary<int, long>();
        req_list.Add(0, m_equip_cost.m_cost_gold);
        param.Add("require_dic", req_list);
        param.Add("resource_callback", MsgHelper.Action(m_cur_plugin, "action_add_resource_callback"));
        MsgManager.Broadcast(MsgHelper.Action("Resource", "action_open"), param);
        yield break;
    }

    /// <summary>
    /// 添加资源回调
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_add_resource_callback(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_add_resource_callback ---->>>");
#endif
        m_equip_cost = EquipmentModel.GetEquipCost(m_select_mats_list, m_game_equip.m_id);
        AddParam(hash_param, "equip_cost", m_equip_cost);
        RenderView(hash_param);
        yield break;
    }

    #region 锻造中、锻造完成
    /// <summary>
    /// 锻造中取消按钮
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_cancel_btn(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_cancel_btn ---->>>");
#endif
        Hashtable err_param = new Hashtable();
        err_param.Add("status", 0);
        err_param.Add("content", DocmData.GetLabel(49147));
        err_param.Add("right_callback", MsgHelper.Action(m_cur_plugin, "action_ok_cancel"));
        err_param.Add("left_btn_lb", DocmData.GetLabel(31));
        err_param.Add("right_btn_lb", DocmData.GetLabel(30));
        err_param.Add("button_num", 2);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 确认取消
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_ok_cancel(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_ok_cancel ---->>>");
#endif
        ActionDetail ad = ActionModel.GetActionDetail(m_action_detail.m_action_id, 4);
        if(ad.m_action_id != ActionDetail.INVALID_ACTION_ID)
        {
            MdNetParam mdnp = ActionModel.RequestCancel(m_action_detail.m_action_id);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp)); 
            int err_code = NetProtocol.GetErrCode(mdnp, true);
            if(err_code != 0)
            {
                UnityEngine.Debug.LogError("the cancle equip forge failed, action_id=" + m_action_detail.m_action_id);
                yield break;
            }
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        }
        else
        {
            Hashtable err_param = new Hashtable();
            err_param.Add("status", 0);
            err_param.Add("content", DocmData.GetErrorDesc(10195));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
        }
        RenderView(hash_param);
    }
    /// <summary>
    /// 锻造中帮助按钮
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_forge_help_btn(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_forge_help_btn ---->>>");
#endif
        MdNetParam md_param = AllianceModel.RequestHelpSelf(m_action_detail.m_action_id); 
        yield return StartCoroutine(NetProtocol.SyncRequest(md_param));
        int err_code = NetProtocol.GetErrCode(md_param, true);
        if(err_code != 0)
        {
            yield break;
        }
        
        ActionDetail ad = ActionModel.GetActionDetail(m_action_detail.m_action_id, 4);
        if(ad.m_action_id != ActionDetail.INVALID_ACTION_ID)
        {
            Hashtable param = new Hashtable();
            param.Add("action_detail", ad);
            param.Add("status", 1);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_forging_details_page"),param);
        }
        RenderView(hash_param);
    }

    /// <summary>
    /// 免费加速按钮
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_forge_free_btn(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_forge_free_btn ---->>>");
#endif
        MdNetParam mdnp = ActionModel.RequestFreeSpeedUp(m_action_detail.m_action_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp, true);
        if(err_code != 0)
        {
            yield break;
        }
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        RenderView(hash_param);
    }

    /// <summary>
    /// 加速按钮
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_speed_up_btn(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("ForgeForgingDetailsCtl.action_speed_up_btn ---->>>");
#endif
        Hashtable hash = new Hashtable();
        hash.Add("action_id",m_action_detail.m_action_id);
        hash.Add("action_callback",MsgHelper.Action(m_cur_plugin,"action_speed_up_callback"));
        MsgManager.Broadcast(MsgHelper.Action("SpeedUp","action_open"),hash);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_speed_up_callback(Hashtable hash_param)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log("action_speed_up_callback ---->>>");
#endif
        ActionDetail ad = ActionModel.GetActionDetail(m_action_detail.m_action_id, 4);
        if(ad.m_action_id != ActionDetail.INVALID_ACTION_ID)
        {
            Hashtable param = new Hashtable();
            param.Add("action_detail",ad);
            param.Add("status",1);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_forging_details_page"),param);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_close"),new Hashtable());
        }
        yield break;
    }

    #endregion 锻造中，锻造完成
}
