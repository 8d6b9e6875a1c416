/*
 * Runs the 3D dragon scene. Opening loads the dragon model, fence, shadow and camera animation
 * under this view and keeps the dragon hidden; closing destroys and unloads them and puts the
 * scene camera back. Actions arrive as broadcast messages that the view_* coroutines handle: a tap
 * on the ground or on a body part becomes a run or touch message, and every finished action
 * broadcasts action_dragon_end, whose handler loops idle clips. m_dragon_status is the shared
 * state: each looping coroutine keeps running only while the status still holds its value. Setting
 * a new status is therefore what ends the previous action.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DragonSceneView : SceneBaseView {
    /// <summary>
    /// Camera behaviour on scene_camera; every action reports a numeric status to it through
    /// SetDragonStatus.
    /// </summary>
    private DragonSceneCamera m_dragon_camera = null;
    private Animation m_dragon_animation = null;
    private Animation m_camera_animation = null;
    private Transform m_dragon_tran = null;
    /// <summary>
    /// Starts as STANDING at open and is overwritten by each action handler before it starts. The
    /// running, touch and idle loops check it every frame, so changing it stops them at their next
    /// frame.
    /// </summary>
    private DragonActionStatus m_dragon_status;
    /// <summary>
    /// Local pose of the scene camera, copied at open before the camera is reparented under the
    /// animation rig, so that view_close can put it back.
    /// </summary>
    private Vector3 m_dragon_camera_pos = Vector3.zero;
    private Quaternion m_dragon_camera_rotate;

    /// <summary>
    /// Members are turned into animation clip names with ToString, so each name must match a clip
    /// on the dragon model.
    /// </summary>
    public enum DragonAction{
        action_left = 0,
        action_right,
        touch_l_hand,
        touch_r_hand,
        touch_chest,
        touch_wing,
        touch_head,
        stand_01,
        stand_02,
        walk,
        turn,
        l_rotate,
        r_rotate,
        fly_in_scene,
        none
    };

    public enum BodyTouch{
        touch_l_hand = 0,
        touch_r_hand,
        touch_l_foot,
        touch_r_foot,
        touch_l_wing,
        touch_r_wing,
        touch_head,
        touch_chest,
        none
    };

    public string m_plugin_path = "prefab/scene/DragonScene/";
    /// <summary>
    /// Container keys registered by Prepare in view_init, before view_open looks them up.
    /// </summary>
    private static string[] needAddWidgetObj = new string[] { "scene_camera", "scene_under", "effect_root" };
    /// <summary>
    /// Units per second moved along the dragon's forward axis while running.
    /// </summary>
    public static float m_run_speed = 10f;
    /// <summary>
    /// Degrees per second used to size the turn tween: a 45° turn takes 45 / 90 = 0.5 s.
    /// </summary>
    public static float m_turn_speed = 90f;
    /// <summary>
    /// Set by view_dragon_run and read every frame by PlayToTargetPosition, so a new tap redirects
    /// a run already under way.
    /// </summary>
    private Vector3 m_target_pos;

    public override void view_init(Hashtable hash_param) {
        m_ui_container.Prepare(needAddWidgetObj);
    }

    public override void view_uninit(Hashtable map) {
        Debuger.LogWarning(m_trans.name + ": view_uninit");
    }

    public override IEnumerator view_open(Hashtable hash_param) {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;

        // The dragon is instantiated as a child of this view and named, so view_close can find it
        // again as "DragonModel".
        GameObject dragon_model = ResourceManager.Load(m_plugin_path + "DragonModel") as GameObject;
        GameObject dragon_root = Util.AddChild(gameObject, dragon_model);
        ShaderUtil.FixDragonModel(dragon_root.transform);
        Util.SetLayer(dragon_root, 12);        
        dragon_root.name = "DragonModel";
        m_dragon_tran = dragon_root.transform;

        //主界面摄像机

        Transform camera_tran = m_ui_container["scene_camera"].transform;
        // Copied before the load callback below reparents the camera, while the pose is still
        // relative to this view.
        m_dragon_camera_pos = new Vector3(camera_tran.localPosition.x, camera_tran.localPosition.y, camera_tran.localPosition.z);
        m_dragon_camera_rotate = camera_tran.localRotation;
        m_dragon_camera = camera_tran.GetComponent<DragonSceneCamera>();
        m_dragon_camera.Init(transform, m_dragon_tran);        

        m_dragon_animation = Util.GetOneWidget<Animation>(m_dragon_tran);
        // Once is the default here; each action sets its own wrap mode again before it plays.
        m_dragon_animation.wrapMode = WrapMode.Once;

        //龙鱼的栅栏
        GameObject fence_model = ResourceManager.Load(m_plugin_path + "DragonFence") as GameObject;
        // The fence sits under the dragon_fence_root entry and is found by name at close.
        GameObject fence_go = Util.AddChild(m_ui_container["dragon_fence_root"].gameObject, fence_model);
        fence_go.name = "DragonFence";
        ShaderUtil.FixDragonFence(fence_go.transform);

        //影子
        GameObject shadow_prefab = ResourceManager.Load(m_plugin_path + "DragonShadow") as GameObject;
        GameObject shadow_go = Util.AddChild(gameObject, shadow_prefab);
        shadow_go.name = "DragonShadow";
        // Stays hidden until UpdateShadow shows it during the fly-in.
        m_ui_container[shadow_go].active = false;
        

        //动画
        ResourceManager.LoadAnimation(transform, "animation/dragon_camera_anim", delegate() {
            Util.SetLayer(m_ui_container["dragon_camera_anim"].gameObject, 12);
            m_camera_animation = m_ui_container["dragon_camera_anim"].transform.GetComponent<Animation>();
            camera_tran.parent = m_ui_container["dragon_camera_anim"]["Camera001"].transform;
           
        });

        // The dragon stays hidden until view_update_sceneinfo asks to show it, which also starts
        // the fly-in.
        m_ui_container[m_dragon_tran].active = false;
        m_dragon_status = DragonActionStatus.STANDING;

        Hashtable temp = new Hashtable();
        // The plugin name is the object name with SceneManager.SCENE_END removed. The same prefix
        // forms the message that reports the open has finished.
        temp.Add("plugin", m_trans.name.Replace(SceneManager.SCENE_END, string.Empty));
        MsgManager.Broadcast(m_trans.name.Replace(SceneManager.SCENE_END, string.Empty) + ":action_open:end", temp);
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param) {
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null) {
            max_box_collider.enabled = true;
        }
        // Runs first because it uses m_dragon_tran and m_dragon_camera, which must still exist.
        StopDragonEffect();

        Object.DestroyImmediate(m_ui_container["DragonModel"].gameObject);
        Object.DestroyImmediate(m_ui_container["DragonFence"].gameObject);
        Object.DestroyImmediate(m_ui_container["DragonShadow"].gameObject);
        ResourceManager.UnLoad(m_plugin_path + "DragonModel");
        ResourceManager.UnLoad(m_plugin_path + "DragonFence");
        ResourceManager.UnLoad(m_plugin_path + "DragonShadow");
        CancelInvoke();
        m_ui_container[m_trans].active = false;

        // The camera is moved back under this view before its current parent, dragon_camera_anim,
        // is destroyed. Otherwise the destroy would take the camera with it.
        m_ui_container["scene_camera"].transform.parent = transform;
        m_ui_container["scene_camera"].transform.localPosition = m_dragon_camera_pos;
        m_ui_container["scene_camera"].transform.localRotation = m_dragon_camera_rotate;

        Object.DestroyImmediate(m_ui_container["dragon_camera_anim"].gameObject);
        ResourceManager.UnLoad("animation/dragon_camera_anim");

        Transform effect_root_tran = m_ui_container["effect_root"].transform;
        // DestroyImmediate removes child 0 at once, so the count drops on each pass until the
        // click effects are gone.
        while (effect_root_tran.childCount > 0) {
            Object.DestroyImmediate(effect_root_tran.GetChild(0).gameObject);
        }
        // This effect exists only if a fly-in was played, so it is destroyed and unloaded only
        // when found.
        if (Util.GetTrans(transform, "dragon_fly_in_scene_effect") != null) {
            Object.DestroyImmediate(m_ui_container["dragon_fly_in_scene_effect"].gameObject);
            ResourceManager.UnLoad("animation/dragon_fly_in_scene_effect");
        }
        // A string-named stop only works because UpdateShadow is always started by name.
        StopCoroutine("UpdateShadow");

        Hashtable temp = new Hashtable();
        temp.Add("plugin", m_trans.name.Replace(SceneManager.SCENE_END, string.Empty));
        MsgManager.Broadcast(m_trans.name.Replace(SceneManager.SCENE_END, string.Empty) + ":action_close:end", temp);

        yield break;
    }

    public IEnumerator view_touch_scene(Hashtable hash_param) {
        // Taps are ignored while turning or INVALID.
        if (!CanBreakCurStatus()) {
            yield break;
        }

        Transform trans = (Transform)hash_param["trans"];
        Vector3 target_pos = (Vector3)hash_param["hit_pos"];
        Hashtable temp = new Hashtable();
        // The object named DragonPlane asks for a run to the hit point. The listed body colliders
        // ask for a touch using the collider's name, which later serves as the clip name and,
        // after "dragon_", as the sound name. Any other name does nothing.
        switch (trans.name) {
            case "DragonPlane":
                temp.Add("target_pos", target_pos);
                StartCoroutine(PlayClickPlaneEffect(target_pos));
                MsgManager.Broadcast(MsgHelper.Action("DragonScene", "action_dragon_run"), temp);
                break;
            case "touch_head":
            case "touch_tail":
            case "touch_foot_left":
            case "touch_foot_right":
            case "touch_chest":
            case "touch_left_wing":
            case "touch_right_wing":
                temp.Add("touch_action", trans.name);
                MsgManager.Broadcast(MsgHelper.Action("DragonScene", "action_dragon_touch"), temp);
                break;
        }
    }

    public IEnumerator view_dragon_fly_in(Hashtable hash_param) {
        if (!CanBreakCurStatus()) {
            yield break;
        }

        m_dragon_status = DragonActionStatus.FLYING;
        m_dragon_camera.SetDragonStatus(0);

        m_dragon_animation.wrapMode = WrapMode.Once;
        m_dragon_animation.Play(DragonAction.fly_in_scene.ToString());
        // Plays the camera clip together with the dragon's fly-in clip.
        m_camera_animation.Play();

        ResourceManager.LoadAnimation(transform, "animation/dragon_fly_in_scene_effect", delegate() {
            Util.SetLayer(m_ui_container["dragon_fly_in_scene_effect"].gameObject, 12);
        });

        //播放声音
        MusicManager.Play(Enum_Music.dragon_feijinchangjing.ToString(), false, 1f, false);
        // Stopping before starting keeps a single shadow loop even if the fly-in is played again.
        StopCoroutine("UpdateShadow");
        StartCoroutine("UpdateShadow");

        // Polls once per frame until the one-shot fly-in clip ends. It then tells the camera and
        // broadcasts the end message, which starts the idle loop.
        while (m_dragon_animation.isPlaying) {
            yield return new WaitForEndOfFrame();
        }
        m_dragon_camera.HasFlyInScene();       

        MsgManager.Broadcast(MsgHelper.Action("DragonScene", "action_dragon_end"), new Hashtable());
    }

    public IEnumerator view_dragon_run(Hashtable hash_param) {
        if (!CanBreakCurStatus()) {
            yield break;
        }
        m_target_pos = (Vector3)hash_param["target_pos"];

        // Clip, sound and camera setup happen only on entering RUNNING. Taps during a run only
        // change the target and heading, so the walk loop and its sound carry on.
        if (m_dragon_status != DragonActionStatus.RUNNING) {
            StopDragonEffect();

            m_dragon_status = DragonActionStatus.RUNNING;
            m_dragon_animation.wrapMode = WrapMode.Loop;
            m_dragon_animation.Play(DragonAction.walk.ToString());
            m_dragon_camera.SetDragonStatus(2);
            MusicManager.Play(Enum_Music.dragon_xingzou.ToString(), true, 1f, true);
        } 
        
        // Killing without completing means a previous turn tween's OnComplete never fires, so it
        // cannot restart movement toward an old target.
        m_dragon_tran.DOKill(false);
        Quaternion target_rotation = Quaternion.LookRotation(m_target_pos - m_dragon_tran.position);
        Transform real_trans = Util.GetTrans(m_dragon_tran, "Bip001");
        float angle = Quaternion.Angle(target_rotation, m_dragon_tran.rotation);

        // Turns over 1° stop the movement and cross-fade to the turn clip. The dragon then rotates
        // over angle / m_turn_speed seconds (90° takes 1 s) before walking resumes. Smaller turns
        // restart movement at once.
        if (angle > 1f) {
            StopCoroutine("PlayToTargetPosition");

            m_dragon_animation.CrossFade(DragonAction.turn.ToString(), 2f);
            m_dragon_tran.DOLookAt(m_target_pos, angle / m_turn_speed).OnComplete(delegate() {
                m_dragon_animation.CrossFade(DragonAction.walk.ToString(), 0f);
                StartCoroutine("PlayToTargetPosition");
            });
        } else {
            StopCoroutine("PlayToTargetPosition");
            StartCoroutine("PlayToTargetPosition");
        }       
    }

    /// <summary>
    /// Moves forward every frame and tracks the squared distance to the target, which avoids a
    /// square root and keeps the same order. When the distance stops shrinking (4, 1, 0.25 then
    /// 0.36) the dragon has passed its closest point: the loop stops and broadcasts the end. If the
    /// status changes first, the loop exits without broadcasting.
    /// </summary>
    IEnumerator PlayToTargetPosition() {
        float last_dis = float.MaxValue;
        while (m_dragon_status == DragonActionStatus.RUNNING) {
            m_dragon_tran.Translate(Vector3.forward * m_run_speed * Time.deltaTime);
            float dis = Vector3.SqrMagnitude(m_dragon_tran.position - m_target_pos);
            if (dis < last_dis) {
                last_dis = dis;
            } else {

                MsgManager.Broadcast(MsgHelper.Action("DragonScene", "action_dragon_end"), new Hashtable());
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public IEnumerator view_dragon_touch(Hashtable hash_param) {
        if (!CanBreakCurStatus()) {
            yield break;
        }

        StopDragonEffect();
        // The collider name passed from view_touch_scene serves both as the clip name and as the
        // sound-name suffix.
        string touch_action = (string)hash_param["touch_action"];
        m_dragon_status = DragonActionStatus.TOUCHING;
        m_dragon_camera.SetDragonStatus(4);
        m_dragon_animation.wrapMode = WrapMode.Once;
        m_dragon_animation.Play(touch_action);

        MusicManager.Play("dragon_" + touch_action, false, 1f, false);
     
        // Restarting by name keeps only one watcher for the current touch clip.
        StopCoroutine("PlayDragonTouch");
        StartCoroutine("PlayDragonTouch");
        yield break;
    }

    /// <summary>
    /// Broadcasts the end once the touch clip stops, unless another action changed the status
    /// first.
    /// </summary>
    IEnumerator PlayDragonTouch() {
        while (m_dragon_status == DragonActionStatus.TOUCHING) {
            if (!m_dragon_animation.isPlaying) {
                MsgManager.Broadcast(MsgHelper.Action("DragonScene", "action_dragon_end"), new Hashtable());
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public IEnumerator view_turn_left(Hashtable hash_param) {
        // Only a standing dragon can turn. TURNNING then blocks other actions through
        // CanBreakCurStatus until view_dragon_end resets the status.
        if (m_dragon_status == DragonActionStatus.STANDING) {
            m_dragon_status = DragonActionStatus.TURNNING;
            m_dragon_camera.SetDragonStatus(3);
            MusicManager.Play(Enum_Music.dragon_zuozhuanxiang.ToString(), true, 1f, true);

            m_dragon_animation.Play(DragonAction.action_left.ToString());
            m_dragon_animation.wrapMode = WrapMode.Once;
            while (m_dragon_animation.isPlaying) {
                yield return new WaitForEndOfFrame();
            }

            // The axis passes through the dragon's own x and z, so the dragon turns 30° in place
            // about the vertical without moving sideways.
            m_dragon_tran.RotateAround(new Vector3(m_dragon_tran.position.x, 0, m_dragon_tran.position.z), Vector3.up, 30f);

            MsgManager.Broadcast(MsgHelper.Action("DragonScene", "action_dragon_end"), new Hashtable());
        }
        yield break;
    }

    public IEnumerator view_turn_right(Hashtable hash_param) {
        if (m_dragon_status == DragonActionStatus.STANDING) {
            m_dragon_status = DragonActionStatus.TURNNING;
            m_dragon_camera.SetDragonStatus(3);
            MusicManager.Play(Enum_Music.dragon_youzhuanxiang.ToString(), true, 1f, true);

            m_dragon_animation.Play(DragonAction.action_right.ToString());
            m_dragon_animation.wrapMode = WrapMode.Once;
            while (m_dragon_animation.isPlaying) {
                yield return new WaitForEndOfFrame();
            }
            // Same in-place rotation as the left turn, in the opposite direction.
            m_dragon_tran.RotateAround(new Vector3(m_dragon_tran.position.x, 0, m_dragon_tran.position.z), Vector3.up, -30f);

            MsgManager.Broadcast(MsgHelper.Action("DragonScene", "action_dragon_end"), new Hashtable());
        }
        yield break;
    }

    public IEnumerator view_dragon_end(Hashtable hash_param) {
        StopDragonEffect();

        // The status is reset before the loop, which is the only way TURNNING, RUNNING or TOUCHING
        // goes back to STANDING.
        m_dragon_status = DragonActionStatus.STANDING;
        m_dragon_camera.SetDragonStatus(1);
        while (m_dragon_status == DragonActionStatus.STANDING) {
            // Picks stand_02 only when RandomRange returns 0, otherwise stand_01, and starts a new
            // pick each time a clip finishes.
            DragonAction new_action = NGUITools.RandomRange(0, 15) != 0 ? DragonAction.stand_01 : DragonAction.stand_02;
            MusicManager.Play("dragon_" + new_action.ToString(), false, 1f, false);

            m_dragon_animation.wrapMode = WrapMode.Once;
            m_dragon_animation.CrossFade(new_action.ToString());
            // Also checks the status, so a new action ends this wait and the outer loop at the
            // next frame.
            while (m_dragon_status == DragonActionStatus.STANDING && m_dragon_animation.isPlaying) {
                yield return new WaitForEndOfFrame();
            }            
        }
        yield break;
    }

    /// <summary>
    /// Kills running tweens and stops every dragon sound, so the next action starts from silence.
    /// </summary>
    void StopDragonEffect() {
        m_dragon_tran.DOKill(false);
        m_dragon_camera.SetDragonStatus(1);
        MusicManager.Stop(Enum_Music.dragon_feijinchangjing.ToString());
        MusicManager.Stop(Enum_Music.dragon_xingzou.ToString());
        MusicManager.Stop(Enum_Music.dragon_stand_01.ToString());
        MusicManager.Stop(Enum_Music.dragon_stand_02.ToString());
        MusicManager.Stop(Enum_Music.dragon_zhanli2.ToString());
        MusicManager.Stop(Enum_Music.dragon_touch_chest.ToString());
        MusicManager.Stop(Enum_Music.dragon_touch_head.ToString());
        MusicManager.Stop(Enum_Music.dragon_youzhuanxiang.ToString());
        MusicManager.Stop(Enum_Music.dragon_zuozhuanxiang.ToString());
        MusicManager.Stop(Enum_Music.dragon_touch_left_wing.ToString());
        MusicManager.Stop(Enum_Music.dragon_touch_right_wing.ToString());
        MusicManager.Stop(Enum_Music.dragon_touch_foot_left.ToString());
        MusicManager.Stop(Enum_Music.dragon_touch_foot_right.ToString());
    }

    bool CanBreakCurStatus() {
        // STANDING, RUNNING, TOUCHING and FLYING can all be interrupted by a new tap, run, touch
        // or fly-in.
        return m_dragon_status != DragonActionStatus.INVALID && m_dragon_status != DragonActionStatus.TURNNING;
    }

    IEnumerator PlayClickPlaneEffect(Vector3 pos) {
        GameObject effect_obj = (GameObject)ResourceManager.Load("animation/effect/Grass-effect01");
        GameObject effect_go = Util.AddChild(m_ui_container["effect_root"].gameObject, effect_obj);
        effect_go.transform.position = pos;
        // The click effect at the hit point lasts two seconds and is then destroyed.
        yield return new WaitForSeconds(2f);
        Object.DestroyImmediate(effect_go);
    }

    public IEnumerator view_update_sceneinfo(Hashtable hash_param) {
        bool need_show_dragon = (bool)hash_param["need_show_dragon"];

        bool cur_show = m_ui_container[m_dragon_tran].active;
        // Camera control follows the flag on every call. Showing or hiding the dragon happens only
        // when the flag differs from the current state.
        m_dragon_camera.SetCanOperate(need_show_dragon);
        if (need_show_dragon != cur_show) {
            if (need_show_dragon) {
                m_ui_container[m_dragon_tran].active = true;
                m_dragon_camera.ResetSceneData();
                // Showing the dragon always starts the fly-in, after the camera's scene data has
                // been reset.
                MsgManager.Broadcast(MsgHelper.Action("DragonScene", "action_dragon_fly_in"), new Hashtable());
            } else {
                m_ui_container[m_dragon_tran].active = false;
            }
        }
        yield break;
    }

    IEnumerator UpdateShadow() {
        Transform shadow_trans = m_ui_container["DragonShadow"].transform;
        m_ui_container[shadow_trans].active = true;
        // Phase one lasts for the length GetAnimtorLength reports, timed on real time. Scale is 70
        // - y / 5, so at height 100 the shadow is 50 and on the ground it is 70.
        float end_time = Time.realtimeSinceStartup + Util.GetAnimtorLength(shadow_trans);

        while (end_time > Time.realtimeSinceStartup) {
            shadow_trans.localScale = Vector3.one * (70f - m_dragon_tran.position.y / 5f);
            yield return new WaitForEndOfFrame();
        }
        shadow_trans.localScale = Vector3.one * 70f;
        // Phase two loops between 70 and 60 every 3 s. It keeps the shadow under the dragon and
        // copies the dragon's rotation every frame until it is stopped by name.
        shadow_trans.DOScale(Vector3.one * 60f, 3f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        while (true) {
            shadow_trans.position = new Vector3(m_dragon_tran.position.x, 0, m_dragon_tran.position.z);
            shadow_trans.localEulerAngles = m_dragon_tran.localEulerAngles;
            yield return new WaitForEndOfFrame();
        }
    }
}
