/*
 * Drives a task-encouragement popup. Opening passes the task detail on to the view, optionally
 * after a half-second pause. Closing re-renders and clears the shared pop-tips flag, and the OK
 * button only asks the current plugin to close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TaskEncourageCtl : WindowBaseCtl
{
    IEnumerator action_init( Hashtable hash_param )
    {
        yield return StartCoroutine(base.action_init(hash_param));
        
        yield break;
    }

    public override IEnumerator action_open( Hashtable hash_param )
    {
        yield return StartCoroutine(base.action_open(hash_param));  

        AddParam(hash_param, "task_detail", hash_param[ "task_detail" ]);

        // need_delay is optional; when it is present it must be a boxed bool, and true holds
        // rendering back by 0.5 s.
        if( hash_param.Contains( "need_delay" ) 
            && ( bool )hash_param[ "need_delay" ] )
        {
            yield return new WaitForSeconds(0.5f);
        }
        RenderView(hash_param);

        yield break;
    }

    public override IEnumerator action_close( Hashtable hash_param )
    {
        yield return StartCoroutine(base.action_close(hash_param));

        RenderView(hash_param);

        PopTipsCtl.PopTipsShowing = false;
        
        yield break;
    }

    public IEnumerator action_ok_btn( Hashtable hash_param )
    {
        //没有直接的Ok语句，全部动作交给VIEW
        MsgManager.Broadcast(MsgHelper.Action( m_cur_plugin, "action_close")
			,new Hashtable());
        RenderView(hash_param);
        yield break;
    }
}
