/*
 * Base controller for scene UI: init strips "Ctl" from the type name (AltarCtl gives Altar) for
 * m_cur_plugin, then renders view_init.
 */
using System.Collections;

///<summary>
/// 主场景界面的基类控制器
///</summary>
public abstract class SceneBaseCtl : BaseController {

    public string m_cur_plugin;

    public override IEnumerator action_init(Hashtable map)
    {
        m_cur_plugin = GetType().ToString().Replace("Ctl", string.Empty);

        RenderView(map);
        yield return false;
    }
}
