/*
 * Base controller for windows, supplying default lifecycle actions and advertising handlers. Each
 * action records values with AddParam and calls RenderView, so the view method of the same name
 * runs. The advertising detail is stored by action_set_adv_info, and the click handlers act on
 * whatever detail was last stored.
 */
using System.Collections;
using UnityEngine;

///<summary>
/// 窗口插件的基类控制器
///</summary>
public class WindowBaseCtl : BaseController {

    public string m_cur_plugin;
    private AdvDetail m_adv_detail;

    /// <summary>
    /// 界面初始化
    /// </summary>
    public override IEnumerator action_init(Hashtable map)
    {
        // Replaces every "Ctl" in the type name, so AltarCtl gives Altar. AltarCtl then broadcasts
        // to its own actions under this name.
        m_cur_plugin = GetType().ToString().Replace("Ctl", string.Empty);
        
        RenderView(map);
        yield return false;
    }

    /// <summary>
    /// 窗口界面关闭
    /// </summary>
    public override IEnumerator action_uninit(Hashtable map)
    {
        Debuger.LogWarning(transform.name + " action_uninit.");
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// 界面打开回调
    /// </summary>
    public override IEnumerator action_open(Hashtable map)
    {
        LogManager.CBLog("window_open:" + m_cur_plugin);
        BuglyAgent.PrintLog(LogSeverity.LogWarning, "window_open:{0}", m_cur_plugin);

        // Copies "top" into the per-action table only when the caller supplied it, so views see it
        // directly.
        if (map.Contains("top"))
        {
            AddParam(map, "top", (bool)map["top"]);
        }

        //在打开的时候等待一帧，方便和逻辑层同步数据再刷新UI
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// 点击钻石不足按钮
    /// </summary>
    private IEnumerator action_gem_btn(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// 界面关闭
    /// </summary>
    public override IEnumerator action_close(Hashtable map)
    {
        yield return false;
    }

    /// <summary>
    /// 设置广告配置信息
    /// </summary>
    protected IEnumerator action_set_adv_info(Hashtable map)
    {
        m_adv_detail = (AdvDetail)map["adv_detail"];
        // The detail is kept even when the plugin name is still empty, but nothing is rendered
        // until action_init has set the name.
        if(string.IsNullOrEmpty(m_cur_plugin))
            yield break;

        AddParam(map, "cur_plugin", m_cur_plugin);
        AddParam(map, "adv_detail", m_adv_detail);
        RenderView(map);
    }

    /// <summary>
    /// 广告福利点击后，跳转相应窗口
    /// </summary>
    protected IEnumerator action_adv_click_btn(Hashtable map)
    {
        AdvUtil.OnClickHandle(m_trans, m_adv_detail);

        yield break;
    }

    /// <summary>
    /// 广告福利点击后，跳转相应窗口
    /// </summary>
    protected IEnumerator action__d_adv_item(Hashtable map)
    {
        AdvUtil.OnClickHandle(m_trans, m_adv_detail);


        yield break;
    }


    /// <summary>
    /// 更新广告UI显示
    /// </summary>
    protected IEnumerator action_refresh_adv_window(Hashtable map)
    {
        AddParam(map, "cur_plugin", m_cur_plugin);
        RenderView(map);
        yield break;
    }
}
