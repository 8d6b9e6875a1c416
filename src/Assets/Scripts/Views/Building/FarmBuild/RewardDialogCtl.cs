/*
 * Opens a reward dialog by passing the reward and the transform from the open table to the view.
 * Closing only re-renders with the table it is given.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RewardDialogCtl: WindowBaseCtl
{
    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));
        var reward = (Reward)map["reward"];
        var trans = (Transform)map["trans"];
        AddParam(map, "reward", reward);
        AddParam(map, "trans", trans);
        RenderView(map);
    }

    public override IEnumerator action_close(Hashtable map)
    {
        RenderView(map);
        yield break;
    }
}
