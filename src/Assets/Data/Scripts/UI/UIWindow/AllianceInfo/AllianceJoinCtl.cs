/*
 * Controls the alliance join notice: it tells the view whether this is a first join and closes on
 * the OK button. The view is rendered before the base open runs.
 */
using UnityEngine;
using System.Collections;

public class AllianceJoinCtl : WindowBaseCtl
{
    public override IEnumerator action_open(Hashtable map)
    {
        
        AddParam(map, "is_first", AllianceModel.IsFirstJoin());

        RenderView(map);
        yield return StartCoroutine(base.action_open(map));
    }

    public override IEnumerator action_close(Hashtable map)
    {
        RenderView(map);
        yield break;
    }


    public IEnumerator action_ok_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"),null);
        yield break;
    }


}
