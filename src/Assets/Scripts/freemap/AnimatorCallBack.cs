/*
 * Relays an animator's animation-end event up the transform hierarchy as
 * AnimationOverCallBackParent, so a parent PeoplePathBase can run its pending callback.
 */
using UnityEngine;

public class AnimatorCallBack : MonoBehaviour
{
    private Transform trans;
    //CallBack animator push to parent, let others know
    void AnimationOverCallBack(string name)
    {
        if(trans == null)
        {
            trans = this.transform;
        }
        trans.SendMessageUpwards("AnimationOverCallBackParent", name, SendMessageOptions.DontRequireReceiver);
    }
}
