/*
 * Builds and runs one placed object on a free-form map. Init stores its SpaceInfo, and
 * SetScenePlace rebuilds the child visuals under named roots: building prefab, base, level badge,
 * animations, bubble and construction frame. Each spawned object is recorded in
 * m_building_inst_obj. SetDepth turns the object's vertical position into sorting orders so that
 * objects lower on screen draw over higher ones. Selecting the object or opening its expand menu
 * moves the root between sorting layers and starts or stops a color tween. Those two paths
 * reparent two static shared transforms, the expand menu and the footprint grid, to whichever
 * object needs them. Decorations may load asynchronously, with a placeholder shown while a
 * repeating invoke polls for the asset bundle. Init must run first, because it creates
 * m_ui_container, which every other method uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FreeObjHandle : MonoBehaviour
{
    /// <summary>
    /// Passed as the size argument when the shared footprint grid is first built in SetUnderShow.
    /// </summary>
    const int UNDER_MAX_SIZE = 7;
    /// <summary>
    /// Collider scale per footprint unit: a size-2 object gets a click collider of 17 * 2 = 34 on
    /// each axis.
    /// </summary>
    const int c_collider_base_size = 17 ;    
    /// <summary>
    /// Shared by every instance, so only one expand menu exists; SetExpandMenu reparents it under
    /// the color_root of the object that opens it.
    /// </summary>
    static private Transform s_expand_tran;
    /// <summary>
    /// Shared footprint grid, created lazily once and moved under the block_root of whichever
    /// object is selected or being placed.
    /// </summary>
    static private Transform s_under_block_root;
    /// <summary>
    /// Resource folders; loaders append a prefab name such as "under-&lt;type&gt;-&lt;size&gt;" to
    /// these.
    /// </summary>
    static private string m_plugin_path = "prefab/scene/FreeMap/";
    static private string m_building_path = "prefab/scene/FreeMap/Prefab/";
    static private string m_texture_path = "prefab/scene/FreeMap/Texture/";
    static private string m_building_animation_path = "prefab/scene/FreeMap/BuildingAnimation/";
    static private string m_building_bubble_path = "prefab/scene/FreeMap/BuildingBubble/";
    static private string m_animation_path = "animation/";

    /// <summary>
    /// Set by Init and read by every builder below; m_type, m_size and m_status decide what gets
    /// spawned.
    /// </summary>
    public SpaceInfo m_obj_info;
    /// <summary>
    /// Guard counter so that only one DragonTrialAnim loop runs; it is reset to 0 when the loop
    /// exits or the component is disabled.
    /// </summary>
    public int m_dragon_trial_test;
    /// <summary>
    /// Struct record of the spawned children. Assignments through this field write into this
    /// instance's own copy, and SetScenePlace replaces it with a fresh record on each rebuild.
    /// </summary>
    public BuildingInstantObj m_building_inst_obj = new BuildingInstantObj(true);
    /// <summary>
    /// Cached finish animation. After Destroy, Unity's == null reports true, so SetBuildDoneAni
    /// loads a new one.
    /// </summary>
    private GameObject m_building_done_anim = null;

    /// <summary>
    /// Local y of the prefab's "building" child; GetDepth and UnderDepth add it so depth follows
    /// the building's anchor as well as the root position.
    /// </summary>
    private float m_building_y = 0.0f;
    /// <summary>
    /// Left by SetDepth equal to the animation count; the level-up, bubble and finish depth setters
    /// offset by it, so SetDepth must run before them to give current values.
    /// </summary>
    private int m_ani_count;
    /// <summary>
    /// Position before the expand-menu jump, restored when the menu closes.
    /// </summary>
    private Vector3 m_last_pos = new Vector3();
    /// <summary>
    /// Target color and half-period for TweenColor, chosen by SetExpandMenu or SetSelected before
    /// TweenColor reads them.
    /// </summary>
    private Color m_tween_color;
    private float m_tween_rate;
    /// <summary>
    /// Created once in Init; every lookup by name or object below goes through it.
    /// </summary>
    private TransContainer m_ui_container;
    private bool m_has_selected = false;
    private Tweener m_tweener;
    private Transform m_tween_obj;

    private string m_asset_path = "prefab/scene/FreeMap/Prefab/";
    /// <summary>
    /// Pending decoration load for CheckLoadPrefab: resource path, bundle name derived from it, and
    /// the callback to run once the bundle is present.
    /// </summary>
    private string m_prefab_path;
    /// <summary>
    /// Package name passed to the download check in CheckLoadPrefab.
    /// </summary>
    private string m_pkg_name = "asset_bundle";
    private Callback<UnityEngine.Object> m_call_back;
    private string m_prefab_name;


	public void Init(SpaceInfo info)
	{
        // The container is created only on the first Init; later calls reuse it and just rebuild
        // the visuals.
        if (m_ui_container == null)
        {
            m_ui_container = new TransContainer(this.transform);
            m_ui_container.Prepare(new string[] { "main_root", "block_mesh_collider", "level" });
        }

		// Must be set before SetScenePlace, which reads it throughout.
		m_obj_info = info;
		SetScenePlace();
	}

    void OnClick()
    {
        // Forwards the click to the collider child; SendMessage needs a receiver with an OnClick
        // method there.
        m_ui_container["block_mesh_collider"].transform.SendMessage("OnClick");
    }

    /// <summary>
    /// Depth layout relative to z = GetDepth(): frame parts from z-1 to z+3, animations from z+1 to
    /// z+n, level-up at z+n+9, level badge at z+n+10, bubble at z+n+11 and finish animation at
    /// z+n+13. The base gets the much smaller UnderDepth value, so it sorts below the building.
    /// </summary>
    public void SetDepth()
    {
		int z = GetDepth();

        if (m_building_inst_obj.m_builded_obj != null)
        {
            m_ui_container[m_building_inst_obj.m_builded_obj].sortingOrder = z;
        }

        if (m_building_inst_obj.m_building_obj != null)
        {
            // Frame pieces interleave around the building: "100-2" at z-1, "100-1" at z+1, the
            // frame at z+2 and its "root" on top at z+3.
            m_ui_container[m_building_inst_obj.m_building_obj].sortingOrder = z + 2;
            m_ui_container[m_building_inst_obj.m_building_obj]["root"].sortingOrder = z + 3;
            m_ui_container[m_building_inst_obj.m_building_obj]["100-1"].sortingOrder = z + 1;
            m_ui_container[m_building_inst_obj.m_building_obj]["100-2"].sortingOrder = z - 1;
        }

        // After the loop m_ani_count equals the animation count, and the helper setters called
        // below read it.
        m_ani_count = 0;
		while(m_ani_count < m_building_inst_obj.m_animation_list.Count)
		{
			// With three animations and z = 10185, they get 10186, 10187 and 10188.
			m_ui_container[m_building_inst_obj.m_animation_list[m_ani_count]].sortingOrder = z + m_ani_count + 1;
			m_ani_count++;
		}

        if (m_building_inst_obj.m_level_obj != null)
			m_ui_container[m_building_inst_obj.m_level_obj].sortingOrder = z + m_ani_count + 10;

        // These three are also public so single overlays can be re-sorted, but they rely on
        // m_ani_count from the run above.
        SetLevelUpObjDepth(z);
        SetBunbleDepth(z);
        SetBuildingDoneDepth(z);

        // Uses the unscaled UnderDepth, e.g. 37 against a building depth of 10185 for the same
        // position.
        if (m_building_inst_obj.m_under_obj != null)
			m_ui_container[m_building_inst_obj.m_under_obj].sortingOrder = UnderDepth();
    }

    public void SetLevelUpObjDepth(int cur_depth)
    {
        // One below the level badge and two below the bubble in the offset scheme of SetDepth.
        if (m_building_inst_obj.m_levelup_obj != null)
		    m_ui_container[m_building_inst_obj.m_levelup_obj].sortingOrder = cur_depth + m_ani_count + 9;
    }

    public void SetBunbleDepth(int cur_depth)
    {
        if (m_building_inst_obj.m_bubble_obj != null)
        {
            // Moved to its own bubble layer, so this order competes only with other objects on
            // that layer.
            m_ui_container[m_building_inst_obj.m_bubble_obj].sortingLayerID = (int)SortingLayerEnum.free_bubble;
            m_ui_container[m_building_inst_obj.m_bubble_obj].sortingOrder = cur_depth + m_ani_count + 11;
        }
    }

    public void SetBuildingDoneDepth(int cur_depth)
    {
        if (m_building_inst_obj.m_building_done != null)
        {
            // Each call also schedules destruction after the animator's length, so repeated
            // SetDepth calls queue several invokes; DelayDestoryBuildingAnim ignores the ones that
            // find the field already null.
            m_ui_container[m_building_inst_obj.m_building_done].sortingOrder = cur_depth + m_ani_count + 13;
            float ani_time = Util.GetAnimtorLength(m_building_inst_obj.m_building_done.transform);
            Invoke("DelayDestoryBuildingAnim", ani_time);
        }
    }

    void DelayDestoryBuildingAnim()
    {
        // The null check lets later queued invokes, or an earlier OnDisable, pass without error.
        if (m_building_inst_obj.m_building_done != null)
        {
            // Clearing the field lets SetDepth skip the finish animation afterwards.
            DestroyImmediate(m_building_inst_obj.m_building_done);
            m_building_inst_obj.m_building_done = null;
        }
    }


    /// <summary>
    /// Opening saves the position, lifts the root into the expand layer, attaches the shared menu
    /// under this object, lays it out by footprint size and plays a hop tween. Closing hides the
    /// menu, restores the base and snaps back to the saved position. Types 1 and 2 return at once
    /// in both directions.
    /// </summary>
    public void SetExpandMenu(bool flag)
    {
        if (m_obj_info.m_type == 1 || m_obj_info.m_type == 2)
            return;
        if (flag)
        {
            // Must be captured before the jump tween below moves the transform; the close branch
            // restores it.
            m_last_pos = this.transform.localPosition;

            m_ui_container.root.sortingLayerID = (int)SortingLayerEnum.free_expand;

			// For building 63, a postion_root child under main_root, when present, stays on the
			// bottom layer instead of following the root into the expand layer.
			if (m_obj_info.m_building_id == 63 && m_ui_container["main_root"]["postion_root"] != null)
			{
				m_ui_container["main_root"]["postion_root"].sortingLayerID = (int)SortingLayerEnum.free_bot;
			}

			// Created by the first object that opens a menu; the layer is copied from that object
			// only.
			if (s_expand_tran == null)
			{
				s_expand_tran = ResourceManager.LoadInstantiate(m_plugin_path + "free_obj_expand").transform;
                m_ui_container[s_expand_tran].layer = this.gameObject.layer;
            }

            if (m_ui_container[s_expand_tran].active == true)
            {
   				m_ui_container[s_expand_tran].active = false;
            }

			// Reparented on every open because another object may have held it last; scale and
			// position are reset so the previous parent's transform does not carry over.
			s_expand_tran.parent = m_ui_container["color_root"].transform;
			s_expand_tran.localScale = Vector3.one;
			s_expand_tran.localPosition = Vector3.zero;

            m_ui_container[s_expand_tran].active = true;

            m_ui_container[s_expand_tran]["bg_root"].sortingLayerID = (int)SortingLayerEnum.free_bg;
            m_ui_container[s_expand_tran]["fg_root"].sortingLayerID = (int)SortingLayerEnum.free_expand;
            // Menu front at depth-2 and base at depth-1, both below the building at depth, so the
            // base sits between menu and building.
            m_ui_container[s_expand_tran]["fg_root"].sortingOrder = GetDepth() - 2;
			m_ui_container[m_building_inst_obj.m_under_obj].sortingOrder = GetDepth() - 1;
            // The root hops to 20 units above its saved position with jump power 13.2, one bounce,
            // in 0.12 s after a 0.10 s delay. The base sprite starts 13.2 below and hops back to
            // zero in 0.10 s.
            float jump_dis = 13.2f;
            float max_height = 20f;
            // Branches differ only in background y and base scale: size 3 uses 79 and 0.48, size 4
            // uses 59 and 0.62, size 7 uses 10 and 1, and any other size uses 40 and 0.78.
            if (m_obj_info.m_size == 3)
            {
                transform.DOLocalJump(new Vector3(0, max_height, 0) + m_last_pos, jump_dis, 1, 0.12f).SetDelay(0.10f);
				m_ui_container[s_expand_tran]["bg_root"]["bg_sp"].transform.localPosition = new Vector3(0, 79, 0);
				m_ui_container[s_expand_tran]["fg_root"]["base_sp"].transform.localScale = Vector3.one*0.48f;
				m_ui_container[s_expand_tran]["fg_root"]["base_sp"].transform.localPosition = new Vector3(0, -13.2f, 0);
				m_ui_container[s_expand_tran]["fg_root"]["base_sp"].transform.DOLocalJump(new Vector3(0, 0, 0), jump_dis, 1, 0.10f);
			}
			else if (m_obj_info.m_size == 4)
            {
                transform.DOLocalJump(new Vector3(0, max_height, 0) + m_last_pos, jump_dis, 1, 0.12f).SetDelay(0.10f);
                m_ui_container[s_expand_tran]["bg_root"]["bg_sp"].transform.localPosition = new Vector3(0, 59, 0);
				m_ui_container[s_expand_tran]["fg_root"]["base_sp"].transform.localScale = Vector3.one*0.62f;
				m_ui_container[s_expand_tran]["fg_root"]["base_sp"].transform.localPosition = new Vector3(0, -13.2f, 0);
				m_ui_container[s_expand_tran]["fg_root"]["base_sp"].transform.DOLocalJump(new Vector3(0, 0, 0), jump_dis, 1, 0.10f);
			}
			else if (m_obj_info.m_size == 7)
			{
				transform.DOLocalJump(new Vector3(0, max_height, 0) + m_last_pos, jump_dis, 1, 0.12f).SetDelay(0.10f);
				m_ui_container[s_expand_tran]["bg_root"]["bg_sp"].transform.localPosition = new Vector3(0, 10, 0);
				m_ui_container[s_expand_tran]["fg_root"]["base_sp"].transform.localScale = Vector3.one * 1f;
				m_ui_container[s_expand_tran]["fg_root"]["base_sp"].transform.localPosition = new Vector3(0, -13.2f, 0);
				m_ui_container[s_expand_tran]["fg_root"]["base_sp"].transform.DOLocalJump(new Vector3(0, 0, 0), jump_dis, 1, 0.10f);
			}
			else
            {
                transform.DOLocalJump(new Vector3(0, max_height, 0) + m_last_pos, jump_dis, 1, 0.12f).SetDelay(0.10f);
                m_ui_container[s_expand_tran]["bg_root"]["bg_sp"].transform.localPosition = new Vector3(0, 40, 0);
				m_ui_container[s_expand_tran]["fg_root"]["base_sp"].transform.localScale = Vector3.one*0.78f;
				m_ui_container[s_expand_tran]["fg_root"]["base_sp"].transform.localPosition = new Vector3(0, -13.2f, 0);
				m_ui_container[s_expand_tran]["fg_root"]["base_sp"].transform.DOLocalJump(new Vector3(0, 0, 0), jump_dis, 1, 0.10f);
			}
            
            // bg_sp must carry a TweenAlpha; resetting before Play makes the fade restart on every
            // open.
            TweenAlpha tweenAlpha = m_ui_container[s_expand_tran]["bg_root"]["bg_sp"].transform.GetComponent<TweenAlpha>();
            tweenAlpha.ResetToBeginning();
            tweenAlpha.Play();

            // Gray of 165/255 per channel with a 0.8 s half-period, read by the next
            // TweenColor(true).
            m_tween_color = new Color(165 / 255.0f, 165 / 255.0f, 165 / 255.0f);
			m_tween_rate = 0.8f;
		}
        else
        {
            // The shared menu may be parented elsewhere, but it is hidden regardless.
            if (s_expand_tran != null)
           		m_ui_container[s_expand_tran].active = false;
            if(!m_ui_container[m_building_inst_obj.m_under_obj].active)
                m_ui_container[m_building_inst_obj.m_under_obj].active = true;

			m_ui_container[m_building_inst_obj.m_under_obj].sortingOrder = UnderDepth();
            // Kills tweens without completing them so that the snap back to m_last_pos is not
            // overridden by a running jump.
            transform.DOKill(false);
			this.transform.localPosition = m_last_pos;
        }
    }

    void InitTweener()
    {
        // The lookup runs only while m_tween_obj is null, so later calls keep the first transform
        // found by the built object's name under main_root.
        if (m_tween_obj == null)
        {
            m_tween_obj = m_ui_container["main_root"][m_building_inst_obj.m_builded_obj.name].transform;
        }
    }

    /// <summary>
    /// On: starts an endless linear yoyo from the sprite's color to m_tween_color. Off: rewinds and
    /// kills that tween, then forces the sprite to white.
    /// </summary>
    public void TweenColor(bool flag)
    {
        if (flag)
        {
			InitTweener();
			SpriteRenderer sprite = Util.GetOneWidget<SpriteRenderer>(m_tween_obj);
			// Loops of -1 mean endless; Yoyo alternates the direction each half-period.
			m_tweener = ShortcutExtensions43.DOColor(sprite, m_tween_color, m_tween_rate).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
			InitTweener();
			if (m_tweener != null)
			{
				// Restart(true) rewinds to the start color before Kill, and the explicit white
				// below covers whatever color remains.
				m_tweener.Restart(true);
				m_tweener.Kill();
				m_tweener = null;

                if (m_tween_obj != null)
                {
					m_ui_container[m_tween_obj].spriteRendercolor = Color.white;
				}
            }
        }
    }

	public bool IsSelected()
	{
		return m_has_selected;
	}

	/// <summary>
	/// Selection shows the footprint grid, lifts the root into the selected layer, hides the base
	/// and starts a faster, darker color pulse. Deselection reverses the layer, collider and base
	/// changes, and TweenColor(false) stops the pulse.
	/// </summary>
	public void SetSelected(bool selected)
	{
		m_has_selected = selected;
		if(selected)
		{
            SetUnderShow();
            m_ui_container["block_root"].selfActive = true;
            // The select marker shows outside edit mode or when edit status is 1; in other edit
            // states the grid shows without it.
            if (EditModel.isEdit == false || EditModel.GetEditStatus() == 1)
			    m_ui_container["select_root"].selfActive = selected;
            else
                m_ui_container["select_root"].selfActive = (false);
		}
		else
		{
			m_ui_container["block_root"].selfActive = false;
		}

		if(selected)
		{
			m_ui_container.root.sortingLayerID = (int)SortingLayerEnum.free_selected;
            // The collider moves from the z of -50 set in SetScenePlace to -100 while selected;
            // deselecting puts it back to -50.
            m_ui_container["block_mesh_collider"].transform.localPosition = new Vector3(0, 0, -100);
            if(m_building_inst_obj.m_under_obj != null)
                m_ui_container[m_building_inst_obj.m_under_obj].active = false;
            // Color of 131/131/118 over 255 with a 0.4 s half-period, twice as fast as the
            // expand-menu pulse.
            m_tween_color = new Color(131 / 255.0f, 131 / 255.0f, 118 / 255.0f);
			m_tween_rate = 0.4f;
            m_ui_container["select_root"].sortingLayerID = (int)SortingLayerEnum.free_bot;     
		}
		else
		{
			m_ui_container.root.sortingLayerID = (int)SortingLayerEnum.free_expand;
            m_ui_container["block_mesh_collider"].transform.localPosition = new Vector3(0, 0, -50);
            if (m_building_inst_obj.m_under_obj != null)
            	m_ui_container[m_building_inst_obj.m_under_obj].active = true;
        }

        TweenColor(selected);
    }

    private void SetUnderShow()
    {
        // The first call builds the shared grid. FreeMapCreate fills block_under_root with block
        // cells sized by UNDER_MAX_SIZE and the map cell dimensions, and the arrow orders of
        // -30000 and 30000 put the top arrows behind everything and the bottom arrows in front.
        if (s_under_block_root == null)
        {
            s_under_block_root = ResourceManager.LoadInstantiate(m_plugin_path + "free_obj_under_root").transform;
            s_under_block_root.parent = m_ui_container["block_root"].transform;
            s_under_block_root.localScale = Vector3.one;
            s_under_block_root.localPosition = Vector3.zero;
            s_under_block_root.localEulerAngles = Vector3.zero;
            FreeMapCreate map_create = s_under_block_root.gameObject.AddComponent<FreeMapCreate>();
            GameObject block_obj = ResourceManager.Load(m_plugin_path + "free_obj_under_block") as GameObject;
            map_create.Init(m_ui_container[s_under_block_root]["block_under_root"].transform, block_obj, UNDER_MAX_SIZE, Const.FREE_MAP_WIDTH, Const.FREE_MAP_HEIGHT);
            map_create.CalCell();
            m_ui_container[s_under_block_root].layer = this.gameObject.layer;
            m_ui_container[s_under_block_root]["arrow_root"]["arrow_top_left"].sortingOrder = -30000;
            m_ui_container[s_under_block_root]["arrow_root"]["arrow_top_right"].sortingOrder = -30000;
            m_ui_container[s_under_block_root]["arrow_root"]["arrow_bottom_left"].sortingOrder = 30000;
            m_ui_container[s_under_block_root]["arrow_root"]["arrow_bottom_right"].sortingOrder = 30000;

            m_ui_container[s_under_block_root]["arrow_root"].sortingLayerID = (int)SortingLayerEnum.free_bubble;
        }

        // Repeated on every call because the grid may still hang under the object that was
        // selected last.
        s_under_block_root.parent = m_ui_container["block_root"].transform;
        s_under_block_root.localScale = Vector3.one;
        s_under_block_root.localPosition = Vector3.zero;
        s_under_block_root.localEulerAngles = Vector3.zero;
        m_ui_container[s_under_block_root].active = true;
        // Corner indices 3, 2, 1 and 0 are used for top-left, top-right, bottom-left and
        // bottom-right, sized by this object's footprint.
        m_ui_container[s_under_block_root]["arrow_root"]["arrow_top_left"].transform.localPosition = FreeMapCreate.GetBornPos(0, m_obj_info.m_size, 3);
        m_ui_container[s_under_block_root]["arrow_root"]["arrow_top_right"].transform.localPosition = FreeMapCreate.GetBornPos(0, m_obj_info.m_size, 2);
        m_ui_container[s_under_block_root]["arrow_root"]["arrow_bottom_left"].transform.localPosition = FreeMapCreate.GetBornPos(0, m_obj_info.m_size, 1);
        m_ui_container[s_under_block_root]["arrow_root"]["arrow_bottom_right"].transform.localPosition = FreeMapCreate.GetBornPos(0, m_obj_info.m_size, 0);
        // The select marker sits 79 units above scale_root, whose offset depends on the parity of
        // the size.
        m_ui_container[s_under_block_root]["select_root"].transform.localPosition = m_ui_container["scale_root"].transform.localPosition + new Vector3(0, 79, 0);
        Transform under_block_root = m_ui_container[s_under_block_root]["block_under_root"].transform;
        // Coordinates come from id 0, so the shown cells are relative to the grid rather than to
        // the object's map position that GetCoordList uses.
        List<int> show_coor_list = FreeMapCreate.GetAllCoords(0, m_obj_info.m_size);
        for (int i = under_block_root.childCount - 1; i >= 0; i--)
        {
            Transform trans = under_block_root.GetChild(i);
            // Grid cells are named by their integer coordinate; a child with a non-numeric name
            // makes int.Parse throw.
            int coord = int.Parse(trans.name);
            if (show_coor_list.Contains(coord))
            {
                m_ui_container[trans].active = true;
            }
            else
            {
                m_ui_container[trans].active = false;
            }
        }
    }


	/// <summary>
	/// Colors the footprint green when the spot is valid and red otherwise, and toggles the
	/// matching select or can_not_select marker.
	/// </summary>
	public void SetBuildStatus(bool status)
	{
		SetUnderShow();
		// GetComponentsInChildren skips inactive objects by default, so only the footprint cells
		// that SetUnderShow just enabled get recolored.
		ObjBlockControl[] objs = s_under_block_root.GetComponentsInChildren<ObjBlockControl>();
		foreach (var obj in objs)
		{
			if (status)
				obj.SetColor(Color.green);
			else
				obj.SetColor(Color.red);
		}

        m_ui_container[s_under_block_root]["select"].active = status;
        m_ui_container[s_under_block_root]["can_not_select"].active = !status;
	}

    public List<int> GetCoordList()
    {
        // Unlike SetUnderShow, this passes m_id, so the coordinates are in map space.
        List<int> coor_list = FreeMapCreate.GetAllCoords(m_obj_info.m_id, m_obj_info.m_size);
        return coor_list;
    }

    public void MoveTo(Vector3 pos)
    {

		// The offset is subtracted: x gains FREE_MAP_WIDTH / 2 and y loses FREE_MAP_HEIGHT
		// relative to pos.
		this.transform.localPosition = pos -
            new Vector3(
                -Const.FREE_MAP_WIDTH / 2,
                Const.FREE_MAP_HEIGHT,
                0
            );
    }


	private void SetScenePlace()
	{
        // The old record is dropped; the objects it pointed to are destroyed by the clearing loops
        // below.
        this.m_building_inst_obj = new BuildingInstantObj(true);
		SpaceInfo space_info = m_obj_info;
		Transform root = m_ui_container.root.transform;
		Transform main_root = m_ui_container["main_root"].transform;
        Transform level_root = m_ui_container["level"].transform;

        //clear
        while (main_root.childCount > 0)
        {
            // DestroyImmediate lowers childCount at once; deferred Destroy would leave the count
            // unchanged and spin this loop forever.
            DestroyImmediate(main_root.GetChild(0).gameObject);
        }
         while (level_root.childCount > 0)
        {
            DestroyImmediate(level_root.GetChild(0).gameObject);
        }
		// Hidden by default; AddLevel re-enables it only when a badge prefab loads.
		m_ui_container[level_root].active = false;
		//end clear

		switch(space_info.m_status)
		{
			// Status 0 hides the whole object, but the collider and offset setup below still runs.
			case 0:
				m_ui_container.root.active = false;
				break;
			// Statuses 2 and 4 also get the construction frame, and the level root is hidden again
			// even if SetBuilding enabled it.
			case 2:
			case 4:
				{
					SetBuilding(space_info);
					m_ui_container[level_root].active = false;
					SetInBuilding(main_root, root, space_info);
				}
				break;
			// Statuses 3, 5 and 6 build the object without a frame; SetBuilding adds animations
			// for 3 and the alternate bubble for 6. Other statuses build nothing and leave the
			// root's active state unchanged.
			case 5:
				SetBuilding(space_info);
                break;
			case 3:
				SetBuilding(space_info);
                break;
			case 6:
				SetBuilding(space_info);
                break;
        }

        m_ui_container["block_root"].selfActive = false;
        // Size 2 gives a collider scale of 34.
        Vector3 tmp_size = Vector3.one * c_collider_base_size * m_obj_info.m_size;

        m_ui_container["block_mesh_collider"].transform.localScale = tmp_size;
        m_ui_container["block_mesh_collider"].transform.localPosition = new Vector3(0, 0, -50);

        // The A* collider is slightly smaller than the footprint: size 2 gives 17 * 1.3 = 22.1.
        m_ui_container["astar_mesh_collider"].transform.localScale = Vector3.one * c_collider_base_size * (m_obj_info.m_size - 0.7f);

        // Even sizes stay centered; odd sizes shift half a cell width left, e.g. size 3 moves
        // scale_root to x = -FREE_MAP_WIDTH / 2.
        if (m_obj_info.m_size % 2 == 0)
        {
            m_ui_container["scale_root"].transform.localPosition = new Vector3(0, Const.FREE_MAP_HEIGHT, 0);
        }
        else
        {
            m_ui_container["scale_root"].transform.localPosition = new Vector3(-Const.FREE_MAP_WIDTH / 2, Const.FREE_MAP_HEIGHT, 0);
        }

        SetDepth();
    }


	private GameObject AddLevel(SpaceInfo space_info, Transform level_root)
	{
        // Prefab chosen by level, e.g. "level-5"; a missing prefab returns null and leaves the
        // level root hidden.
        GameObject level_obj = ResourceManager.LoadInstantiate(m_building_path + "level-" + space_info.m_building_level);
        if (level_obj == null)
        {
            return null;
        }
        m_ui_container[level_root].active = true;
        m_ui_container[level_obj].parent = level_root;
        m_ui_container[level_root].layer = level_root.gameObject.layer;

        // Placed from footprint corner 1 and nudged by (13.2, 19.8).
        level_obj.transform.localPosition = FreeMapCreate.GetBornPos(0, space_info.m_size, 1) + new Vector3(13.2f, 19.8f);
        return level_obj;
	}

    /// <summary>
    /// Most types load the icon prefab synchronously. Type 2 requests it through a callback,
    /// showing a "default-decoration-&lt;size&gt;" placeholder and polling for the bundle when the
    /// prefab is not ready. The callback swaps the placeholder for the real prefab and updates
    /// m_builded_obj. This local m_prefab_path shadows the field; SetPrefab copies it into the
    /// field.
    /// </summary>
    private GameObject AddBuilded(SpaceInfo space_info, Transform building_root)
    {
        GameObject building_obj = null;
        string icon = space_info.m_cur_icon;
        string m_prefab_path = m_building_path + icon;

        // The lambda captures building_obj itself, so when it fires later it destroys the
        // placeholder assigned below, not a stale value.
        Callback<UnityEngine.Object> call_back = delegate(UnityEngine.Object obj)
        {
            if (obj != null)
            {
                DestroyImmediate(building_obj);
                GameObject building_obj_1 = (GameObject)GameObject.Instantiate(obj);
                building_obj_1.name = obj.name;
                building_obj = building_obj_1;
                building_obj.transform.parent = building_root;
                building_obj.layer = building_root.gameObject.layer;
                // Taken from the real prefab so that later depth calculations use its anchor.
                m_building_y = m_ui_container[building_obj.transform]["building"].transform.localPosition.y;

                m_ui_container[building_obj.transform].transform.localScale = Vector3.one;
                m_ui_container[building_obj.transform].active = true;
                m_ui_container[building_obj.transform].transform.localPosition = Vector3.zero;
                m_ui_container[building_obj.transform].layer = building_root.gameObject.layer;
                // Only the building itself is re-sorted here; animations and overlays keep the
                // orders from the last SetDepth.
                int z = GetDepth();
                if (this.IsSelected())
                {
                    m_ui_container[building_obj.transform].sortingLayerID = (int)SortingLayerEnum.free_selected;
                }
                m_ui_container[building_obj.transform].sortingOrder = z;

                m_building_inst_obj.m_builded_obj = building_obj;
            }
        };

        if (space_info.m_type == 2)
        {
            ResourceManager.Load(m_prefab_path, call_back);
            // If Load ran the callback synchronously, building_obj already holds the real object
            // and no placeholder or polling is set up.
            if (building_obj == null)
            {
                building_obj = ResourceManager.LoadInstantiate(m_building_path + "default-decoration-" + space_info.m_size);
                this.SetPrefab(m_prefab_path, call_back);
            }
        }
        else
        {
            building_obj = ResourceManager.LoadInstantiate(m_prefab_path);
        }

        // A missing prefab returns null, and SetBuilding then adds nothing else for this object.
        if (building_obj == null)
        {
            return null;
        }
        m_ui_container[building_obj].parent = building_root;
        m_ui_container[building_obj].layer = building_root.gameObject.layer;
        m_building_y = m_ui_container[building_obj]["building"].transform.localPosition.y;
        return building_obj;
    }

    private void SetPrefab(string prefab_path, Callback<UnityEngine.Object> call_back)
    {
        // Polling needs these in fields because CheckLoadPrefab runs later, outside this call.
        m_prefab_path = prefab_path;
        // A path ".../Prefab/x" becomes "prefab%scene%FreeMap%Prefab%x"; the check adds
        // ".assetbundle".
        m_prefab_name = m_prefab_path.Replace("/", "%");
        m_call_back = call_back;
        // Cancelled first so that at most one poll runs; a newer request replaces the older path
        // and callback.
        CancelInvoke("CheckLoadPrefab");
        // Polls every 0.1 s, starting 0.1 s from now.
        InvokeRepeating("CheckLoadPrefab", 0.1f, 0.1f);
    }

    private void CheckLoadPrefab()
    {
        // Once the bundle is present, the stored callback swaps in the real prefab and polling
        // stops.
        if (AssetUpdateManager.IsAssetDownloaded(m_pkg_name, m_prefab_name + ".assetbundle", false, 10))
        {
            ResourceManager.Load(m_prefab_path, m_call_back);
            CancelInvoke("CheckLoadPrefab");
        }
    }

	private GameObject AddLevelUp(SpaceInfo space_info, Transform building_root)
	{
		// The number and the string are concatenated into the prefab name "1000-29" under the
		// building folder.
		GameObject obj = ResourceManager.LoadInstantiate(m_building_path + 1000 + "-" + 29);
		m_ui_container[obj].parent = building_root;
		m_ui_container[obj].layer = building_root.gameObject.layer;
        // Placed from footprint corner 0 and nudged by (3.3, 30).
        obj.transform.localPosition = FreeMapCreate.GetBornPos(0, space_info.m_size, 0) + new Vector3(3.3f, 30f, 0);
		return obj;
	}

	private List<GameObject> LoadAnimation(SpaceInfo space_info, Transform building_root, string building_name)
	{
		List<GameObject> list = new List<GameObject>();
        // The numbered series loads when there are no extras, or when extras may coexist with it.
        // Each series counts up from 1 and stops at the first missing prefab, so with a1, a2 and
        // a4 present only a1 and a2 load.
        if (space_info.m_extra_list.Count == 0 || space_info.m_is_mutex_extra == false)
        {
            int idx = 1;
            while (true)
            {
                GameObject obj = ResourceManager.LoadInstantiate(m_building_animation_path + building_name + "-a" + idx.ToString());
                if (obj == null)
                {
                    break;
                }
				m_ui_container[obj].parent = building_root;
				m_ui_container[obj].layer = building_root.gameObject.layer;
				m_ui_container[obj].active = true;
				// Every overlay gets the same render-queue adjustment and is made non-clickable so
				// it does not block taps on the building.
				Util.AdjustRenderQueue(obj.transform, 4000, 9512);
				UiUtil.SetClickable(obj, false);
                list.Add(obj);
                idx++;
            }
            idx = 1;
            while (true)
            {
                GameObject obj = ResourceManager.LoadInstantiate(m_building_animation_path + building_name + "-p" + idx.ToString());
                if (obj == null)
                {
                    break;
                }
				m_ui_container[obj].parent = building_root;
				m_ui_container[obj].layer = building_root.gameObject.layer;
				m_ui_container[obj].active = true;
				Util.AdjustRenderQueue(obj.transform, 4000, 9512);
				UiUtil.SetClickable(obj, false);
                list.Add(obj);
                idx++;
            }
        }

        if (space_info.m_extra_list.Count > 0)
        {
            // Each extra id may add a "-extra-p<id>" and a "-extra-a<id>" object; either can be
            // missing on its own.
            for (int i = 0; i < space_info.m_extra_list.Count; i++)
            {
                Debug.Log( "[extra ani : ]" + building_name + "-extra-p" + space_info.m_extra_list[i]);
                GameObject ani = ResourceManager.LoadInstantiate(m_building_animation_path + building_name + "-extra-p" + space_info.m_extra_list[i].ToString());
                if (ani != null)
                {
                    m_ui_container[ani].parent = building_root;
                    m_ui_container[ani].layer = building_root.gameObject.layer;
                    m_ui_container[ani].active = true;
                    Util.AdjustRenderQueue(ani.transform, 4000, 9512);
                    UiUtil.SetClickable(ani, false);
                    list.Add(ani);
                }
                GameObject bubble = ResourceManager.LoadInstantiate(m_building_animation_path + building_name + "-extra-a" + space_info.m_extra_list[i].ToString());
                if (bubble != null)
                {
                    m_ui_container[bubble].parent = building_root;
                    m_ui_container[bubble].layer = building_root.gameObject.layer;
                    m_ui_container[bubble].active = true;
                    Util.AdjustRenderQueue(bubble.transform, 4000, 9512);
                    UiUtil.SetClickable(bubble, false);
                    list.Add(bubble);
                }
            }
			// list[1] is the second object in the combined list, which is an extra only when the
			// numbered series added nothing. Starting the coroutine by name lets OnDisable stop it
			// with StopCoroutine("DragonTrialAnim").
			if(space_info.m_building_id == 63 && space_info.m_extra_list.Count>1)
				StartCoroutine("DragonTrialAnim",list[1]);
        }
		return list;
	}

	public IEnumerator DragonTrialAnim(GameObject animtion)
	{
		// The first caller sets the counter to 1 and runs; any overlapping start exits at once.
		if(m_dragon_trial_test == 0)
			m_dragon_trial_test++;
		else 
			yield break;
        
		Transform cur_trans = animtion.transform;
		m_ui_container[cur_trans]["postion_root"].sortingLayerID = (int)SortingLayerEnum.free_bot;
        TweenAlpha[] tween_alpha = cur_trans.GetComponentsInChildren<TweenAlpha>();
		// Each countdown shows at most 4 one-second ticks: 2 s remaining gives two ticks, 10 s
		// gives four, and zero or less gives none.
		long time_left = 4;
        while (true)
		{
			bool need_play = false;
			// Re-fetched on every outer pass, so new or ended events show up on the next cycle.
			List<EventBrief> event_list = EventModel.GetEventBriefList();
			for(int i = 0; i < event_list.Count; i++)
			{
				// Any event with a status other than -1 first shows its name for 2 s, fades for 1
				// s, then may show a countdown below.
				if(event_list[i].m_event_status != -1)
				{
					if(event_list[i].m_event_type == 2)
					{
						m_ui_container[cur_trans]["label"].labelStyle = LabelStyle.TrailFieldBlue;
						m_ui_container[cur_trans]["time_left"].labelStyle = LabelStyle.TrailFieldBlue;
					}
					else
					{
						m_ui_container[cur_trans]["label"].labelStyle = LabelStyle.TrailFieldRed;
						m_ui_container[cur_trans]["time_left"].labelStyle = LabelStyle.TrailFieldRed;
					}
					m_ui_container[cur_trans]["label"].text = event_list[i].m_name;
					m_ui_container[cur_trans]["time_left"].text = string.Empty;
					for(int j =0;j < tween_alpha.Length; j++)
						tween_alpha[j].Play(true);
					yield return new WaitForSeconds(2f);
					for(int j =0;j < tween_alpha.Length; j++)
						tween_alpha[j].Play(false);
					yield return new WaitForSeconds(1f);
				}
				// Status 1 counts down to the end time and status 0 to the begin time. Other
				// statuses show the name but do not set need_play.
				if(event_list[i].m_event_status == 1)
				{
					need_play = true;
					m_ui_container[cur_trans]["label"].text = DocmData.GetLabel(28334);
					m_ui_container[cur_trans]["time_left"].text = Util.SecToDHMS(event_list[i].m_end_time - TimerManager.GameTime());
					time_left = event_list[i].m_end_time - TimerManager.GameTime() <= 4 ? event_list[i].m_end_time - TimerManager.GameTime() : 4;
					for(int j =0;j < tween_alpha.Length; j++)
						tween_alpha[j].Play(true);
					for(int j = 0;j < time_left; j++)
					{
						yield return new WaitForSeconds(1f);
						m_ui_container[cur_trans]["time_left"].text = Util.SecToDHMS(event_list[i].m_end_time - TimerManager.GameTime());                                                                                            
					}
					for(int j =0;j < tween_alpha.Length; j++)
						tween_alpha[j].Play(false);
					yield return new WaitForSeconds(1f);
				}
				else if(event_list[i].m_event_status == 0)
				{
					need_play = true;
					m_ui_container[cur_trans]["label"].text = DocmData.GetLabel(28333);
					m_ui_container[cur_trans]["time_left"].text = Util.SecToDHMS(event_list[i].m_begin_time - TimerManager.GameTime());
					time_left = event_list[i].m_begin_time - TimerManager.GameTime() <= 4 ? event_list[i].m_begin_time - TimerManager.GameTime() : 4;
					for(int j =0;j < tween_alpha.Length; j++)
						tween_alpha[j].Play(true);
					for(int j = 0;j < time_left; j++)
					{
						yield return new WaitForSeconds(1f);
						m_ui_container[cur_trans]["time_left"].text = Util.SecToDHMS(event_list[i].m_begin_time - TimerManager.GameTime());
					}
					for(int j =0;j < tween_alpha.Length; j++)
						tween_alpha[j].Play(false);
					yield return new WaitForSeconds(1f);
				}
			}
			//能力试炼
            DragonTrialBaseInfo base_info = DragonTrialModel.GetDragonTrialBaseInfo();
            // Inside the open window the title is shown first, then a countdown to the end.
            if (base_info.m_dragon_trial_end_time > TimerManager.GameTime() && base_info.m_dragon_trial_open_time < TimerManager.GameTime())
            {
                need_play = true;
                m_ui_container[cur_trans]["label"].labelStyle = LabelStyle.TrailFieldYellow;
                m_ui_container[cur_trans]["time_left"].labelStyle = LabelStyle.TrailFieldYellow;
                m_ui_container[cur_trans]["label"].text = DocmData.GetLabel(65000);
                m_ui_container[cur_trans]["time_left"].text = string.Empty;
                for (int j = 0; j < tween_alpha.Length; j++)
                    tween_alpha[j].Play(true);

                yield return new WaitForSeconds(2f);

                for (int j = 0; j < tween_alpha.Length; j++)
                    tween_alpha[j].Play(false);

                yield return new WaitForSeconds(1f);

                m_ui_container[cur_trans]["label"].text = DocmData.GetLabel(28334);
                m_ui_container[cur_trans]["time_left"].text = Util.SecToDHMS(base_info.m_dragon_trial_end_time - TimerManager.GameTime());
                for (int j = 0; j < tween_alpha.Length; j++)
                    tween_alpha[j].Play(true);

                time_left = base_info.m_dragon_trial_end_time - TimerManager.GameTime() <= 4 ? base_info.m_dragon_trial_end_time - TimerManager.GameTime() : 4;
                for (int j = 0; j < time_left; j++)
                {
                    yield return new WaitForSeconds(1f);
                    m_ui_container[cur_trans]["time_left"].text = Util.SecToDHMS(base_info.m_dragon_trial_end_time - TimerManager.GameTime());
                }
                for (int j = 0; j < tween_alpha.Length; j++)
                    tween_alpha[j].Play(false);
                yield return new WaitForSeconds(1f);
            }
            
			else if (base_info.m_dragon_trial_open_time > TimerManager.GameTime())
			{
				need_play = true;
				m_ui_container[cur_trans]["label"].labelStyle = LabelStyle.TrailFieldYellow;
				m_ui_container[cur_trans]["time_left"].labelStyle = LabelStyle.TrailFieldYellow;
				m_ui_container[cur_trans]["label"].text = DocmData.GetLabel(65000);
				m_ui_container[cur_trans]["time_left"].text = string.Empty;
				for(int j =0;j < tween_alpha.Length; j++)
					tween_alpha[j].Play(true);
				yield return new WaitForSeconds(2f);
				for(int j =0;j < tween_alpha.Length; j++)
					tween_alpha[j].Play(false);
				yield return new WaitForSeconds(1f);
				m_ui_container[cur_trans]["label"].text = DocmData.GetLabel(28333);
				m_ui_container[cur_trans]["time_left"].text = Util.SecToDHMS(base_info.m_dragon_trial_open_time - TimerManager.GameTime());
				for(int j =0;j < tween_alpha.Length; j++)
					tween_alpha[j].Play(true);
				for(int j =0;j < tween_alpha.Length; j++)
					tween_alpha[j].Play(true);
				time_left = base_info.m_dragon_trial_open_time - TimerManager.GameTime() <= 4 ? base_info.m_dragon_trial_open_time - TimerManager.GameTime() : 4;
				for(int j = 0;j < time_left; j++)
				{
					yield return new WaitForSeconds(1f);
					m_ui_container[cur_trans]["time_left"].text = Util.SecToDHMS(base_info.m_dragon_trial_open_time - TimerManager.GameTime());                                                                                            
				}
				for(int j =0;j < tween_alpha.Length; j++)
					tween_alpha[j].Play(false);
				yield return new WaitForSeconds(1f);
			}
			else
				yield return new WaitForSeconds(1f);
			// With no event and no trial window to show, the guard is reset and the object hidden,
			// so a later LoadAnimation can start the loop again.
			if(!need_play)
			{
				m_dragon_trial_test = 0;
				m_ui_container[cur_trans].active = false;
				yield break;
			}
        }
	}

	private GameObject SetBuildDoneAni(SpaceInfo space_info, Transform root)
    {
        // Reuses the cached instance when it still exists; otherwise loads it and attaches it
        // under root once.
        if (m_building_done_anim == null)
        {
			m_building_done_anim = ResourceManager.LoadInstantiate(m_animation_path + "ui-instant_finish");
            if (m_building_done_anim == null)
            {
                return null;
            }
			m_ui_container[m_building_done_anim].parent = root;
			m_ui_container[m_building_done_anim].layer = root.gameObject.layer;
        }

		// Reactivated and reset on every call so the animation replays at the object's origin.
		m_ui_container[m_building_done_anim].active = true;
		m_ui_container[m_building_done_anim].transform.localPosition = new Vector3(0, 0, 0);
        m_ui_container[m_building_done_anim].transform.localScale = Vector3.one;
        return m_building_done_anim;
    }

	private GameObject AddBubble(SpaceInfo space_info, Transform building_root)
	{
        // For building 12 with bubble 3, the name is "12-bubble-3"; status 6 replaces the building
        // id with 56.
        string bubble_name = space_info.m_building_id + "-bubble-" + space_info.m_show_bubble;
        if (space_info.m_status == 6)
        {
            bubble_name = 56 + "-bubble-" + space_info.m_show_bubble;
        }

        GameObject bubble_obj = ResourceManager.LoadInstantiate(m_building_bubble_path + bubble_name);
        if (bubble_obj != null)
        {
            m_ui_container[bubble_obj].parent = building_root;
            m_ui_container[bubble_obj].layer = building_root.gameObject.layer;
            // Placed at the per-space offset with z of -900.
            m_ui_container[bubble_obj].transform.localPosition = new Vector3(space_info.m_bubble_offset.x, space_info.m_bubble_offset.y, -900f);
        }
        return bubble_obj;
	}

	private GameObject AddBuildingUnder(SpaceInfo space_info, Transform parent)
	{
        // Chosen by base type and footprint size, e.g. "under-1-3"; a missing prefab logs type,
        // size and id and returns null.
        GameObject under_obj = ResourceManager.LoadInstantiate(m_building_path + "under-" + space_info.m_under_type + "-" + space_info.m_size);
        if (under_obj == null)
        {
            Debuger.LogError("AddBuildingUnder not in size: " + space_info.m_under_type + " , " + space_info.m_size + " , " + space_info.m_id);
            return null;
        }
		m_ui_container[under_obj].parent = parent;
        m_ui_container[under_obj].transform.localPosition = Vector3.zero;
		m_ui_container[under_obj].layer = parent.gameObject.layer;
		return under_obj;
	}

	private GameObject AddBuildingObj(SpaceInfo space_info, Transform parent)
	{
		// Uses size minus one, so a size-3 object loads "in-building-2".
		GameObject obj = ResourceManager.LoadInstantiate(m_building_path + "in-building-" + (space_info.m_size - 1));
        if (obj == null)
        {
            Debuger.LogError("not in size.");
            return null;
		}
		m_ui_container[obj].active = true;
		m_ui_container[obj].parent = parent;
        m_ui_container[obj].transform.localPosition = Vector3.zero;
		m_ui_container[obj].layer = parent.gameObject.layer;
		return obj;
	}

	/// <summary>
	/// Builds the finished visuals. The level badge appears only for type 0 with a positive level
	/// not marked without_level. If the building prefab is missing, nothing else is added, not even
	/// the base. Status 3 adds the level-up marker, the animations and the finish animation, and
	/// any positive m_show_bubble adds a bubble.
	/// </summary>
	private void SetBuilding(SpaceInfo space_info)
	{
		m_ui_container.root.active = true;
		Transform main_root = m_ui_container["main_root"].transform;
		Transform level_root = m_ui_container["level"].transform;
		bool flag = space_info.m_building_level > 0 && space_info.m_without_level == false;
		if(flag && 
		   space_info.m_type == 0)
		{
            m_building_inst_obj.m_level_obj = AddLevel(space_info, level_root);
        }

		GameObject b_obj = AddBuilded(space_info, main_root);
		if ( b_obj == null)
            return;
		m_building_inst_obj.m_builded_obj = b_obj;
		// Animations are looked up by the returned object's name, so for a decoration they follow
		// whatever object AddBuilded returned.
		string actual_building_name = b_obj.name;
		m_building_inst_obj.m_under_obj = AddBuildingUnder(space_info, main_root);
		if(space_info.m_status == 3)
		{
			if(space_info.m_can_level_up && space_info.m_type == 0)
				m_building_inst_obj.m_levelup_obj = AddLevelUp(space_info, level_root);
			m_building_inst_obj.m_animation_list = LoadAnimation(space_info, main_root, actual_building_name);
			// The finish animation is skipped for type 1 even when m_is_building_done is set.
			if(space_info.m_is_building_done && 
                space_info.m_type != 1)
                m_building_inst_obj.m_building_done = SetBuildDoneAni(space_info, main_root);
		}
		if(space_info.m_show_bubble > 0)
        {
       		 m_building_inst_obj.m_bubble_obj = AddBubble(space_info, main_root);
        }
	}

	private void SetInBuilding(Transform parent, Transform place, SpaceInfo space_info)
	{
		// Only parent and space_info are used; place is not read.
		m_building_inst_obj.m_building_obj = AddBuildingObj(space_info, parent);
    }

	//根据当前模块的中心位置，来确定Depth值
	private int GetDepth()
	{
		// For s = root y + m_building_y + FREE_MAP_HEIGHT = -37.6, -s = 37.6 truncates to 37,
		// giving 37 * 5 + 10000 = 10185. For s = 12.4 the result is -12 * 5 + 10000 = 9940. Lower
		// positions get higher orders, and the factor 5 leaves room for the offsets used in
		// SetDepth.
		return (int)(-(m_ui_container.root.transform.localPosition.y + m_building_y + Const.FREE_MAP_HEIGHT)) * 5 + 10000;
    }

    private int UnderDepth()
    {
		// Same sum without scaling or offset: s = -37.6 gives 37, far below the building's 10185.
		return (int)(-(m_ui_container.root.transform.localPosition.y + m_building_y + Const.FREE_MAP_HEIGHT));
	}

    private void OnDisable()
    {
        // Uses deferred Destroy and clears the field so a queued DelayDestoryBuildingAnim finds
        // null.
        if (m_building_inst_obj.m_building_done != null)
        {
            Destroy(m_building_inst_obj.m_building_done);
            m_building_inst_obj.m_building_done = null;
        }
		// Stopping by name matches the string-based StartCoroutine in LoadAnimation; resetting the
		// guard allows a restart after re-enabling.
		StopCoroutine("DragonTrialAnim");
		m_dragon_trial_test = 0;
    }

	/// <summary>
	/// Record of the objects spawned for one build; a null field means that piece is absent. The
	/// bool argument is not read, but this constructor gives m_animation_list a fresh list, whereas
	/// default(BuildingInstantObj) would leave it null and break the loop in SetDepth.
	/// </summary>
	public struct BuildingInstantObj
	{
		/// <summary>
		/// Finished building or decoration, or the placeholder until the real prefab arrives.
		/// </summary>
		public GameObject m_builded_obj;
		/// <summary>
		/// Construction frame, present only for statuses 2 and 4.
		/// </summary>
		public GameObject m_building_obj;
		/// <summary>
		/// Looping overlays from LoadAnimation, sorted in list order by SetDepth.
		/// </summary>
		public List<GameObject> m_animation_list;
		public GameObject m_level_obj;
		public GameObject m_levelup_obj;
		public GameObject m_bubble_obj;
		public GameObject m_building_done;
		public GameObject m_under_obj;

		public BuildingInstantObj(bool reset)
		{
			m_builded_obj = null;
			m_building_obj = null;
            m_animation_list = new List<GameObject>();
			m_level_obj = null;
			m_levelup_obj = null;
			m_bubble_obj = null;
			m_building_done = null;
			m_under_obj = null;
		}
	}
}
