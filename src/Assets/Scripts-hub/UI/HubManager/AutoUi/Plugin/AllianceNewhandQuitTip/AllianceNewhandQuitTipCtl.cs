/*
 * Controls the alliance newcomer quit tip. Open and close run the base step first and then render
 * the view. Closing also clears PopTipsCtl.PopTipsShowing. The OK button opens the alliance
 * recommend window and then closes this plugin.
 */
using System.Collections;
using System.Collections.Generic;
#pragma warning disable 0219
#pragma warning disable 0414
public class AllianceNewhandQuitTipCtl:WindowBaseCtl
{
    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        RenderView(hash_param);
    }
    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
        PopTipsCtl.PopTipsShowing = false;
    }
    public IEnumerator action_ok_btn(Hashtable hash_param)
    {
        // Asks the recommend window to open before closing this tip.
        MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_open"), new Hashtable());
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }
    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }
}
