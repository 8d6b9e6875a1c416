/*
 * Controls the dragon scene. Each action_* coroutine adds any values it needs to the parameter
 * table and passes it to RenderView; open and close also start and stop the scene's looping music.
 * action_init first runs the base init, then listens for the end of Cloud_uiwindow's close and for
 * player updates, both routed to action_update_sceneinfo, so the dragon display is worked out
 * again after either event.
 */
using System.Collections;
using System.Collections.Generic;

public class DragonSceneCtl : SceneBaseCtl {
    public DragonSceneCtl() {}

    public override IEnumerator action_init(Hashtable hash_param) {
        // The base init is run to completion before the listeners are added.
        yield return StartCoroutine(base.action_init(hash_param));
        MsgManager.AddListener("Cloud_uiwindow:action_close:end", MsgHelper.Action("DragonScene", "action_update_sceneinfo"), false);
        MsgManager.AddListener("data:action_svr_player_update", MsgHelper.Action("DragonScene", "action_update_sceneinfo"), false);
    }

    public override IEnumerator action_uninit(Hashtable hash_param) {
        yield break;
    }
    
    public override IEnumerator action_open(Hashtable hash_param) {
        MusicManager.Play(Enum_Music.dragon_scene.ToString(), false, 1f, true);
        RenderView(hash_param);
        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param) {
        MusicManager.Stop(Enum_Music.dragon_scene.ToString());
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_touch_scene(Hashtable hash_param) {
        AddParam(hash_param, "trans", hash_param["trans"]);
        AddParam(hash_param, "hit_pos", hash_param["hit_pos"]);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_dragon_fly_in(Hashtable hash_param) {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_dragon_run(Hashtable hash_param) {
        AddParam(hash_param, "target_pos", hash_param["target_pos"]);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_dragon_touch(Hashtable hash_param) {
        AddParam(hash_param, "touch_action", hash_param["touch_action"]);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_turn_left(Hashtable hash_param) {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_turn_right(Hashtable hash_param) {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_dragon_end(Hashtable hash_param) {
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Skips the redraw while the scene's object is inactive. The dragon is shown only when it is
    /// unlocked and GetSelfDragonStatus returns 0; a locked dragon or any other status hides it.
    /// </summary>
    public IEnumerator action_update_sceneinfo(Hashtable hash_param) {
        //场景已关闭
        if (!gameObject.activeSelf) {
            yield break;
        }
        //神龙鱼的开启状态
        bool need_show_dragon = false;
        if (DragonModel.IsSelfDragonUnlock()) {
            int dragon_status = DragonModel.GetSelfDragonStatus();
            if (dragon_status == 0) {
                need_show_dragon = true;
            }
        }
        AddParam(hash_param, "need_show_dragon", need_show_dragon);
        RenderView(hash_param);
        yield break;
    }
}
