/*
 * Draws one world-map block from MapModel's tile data. Each visual layer is a pooled prefab placed
 * under its own named root: terrain, main building and its animations, name plate, flags, shield,
 * smoke, fire, event effect, title bubble, selection marker, level badge and click boxes.
 * SetMapBlock reads the tile for the block's coordinate and compares it with the tile drawn last.
 * It then empties every root through ReturnAllChild and runs the Set* methods. Each of those loads
 * a prefab through GetChild or GetAniChild and, in the load callback, records the instance in
 * m_map_ins_obj and gives it a sorting order through SetDepth. While a monster fight runs on the
 * tile, CanRefresh blocks rebuilds, SetFightAssset swaps in hit, attack and dead variants, and
 * CheckFight polls until a rebuild is allowed. InvokeRepeating timers and coroutines keep shields,
 * smoke, fire, countdowns and bubbles in step with game time, and static fields share the selected
 * tile across all blocks.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;
using PldMap;

/// <summary>
/// Works as a reusable map cell. The tile it draws is looked up from its root's name on every
/// refresh, so one instance can draw many different tiles over its life.
/// </summary>
public class MapBlockControl : CellControl
{
    /// <summary>
    /// Holds the instance currently shown for each layer. SetDepth finds an object's layer by
    /// comparing it by reference against these fields, so a field must point at the instance before
    /// SetDepth is called for it.
    /// </summary>
    public struct MapInstantObj
    {
		public GameObject m_main_asset;
        
		public GameObject m_outside_main_asset;
        
		public GameObject m_middle_main_asset;
        
		public GameObject m_extra_main_asset;
        
		public GameObject m_protect;
        
		public List<GameObject> m_animation_list;
        
		public GameObject m_conquest_flag;
        
		public GameObject m_level_obj;
        
        public GameObject m_alliance_flag;
        
		public GameObject m_smoking;
        
		public GameObject m_fire;
        
		public GameObject m_event_anim;
        
		public GameObject m_extra_bubble;
        
		public GameObject m_selected;
        
		public GameObject m_city_name;
        
		/// <summary>
		/// The reset argument is never read. Calling this constructor is what allocates
		/// m_animation_list; a default struct value leaves it null, and the Clear calls in
		/// SetMainAsset and SetFightAssset would then throw.
		/// </summary>
		public MapInstantObj(bool reset)
		{
			m_event_anim = null;
			m_main_asset = null;
			m_extra_main_asset = null;
			m_animation_list = new List<GameObject>();
			m_level_obj = null;
			m_protect = null;
			m_alliance_flag = null;
			m_conquest_flag = null;
			m_smoking = null;
			m_fire = null;
			m_extra_bubble = null;
			m_selected = null;
			m_outside_main_asset = null;
			m_middle_main_asset = null;
			m_city_name = null;
		}
    }
    
    /// <summary>
    /// Both paths are static and are rewritten with the same lowercased values by every Init, so
    /// all blocks share them. GetChild puts m_asset_path before an asset name, and GetAniChild and
    /// PreLoadAsset use m_ani_path.
    /// </summary>
    public static string m_asset_path;
    public static string m_ani_path;
    /// <summary>
    /// Gives access to the roots named in Init and to objects below them by name. Lookups such as
    /// m_ui_container["main_root"][name] are compared with null throughout to test whether a prefab
    /// is already attached.
    /// </summary>
    TransContainer m_ui_container;
    /// <summary>
    /// Main building name last built by GetMainAssetName or LoadIdolMainAsset, before any fight or
    /// extra suffix is added.
    /// </summary>
    string main_asset;
    /// <summary>
    /// Block size, never below 1. It feeds scale_string and the click box scale.
    /// </summary>
    int m_scale_value;
    /// <summary>
    /// Base sorting order taken from the tile coordinate by UpdateDepthAndPosition. Every order set
    /// in SetDepth and the elite effect is an offset from it.
    /// </summary>
    int m_depth;
    
    public MapInstantObj m_map_ins_obj;
    
	/// <summary>
	/// Must run before any Set* method, because they all index m_ui_container and build paths from
	/// the static fields set here.
	/// </summary>
	public override void Init()
	{
        m_map_ins_obj = new MapInstantObj(true);
        
        // -----------------------------------
        // 准备UI
        m_ui_container = new TransContainer(transform);
        // Each string must name a child of this transform. The rest of the class indexes the roots
        // by exactly these strings.
        m_ui_container.Prepare("main_root", "extra_main_root", "city_name_root", "conquest_root", "protect_root", "select_root", "level_root", "fire_root", "smoking_root", "bubble_root", "click_root", "outside_root", "event_anim_root");
        
        // -----------------------------------
        // 路径
        m_asset_path = "prefab/scene/WorldMap/Prefab/".ToLower();
        m_ani_path = "prefab/scene/WorldMap/Animation/".ToLower();
	}
    
	/// <summary>
	/// Sends this block's GameObject under the key "block" to the WorldMap action_block_click
	/// message. The table holds nothing else.
	/// </summary>
	void OnClick()
	{
		Hashtable table = new Hashtable();
		table.Add("block", gameObject);
		MsgManager.Broadcast(MsgHelper.Action("WorldMap", "action_block_click"), table);
	}
    
    /// <summary>
    /// Suffix for size-specific prefab names. Size 2 gives "-2", so "wild_protected" + scale_string
    /// becomes "wild_protected-2"; size 1 gives an empty string and the plain name.
    /// </summary>
    string scale_string
    {
        get
        {
            if (m_scale_value > 1)
            {
                return "-" + m_scale_value;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// A block may be handed back for reuse only when CanRefresh allows it and no DynamicLoadPrefab
    /// component remains anywhere below it.
    /// </summary>
    public override bool CanReuse()
    {
        if (!CanRefresh())
        {
            return false;
        }
        
        DynamicLoadPrefab dynamic_prefab = gameObject.GetComponentInChildren<DynamicLoadPrefab>();
        if (dynamic_prefab != null)
        {
            return false;
        }

		return true;
    }
    
    /// <summary>
    /// Locks the block while the last remembered monster status is HIT, HIT_BACK, HIT_FINISH or
    /// DEAD and an executing map action exists for this tile. Any other status, or no executing
    /// action, allows refresh. SetMapBlock, ClearMapBlock, CanReuse and CheckFight all consult it.
    /// </summary>
    public bool CanRefresh()
    {
        // 当前后端挂机状态不可刷新
        if (m_last_monster_status == DRAGON_FIGHT_STATUS.HIT || m_last_monster_status == DRAGON_FIGHT_STATUS.HIT_BACK || m_last_monster_status == DRAGON_FIGHT_STATUS.HIT_FINISH || m_last_monster_status == DRAGON_FIGHT_STATUS.DEAD)
        {
            // ActionModel is asked first. MapModel is asked only when ActionModel returns the
            // invalid action id.
            ActionDetail action = ActionModel.GetMapTaskDetail(m_map_tile.m_tile_id, (int)COORD_TYPE.TABLE_COORD_TYPE_GLOBAL);
            if (action.m_action_id == ActionDetail.INVALID_ACTION_ID)
            {
                action = MapModel.GetMapTaskDetail(m_map_tile.m_tile_id, (int)COORD_TYPE.TABLE_COORD_TYPE_GLOBAL);
            }
            if (action.m_action_id != ActionDetail.INVALID_ACTION_ID && action.m_action_status == (int)SERVER_ACTION_STATUS.EXECUTING)
            {
                // If the server already reports the tile as EMPTY mid-fight, the fresh tile is
                // handed to MapModel's block cache and nothing is redrawn now.
                MapTileBase new_tile = MapModel.GetTile(m_map_tile.m_tile_id);
                if (new_tile.m_server_type == MapServerConst.EMPTY)
                {
                    MapModel.AddBlockCache(new_tile);
                }
                
                return false;
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// Passing force true rebuilds even when MapModel reports the tile unchanged. Otherwise an
    /// unchanged tile only gets its selection marker refreshed.
    /// </summary>
    public override void SetMapBlock(bool force = false)
    {
        if (!CanRefresh())
        {
            return;
        }
        
        // The coordinate is parsed from the root object's name, so that name must follow
        // MapBlockCreate's naming for the block to address the right tile.
        Coord coord = MapBlockCreate.NameToCoord(m_ui_container.root.transform.name);
        m_map_tile = MapModel.GetTile(coord);
        // Depth depends only on the tile, so it is recomputed only when the tile id differs.
        // ClearMapBlock sets the last id to -1 so that the next call always recomputes it.
        if (m_map_tile.m_tile_id != m_last_map_tile.m_tile_id)
        {
            UpdateDepthAndPosition();
        }
        // Relation and belong type are filled in before the change test because the test, the
        // flags, the bubble and the name color all read them from m_map_tile.
        m_map_tile.m_alliance_relation = AllianceModel.GetAllianceRelation(m_map_tile.m_alliance_id);
        MapModel.UpdateTileBelongType(ref m_map_tile);
        
        // This path is also how a selection stored by SetSelectedChild or SelectLocalPos becomes
        // visible, since it changes no tile data.
        if (!MapModel.IsMapTileChange(m_map_tile, m_last_map_tile) && !force)
        {
            SetSelectFlag();
            return;
        }
        // All layers go back to the pool before the rebuild. m_scale_value is set after this and
        // before the Set* calls, which build asset names from scale_string.
        ReturnAllChild();
        m_scale_value = Mathf.Max(m_map_tile.m_block_size, 1);
        // With no argument, CancelInvoke stops every repeating call on this component, including
        // CheckFight and the shield, smoke, fire and countdown timers. The Set* methods below
        // restart only the ones the new tile needs.
        CancelInvoke();
        
        // Sub-city blocks draw no layers of their own; only their click boxes are set.
        if (m_map_tile.m_city_heart_type != CITY_HEART_TYPE.SUB_CITY_BLOCK)
        {
            SetLocalAsset();  //**获取外部资源**
            SetMainAsset();   //**获取建筑物资源**
            SetName();        //**名字（城市名字）**
            SetEventAnim();
            SetCityAsset();   //**城市设施资源**
            SetProtectFlag(); //**保护盾**
            SetSelectFlag();  //**选中**
            SetLevelSp();     //**等级**
        }

        SetClickable();   //可点击设置
        // The server type is kept so the next SetMainAsset can tell whether a RUINS tile was a
        // MONSTER tile on the previous draw.
        m_last_monster_server_type = m_map_tile.m_server_type;
        m_last_map_tile = m_map_tile;
    }
    
    /// <summary>
    /// Does nothing while a fight locks the block. Otherwise the -1 tile id makes the next
    /// SetMapBlock treat the tile as new and recompute depth.
    /// </summary>
    public override void ClearMapBlock()
    {
        if (!CanRefresh())
        {
            return;
        }
        m_last_map_tile.m_tile_id = -1;
        ReturnAllChild();
    }
    
    /// <summary>
    /// 城市设施资源
    /// 各城市资源不同，需先处理
    /// </summary>
    void SetCityAsset()
    {
        // Each of these works only on its own root, so their order does not change the result.
        SetConquestFlag();
        SetCityFire();
        SetCitySmoking();
        SetCityBubble();
    }
    
    /// <summary>
    /// 清除所有子物体
    /// </summary>
    void ReturnAllChild()
    {
        // Stops the bubble rotation before its root is emptied.
        StopCoroutine("ChangeBubble");
        StopCoroutine("LoadIdolMainAsset");
        
        // Resets the bubble selection so no title index carries over to the next tile.
        m_title_id = -1;
        m_title_sid = -1;
        m_index = -1;
        
        //主建筑
        ReturnChild(m_ui_container["main_root"].transform);          //**主建筑(资源)**
        // Only m_main_asset is nulled here. Most other references in m_map_ins_obj are reset by
        // their own Set* methods.
        m_map_ins_obj.m_main_asset = null;

        //额外建筑
        ReturnChild(m_ui_container["extra_main_root"].transform);

        //名字root
        ReturnChild(m_ui_container["city_name_root"].transform);

        //保护罩root
        ReturnChild(m_ui_container["protect_root"].transform);
        
        //国战旗帜root
        ReturnChild(m_ui_container["conquest_root"].transform);

        //选中root
        ReturnChild(m_ui_container["select_root"].transform);

        //等级root
        ReturnChild(m_ui_container["level_root"].transform);

        //火灾root
        ReturnChild(m_ui_container["fire_root"].transform);

        //冒烟root
        ReturnChild(m_ui_container["smoking_root"].transform);
        
        //气泡root
        ReturnChild(m_ui_container["bubble_root"].transform);
        
        //外部地块root
        ReturnChild(m_ui_container["outside_root"].transform);
        
        ReturnChild(m_ui_container["event_anim_root"].transform);
    }
    
    /// <summary>
    /// Starts the rotation by name so ReturnAllChild can stop it with the same string. This runs
    /// for every non-sub-city tile; the coroutine exits on its first pass when the tile is not a
    /// CITY.
    /// </summary>
    void SetCityBubble()
    {
        ReturnChild(m_ui_container["bubble_root"].transform);
        m_map_ins_obj.m_extra_bubble = null;
        //title bubble
        StartCoroutine("ChangeBubble");
    }
    
    /// <summary>
    /// Title shown in the current bubble. -1 in both ids marks the captured-dragon bubble, and all
    /// three are -1 after ReturnAllChild.
    /// </summary>
    int m_title_id = -1;
    int m_title_sid = -1;
    int m_index = -1;
    
    /// <summary>
    /// Each pass rebuilds the title list from ManorModel, picks one entry by game time, loads its
    /// bubble and fades it in with DOTween over one second. It shows it for nine seconds, fades it
    /// out during a further second, then loops, so each bubble holds about ten seconds. With no
    /// titles it ends at once; with exactly one it shows it and ends.
    /// </summary>
    IEnumerator ChangeBubble()
    {
        while (true)
        {
            List<Title> title_list = new List<Title>();
            if (m_map_tile.m_server_type != MapServerConst.CITY)
            {
                StopCoroutine("ChangeBubble");
                yield break;
            }
            title_list.AddRange(ManorModel.GetUserOwnTitle(m_map_tile.m_owner_id, false));
            // A captured dragon adds a dragon entry in front of every title. For titles [A, B]:
            // i=0 inserts, giving [D, A, B]; i=1 is skipped; i=2 inserts, giving [D, A, D, B]; i=3
            // is skipped and the loop ends. With no titles the list becomes just [D].
            if (m_map_tile.m_has_capture_dragon)
            {
                Title dragon_title = new Title();
                dragon_title.m_id = -1;
                dragon_title.m_sid = -1;
                if (title_list.Count > 0)
                {
                    for (int i = 0; i < title_list.Count; i ++)
                    {
                        if (i % 2 == 0)
                        {
                            title_list.Insert(i, dragon_title);
                        }
                    }
                }
                else
                {
                    title_list.Add(dragon_title);
                }
            }
            
            if (title_list.Count == 0)
            {
                StopCoroutine("ChangeBubble");
                yield break;
            }
            
            // The index comes from game time rather than a counter, so blocks showing the same
            // list stay in step. For example 123456 % 10000 = 3456, then / 10 = 345, then % 4 = 1
            // for a four-entry list.
            m_index = (int)(((TimerManager.GameTime() % 10000L) / 10L) % title_list.Count);
            
            m_title_id = title_list[m_index].m_id;
            m_title_sid = title_list[m_index].m_sid;
            ReturnChild(m_ui_container["bubble_root"].transform);
            string asset_name = string.Empty;
            // The dragon bubble always ends in "-b-1", because GetBubbleIndex returns 1, plus the
            // size suffix.
            if (m_title_id == -1)
            {
                asset_name = m_map_tile.m_server_type + "-" + m_map_tile.m_tile_type + "-b-" + GetBubbleIndex() + scale_string;
            }
            else
            {
                //特殊处理 套装
                if (title_list[m_index].m_id == 1 &&
                    title_list[m_index].m_kid != title_list[m_index].m_title_sid)
                {
                    asset_name = m_map_tile.m_server_type + "-" + m_map_tile.m_tile_type + "-b-" + 100;
                }
                else
                {
                    asset_name = m_map_tile.m_server_type + "-" + m_map_tile.m_tile_type + "-b-" + (m_title_id + 1);
                }
            }

            // The callback centers the bubble, lifts its "building" child to y 118.8, sorts it
            // through SetDepth and fades every sprite to full opacity over one second.
            GetChild(m_ui_container["bubble_root"].transform, asset_name, 
                (arg1) =>
                {
                    var trans = arg1;
                    m_map_ins_obj.m_extra_bubble = trans.gameObject;
                    trans.localPosition = Vector3.zero ;
                    m_ui_container[trans]["position_root"].transform.localPosition = Vector3.zero;
                    m_ui_container[trans]["building"].transform.localPosition = new Vector3(0, 118.8f , 0);
                    SetDepth(m_map_ins_obj.m_extra_bubble);
                    foreach (SpriteRenderer sr in trans.GetComponentsInChildren<SpriteRenderer>())
                    {
                        sr.DOFade(1f, 1f);
                    }
                     
                });
            // One title never changes, so the loop ends after the first bubble is shown.
            if (title_list.Count <= 1)
            {
                StopCoroutine("ChangeBubble");
                yield break;
            }

            yield return new WaitForSeconds(9f);
            // Fades whichever bubble is first under bubble_root during the last second before the
            // next pass empties the root.
            if (m_ui_container["bubble_root"].transform.childCount != 0)
            {
                Transform bubble_trans = m_ui_container["bubble_root"].transform.GetChild(0);
                SpriteRenderer[] sr = bubble_trans.GetComponentsInChildren<SpriteRenderer>();
                for (int i = 0; i < sr.Length; i ++ )
                {
                    sr[i].DOFade(0f, 1f);
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }
    
    /// <summary>
    /// 气泡种类
    /// </summary>
    public enum BUBBLE_TYPE
    {
        NONE = -1,
        DRAGON_CATCH ,
        TITLE
    }
    
    BUBBLE_TYPE m_bubble_type = BUBBLE_TYPE.NONE;
    
    /// <summary>
    /// Returns 1 on every call.
    /// </summary>
    int GetBubbleIndex()
    {
        int index = 1;
        return index;
    }
    
    /// <summary>
    /// Stores this tile as the shared selection and redraws its marker. The block that held the
    /// marker before loses it through m_last_select_obj in SetSelectFlag.
    /// </summary>
    public override void SetSelected()
    {
        m_last_select_coord = m_map_tile.m_tile_id;
        SetSelectFlag();
    }

    /// <summary>
    /// Clears the shared selection only when this tile holds it, so unselecting a different block
    /// leaves the current selection intact.
    /// </summary>
    public override void SetUnSelect()
    {
        if (m_last_select_coord == m_map_tile.m_tile_id)
        {
            m_last_select_coord = -1;
            SetSelectFlag();
        }
    }

    /// <summary>
    /// Shared by all blocks: the select_root of the block now showing the marker, the selected tile
    /// id, and a flag that SelectLocalPos sets.
    /// </summary>
    static GameObject m_last_select_obj;
    static int m_last_select_coord;
    static bool m_select_cur_pos = false;

    /// <summary>
    /// Stores the selection without redrawing. The marker appears at that block's next
    /// SetSelectFlag, which runs on every SetMapBlock.
    /// </summary>
    public static void SetSelectedChild(int tile_id)
    {
        m_last_select_coord = tile_id;
    }

    /// <summary>
    /// One step in y moves the sort order by 20, one step in x by 5; see UpdateDepthAndPosition.
    /// </summary>
    const int x_depth_weight = 5;
    const int y_depth_weight = 20;
    /// <summary>
    /// Tile being drawn and tile last drawn. Comparing them decides whether SetMapBlock rebuilds,
    /// and a last tile id of -1 marks a cleared block.
    /// </summary>
    MapTileBase m_map_tile;
    MapTileBase m_last_map_tile;
    /// <summary>
    /// Returns v3 raised by 254 * 2 = 508 units along y.
    /// </summary>
    Vector3 SetMovePosition(Vector3 v3)
    {
        Vector3 move = Vector3.zero;
        move += Vector3.up * 254f * 2;
        v3 += move;
        return v3;
    }
    
    /// <summary>
    /// Reads only the age, so age 0 gives texture 1 and age 2 gives 3; the level argument is not
    /// read.
    /// </summary>
    int GetCityTextureId(int age, int level)
    {
        int texture_id = age + 1;
        return texture_id;
    }

    /// <summary>
    /// Two levels per texture, capped at 3. Level 3 gives ceil(1.5) = 2, level 5 gives 3, and level
    /// 8 gives 4, which is capped to 3. Level 0 gives 0.
    /// </summary>
    int GetStoreTextureId(int level)
    {
        int texture_id = Mathf.CeilToInt(level / 2.0f);
        texture_id = texture_id <= 3 ? texture_id : 3;
        return texture_id;
    }

    /// <summary>
    /// Same halving as GetStoreTextureId but capped at 1, so every level from 1 up gives 1 and
    /// level 0 gives 0.
    /// </summary>
    int GetBossTextureId(int level)
    {
        int texture_id = Mathf.CeilToInt(level / 2.0f);
        texture_id = texture_id <= 1 ? texture_id : 1;
        return texture_id;
    }
    
    /// <summary>
    /// Same rule as GetBossTextureId: level 0 gives 0, any higher level gives 1.
    /// </summary>
    int GetSpecialTextureId(int level)
    {
        int texture_id = Mathf.CeilToInt(level / 2.0f);
        texture_id = texture_id <= 1 ? texture_id : 1;
        return texture_id;
    }

    /// <summary>
    /// Comes from ServerModel for the current map's server id, so every manor on one map shares the
    /// same texture.
    /// </summary>
    int GetManorTextureId()
    {
        int asset_level = ServerModel.GetSerManorResId(MapModel.GetMapSvrId());

        return asset_level;
    }

    /// <summary>
    /// Same rule as GetStoreTextureId: two levels per texture, capped at 3.
    /// </summary>
    int GetTribeTextureId(int level)
    {
        int texture_id = Mathf.CeilToInt(level / 2.0f);
        texture_id = texture_id <= 3 ? texture_id : 3;
        return texture_id;
    }

    /// <summary>
    /// Static, so each name is checked once per process across all blocks. Names are only ever
    /// added, never removed.
    /// </summary>
    private static List<string> s_preload_asset_name_list = new List<string>();
    private void PreLoadAsset(string name)
    {
        if (! s_preload_asset_name_list.Contains(name))
        {
            s_preload_asset_name_list.Add(name);
            // Bundle names join the lowercased animation path, the asset name and a suffix, then
            // replace every '/' with '%'. This is the same form CheckIdolAssetHasDownload passes
            // to AssetUpdateManager.
            AssetUpdateManager.IsAssetDownloaded(PrefabCtrl.m_pkg_name, (m_ani_path + name + "-hit-a1.assetbundle").Replace("/", "%"), true, 10);
            AssetUpdateManager.IsAssetDownloaded(PrefabCtrl.m_pkg_name, (m_ani_path + name + "-attack-a1.assetbundle").Replace("/", "%"), true, 10);
        }
    }

    /// <summary>
    /// Builds "serverType-tileType-textureId". A STORE tile of level 5 gets texture 3 and a CITY
    /// tile of age 1 gets texture 2. Any server type not listed falls back to the store rule. For
    /// MONSTER and RUINS the name also triggers PreLoadAsset for the hit and attack animation
    /// bundles.
    /// </summary>
    public string GetMainAssetName()
    {
        int server_type = m_map_tile.m_server_type;
        int tile_type = m_map_tile.m_tile_type;
        int texture_id = (int)PldMap.TILE_TEXTURE.NONE;
        if (m_map_tile.m_server_type == MapServerConst.IDOL_CITY)
        {
            texture_id = 1;
        }
        else if (m_map_tile.m_server_type == MapServerConst.STORE)
        {
            texture_id = GetStoreTextureId(m_map_tile.m_tile_level);
        }
        else if (m_map_tile.m_server_type == MapServerConst.CITY)
        {
            texture_id = GetCityTextureId(m_map_tile.m_age, m_map_tile.m_tile_level);
        }
        else if (m_map_tile.m_server_type == MapServerConst.MONSTER)
        {
            texture_id = 1;
        }
        else if (m_map_tile.m_server_type == MapServerConst.RUINS)
        {
            // RUINS replaces the server type with 3 and the tile type with the wild base's
            // original monster id. BOSS below takes the original monster id as well but keeps its
            // own server type.
            server_type = 3;
            tile_type = m_map_tile.m_wild_base.m_original_monster_id;
            texture_id = 1;
        }
        else if (m_map_tile.m_server_type == MapServerConst.BOSS)
        {
            tile_type = m_map_tile.m_wild_base.m_original_monster_id;
            texture_id = GetSpecialTextureId(m_map_tile.m_tile_level);
        }
        else if (m_map_tile.m_server_type == MapServerConst.TASK)
        {
            texture_id = 1;
        }
        else if (m_map_tile.m_server_type == MapServerConst.IDOL_BANNER)
        {
            texture_id = MapIdolModel.MapPosToIdolId(m_map_tile.m_tile_id);
        }
        else if (m_map_tile.m_server_type == MapServerConst.MANOR)
        {
            // A manor whose server ThemeEventModel lists as an enemy city uses texture 7 instead
            // of the map's manor texture.
            if (ThemeEventModel.IsEnemiesCity(m_map_tile.m_server_id))
            {
                texture_id = 7;
            }
            else
            {
                texture_id = GetManorTextureId();
            }
        }
        else
        {
            texture_id = GetStoreTextureId(m_map_tile.m_tile_level);
        }
        
        string asset_name = server_type + "-" + tile_type + "-" + texture_id;
        
        // City tiles with belong type 6 get a "-0" suffix, so they load a differently named
        // prefab.
        if (m_map_tile.m_server_type == MapServerConst.CITY && m_map_tile.m_belong_type == 6)
        {
            asset_name += "-0";
        }
        if (m_map_tile.m_server_type == MapServerConst.MONSTER || m_map_tile.m_server_type == MapServerConst.RUINS)
        {
            PreLoadAsset(asset_name);
        }
        return asset_name;
    }
    
    /// <summary>
    /// 在主建筑物下 的asset
    /// </summary>
    void SetMainAsset()
    {
        // In this file SetMapBlock is the only caller, and it runs right after ReturnAllChild has
        // emptied both roots.
        Transform main_root = m_ui_container["main_root"].transform;
        Transform extra_main_root = m_ui_container["extra_main_root"].transform;
        // An empty tile has no building; both roots are emptied and nothing is loaded.
        if (m_map_tile.m_server_type == MapServerConst.EMPTY)
        {
            ReturnChild(main_root);
            ReturnChild(extra_main_root);
            return;
        }
        main_asset = GetMainAssetName();
        // Any tile that is not a monster type drops the remembered fight status. A later fight
        // then starts from NORMAL, and CanRefresh stops blocking this block.
        if (m_map_tile.m_server_type != PldMap.MapServerConst.MONSTER && m_map_tile.m_server_type != PldMap.MapServerConst.RUINS)
        {
            m_last_monster_status = DRAGON_FIGHT_STATUS.NORMAL;
        }
        //戒逻 主塔
        if (m_map_tile.m_server_type == PldMap.MapServerConst.RUINS)
        {
            string name = main_asset;
            // The ruins prefab is reloaded only when the previous type was not RUINS, nothing is
            // recorded as loaded, or the loaded instance's name differs from the computed name.
            if (m_last_monster_server_type != PldMap.MapServerConst.RUINS || 
                m_map_ins_obj.m_main_asset == null || name != m_map_ins_obj.m_main_asset.name)
            {
                ReturnChild(main_root);
                ReturnChild(extra_main_root);
                
                m_map_ins_obj.m_main_asset = null;
                m_map_ins_obj.m_extra_main_asset = null;
                m_map_ins_obj.m_animation_list.Clear();
                LoadMainAsset(name);
            }
            //死亡动画处理
            if (m_last_monster_server_type == PldMap.MapServerConst.MONSTER && m_last_monster_status == DRAGON_FIGHT_STATUS.DEAD)
            {
                StartCoroutine(DelaySetEliteMonsterAppearAsset());
            }

            
        }
        else if (m_map_tile.m_server_type == MapServerConst.IDOL_BANNER)    //偶像旗子
        {
            ReturnChild(main_root);
            ReturnChild(extra_main_root);
            
            m_map_ins_obj.m_main_asset = null;
            m_map_ins_obj.m_extra_main_asset = null;
            m_map_ins_obj.m_animation_list.Clear();
            // Idol banners load in a coroutine that waits until all their bundles are downloaded.
            StartCoroutine(LoadIdolMainAsset(main_root, extra_main_root));
        }     
        else if (m_map_tile.m_server_type == MapServerConst.MANOR)
        {
            ReturnChild(main_root);
            ReturnChild(extra_main_root);
            
            m_map_ins_obj.m_main_asset = null;
            m_map_ins_obj.m_extra_main_asset = null;
            m_map_ins_obj.m_animation_list.Clear();
            // Manors always reload, whatever is already attached.
            LoadMainAsset(main_asset);
        }
        else if (m_ui_container["main_root"][main_asset] == null)
        {
            ReturnChild(main_root);
            ReturnChild(extra_main_root);
            m_map_ins_obj.m_main_asset = null;
            m_map_ins_obj.m_extra_main_asset = null;
            m_map_ins_obj.m_animation_list.Clear();
            LoadMainAsset(main_asset);
        }
        else if (m_map_tile.m_is_valid)
        {
            m_ui_container[main_root].selfActive = true;
            ReturnChild(extra_main_root);
            m_map_ins_obj.m_extra_main_asset = null;
        }
    }
    
    
    
    /// <summary>
    /// 巨龙战斗心跳
    /// </summary>
    public void BeginCheckFight()
    {
        // Polls CheckFight once a second, starting after one second. Any full SetMapBlock rebuild
        // cancels it through CancelInvoke().
        InvokeRepeating("CheckFight", 1.0f, 1.0f);
    }

    /// <summary>
    /// 巨龙战斗检查
    /// 需要各种显示状态刷新
    /// </summary>
    void CheckFight()
    {
        // Polling stops once main_root is inactive. When CanRefresh finally allows it, the block
        // is cleared and rebuilt, and ClearMapBlock's -1 tile id makes the rebuild recompute
        // depth.
        if (!m_ui_container["main_root"].active)
        {
            CancelInvoke("CheckFight");
            return;
        }
        
        if (CanRefresh())
        {
            CancelInvoke("CheckFight");
            ClearMapBlock();
            SetMapBlock();
        }
    }
    
    //缓存 巨龙状态 解决国战 遇到一直显示hit0 的问题
    DRAGON_FIGHT_STATUS m_last_monster_status = DRAGON_FIGHT_STATUS.NORMAL;              
    /// <summary>
    /// Server type from the previous SetMapBlock, -1 before the first. SetMainAsset reads it
    /// together with m_last_monster_status to detect a monster turning into ruins.
    /// </summary>
    int m_last_monster_server_type = -1;
    

    /// <summary>
    /// 设置战斗动画 需重置翻转的建筑物
    /// </summary>
    /// <param name="action">Action.</param>
    /// <param name="fight_status">战斗动画 -1 @see FIGHT_STATUS</param>
    public void SetFightAssset(ActionDetail action, DRAGON_FIGHT_STATUS fight_status)
    {
        // Repeating the current status does nothing, so each transition reloads the main asset
        // only once. Any status not listed below is only stored.
        if (fight_status == m_last_monster_status)
        {
            return;
        }
        
        Transform main_root = m_ui_container["main_root"].transform;
        Transform extra_main_root = m_ui_container["extra_main_root"].transform;
        
        BuglyAgent.PrintLog(LogSeverity.LogWarning, "Fight Asset{0}", new object[] { "pass" });
        // HIT appends "-hit" to the base name, so "X-Y-1" becomes "X-Y-1-hit", and LoadMainAsset
        // then looks for "X-Y-1-hit-a1" as its animation.
        if (fight_status == DRAGON_FIGHT_STATUS.HIT)        //<--idle
        {
            main_asset = GetMainAssetName();
            string name = main_asset + "-hit";
            ReturnChild(main_root);
            ReturnChild(extra_main_root);
            m_map_ins_obj.m_main_asset = null;
            m_map_ins_obj.m_extra_main_asset = null;
            m_map_ins_obj.m_animation_list.Clear();
            LoadMainAsset(name);
        }
        else if (fight_status == DRAGON_FIGHT_STATUS.HIT_BACK) //idle-->attack
        {
            // Bar example: 600 of 1000 hp gives 0.6. A blood cost of 1500, counted in
            // ten-thousandths, gives 0.6 - 0.15 = 0.45, and DelaySetMonsterBoold slides the bar
            // from 0.6 to 0.45.
            float current = m_map_tile.m_monster_cur_hp * 1.0f / m_map_tile.m_monster_total_hp;
            // action.m_param must be an ActionParamMarch here; the cast throws otherwise.
            ActionParamMarch param_march = (ActionParamMarch)action.m_param;
            float origin_progress = current - param_march.m_target_blood_cost / 10000.0f;
            StartCoroutine(DelaySetMonsterBoold(current, origin_progress));
            main_asset = GetMainAssetName();
            string name = main_asset + "-attack";
            ReturnChild(main_root);
            ReturnChild(extra_main_root);
            m_map_ins_obj.m_main_asset = null;
            m_map_ins_obj.m_extra_main_asset = null;
            m_map_ins_obj.m_animation_list.Clear();
            LoadMainAsset(name);
        }
        else if (fight_status == DRAGON_FIGHT_STATUS.HIT_FINISH) //attack-->hit
        {
            // HIT_FINISH returns to the plain building name.
            main_asset = GetMainAssetName();
            string name = main_asset;
            ReturnChild(main_root);
            ReturnChild(extra_main_root);
            m_map_ins_obj.m_main_asset = null;
            m_map_ins_obj.m_extra_main_asset = null;
            m_map_ins_obj.m_animation_list.Clear();
            LoadMainAsset(name);
        }
        else if (fight_status == DRAGON_FIGHT_STATUS.DEAD)   //attack-->dead
        {
            // The monster name plate is hidden for the dead state.
            m_ui_container["city_name_root"]["monster_name"].active = false;
            main_asset = GetMainAssetName();
            string name = main_asset;
            ReturnChild(main_root);
            ReturnChild(extra_main_root);
            m_map_ins_obj.m_main_asset = null;
            m_map_ins_obj.m_extra_main_asset = null;
            // The animation list is not cleared in this branch, but LoadMainAsset clears it itself
            // whenever the tile is valid.
            LoadMainAsset(name);
            StartCoroutine(DelaySetEliteMonsterDeadAsset());
        }
        m_last_monster_status = fight_status;
    }
    
    /// <summary>
    /// Waits 0.1 s, then slides the name plate bar from start to target over one second of real
    /// time, so Time.timeScale does not slow it. The last frame may compute a percent above 1,
    /// which Mathf.Lerp clamps to the target value.
    /// </summary>
    IEnumerator DelaySetMonsterBoold(float start_slide_value, float target_slide_value)
    {
        //等待hit动画结束，播放attack动画
        yield return new  WaitForSeconds(0.1f);
        float total_time = 1.0f;
        float start_time = Time.realtimeSinceStartup;
        float cur_slide_value = 0;
        do
        {
            float percent = (Time.realtimeSinceStartup - start_time) / total_time;
            cur_slide_value = Mathf.Lerp(start_slide_value, target_slide_value, percent);
            m_ui_container["city_name_root"].sliderValue = cur_slide_value;
            yield return new WaitForEndOfFrame();
        } while (start_time + total_time >= Time.realtimeSinceStartup);
    }
    
    IEnumerator LoadIdolMainAsset(Transform main_root, Transform extra_main_root)
    {
        // The idol id is taken once, from the tile id at the start. The loop keeps reading
        // m_map_tile, which later refreshes replace, so a change of tile type ends it.
        int idx = MapIdolModel.MapPosToIdolId(m_map_tile.m_tile_id);
        yield return new WaitForEndOfFrame();
        while (true)
        {
            // The coroutine ends without loading anything if the tile stopped being an idol banner
            // or became a sub-city block while waiting.
            if (m_map_tile.m_server_type != MapServerConst.IDOL_BANNER ||
                m_map_tile.m_city_heart_type == CITY_HEART_TYPE.SUB_CITY_BLOCK)
            {
                yield break;
            }
            
            // Checks every three seconds until all five bundles are present.
            if (!CheckIdolAssetHasDownload(idx))
            {
                yield return new WaitForSeconds(3f);
            }
            else
            {
                ReturnChild(main_root);
                ReturnChild(extra_main_root);
                m_map_ins_obj.m_main_asset = null;
                m_map_ins_obj.m_extra_main_asset = null;
                m_map_ins_obj.m_animation_list.Clear();
                
                // Builds the name from the tile's own types and the idol id, e.g. idol 2 gives
                // "serverType-tileType-2", then loads one extra variant chosen by status.
                main_asset = m_map_tile.m_server_type + "-" + m_map_tile.m_tile_type + "-" + idx;
                string idol_asset_name = main_asset;
                LoadMainAsset(idol_asset_name);
                // Status decides the extra: STARTED loads extra-1, BANNER_RECEIVED loads extra-4,
                // GATHER_STAGE_OVER loads extra-2, and any other status loads extra-3. Each goes
                // into main_root through LoadMainAsset.
                if (m_map_tile.m_status == (int)MAP_IDOL_STATUS.STARTED)
                {
                    idol_asset_name = idol_asset_name + "-extra-1";
                    LoadMainAsset(idol_asset_name);
                }
                else if (m_map_tile.m_status == (int)MAP_IDOL_STATUS.BANNER_RECEIVED)
                {
                    idol_asset_name = idol_asset_name + "-extra-4";
                    LoadMainAsset(idol_asset_name);
                    // Only the BANNER_RECEIVED branch switches main_root off and back on after
                    // requesting its extra.
                    m_ui_container[main_root].active = false;
                    m_ui_container[main_root].active = true;
                }
                else if (m_map_tile.m_status == (int)MAP_IDOL_STATUS.GATHER_STAGE_OVER)
                {
                    idol_asset_name = idol_asset_name + "-extra-2";
                    LoadMainAsset(idol_asset_name);
                }
                else
                {
                    idol_asset_name = idol_asset_name + "-extra-3";
                    LoadMainAsset(idol_asset_name);
                }
                yield break;
            }
        }
    }
    
    /// <summary>
    /// All five bundles must be downloaded: the main prefab and the four extra animations. The
    /// &amp;&amp; chain stops at the first missing one. Names use '%' instead of '/' and end in
    /// ".assetbundle".
    /// </summary>
    bool CheckIdolAssetHasDownload(int idol_id)
    {
        string main_asset_name = "prefab%scene%WorldMap%Prefab%11-21-" + idol_id;

        string extra_asset_name_1 = "prefab%scene%WorldMap%Animation%11-21-" + idol_id + "-extra-1-a1";
        string extra_asset_name_2 = "prefab%scene%WorldMap%Animation%11-21-" + idol_id + "-extra-2-a1";
        string extra_asset_name_3 = "prefab%scene%WorldMap%Animation%11-21-" + idol_id + "-extra-3-a1";
        string extra_asset_name_4 = "prefab%scene%WorldMap%Animation%11-21-" + idol_id + "-extra-4-a1";

        
        return AssetUpdateManager.IsAssetDownloaded("asset_bundle", main_asset_name + ".assetbundle", true, 10)
            && AssetUpdateManager.IsAssetDownloaded("asset_bundle", extra_asset_name_1 + ".assetbundle", true, 10)
            && AssetUpdateManager.IsAssetDownloaded("asset_bundle", extra_asset_name_2 + ".assetbundle", true, 10)
            && AssetUpdateManager.IsAssetDownloaded("asset_bundle", extra_asset_name_3 + ".assetbundle", true, 10)
            && AssetUpdateManager.IsAssetDownloaded("asset_bundle", extra_asset_name_4 + ".assetbundle", true, 10);
    }
    
    /// <summary>
    /// While the effect runs, the status is ELITE_APPEAR, which CanRefresh does not treat as a
    /// fight state. The effect's "Up" part sorts at depth + 5 above the building and its "down"
    /// part at depth - 1 below it. After one second the effect is destroyed if still present and
    /// the status returns to NORMAL.
    /// </summary>
    IEnumerator DelaySetEliteMonsterAppearAsset()
    {
        Transform main_root = m_ui_container["main_root"].transform;
        MusicManager.Play(Enum_Music.dragon_attack_elite_monster_appear.ToString(), false, 1.0f);
        m_last_monster_status = DRAGON_FIGHT_STATUS.ELITE_APPEAR;
        ResourceManager.LoadAnimation(main_root, "animation/dragon_attack_effect_elite_monster_appear");
        m_ui_container[main_root]["dragon_attack_effect_elite_monster_appear"].sortingLayerID = PrefabCtrl.m_sortting_layer_id_default;
        m_ui_container[main_root]["dragon_attack_effect_elite_monster_appear"]["Up"].sortingOrder = m_depth + 5;
        m_ui_container[main_root]["dragon_attack_effect_elite_monster_appear"]["down"].sortingOrder = m_depth - 1;
        yield return new WaitForSeconds(1.0f);
        if (m_ui_container[main_root]["dragon_attack_effect_elite_monster_appear"] != null)
        {
            DestroyImmediate(m_ui_container[main_root]["dragon_attack_effect_elite_monster_appear"].gameObject);
        }
        m_last_monster_status = DRAGON_FIGHT_STATUS.NORMAL;
    }
    
    /// <summary>
    /// Plays the death effect on one sorting layer above the default and removes it after one
    /// second if it is still under main_root.
    /// </summary>
    IEnumerator DelaySetEliteMonsterDeadAsset()
    {
        Transform main_root = m_ui_container["main_root"].transform;
        MusicManager.Play(Enum_Music.dragon_attack_levelup.ToString(), false, 1.0f);
        ResourceManager.LoadAnimation(main_root, "animation/dragon_attack_effect_monster_dead");
        m_ui_container[main_root]["dragon_attack_effect_monster_dead"].sortingLayerID = PrefabCtrl.m_sortting_layer_id_default + 1;
        yield return new WaitForSeconds(1.0f);
        if (m_ui_container[main_root]["dragon_attack_effect_monster_dead"] != null)
        {
            DestroyImmediate(m_ui_container[main_root]["dragon_attack_effect_monster_dead"].gameObject);
        }
    }
    
    /// <summary>
    /// 加载主要的asset
    /// </summary>
    /// <param name="asset_name">Asset name.</param>
    /// <param name="with_anim">是否带有动画</param>
    void LoadMainAsset(string asset_name, bool with_anim = true)
    {
        // Does nothing for invalid tiles. The building is loaded with warning off, so a missing
        // prefab logs nothing; its animation is "<name>-a1" under the animation path. Every caller
        // here leaves with_anim true.
        Transform main_root = m_ui_container["main_root"].transform;
        if (m_map_tile.m_is_valid) 
        {
            GetChild(main_root, asset_name, (arg1) =>
                {
                    var trans = arg1;
                    m_map_ins_obj.m_main_asset = trans.gameObject;
                    SetDepth(m_map_ins_obj.m_main_asset);
                }, false);
            // Cleared right after the building is requested. The RUINS circle effect and animation
            // callbacks that finish later fill it again.
            m_map_ins_obj.m_animation_list.Clear();
            if (m_map_tile.m_server_type == MapServerConst.RUINS)
            {
                ResourceManager.LoadAnimation(main_root, "animation/dragon_attack_effect_elite_monster_circle");
                m_map_ins_obj.m_animation_list.Add(m_ui_container[main_root]["dragon_attack_effect_elite_monster_circle"].gameObject);
            }

            if (with_anim)
            {
                GetAniChild(main_root, asset_name + "-a1", (obj) =>
                    {
                        Transform trans = obj;
                        if (m_map_tile.m_server_type == MapServerConst.RUINS)
                        {
                            // Ruins animations are enlarged to 1.3 times their size.
                            trans.localScale = Vector3.one * 1.3f;
                        }
                        m_map_ins_obj.m_animation_list.Add(trans.gameObject);
                        // Each arriving animation re-sorts the whole list, giving entry i the
                        // order depth + i + 1.
                        SetDepth(null, m_map_ins_obj.m_animation_list);
                    });
            }
        }
    }
    
    
    /// <summary>
    /// 设置外部地块 asset
    /// </summary>
    void SetLocalAsset()
    {
        // Only EMPTY tiles show outside terrain, named by MapCreater from the tile coordinate. If
        // a child with that name is already under outside_root it is kept. Otherwise the root is
        // emptied and the sprite is loaded when the name is non-empty.
        bool valid = true;
        if (m_map_tile.m_server_type == MapServerConst.EMPTY)
        {
            string name = MapCreater.GetSpriteName(LayerType.Outside, m_map_tile.m_tile_coord.m_x, m_map_tile.m_tile_coord.m_y);

            //特殊处理 与原图冲突的
            if (m_ui_container["outside_root"][name] != null)
            {
                valid = false;
            }
            else
            {
                ReturnChild(m_ui_container["outside_root"].transform);
            }
            if (valid && !string.IsNullOrEmpty(name))
            {
                GetChild(m_ui_container["outside_root"].transform, name, 
                    (out_asset) =>
                {
                    Transform trans = out_asset;
                    m_map_ins_obj.m_outside_main_asset = trans.gameObject;
                    SetDepth(m_map_ins_obj.m_outside_main_asset);
                });
            }
        }
        else
        {
            ReturnChild(m_ui_container["outside_root"].transform);
        }
    }

    /// <summary>
    /// 名字Setter
    /// </summary>
    void SetName()
    {
        // Stops any running countdown first; only the monster-type plate restarts it.
        CancelInvoke("InvokeUpdateEndTime");
        string name = string.Empty;
        Callback<Transform> func = null;
        // City plates show the alliance tag, owner name and level, colored and sized by the
        // helpers below.
        if (m_map_tile.m_server_type == MapServerConst.CITY)
        {
            name = "city_name";
            func = (arg1) =>
            {
                Transform trans = arg1;
                trans.localPosition = Vector3.zero;
                m_ui_container[trans].active = true;
                string alliance_name = string.Empty;
                if (!string.IsNullOrEmpty(m_map_tile.m_alliance_nick_name))
                {
                    // With alliance tag "AB", the owner name becomes "(AB)" + owner before
                    // DataUtil adds the kingdom and the result is cut to 16 by
                    // UiUtil.ConstrainString.
                    alliance_name = alliance_name + "(" + m_map_tile.m_alliance_nick_name + ")";
                }
                m_ui_container[trans]["name_desc"].text = UiUtil.ConstrainString(DataUtil.GetFullUserName(alliance_name + m_map_tile.m_owner_name, m_map_tile.m_kindom_id), 16);
                m_ui_container[trans]["lv_desc"].text = "" + m_map_tile.m_tile_level;
                SetNameReleationAndColor(trans);
                SetNameBackground(trans);
                m_map_ins_obj.m_city_name = trans.gameObject;
                SetDepth(m_map_ins_obj.m_city_name);
            };
        }
        else if (m_map_tile.m_server_type == MapServerConst.MONSTER || m_map_tile.m_server_type == MapServerConst.RUINS || m_map_tile.m_server_type == MapServerConst.BOSS)
        {
            // MONSTER, RUINS and BOSS share one plate with an hp bar and an end-time countdown.
            // Sprites and offsets differ by type.
            name = "monster_name";
            func = (arg1) =>
            {
                Transform trans = arg1;
                m_ui_container[trans].active = true;
                trans.localPosition = Vector3.zero;
                trans.localScale = Vector3.one;
                // MapModel fills in the tile name just before it is shown.
                MapModel.UpdateTileNameDesc(ref m_map_tile);
                m_ui_container[trans]["name_desc"].text = m_map_tile.m_tile_name;
                m_ui_container[trans]["level_desc"].text = "" + m_map_tile.m_tile_level;
                SetNameBackground(trans);
                // The bar shows current over total hp, so 300 of 1200 gives 0.25.
                float value = m_map_tile.m_monster_cur_hp * 1.0f / m_map_tile.m_monster_total_hp;
                m_ui_container[trans].sliderValue = value;
                if (m_map_tile.m_server_type == MapServerConst.RUINS)
                {
                    m_ui_container[trans]["fore_sp"].sprite = "progressbar_monsterblood_elite";
                    m_ui_container[trans]["back_black_sp"].sprite = "progressbar_monsterblood_elite_bg";
                    trans.localPosition = new Vector3(20, 0, 0);
                }
                else if (m_map_tile.m_server_type == MapServerConst.MONSTER)
                {
                    m_ui_container[trans]["fore_sp"].sprite = "progressbar_monsterblood_normal";
                    m_ui_container[trans]["back_black_sp"].sprite = "progressbar_monsterblood_normal_bg";
                    trans.localPosition = new Vector3(20, 0, 0);
                }
                else if (m_map_tile.m_server_type == MapServerConst.BOSS)
                {
                    // BOSS hides the fill sprite and sits 35 units lower instead of 20 to the
                    // right.
                    m_ui_container[trans]["fore_sp"].active = false;
                    trans.localPosition = new Vector3(0, -35, 0);
                }
                // The first countdown text is written at once; InvokeUpdateEndTime then refreshes
                // it every second.
                long end_time = m_map_tile.m_tile_end_time - TimerManager.GameTime();
                m_ui_container["city_name_root"]["end_time_desc"].text = Util.SecToDHMS((int)end_time);
                InvokeRepeating("InvokeUpdateEndTime", 1.0f, 1.0f);
                m_map_ins_obj.m_city_name = trans.gameObject;
                SetDepth(m_map_ins_obj.m_city_name);
            };
        }
        if (!string.IsNullOrEmpty(name))
        {
            // A plate of the same kind already under the root is refilled in place. Otherwise the
            // root is emptied and a new plate is loaded.
            if (m_ui_container["city_name_root"][name] == null)
            {
                ReturnChild(m_ui_container["city_name_root"].transform);
                GetChild(m_ui_container["city_name_root"].transform, name, func);
            }
            else
            {
                func(m_ui_container["city_name_root"][name].transform);
            }
        }
        else
        {
            ReturnChild(m_ui_container["city_name_root"].transform);
        }
    }

    /// <summary>
    /// City names get one of four fixed colors by belong type: self; enemy or tribe backyard; ally;
    /// and everything else. All other server types get one fixed color.
    /// </summary>
    void SetNameReleationAndColor(Transform get_obj)
    {
        if (m_map_tile.m_server_type == MapServerConst.CITY)
        {
            if (m_map_tile.m_belong_type == (int)(PldMap.BELONG_TYPE.BELONG_TYPE_SELF))
            {
                //自己
                m_ui_container[get_obj]["name_desc"].color = UiUtil.IntToColor("#3673ffff");
            }
            else if (m_map_tile.m_belong_type == (int)(PldMap.BELONG_TYPE.BELONG_TYPE_ENEMY)
              || m_map_tile.m_belong_type == (int)(PldMap.BELONG_TYPE.BELONG_TYPE_TRIBE_BACKYARD))
            {
                //敌对
                m_ui_container[get_obj]["name_desc"].color = UiUtil.IntToColor("#d23737ff");
            }
            else if (m_map_tile.m_belong_type == (int)(PldMap.BELONG_TYPE.BELONG_TYPE_ALLY)) 
            {
                //盟友
                m_ui_container[get_obj]["name_desc"].color = UiUtil.IntToColor("#32c0dcff");
            }
            else
            {
                m_ui_container[get_obj]["name_desc"].color = UiUtil.IntToColor("#ed9312ff");
            }
        }
        else
        {
            m_ui_container[get_obj]["name_desc"].color = UiUtil.IntToColor("#d9fdffff");
        }
    }
    

    /// <summary>
    /// City plates fit the background to the label width + 20. Monster plates use at least 90: a
    /// 70-wide label counts as 90, giving background 124 and fill 95, and name_root moves to -62 to
    /// center the plate.
    /// </summary>
    void SetNameBackground(Transform get_obj)
    {
        if (m_map_tile.m_server_type == MapServerConst.CITY)
        {
            Transform lb_trans = m_ui_container[get_obj]["name_desc"].transform;
            Transform back_trans = m_ui_container[get_obj]["back_sp"].transform;
            Vector2 tex_size = new Vector2(0, m_ui_container[back_trans].tex_size.y);
            tex_size.x = m_ui_container[lb_trans].lb_size.x + 20;
            m_ui_container[back_trans].tex_size = tex_size;
        }
        else if (m_map_tile.m_server_type == MapServerConst.MONSTER || m_map_tile.m_server_type == MapServerConst.RUINS || m_map_tile.m_server_type == MapServerConst.BOSS)
        {
            Transform lb_trans = m_ui_container[get_obj]["name_desc"].transform;
            Transform back_trans = m_ui_container[get_obj]["back_black_sp"].transform;
            Transform fore_trans = m_ui_container[get_obj]["fore_sp"].transform;
            float temp = Mathf.Max(m_ui_container[lb_trans].lb_size.x, 90);
            Vector2 tex_size = new Vector2(0, m_ui_container[back_trans].tex_size.y);
            tex_size.x = temp + 34;
            m_ui_container[back_trans].tex_size = tex_size;
            tex_size = new Vector2(0, m_ui_container[fore_trans].tex_size.y);
            tex_size.x = temp + 5;
            m_ui_container[fore_trans].tex_size = tex_size;
            m_ui_container[lb_trans].transform.localPosition = new Vector3(m_ui_container[fore_trans].tex_size.x / 2.0f + m_ui_container[fore_trans].transform.localPosition.x, 0, 0);
            m_ui_container[get_obj]["name_root"].transform.localPosition = new Vector3(-(temp + 34) / 2.0f, 0, 0);
        }

        // The end-time bar is the background width minus 27, and its text sits at half that plus
        // 27. A 124-wide background gives a 97-wide bar with text at x 75.5.
        if (m_map_tile.m_server_type == MapServerConst.BOSS || m_map_tile.m_server_type == MapServerConst.RUINS || m_map_tile.m_server_type == MapServerConst.MONSTER)
        {
            Transform back_trans = m_ui_container[get_obj]["back_black_sp"].transform;
            Transform time_tran = m_ui_container[get_obj]["end_time_sp"].transform;
            Transform end_time = m_ui_container[get_obj]["end_time_desc"].transform;
            float width = m_ui_container[back_trans].tex_size.x;
            Vector2 tex_size;
            tex_size = new Vector2(0, m_ui_container[time_tran].tex_size.y);
            float change_move = 0;
            if (m_map_tile.m_server_type == MapServerConst.BOSS)
            {
                tex_size.x = width - 27;
                change_move = tex_size.x / 2.0f + 27;
            }
            else if (m_map_tile.m_server_type == MapServerConst.RUINS || m_map_tile.m_server_type == MapServerConst.MONSTER)
            {
                tex_size.x = width - 27;
                change_move = tex_size.x / 2.0f + 27;
            }
            m_ui_container[time_tran].tex_size = tex_size;
            end_time.localPosition = new Vector3(change_move, end_time.localPosition.y, 0);
        }
    }
    
    /// <summary>
    /// 联盟 教团 国战 旗帜
    /// </summary>
    void SetConquestFlag()
    {
        // The old flag is always removed first, so a tile that no longer qualifies ends with none.
        ReturnChild(m_ui_container["conquest_root"].transform);
        m_map_ins_obj.m_conquest_flag = null;
        // Tiles with the alliance belong type never show a relation flag.
        if (m_map_tile.m_belong_type == (int)(PldMap.BELONG_TYPE.BELONG_TYPE_ALLIANCE))
        {
            return;
        }

        // Only STORE and BOSS tiles carry relation flags.
        if (m_map_tile.m_server_type != MapServerConst.STORE && m_map_tile.m_server_type != MapServerConst.BOSS)
        {
            return;
        }
        Transform flag_root = m_ui_container["conquest_root"].transform;
        string flag = GetConquestFlag();
        if (!string.IsNullOrEmpty(flag))
        {
            GetChild(flag_root, flag, 
                (obj) =>
                {
                    Transform trans = obj;
                    m_map_ins_obj.m_conquest_flag = trans.gameObject;
                    trans.localPosition = Vector3.zero;
                    SetDepth(m_map_ins_obj.m_conquest_flag);
                });
        }
    }
    
    /// <summary>
    /// 获取旗帜资源
    /// </summary>
    /// <returns>The conquest flag.</returns>
    string GetConquestFlag()
    {
        // Other and tribe map to relation_other, enemy and tribe backyard to relation_hostility,
        // ally to relation_ally, and self to relation_self. Any other belong type returns an empty
        // name, and SetConquestFlag then loads nothing.
        if (m_map_tile.m_belong_type == (int)(PldMap.BELONG_TYPE.BELONG_TYPE_OTHER) ||
                   m_map_tile.m_belong_type == (int)(PldMap.BELONG_TYPE.BELONG_TYPE_TRIBE))
        {
            return "relation_other";
        }
        else if (m_map_tile.m_belong_type == (int)(PldMap.BELONG_TYPE.BELONG_TYPE_ENEMY)
                || m_map_tile.m_belong_type == (int)(PldMap.BELONG_TYPE.BELONG_TYPE_TRIBE_BACKYARD))
        {
            return "relation_hostility";
        }
        else if (m_map_tile.m_belong_type == (int)(PldMap.BELONG_TYPE.BELONG_TYPE_ALLY))
        {
            return "relation_ally";
        }
        else if (m_map_tile.m_belong_type == (int)PldMap.BELONG_TYPE.BELONG_TYPE_SELF)
        {
            return "relation_self";
        }
        return string.Empty; 
    }

    /// <summary>
    /// 设置保护盾
    /// </summary>
    void SetProtectFlag()
    {
        // Stops any shield check left running, so at most one runs at a time.
        CancelInvoke("InvokeSetProtectFlag");
        Transform protect_root = m_ui_container["protect_root"].transform;

        bool peace = MapModel.IsPeaceTime(m_map_tile);
        // The shield shows only in peace time, as MapModel reports it, while its end time is still
        // ahead of game time.
        if (peace && m_map_tile.m_protect_end_time > TimerManager.GameTime())
        {
            protect_root.localScale = Vector3.one; 
            string asset_name = "wild_protected" + scale_string;
            if (m_ui_container[protect_root][asset_name] == null)
            {
                ReturnChild(protect_root);
                GetChild(protect_root, asset_name,
                    (arg1) =>
                    {
                        Transform trans = arg1;
                        m_map_ins_obj.m_protect = trans.gameObject;
                        // The one-second check starts only once the shield is actually attached.
                        InvokeRepeating("InvokeSetProtectFlag", 1.0f, 1.0f);
                        SetDepth(m_map_ins_obj.m_protect);
                    });
            }
            else
            {
                m_ui_container[protect_root].active = true;
                InvokeRepeating("InvokeSetProtectFlag", 1.0f, 1.0f);
            }
        }
        else
        {
            ReturnChild(protect_root);
            m_map_ins_obj.m_protect = null;
        }
    }
    
    void InvokeSetProtectFlag()
    {
        // Stops checking once the block's root is inactive.
        if (!m_ui_container.root.selfActive)
        {
            CancelInvoke("InvokeSetProtectFlag");
            return;
        }
        
        // When the shield expires, it is removed, the tile is marked for refresh in MapModel and a
        // map request is broadcast before the check stops.
        if (m_map_tile.m_protect_end_time < TimerManager.GameTime())
        {
            m_map_ins_obj.m_protect = null;
            ReturnChild(m_ui_container["protect_root"].transform);
            MapModel.Fresh(m_map_tile.m_tile_id);
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
            CancelInvoke("InvokeSetProtectFlag");
            return;
        }
        
        if (!m_ui_container["protect_root"].selfActive)
        {
            m_ui_container["protect_root"].selfActive = true;
        }
    }  
    
    void SetCitySmoking()
    {
        // Stops any smoke check left running, so at most one runs at a time.
        CancelInvoke("InvokeSetSmoking");
        Transform smoking_root = m_ui_container["smoking_root"].transform;
        
        m_map_ins_obj.m_smoking = null;
        long war_time = m_map_tile.m_war_smoke_end_time - TimerManager.GameTime();
        // Smoke needs MapModel.IsStatusFit to pass for 128 and the smoke end time to be ahead of
        // game time. InvokeSetSmoking repeats the same test every second.
        if (MapModel.IsStatusFit(m_map_tile, 128) && war_time > 0)
        {
            string asset_name = "Worldmap-city_smoke" + scale_string;
            if (m_ui_container[smoking_root][asset_name] == null)
            {
                ReturnChild(smoking_root);
                GetChild(smoking_root, asset_name, 
                    (arg1) =>
                    {
                        Transform trans = arg1;
                        m_map_ins_obj.m_smoking = trans.gameObject;
                        InvokeRepeating("InvokeSetSmoking", 1.0f, 1.0f);
                        SetDepth(m_map_ins_obj.m_smoking);
                    });
            }
            else
            {
                // When the smoke prefab is already there, m_smoking is set to the object
                // m_ui_container gives for smoking_root, and SetDepth sets its sorting layer.
                m_map_ins_obj.m_smoking = m_ui_container[smoking_root].gameObject;
                m_ui_container[smoking_root].active = true;
                SetDepth(m_map_ins_obj.m_smoking);
                InvokeRepeating("InvokeSetSmoking", 1.0f, 1.0f);
            }
        }
        else
        {
            ReturnChild(smoking_root);
            m_map_ins_obj.m_smoking = null;
        }
    }
    
    void InvokeSetSmoking()
    {
        // Stops checking once the block's root is inactive.
        if (!m_ui_container.root.selfActive)
        {
            CancelInvoke("InvokeSetSmoking");
            return;
        }
        
        long war_time = m_map_tile.m_war_smoke_end_time - TimerManager.GameTime();
        if (MapModel.IsStatusFit(m_map_tile, 128) && war_time > 0)
        {
            if (!m_ui_container["smoking_root"].selfActive)
            {
                m_ui_container["smoking_root"].selfActive = true;
            }
        }
        else
        {
            // Once the condition fails, the smoke is removed and the check stops itself.
            m_map_ins_obj.m_smoking = null;
            ReturnChild(m_ui_container["smoking_root"].transform);
            CancelInvoke("InvokeSetSmoking");
        }
    }
    
    void SetCityFire()
    {
        // Stops any fire check left running, so at most one runs at a time.
        CancelInvoke("InvokeSetFire");
        Transform fire_root = m_ui_container["fire_root"].transform;
        
        long war_time = m_map_tile.m_war_fire_end_time - TimerManager.GameTime();
        // Same scheme as smoke, with flag 256 and the fire end time.
        if (MapModel.IsStatusFit(m_map_tile, 256) && war_time > 0)
        {
            string asset_name = "Worldmap-city_fire" + scale_string;
            if (m_ui_container[fire_root][asset_name] == null)
            {
                ReturnChild(fire_root);
                GetChild(fire_root, asset_name, 
                    (arg1) =>
                    {
                        Transform trans = arg1;
                        m_map_ins_obj.m_fire = trans.gameObject;
                        InvokeRepeating("InvokeSetFire", 1.0f, 1.0f);
                        SetDepth(m_map_ins_obj.m_fire);
                    });
            }
            else
            {
                m_map_ins_obj.m_fire = m_ui_container[fire_root].gameObject;
                m_ui_container[fire_root].active = true;                
                SetDepth(m_map_ins_obj.m_fire);
                InvokeRepeating("InvokeSetFire", 1.0f, 1.0f);
            }
        }
        else
        {
            ReturnChild(fire_root);
            m_map_ins_obj.m_fire = null;
        }
    }
    
    void InvokeSetFire()
    {
        // Stops checking once the block's root is inactive.
        if (!m_ui_container.root.selfActive)
        {
            CancelInvoke("InvokeSetFire");
            return;
        }
        
        long war_time = m_map_tile.m_war_fire_end_time - TimerManager.GameTime();
        if (MapModel.IsStatusFit(m_map_tile, 256) && war_time > 0)
        {
            if (!m_ui_container["fire_root"].selfActive)
            {   
                m_ui_container["fire_root"].selfActive = true;
            }
        }
        else
        {
            // Once the condition fails, the fire is removed and the check stops itself.
            m_map_ins_obj.m_fire = null;
            ReturnChild(m_ui_container["fire_root"].transform);
            CancelInvoke("InvokeSetFire");
        }
    }
    
    void SetEventAnim()
    {
		// KvK特效
        Transform event_anim_root = m_ui_container["event_anim_root"].transform;
        
        // The effect needs a nonzero m_need_show_fire, the current map server in ThemeEventModel's
        // kingdom list, and UserData.ShowKvkEvent switched on.
        if (m_map_tile.m_need_show_fire != 0 &&
            ThemeEventModel.GetKvkKindomIdList().Contains(MapModel.GetMapSvrId()) &&
            UserData.ShowKvkEvent)
        {
            string asset_name = string.Empty;
            // A value of 1 picks worldmap_fire; any other nonzero value picks worldmap_fire_2.
            if (m_map_tile.m_need_show_fire == 1)
            {
                asset_name = "worldmap_fire";
            }
            else
            {
                asset_name = "worldmap_fire_2";            
            }
            
            if (m_ui_container[event_anim_root][asset_name] == null)
            {
                ReturnChild(event_anim_root);
                GetChild(event_anim_root, asset_name, 
                    (arg1) =>
                    {
                        Transform trans = arg1;
                        m_map_ins_obj.m_event_anim = trans.gameObject;
                        SetDepth(m_map_ins_obj.m_event_anim);
                    });
            }
            else
            {
                m_map_ins_obj.m_event_anim = m_ui_container[event_anim_root].gameObject;
                m_ui_container[event_anim_root].active = true;
                SetDepth(m_map_ins_obj.m_event_anim);
            }
        }
        else
        {
            ReturnChild(event_anim_root);
            m_map_ins_obj.m_event_anim = null;
        }
    }
    
    /// <summary>
    /// 更新尾部时间(野外资源地，雷点，巨龙)
    /// </summary>
    void InvokeUpdateEndTime()
    {
        // Stops the countdown once the root is inactive or the end-time label is gone.
        if (!m_ui_container.root.selfActive ||
            m_ui_container["city_name_root"]["end_time_desc"] == null)
        {
            CancelInvoke("InvokeUpdateEndTime");
            return;
        }
        
        if (m_map_tile.m_server_type == MapServerConst.BOSS 
                            || m_map_tile.m_server_type == MapServerConst.RUINS || m_map_tile.m_server_type == MapServerConst.MONSTER)
        {
            long end_time = m_map_tile.m_tile_end_time - TimerManager.GameTime();
            // Remaining seconds are cast to int before formatting.
            m_ui_container["city_name_root"]["end_time_desc"].text = Util.SecToDHMS((int)end_time);
            // When time runs out, the display has just shown zero or less, the tile is marked for
            // refresh, a map request is broadcast, and the countdown stops.
            if (end_time <= 0)
            {
                RequestGetMapTile();
                CancelInvoke("InvokeUpdateEndTime");
            }
        }
        else 
        {
            // Any type other than the three monster types stops the countdown.
            CancelInvoke("InvokeUpdateEndTime");
        }
    }
    
    void RequestGetMapTile()
    {
        MapModel.Fresh(m_map_tile.m_tile_id);
        MsgManager.Broadcast(MsgHelper.Action("system", "action_logic_get_map"), null);
    }
    
    /// <summary>
    /// 选中的select Asset
    /// </summary>
    void SetSelectFlag()
    {
        // The marker is removed first on every call, so a block that lost the selection shows
        // none.
        GameObject select_root = m_ui_container["select_root"].gameObject;
        ReturnChild(select_root.transform);

        if (m_last_select_coord == m_map_tile.m_tile_id)
        {
            // Only one block shows the marker: the previous holder's select_root is emptied before
            // this block takes its place.
            if (m_last_select_obj != null)
            {
                ReturnChild(m_last_select_obj.transform);
            }
            m_last_select_obj = select_root;
            if (m_ui_container[m_last_select_obj]["wild-selected" + scale_string] == null)
            {
                string asset_name = "wild-selected" + scale_string;
                // Loaded with warning and is_particle on, so a missing prefab is logged and a
                // downloaded marker goes through Util.AdaptParticles.
                GetChild(select_root.transform, asset_name, (obj1) =>
                {
                    Transform trans = obj1;
                    m_map_ins_obj.m_selected = trans.gameObject;
                    SetDepth(m_map_ins_obj.m_selected);
                }, true, true);
            }
            else
            {
                m_ui_container[select_root].selfActive = true;
            }
        }
        else
        {
            m_map_ins_obj.m_selected = null;
        }
    }
    
    /// <summary>
    /// 等级
    /// </summary>
    void SetLevelSp()
    {
        ReturnChild(m_ui_container["level_root"].transform);
        m_map_ins_obj.m_level_obj = null;

        // STORE and server types 5 and 6 show a badge named "level-" plus the level, such as
        // "level-4", placed at (-16, -14).
        if (m_map_tile.m_server_type == MapServerConst.STORE || m_map_tile.m_server_type == 5 || m_map_tile.m_server_type == 6)
        {
            string level_asset = "level-" + m_map_tile.m_tile_level; 
            GetChild(m_ui_container["level_root"].transform, level_asset, 
                (trans_level)=>
                {
                    Transform trans = trans_level;
                    m_map_ins_obj.m_level_obj = trans.gameObject;
                    trans.localPosition = new Vector3(-16, -14, 0);
                    SetDepth(m_map_ins_obj.m_level_obj);
                });
        }
    }
    
    void SetClickable()
    {
        // Sub-city blocks turn off their node box and leave its scale as it was. Other blocks
        // scale it to the block size, e.g. 2 for a 2x2 block.
        if (m_map_tile.m_city_heart_type == CITY_HEART_TYPE.SUB_CITY_BLOCK)
        {
            m_ui_container["click_root"]["box_node"].clickable = false;
        }
        else
        {
            m_ui_container["click_root"]["box_node"].transform.localScale = Vector3.one * m_scale_value;
            m_ui_container["click_root"]["box_node"].clickable = true;
        }
        
        // The monster box is clickable only on MONSTER and RUINS tiles.
        if (m_map_tile.m_server_type == MapServerConst.RUINS || m_map_tile.m_server_type == MapServerConst.MONSTER)
        {
            m_ui_container["click_root"]["box_monster"].clickable = true;
        }
        else
        {
            m_ui_container["click_root"]["box_monster"].clickable = false;
        }
        
        // CITY, IDOL_BANNER and MANOR tiles move the node box to z -1500; all other tiles keep it
        // at the origin.
        if (m_map_tile.m_server_type == MapServerConst.CITY
            || m_map_tile.m_server_type == MapServerConst.IDOL_BANNER
            || m_map_tile.m_server_type == MapServerConst.MANOR)
        {
            m_ui_container["click_root"]["box_node"].transform.localPosition = new Vector3(0, 0, -1500);
        }
        else
        {
            m_ui_container["click_root"]["box_node"].transform.localPosition = new Vector3(0, 0, 0);
        }
    }
    
    /// <summary>
    /// 据左下角基础层级区分排序
    /// </summary>
    void SetDepth(GameObject obj = null, List<GameObject> obj_list = null)
    {
        // Orders are offsets from m_depth; with m_depth 95: main 95 (106 on the default layer for
        // idol banners and manors), level 105, alliance flag 104, conquest flag 106, shield 100
        // (110 on layer default + 2 for manors), selection 95 - 5 + 19 = 109, middle asset 95 + 5
        // - 20 - 100 = -20, name plate 105 on layer + 4, bubble 195 on layer + 5. Smoke, fire and
        // event effects get layer + 2 only. Objects not held in m_map_ins_obj are left unchanged.
        int depth = m_depth;
        
        if (obj == null)
        {
            
        }
        else if (m_map_ins_obj.m_main_asset == obj)
        {
            if (m_map_tile.m_server_type == MapServerConst.IDOL_BANNER || m_map_tile.m_server_type == MapServerConst.MANOR)
            {
                m_ui_container[m_map_ins_obj.m_main_asset].sortingLayerID = PrefabCtrl.m_sortting_layer_id_default;
                m_ui_container[m_map_ins_obj.m_main_asset].sortingOrder = depth + 11;
            }
            else
            {
                m_ui_container[m_map_ins_obj.m_main_asset].sortingOrder = depth;
            }
        }
        else if (m_map_ins_obj.m_outside_main_asset == obj)
        {
            m_ui_container[m_map_ins_obj.m_outside_main_asset].sortingOrder = depth;
        }
        else if (m_map_ins_obj.m_middle_main_asset == obj)
        {
            m_ui_container[m_map_ins_obj.m_middle_main_asset].sortingOrder = depth+
                (5 - y_depth_weight - 100);
        }
        else if (m_map_ins_obj.m_level_obj == obj)
        {
            m_ui_container[m_map_ins_obj.m_level_obj].sortingOrder = depth + 10;
        }
        else if (m_map_ins_obj.m_alliance_flag == obj)
        {
            m_ui_container[m_map_ins_obj.m_alliance_flag].sortingOrder = depth + 9;
        }
        else if (m_map_ins_obj.m_conquest_flag == obj)
        {
            m_ui_container[m_map_ins_obj.m_conquest_flag].sortingOrder = depth + 11;
        }
        else if (m_map_ins_obj.m_protect == obj)
        {
            if (m_map_tile.m_server_type == MapServerConst.MANOR)
            {
                m_ui_container[m_map_ins_obj.m_protect].sortingLayerID = PrefabCtrl.m_sortting_layer_id_default + 2;
                m_ui_container[m_map_ins_obj.m_protect].sortingOrder = depth + 15;   
            }
            else
            {
                m_ui_container[m_map_ins_obj.m_protect].sortingLayerID = PrefabCtrl.m_sortting_layer_id_default;
                m_ui_container[m_map_ins_obj.m_protect].sortingOrder = depth + 5;
            }
        }
        else if (m_map_ins_obj.m_smoking == obj)
        {
            m_ui_container[m_map_ins_obj.m_smoking].sortingLayerID = PrefabCtrl.m_sortting_layer_id_default + 2;
        }
        else if (m_map_ins_obj.m_fire == obj)
        {
            m_ui_container[m_map_ins_obj.m_fire].sortingLayerID = PrefabCtrl.m_sortting_layer_id_default + 2;
        }
        else if (m_map_ins_obj.m_event_anim == obj)
        {
            m_ui_container[m_map_ins_obj.m_event_anim].sortingLayerID = PrefabCtrl.m_sortting_layer_id_default + 2;
        }
        else if (m_map_ins_obj.m_extra_bubble == obj)
        {
            m_ui_container[m_map_ins_obj.m_extra_bubble].sortingOrder = depth + 100;
            m_ui_container[m_map_ins_obj.m_extra_bubble].sortingLayerID = PrefabCtrl.m_sortting_layer_id_default + 5;
        }
        else if (m_map_ins_obj.m_city_name == obj)
        {
            m_ui_container[m_map_ins_obj.m_city_name].sortingLayerID = PrefabCtrl.m_sortting_layer_id_default + 4;
            m_ui_container[m_map_ins_obj.m_city_name].sortingOrder = depth + 10;
        }
        else if (m_map_ins_obj.m_selected == obj)
        {
            m_ui_container[m_map_ins_obj.m_selected].sortingOrder = depth - 5 +
                (y_depth_weight - 1);
        }
        
        if (obj_list == null)
        {
        }
        else if (m_map_ins_obj.m_animation_list == obj_list)
        {
            // Animations stack above the building. With m_depth 95 they take 96, 97 and so on, or
            // 107, 108 and so on for idol banners and manors, staying just above their main asset.
            if (m_map_tile.m_server_type == MapServerConst.IDOL_BANNER || m_map_tile.m_server_type == MapServerConst.MANOR)
            {
                for (int i = 0; i < m_map_ins_obj.m_animation_list.Count; i ++)
                {
                    if (m_map_ins_obj.m_animation_list[i] != null)
                    {
                        m_ui_container[m_map_ins_obj.m_animation_list[i]].sortingOrder = (depth) + i + 12;  
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_map_ins_obj.m_animation_list.Count; i ++)
                {
                    if (m_map_ins_obj.m_animation_list[i] != null)
                    {
                        m_ui_container[m_map_ins_obj.m_animation_list[i]].sortingOrder = (depth) + i + 1;
                    }
                }
            }
        }
    }
    /// <summary>
    /// 选中指定坐标位置block
    /// </summary>
    /// <param name="coord">Coord.</param>
    public static void SelectLocalPos(Coord coord)
    {
        // Converts the coordinate to a tile id with CityModel and stores it as the shared
        // selection without redrawing.
        m_select_cur_pos = true;
        m_last_select_coord = CityModel.CoordToId(coord);
    }

    /// <summary>
    /// 更新depth和position
    /// </summary>
    void UpdateDepthAndPosition()
    {
        // Depth is y * 20 + x * 5, so tile (3, 4) gives 80 + 15 = 95.
        m_depth = m_map_tile.m_tile_coord.m_y * y_depth_weight + m_map_tile.m_tile_coord.m_x * x_depth_weight;
        // For tile id 2500600 as a heart block, depth rises by 25 per block size, e.g. 75 more for
        // size 3.
        if (m_map_tile.m_tile_id == 2500600 && m_map_tile.m_city_heart_type == CITY_HEART_TYPE.HEART_BLOCK)
        {
            m_depth += 25 * m_map_tile.m_block_size;
        }
    }
    /// <summary>
    /// 回收机制-----回收(若存在)
    /// </summary>
    /// <param name="parent">Parent.</param>
    void ReturnChild(Transform parent)
    {
        // Takes child 0 on each pass, so the loop ends only once every child has left parent. That
        // relies on the pool's Return detaching a child; other children are destroyed with
        // DestroyImmediate, which removes them at once instead of at frame end.
        while (parent.childCount > 0)
        {
            Transform trans = parent.GetChild(0);
            if (WorldMapCamera.m_gameobject_pool.Check(trans.name))
            {
                WorldMapCamera.m_gameobject_pool.Return(trans);
            }
            else
            {
                DestroyImmediate(trans.gameObject);
            }
        }
        // Emptying a root also calls PrefabCtrl.StopLoadPrefab for it, so every ReturnChild
        // reaches PrefabCtrl even when the root was already empty.
        PrefabCtrl.StopLoadPrefab(parent);
    }
    /// <summary>
    /// Works like GetChild but downloads from m_ani_path, and logs nothing when the download yields
    /// no object.
    /// </summary>
    void GetAniChild(Transform trans_parent, string asset_name, Callback<Transform> callback, bool is_particle = false)
    {
        //判断是需要clone还是复用
        if (WorldMapCamera.m_gameobject_pool.Check(asset_name))//可以复用
        {
            Transform trans = WorldMapCamera.m_gameobject_pool.Get(asset_name);
            if (callback != null)
            {
                trans.parent = trans_parent;
                trans.localPosition = Vector3.zero;
                trans.localScale = Vector3.one;
                callback(trans);
            }
        }
        else
        {
            PrefabCtrl.DownloadPrefab(m_ani_path + asset_name, (obj) =>
                {
                    if (obj != null)
                    {
                        WorldMapCamera.m_gameobject_pool.Add(obj);
                        Transform trans = WorldMapCamera.m_gameobject_pool.Get(asset_name);
                        if (is_particle)
                        {
                            Util.AdaptParticles(trans);
                        }
                        if (callback != null)
                        {
                            trans.parent = trans_parent;
                            trans.localPosition = Vector3.zero;
                            trans.localScale = Vector3.one;
                            m_ui_container[trans].sortingLayerID = PrefabCtrl.m_sortting_layer_id_default;
                            callback(trans);
                        }
                    }
                });
        }
    }
    /// <summary>
    /// Pooled names come from WorldMapCamera's pool at once, so the callback can run before
    /// GetChild returns. Other names are downloaded from m_asset_path + asset_name, added to the
    /// pool and then taken from it, and the callback runs later. Either way the instance is
    /// parented under trans_parent at zero position and unit scale; only downloaded instances also
    /// get their sorting layer reset to the default.
    /// </summary>
    void GetChild(Transform trans_parent, string asset_name, Callback<Transform> callback, bool warning = true, bool is_particle = false)
    {
        //判断是需要clone还是复用
        if (WorldMapCamera.m_gameobject_pool.Check(asset_name))//可以复用
        {
            Transform trans = WorldMapCamera.m_gameobject_pool.Get(asset_name);
            if (callback != null)
            {
                trans.parent = trans_parent;
                trans.localPosition = Vector3.zero;
                trans.localScale = Vector3.one;
                callback(trans);
            }
        }
        else
        {
            PrefabCtrl.DownloadPrefab(m_asset_path + asset_name, (obj) =>
                {
                    //clone
                    if (obj != null)
                    {
                        WorldMapCamera.m_gameobject_pool.Add(obj);
                        Transform trans = WorldMapCamera.m_gameobject_pool.Get(asset_name);
                        if (is_particle)//添加粒子特效
                        {
                            Util.AdaptParticles(trans);
                        }
                        if (callback != null)
                        {
                            trans.parent = trans_parent;
                            trans.localPosition = Vector3.zero;
                            trans.localScale = Vector3.one;
                            m_ui_container[trans].sortingLayerID = PrefabCtrl.m_sortting_layer_id_default;
                            callback(trans);
                        }
                    }
                    else
                    {
                        if (warning)
                        {
                            // Callers that pass warning false, as LoadMainAsset does, skip this
                            // log.
                            Debug.LogError("Not Exist:" + m_asset_path + asset_name);
                        }
                    }
                });
        }
    }
    
}
