/*
 * Controller coroutines for the dragon trial tip window, each run after the matching base-class
 * step. Opening fetches the current DragonTrialBaseInfo from DragonTrialModel, stores it in the
 * parameters under "dragon_info" and renders. DragonTrailTipView.SetDragonTrailTipPage reads that
 * key and casts it, so the key and type must stay in step. The OK button closes the window by
 * broadcasting the same "DragonTrailTip" close action that the view sends when its countdown ends.
 */
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// 龙试炼提示窗口
/// </summary>
public class DragonTrailTipCtl : WindowBaseCtl
{
    public DragonTrailTipCtl()
    {
    }

    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }
    /// <summary>
    /// 打开龙试炼提示窗口
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        DragonTrialBaseInfo baseInfo = DragonTrialModel.GetDragonTrialBaseInfo();
        AddParam(hash_param, "dragon_info", baseInfo);
        RenderView(hash_param);
        yield break;
    }
    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_ok_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("DragonTrailTip", "action_close"));
        yield break;
    }
}
