/*
 * Draws the big lucky bag grid of 25 slots and its reward effects. Each render builds every slot
 * from the data's collected map: opened slots show their reward, a looping effect and a count, and
 * closed slots show a placeholder icon. Once the open count reaches the allowed count, the
 * leftover rewards are placed, tinted black, in the lowest free slots. Right after the final pick,
 * a goblin prefab is also loaded and GoblinGetReward sends every non-gem reward flying to it.
 * Effects loaded here are tracked so closing the view can destroy them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class BigLuckyBagView : WindowBaseView
{
    private static string REWARD_ITEM_NAME = "reward_item";
    private UIPlayTween m_play_tween;
    private BigLuckyBagNeedData m_lucky_bag_data;
    /// <summary>
    /// Root objects of the looping slot effects; the load callbacks add them and ReturnAllAnim
    /// destroys them.
    /// </summary>
    private List<Transform> m_anim_trans_list = new List<Transform>();
    private string anim_trans_name;
    /// <summary>
    /// Set by the goblin prefab's load callback; GoblinGetReward uses and destroys it, and
    /// ReturnAllAnim destroys it on close.
    /// </summary>
    private GameObject m_gebulin_anim_obj;
    private ObjInstantian m_lucky_bag_item_list = new ObjInstantian();
    /// <summary>
    /// Reassigned on each render to the same dictionary as the data's m_collected_dic, so
    /// SetLuckyBagListItemValue always reads the current picks.
    /// </summary>
    private Dictionary<int, Reward> m_have_collect_dic = new Dictionary<int, Reward>();
    /// <summary>
    /// Number of slot objects instantiated and filled on each render.
    /// </summary>
    private int m_lucky_bag_num = 25;
    private CameraView m_lucky_bag_camera_view = new CameraView();
    private string m_ani_path = "prefab/ui/ui_window/gebulin-a1";
    public override void view_init(Hashtable map)
    {
        base.view_init(map);       
        m_play_tween = m_trans.GetComponent<UIPlayTween>();        
        m_ui_container.Prepare("lucky_bag_page", "lucky_bag_info", "lucky_bag_tab_root", "lucky_bag_list_panel");
        // Slot objects come from this pool. The camera view gives the grid vertical scrolling and
        // supplies the camera that turns slot positions into screen points.
        m_lucky_bag_item_list.Init(m_ui_container["lucky_bag_list_panel"]["lucky_bag_list_root"].transform, 132, 122, 5);
        m_lucky_bag_camera_view.Init(m_ui_container["lucky_bag_list_panel"].transform, CameraView.ScrollDirection.Vertical);
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        m_play_tween.Play(true);
        m_lucky_bag_data = (BigLuckyBagNeedData)map["lucky_bag_data"];        
        m_ui_container["goblin_black_bg"].active = false;
        // Cleared because the slot effects from a previous open were destroyed by ReturnAllAnim on
        // close.
        m_anim_trans_list.Clear();
        SetLuckyBagPageDetail(map);
        m_lucky_bag_camera_view.UpdateView();
        yield break;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        // Effects are destroyed before the close tween plays; without a tween the window is simply
        // deactivated.
        ReturnAllAnim();
        if (m_play_tween != null)
        {            
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        yield break;
    }
         
    public void view_close_btn(Hashtable map)
    {
        // Only while DragonTrial is open, every collected non-gem reward flies from its slot's
        // screen position in a single collect effect; gem rewards are skipped.
        if(WindowManager.GetAtive("DragonTrial"))                       
        {
            Hashtable hash_table = new Hashtable();
            List<Reward> reward_list = new List<Reward>();
            List<Vector3> pos_list = new List<Vector3>();
            foreach (KeyValuePair <int, Reward> kvp in m_lucky_bag_data.m_collected_dic)
            {
                if(kvp.Value.m_type == ObjType.COMMON_GEM)
                {
                    continue;
                }
                string item_name = Util.AddParam(kvp.Key) + REWARD_ITEM_NAME;
                Transform trans = m_ui_container[item_name]["collect_img"].transform;
                reward_list.Add(kvp.Value);
                Vector3 pos = m_lucky_bag_camera_view.GetCamera().WorldToScreenPoint(trans.position);

                pos_list.Add(pos);               
            }           
            CollectEffectParam param = EffectModel.GetSimpleCollectParam(pos_list, reward_list, null, Vector3.zero, true, true);
            hash_table.Add("collect_effect_parma", param);
            MsgManager.Broadcast(MsgHelper.Action("Effect", "action_lucky_bag_collect_effect"), hash_table);
        }
    }

    public void view_uncollect_img(Hashtable map)
    {
        m_lucky_bag_data = (BigLuckyBagNeedData)map["lucky_bag_data"];
        List<Transform> trans_list = new List<Transform>();
        // Every slot is filled again on each click, so the grid always shows the current map.
        trans_list = m_lucky_bag_item_list.Instantiate(m_lucky_bag_num);
        m_have_collect_dic = m_lucky_bag_data.m_collected_dic;
        for (int i = 0; i < m_lucky_bag_num; ++i)
        {
            SetLuckyBagListItemValue(trans_list[i], i);
        }
        // Reached right after the last pick. Rewards from index m_can_collect_times onward were
        // not won and are shown, tinted black, in the free slots.
        if (m_lucky_bag_data.m_cur_times >= m_lucky_bag_data.m_can_collect_times)
        {
            List<int> random_index = new List<int>();
            for (int i = m_lucky_bag_data.m_can_collect_times; i < m_lucky_bag_data.m_all_reward_list.Count; ++i)
            {
                // Each leftover reward takes the lowest slot index that is neither collected nor
                // already used. Example: with 3 allowed picks, 5 rewards and picks in slots 0, 4
                // and 7, reward 3 goes to slot 1 and reward 4 to slot 2. The slot search only
                // covers indexes below the reward count.
                for (int j = 0; j < m_lucky_bag_data.m_all_reward_list.Count; j++)
                {
                    if (m_have_collect_dic.ContainsKey(j))
                    {
                        continue;
                    }
                    if (!random_index.Contains(j))
                    {
                        random_index.Add(j);
                        SetItemValue(trans_list[j], i);
                        break;
                    }
                }             
            }
            // The goblin prefab is loaded under the goblin_anim_root of the slot named with index
            // 12, and its sorting order is set above the slot effects.
            anim_trans_name = Util.AddParam(12) + REWARD_ITEM_NAME;
            PrefabCtrl.LoadPrefab(m_ui_container[anim_trans_name]["goblin_anim_root"].transform, m_ani_path, (obj) =>
            {               
                m_gebulin_anim_obj = obj;
                SetAnimDepth(obj.transform);  
            });            
            StartCoroutine("GoblinGetReward");           
        }
    }

    /// <summary>
    /// Dims the grid and sends each non-gem reward, starting from the slot named with the reward's
    /// own index, to the goblin's screen position. After 1.5 seconds it moves the goblin's parent
    /// to local x -300 over 2 seconds. The parent is then put back at the origin before the goblin
    /// is destroyed, so the next load starts in place. Finally the buttons are updated, which makes
    /// close available.
    /// </summary>
    private IEnumerator GoblinGetReward()
    {
        m_ui_container["goblin_black_bg"].active = true;
        List<Reward> reward_list = new List<Reward>();
        List<Vector3> pos_list = new List<Vector3>();
        for (int i = 0; i < m_lucky_bag_data.m_all_reward_list.Count; i++)
        {
            if(m_lucky_bag_data.m_all_reward_list[i].m_type == ObjType.COMMON_GEM)
            {
                continue;
            }
            string item_name = Util.AddParam(i) + REWARD_ITEM_NAME;
            Transform trans = m_ui_container[item_name]["collect_img"].transform;
            reward_list.Add(m_lucky_bag_data.m_all_reward_list[i]);
            Vector3 start_pos = m_lucky_bag_camera_view.GetCamera().WorldToScreenPoint(trans.position);
            pos_list.Add(start_pos);
        }                
        Vector3 screen_pos = m_lucky_bag_camera_view.GetCamera().WorldToScreenPoint(m_gebulin_anim_obj.transform.position);
        Hashtable hash_table = new Hashtable();
        hash_table.Add("is_goblin", true);
        CollectEffectParam param = EffectModel.GetSimpleCollectParam(pos_list, reward_list, null, screen_pos, true, false);
        hash_table.Add("collect_effect_parma", param);
        MsgManager.Broadcast(MsgHelper.Action("Effect", "action_lucky_bag_collect_effect"), hash_table);
        yield return new WaitForSeconds(1.5f);
        m_gebulin_anim_obj.transform.parent.DOLocalMoveX(-300.0f, 2.0f, false);       
        yield return new WaitForSeconds(2.0f);        
        m_gebulin_anim_obj.transform.parent.localPosition = Vector3.zero;
        UnityEngine.Object.Destroy(m_gebulin_anim_obj);
        SetBtnStatus();
        m_ui_container["goblin_black_bg"].active = false;        
        yield break;
    }

    public void SetAnimDepth(Transform trans)
    {        
        // 4 is one above the sorting order given to the slot effects, so the goblin is ordered
        // above them.
        m_ui_container[trans].sortingOrder = 4;
    }
    
    /// <summary>
    /// Same slot layout as view_uncollect_img but without the goblin, so reopening after all picks
    /// are used shows the leftovers already revealed. SetBtnStatus runs first so the right button
    /// is visible.
    /// </summary>
    public void SetLuckyBagPageDetail(Hashtable map)
    {
        List<Transform> trans_list = new List<Transform>();
        trans_list = m_lucky_bag_item_list.Instantiate(m_lucky_bag_num);
        m_have_collect_dic = m_lucky_bag_data.m_collected_dic;
        for (int i = 0; i < m_lucky_bag_num; ++i)
        {
            SetLuckyBagListItemValue(trans_list[i], i);
        }
        SetBtnStatus();        
        if (m_lucky_bag_data.m_cur_times >= m_lucky_bag_data.m_can_collect_times)
        {
            List<int> random_index = new List<int>();
            for (int i = m_lucky_bag_data.m_can_collect_times; i < m_lucky_bag_data.m_all_reward_list.Count; ++i)
            {
                for (int j = 0; j < m_lucky_bag_data.m_all_reward_list.Count; j++)
                {
                    if (m_have_collect_dic.ContainsKey(j))
                    {
                        continue;
                    }
                    if (!random_index.Contains(j))
                    {
                        random_index.Add(j);
                        SetItemValue(trans_list[j], i);
                        break;
                    }
                }
            }
        }
    }

    public void SetLuckyBagListItemValue(Transform trans, int index)
    {
        // The slot index written into the object name is what action_uncollect_img parses to find
        // the clicked slot.
        m_ui_container[trans].transform.name = Util.AddParam(index) + REWARD_ITEM_NAME;
        if (m_have_collect_dic.ContainsKey(index))
        {            
            m_ui_container[trans]["collect_status"].SetTab();
            m_ui_container[trans]["select_status"].SetTab();
            RewardUtil.SetReward(m_ui_container[trans]["collect_img"].transform, m_have_collect_dic[index], true, false, true);
            // The reward object is the first child of collect_img. If it has children, only those
            // whose names contain icon are tinted white; otherwise the child itself is tinted
            // white. This is the opposite of the black tint SetItemValue uses for rewards that
            // were not won.
            Transform trans_child = m_ui_container[trans]["collect_img"].transform.GetChild(0);
            if(trans_child.childCount != 0)
            {
                for(int j = 0;j < trans_child.childCount; j++)
                {
                    if(trans_child.GetChild(j).name.Contains("icon"))
                    {
                        m_ui_container[trans_child.GetChild(j)].color = Color.white;
                    }
                }
            }
            else
            {
                m_ui_container[trans_child].color = Color.white;
            }            

            if (m_have_collect_dic[index].m_type != ObjType.COMMON_GEM)
            {                
                m_ui_container[trans]["reward_info"].text = "* " + m_have_collect_dic[index].m_num;
                // The childCount check loads the looping effect only once per slot, even though
                // every click re-renders all slots. The load callback sets the effect's sorting
                // order and records it for ReturnAllAnim.
                if (m_ui_container[trans]["anim_root"].transform.childCount == 0)
                {
                    m_ui_container[trans]["anim_root"].active = true;
                    ResourceManager.LoadAnimation(m_ui_container[trans]["anim_root"].transform, "animation/SmallLuckyBag_effect_01", () =>
                    {
                        m_ui_container[trans]["anim_root"].sortingOrder = 3;
                        m_anim_trans_list.Add(m_ui_container[trans]["anim_root"].transform.GetChild(0));
                    });
                }                                                             
            }
            else
            {
                // Gem rewards show no count text.
                m_ui_container[trans]["reward_info"].active = false;
            }
        }
        else
        {
            // Closed slots show the placeholder icon and no effect.
            m_ui_container[trans]["uncollect_status"].SetTab();
            m_ui_container[trans]["unselect_status"].SetTab();
            m_ui_container[trans]["uncollect_img"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, (int)MISSING_ICON.MISSING_119_ITEM);
            m_ui_container[trans]["anim_root"].active = false;            
        }
    }
    
    
    /// <summary>
    /// Shows a leftover reward that was not won: the collect tab with the unselect status, and the
    /// icon tinted black. addDragCamera lets a drag that starts on the reward still scroll the
    /// grid.
    /// </summary>
    public void SetItemValue(Transform trans, int index)
    {
        m_ui_container[trans]["collect_status"].SetTab();
        m_ui_container[trans]["unselect_status"].SetTab();
        RewardUtil.SetReward(m_ui_container[trans]["collect_img"].transform, m_lucky_bag_data.m_all_reward_list[index], true, false, true);       
        Transform trans_child = m_ui_container[trans]["collect_img"].transform.GetChild(0);
        if (trans_child.childCount != 0)
        {
            m_ui_container[trans_child].addDragCamera(m_lucky_bag_camera_view);
            for (int j = 0; j < trans_child.childCount; j++)
            {
                if (trans_child.GetChild(j).name.Contains("icon"))
                {
                    m_ui_container[trans_child.GetChild(j)].color = Color.black;

                }
            }
        }
        else
        {
            m_ui_container[trans_child].color = Color.black;
            m_ui_container[trans_child].addDragCamera(m_lucky_bag_camera_view);
        }
        if (m_lucky_bag_data.m_all_reward_list[index].m_type != ObjType.COMMON_GEM)
        {           
            m_ui_container[trans]["reward_info"].text = "* " + m_lucky_bag_data.m_all_reward_list[index].m_num;
        }
        else
        {
            m_ui_container[trans]["reward_info"].active = false;
        }
        m_ui_container[trans]["anim_root"].active = false;
    }


    public void SetBtnStatus()
    {
        // Close only appears once every allowed pick is used; until then the info button is shown
        // instead, so this window offers no close button part way through.
        if (m_lucky_bag_data.m_cur_times >= m_lucky_bag_data.m_can_collect_times)
        {
            m_ui_container["close_btn"].active = true;
            m_ui_container["info_btn"].active = false;
        }
        else
        {
            m_ui_container["close_btn"].active = false;
            m_ui_container["info_btn"].active = true;
        }
    }

    public void ReturnAllAnim()
    {
        // Destroys the effects from the end of the list, then clears the list. The goblin is
        // destroyed too, covering a close that happens before GoblinGetReward has finished.
        for (int i = m_anim_trans_list.Count; i > 0; --i)
        {                       
            UnityEngine.Object.Destroy(m_anim_trans_list[i-1].gameObject);
        }
        m_anim_trans_list.Clear();
        if(m_gebulin_anim_obj != null)
        {           
            UnityEngine.Object.Destroy(m_gebulin_anim_obj);
        }

    }
    

}
