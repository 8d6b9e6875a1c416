//-----------------------------------------
//            窗口管理类
// 管理各窗口对象的缓存与使用
//-----------------------------------------

using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using Object = UnityEngine.Object;
using Transform = UnityEngine.Transform;
using GameObject = UnityEngine.GameObject;

/// <summary>
/// Windows are prefabs named plugin name plus "_uiwindow", instantiated under s_root and cached in
/// a capped pool. Their life cycle is driven by broadcasts such as action_init, action_close and
/// action_uninit, which the plugins handle.
/// </summary>
public class WindowManager : Manager
{
	/// <summary>
	/// Keys are full resource names such as "Horn_uiwindow", not plugin names.
	/// </summary>
	public static ObjectPool<string, Transform> s_window_pool;
	/// <summary>
	/// Pool capacity; once the pool holds this many windows, the pre-add callback evicts the closed
	/// ones.
	/// </summary>
	public static int MAX_WINDOW_NUM = 7;
	public static string s_root_name = "prefab/ui/UI_root";
	public static string s_window_path = "prefab/ui/ui_window/";
    public static string s_window_ipad_path = "prefab/ui/ui_window_ipad/";
    public static string s_window_other_path = "prefab/ui/ui_window_other/";
	public static string WINDOW_END = "_uiwindow";
	public static Transform s_root = null;

    /// <summary>
    /// Extra upward shift applied to footers and scroll areas when NeedAdjustOffsetUpWindow holds.
    /// </summary>
    public static int offset_up_height = 110;

    /// <summary>
    /// Maps plugin name to the boxed WindowSize last passed to ReAdjustPluginTrans; that size
    /// becomes the base for the next readjustment.
    /// </summary>
    static Hashtable window_size = new Hashtable();

    /// <summary>
    /// Caches plugin to window-name strings for GetAtive, so the suffix is concatenated once per
    /// plugin.
    /// </summary>
    static Dictionary<string, string> m_plugin_to_win_name = new Dictionary<string, string>();

    static List<string> m_only_main_ignore_window_list = null;
    static List<string> m_only_openwith_ignore_window_list = null;
    static List<string> m_can_action_ignore_list = null;//IsCanActionTweenPlay专用
    /// <summary>
    /// Windows in this list are protected from eviction by WindowCanRemove until the end message
    /// arrives.
    /// </summary>
    static List<Transform> m_opening_window_list = new List<Transform>();//action_open未结束的窗口(等待应答时仍未显示)
	
	/// <summary>
	/// Must run before any other method, since s_window_pool and s_root stay null until it does.
	/// </summary>
	public static void Init()
	{
		s_window_pool = new ObjectPool<string, Transform>(MAX_WINDOW_NUM);
		s_window_pool.HandlePreAddCallback = new ObjectPool<string, Transform>.HandleAddFunc(WindowPreAddCallback);
		s_window_pool.CanRemove = new ObjectPool<string, Transform>.MatchFunc(WindowCanRemove);
		s_window_pool.HandleRemove = new ObjectPool<string, Transform>.HandleFunc(WindowRemove);
		// These two listeners keep m_opening_window_list in step with the open begin and end
		// messages.
		MsgManager.AddListener("window_action_open:begin", WindowOpenBegin);
		MsgManager.AddListener("window_action_open:end", WindowOpenEnd);
		s_root = ResourceManager.LoadInstantiate(s_root_name).transform;
        s_root.localPosition = s_root.localPosition + Vector3.up * 100;
        UICameraManeger.GetInstance().Init(s_root);
	}
    public static void UnInit()
    {
        // Each cached window gets action_uninit under its plugin name, e.g. key "Horn_uiwindow"
        // addresses plugin Horn.
        foreach (var item in s_window_pool.GetObjectHash())
        {
            MsgManager.Broadcast(MsgHelper.Action(item.Key.Replace(WindowManager.WINDOW_END, string.Empty), "action_uninit"), null);
        }
        s_window_pool.Clear();
        window_size.Clear();
        m_opening_window_list.Clear();
        // Destroying the root also destroys every window instantiated beneath it.
        UnityEngine.Object.DestroyImmediate(s_root.gameObject);
    }
	/*
	 * 获得窗口对象，如果force为true则当界面不存在时会强制加载
	 * plugin_name    :插件名 eg:Horn
	 * force          :强制加载，true表示强制加载
	 * obj_name:       :资源名 eg:Horn_uiwindow
	 * */
	public static Transform GetPluginTrans(string plugin_name, bool force, string obj_name = "")
	{
		Transform trans = null;

		if(obj_name == string.Empty)
		{
			obj_name = plugin_name + WINDOW_END;
		}

		// A cached window is returned without reloading; on a miss without force the result stays
		// null.
		if(!s_window_pool.GetObject(obj_name, ref trans))
		{
			if(force)
			{
                GameObject obj = null;
                int adjust_height = 1334;
                // The height/width ratio picks the prefab folder. For example, 2048x1536 gives
                // 1.33, below 1.45, so the ipad folder is used with base height 1000. 2436x1125
                // gives 2.17, above 1.78, so the other folder is used. Ratios in between go
                // straight to the default folder.
                double screen_prop = ((double)Screen.height) / Screen.width;
                if (screen_prop < 1.45)
                {
                    Debug.LogError("Load ipad window:" + obj_name);
                    obj = ResourceManager.LoadInstantiate(s_window_ipad_path + obj_name);
                    adjust_height = 1000;
                }
                else if (screen_prop > 1.78)
                { 
                    Debug.LogError("Load other window" + obj_name);
                    obj = ResourceManager.LoadInstantiate(s_window_other_path + obj_name);
                }

                // A missing variant prefab falls back to the default folder, and the base height
                // returns to 1334 to match it.
                if (obj == null)
                {
                    obj = ResourceManager.LoadInstantiate(s_window_path + obj_name);
                    adjust_height = 1334;
                }

				if(obj == null)
				{
					Debuger.LogError("[GetPluginTrans]: window not exist! : " + plugin_name);
					return null;
				}
				trans = obj.transform;
				trans.parent = s_root;
				trans.localScale = Vector3.one;
				trans.localPosition = Vector3.zero;
                // The layout is adjusted once, before the window enters the pool;
                // ReAdjustPluginTrans handles later size changes.
                AdjustWindowSize(ref trans, Screen.height, Screen.width, adjust_height);
				s_window_pool.AddObject(obj_name, trans);

                // New windows start hidden; action_init lets the plugin bind to the transform
                // before any open.
                Util.SetActive(trans, false);
                Hashtable param = new Hashtable();
                param.Add("trans", trans);
                MsgManager.Broadcast(MsgHelper.Action(plugin_name, "action_init"), param);
			}
		}
        return trans;
	}

    public static bool NeedAdjustOffsetUpWindow(Transform trans)
    {
        // The offset applies only after login and outside DragonScene; the Iap and Tip windows are
        // always exempt.
        bool needAdj = DataManager.LoginOver && SceneManager.GetCurScene() != "DragonScene";
        if (needAdj) {//especial handle
            if (trans.name == "Iap_uiwindow" || trans.name == "Tip_uiwindow") {
                return false;
            }
        }
        return needAdj;
    }

    /// <summary>
    /// Stretches a layout designed at baseWidth x baseHeight to the screen's aspect. changeH is the
    /// design height the screen implies at the design width. For example, with base 750x1334 and a
    /// 1125x2436 screen, changeH = 750*2436/1125 = 1624 and addV = 290, so headers move up 145 and
    /// footers down 145. A wider screen gives a negative addV and shrinks the layout instead.
    /// </summary>
    static void AdjustWindowSize(ref Transform uiwindow, int sHeight, int sWidth, int baseHeight = 1334, int baseWidth = 750, bool has_adjusted = false)
    {
        // Main and Hero windows are never adjusted here.
        if (uiwindow.name == "Main_uiwindow" || uiwindow.name == "Hero_uiwindow")
        {
            return ;
        }

        int baseH = baseHeight;
        int baseW = baseWidth;

        // Integer arithmetic truncates, and a zero width throws DivideByZeroException.
        int changeH = baseW * sHeight / sWidth;
        int addV = changeH - baseH;

        // has_adjusted is true on the readjust path, which keeps the upward offset from being
        // applied a second time.
        bool need_offset = NeedAdjustOffsetUpWindow(uiwindow) && !has_adjusted;

        for(int i = 0, len = uiwindow.childCount; i < len; i ++)
        {
            Transform child = uiwindow.GetChild(i);
            // Only direct children whose names contain "_page" are scanned. Their children are
            // classified by substring, checked in the order header, footer, content.
            if(child.name.Contains("_page"))
            {
                for(int j = 0, clen = child.childCount; j < clen; j ++)
                {
                    Transform c = child.GetChild(j);
                    if(c.name.Contains("header") || c.name.Contains("Header"))
                    {
                        c.localPosition += new Vector3(0, addV/2f, 0);
                    }
                    else if(c.name.Contains("footer") || c.name.Contains("Footer"))
                    {
                        c.localPosition += new Vector3(0, -1f*addV/2f, 0);
                        // The footer first moves down with the taller screen, then rises by
                        // offset_up_height.
                        if (need_offset) {
                            c.localPosition += new Vector3(0, offset_up_height, 0);
                        }
                    }
                    else if(c.name.Contains("content") || c.name.Contains("Content"))
                    {
                        List<Transform> temp_trans_list = null;
                        temp_trans_list = Util.GetAllTransContains(c, "_list_panel");
                        foreach(var temp_trans in temp_trans_list)
                        {
                            BoxCollider collider = temp_trans.GetComponent<BoxCollider>();
                            if(collider != null)
                            {
                                // Each collider grows by addV. With the offset, the center rises
                                // by half the offset and the size shrinks by the full offset, so
                                // the top edge stays put and the bottom edge rises by
                                // offset_up_height.
                                collider.size += new Vector3(0,addV,0);
                                if (need_offset) {
                                    collider.center += new Vector3(0, offset_up_height/2f, 0);
                                    collider.size -= new Vector3(0,offset_up_height,0);
                                }
                            }
                        }


                        // Several viewports can share an anchor transform. The set makes each
                        // shared corner move only once rather than once per viewport.
                        Hashtable temp_pos_set = new Hashtable();
                        temp_trans_list = Util.GetAllTransContains(c, "_scroll_camera");
                        foreach(var temp_trans in temp_trans_list)
                        {
                            UIViewport viewport = temp_trans.GetComponent<UIViewport>();
                    
                            Transform topleft = viewport.topLeft;
                            if(!temp_pos_set.Contains(topleft))
                            {
                                topleft.localPosition += new Vector3(0,addV/2f,0);
                                temp_pos_set.Add(topleft,string.Empty);
                            }

                            Transform bottomright = viewport.bottomRight;
                            if(!temp_pos_set.Contains(bottomright))
                            {
                                // Only the bottom-right anchor takes the offset, so the visible
                                // scroll area shortens from below, matching the colliders.
                                bottomright.localPosition += new Vector3(0,-1f*addV/2f,0);
                                temp_pos_set.Add(bottomright,string.Empty);
                                if (need_offset) {
                                    bottomright.localPosition += new Vector3(0, offset_up_height, 0);
                                }
                            }

                            BoxCollider collider = temp_trans.GetComponent<BoxCollider>();
                            if(collider)
                            {
                                collider.size += new Vector3(0,addV,0);
                                if (need_offset) {
                                    collider.center += new Vector3(0, offset_up_height/2f, 0);
                                    collider.size -= new Vector3(0,offset_up_height,0);
                                }
                            }
                        }

                        temp_trans_list = Util.GetAllTransContains(c, "_scroll_view");
                        foreach(var temp_trans in temp_trans_list)
                        {
                            BoxCollider collider = temp_trans.GetComponent<BoxCollider>();
                            if(collider)
                            {
                                collider.size += new Vector3(0,addV,0);
                                if (need_offset) {
                                    collider.center += new Vector3(0, offset_up_height/2f, 0);
                                    collider.size -= new Vector3(0,offset_up_height,0);
                                }
                            }
                        }

                        temp_trans_list = Util.GetAllTransContains(c, "_moving_panel");
                        foreach(var temp_trans in temp_trans_list)
                        {
                            // Moving panels shift up by half of addV, plus half the offset when it
                            // applies.
                            temp_trans.localPosition += new Vector3(0,addV/2f,0);
                            if (need_offset) {
                                temp_trans.localPosition += new Vector3(0, offset_up_height/2f, 0);
                            }
                        }

                        List<Transform> content_trans_list = Util.GetAllTransContains(c, "_content_bg");
                        for(int ii = 0; ii < content_trans_list.Count;ii ++)
                        {
                            Transform temp_trans = content_trans_list[ii];
                            UIWidget widgeta = temp_trans.GetComponent<UIWidget>();
                            Vector2 on = widgeta.localSize;
                            Vector2 ps = widgeta.localCenter;
                            Vector3 pos = temp_trans.localPosition;
                            Vector2 temp_size = new Vector2(on.x, on.y + addV);
                            // The new rect keeps the old bottom edge: ps.y - (h+addV)/2 + addV/2 =
                            // ps.y - h/2. The height grows by addV, so only the top edge moves.
                            widgeta.SetRect(ps.x - temp_size.x / 2f, ps.y - temp_size.y / 2f + addV / 2f, temp_size.x, temp_size.y);
                            // Restores the position captured before SetRect, so only the widget's
                            // rect changes.
                            temp_trans.localPosition = pos;
                        }
                    }
                }
            }

            if(child.name.Contains("pop_window_down_root"))
            {
                // Pop-down roots move down by half of addV to stay at the screen's bottom edge.
                child.localPosition -= new Vector3(0,addV/2f,0);

                Transform mask = Util.GetTrans(child, "ui_mask_layer");
                if(mask != null)
                { 
                    // Const.IS_ART selects whether the mask is a UITexture or a UISprite. Either
                    // way it gets a bottom pivot and the full implied height changeH.
                    if(Const.IS_ART)
                    {
                        UITexture bg_art = mask.GetComponent<UITexture>();
                        if (bg_art != null)
                        {
                            bg_art.pivot = UIWidget.Pivot.Bottom;
                            bg_art.height = changeH;
                        }
                    }
                    else
                    {
                        UISprite asd = mask.GetComponent<UISprite>();
                        if (asd != null)
                        {
                            asd.pivot = UIWidget.Pivot.Bottom;
                            asd.height = changeH;
                        }
                    }
                    BoxCollider asd2 = mask.GetComponent<BoxCollider>();
                    if(asd2 != null)
                    {
                        asd2.center += new Vector3(0,baseH/2f,0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works only on windows already cached. The base size is the size stored by the previous call,
    /// or the screen size the first time, so repeated calls adjust relative to the last result.
    /// </summary>
    public static Transform ReAdjustPluginTrans(string plugin_name, int height, int width)
    {
        Transform trans = null;
        string obj_name = plugin_name + WINDOW_END;
        if (s_window_pool.GetObject(obj_name, ref trans))
        {
            WindowSize cur_sz;
            if (window_size.ContainsKey(plugin_name)) {
                cur_sz = (WindowSize)window_size[plugin_name];
                window_size.Remove(plugin_name);
            } else {
                cur_sz.height = Screen.height;
                cur_sz.width = Screen.width;
            }
            AdjustWindowSize(ref trans, height, width, cur_sz.height, cur_sz.width, true);
            // The key was removed above whenever present, so this branch always runs and records
            // the new size.
            if (!window_size.ContainsKey(plugin_name)) {
                cur_sz.height = height;
                cur_sz.width = width;
                window_size.Add(plugin_name, cur_sz);
            }
            // Integer halves set the vertical position, e.g. screen height 1334 and height 1000
            // give 667 - 500 = 167.
            trans.localPosition = new Vector3(trans.localPosition.x, Screen.height/2 - height/2, trans.localPosition.z);
            Debug.Log(Screen.height + " --- "+ (Screen.height/2 - height/2));
            s_window_pool.AddObject(obj_name, trans);
        }
        return trans;

    }

	/*
	 * 删除预回调函数
	 * */
	private static void WindowPreAddCallback()
	{
        // Runs when the pool is at capacity. It collects every removable window that has a
        // WindowBaseView and deletes all of them, not just one. Windows lacking that component are
        // logged and never evicted here.
        if (s_window_pool.GetObjectSize() >= MAX_WINDOW_NUM)
        {
            List<NodeStat> remove = new List<NodeStat>();
            foreach (KeyValuePair<string, Transform> pair in s_window_pool.GetObjectHash())
            {
                if (WindowCanRemove(pair.Key, pair.Value))
                {
                    var bws = pair.Value.GetComponent<WindowBaseView>();
                    if (bws == null)
                    {
                        Debug.LogError("PREFAB_ERROR_NO_WindowBaseView:" + pair.Key);
                    }
                    else
                    {
                        NodeStat node;
                        node.node = bws.TotalNodeCount();
                        node.name = pair.Key;
                        remove.Add(node);
                    }
                    
                }
            }
            if (remove.Count > 0)
            {
                // The sort is descending by node count, e.g. counts 50, 200 and 120 are deleted in
                // the order 200, 120, 50.
                remove.Sort(delegate(NodeStat x, NodeStat y){
                    return y.node.CompareTo(x.node);
                });
                foreach (var item in remove)
                {
                    s_window_pool.DeleteObject(item.name);
                }
            }
        }
	}

    /// <summary>
    /// Pairs a pool key with its view's node count so candidates can be sorted.
    /// </summary>
    struct NodeStat
    {
        public int node;
        public string name;
    }
    /// <summary>
    /// Stored boxed in window_size and unboxed by cast in ReAdjustPluginTrans.
    /// </summary>
    struct WindowSize
    {
        public int height;
        public int width;
    }

    static bool WindowCanRemove(string name, Transform trans)
    {
        // A window is evictable only if it is hidden, not whitelisted and not mid-open.
        if (trans.gameObject.activeSelf || IsWhiteListWindow(name) || m_opening_window_list.Contains(trans))
            return false;

        return true;
    }

    /*
     * 窗口打开中(action_open等待应答时窗口还未显示)，不作为已关闭的窗口删除
     * */
    static void WindowOpenBegin(Hashtable param)
    {
        // The message parameter must hold the window transform under "trans"; a missing key fails
        // the cast only when the value is the wrong type, and otherwise adds null.
        m_opening_window_list.Add((Transform)param["trans"]);
    }

    static void WindowOpenEnd(Hashtable param)
    {
        m_opening_window_list.Remove((Transform)param["trans"]);
    }

    /*
     * 窗口是否正在打开(action_open未结束)
     * */
    public static bool IsOpening(Transform trans)
    {
        return m_opening_window_list.Contains(trans);
    }

    static bool IsWhiteListWindow(string name)
    {
        // Chat_uiwindow is never evicted, and RemoveAllWindow never removes it.
        return name.Equals("Chat_uiwindow");
    }
	/*
	 * 删除回调函数
	 * */
	private static void WindowRemove(string name, Transform trans)
	{
		// A still-active window is put back into the pool instead of being destroyed; RemoveWindow
		// hides the window first, so its deletions always reach the destroy branch.
		if(trans.gameObject.activeSelf)
		{
            s_window_pool.AddObject(name, trans);
		}
		else
		{
			//DestroyImmediate 防止ui相机重绘造成的内存问题
			UnityEngine.Object.DestroyImmediate(trans.gameObject);
		}
	}

	/*
	 * 删除对象
	 * */
	public static void RemoveWindow(string name)
	{
		// Expects the full key such as "Horn_uiwindow"; names not in the pool are ignored.
		if(s_window_pool.ContainsKey(name))
		{
			s_window_pool[name].gameObject.SetActive(false);
			s_window_pool.DeleteObject(name);
		}
	}

    public static bool CheckIsAllClose(List<string> not_close)
    {
        bool all_close = true;
        if (s_root == null)
        {
            return all_close;
        }
        
        for (int i = 0, len = s_root.childCount; i < len; ++i)
        {
            Transform child = s_root.GetChild(i);
            // Children without the window suffix, and names listed in not_close, never count as
            // open; the loop stops at the first active window.
            if (child.name.EndsWith(WINDOW_END) && !not_close.Contains(child.name) && child.gameObject.activeSelf)
            {
                all_close = false;
                break;
            }
        }
        return all_close;
    }

	/*
	 * 关闭窗口
	 * */
	public static void CloseAllWindow(List<string> not_close)
	{
		if(s_root == null)
		{
			return;
		}
		
		// Closing only broadcasts action_close; each plugin does its own hiding.
		for(int i = s_root.childCount - 1; i >= 0; i --)
		{
			Transform child = s_root.GetChild(i);
			if(child.name.EndsWith(WINDOW_END) && !not_close.Contains(child.name) && child.gameObject.activeSelf)
			{
                string cur_action = MsgHelper.Action(child.name.Replace(WINDOW_END, string.Empty), "action_close");
                MsgManager.Broadcast(cur_action, null);
			}
		}
	}

    public static void RemoveAllWindow(List<string> not_remove)
    {
        if (s_root == null)
        {
            return;
        }
        // Iterates backwards because RemoveWindow can destroy children at once, which shrinks
        // childCount; going from the end keeps the unvisited indices valid.
        for (int i = s_root.childCount - 1; i >= 0; i--)
        {
            Transform child = s_root.GetChild(i);
            if (child.name.EndsWith(WINDOW_END) && !not_remove.Contains(child.name) && !IsWhiteListWindow(child.name))
            {
                if (child.gameObject.activeSelf)
                {
                    string cur_action = MsgHelper.Action(child.name.Replace(WINDOW_END, string.Empty), "action_close");
                    MsgManager.Broadcast(cur_action, null);
                }
                // Active windows get action_close first and are then hidden and deleted from the
                // pool.
                RemoveWindow(child.name);
            }
        }
    }
	/*
	 * 获取窗口活动状态
	 * */
	public static bool GetAtive(string plugin)
	{
		if(s_root == null)
		{
			return false;
		}
        
        if (!m_plugin_to_win_name.ContainsKey(plugin))
            m_plugin_to_win_name.Add(plugin, plugin + WINDOW_END);

        var s_name = m_plugin_to_win_name[plugin];

        for (int i = 0, len = s_root.childCount; i < len; ++i)
		{
			Transform child = s_root.GetChild(i);
			// Returns the state of the first child with the exact name; no matching child reads as
			// inactive.
			if (child.name == s_name)
			{
				return child.gameObject.activeSelf;
			}
		}
		return false;
	}

    /*
 * 获取iappromote窗口活动状态
 * */
    public static bool GetIapPromoteActive()
    {
        for (int i = 0, len = s_root.childCount; i < len; ++i)
        {
            Transform child = s_root.GetChild(i);
            // Any child name starting with "IapPromote" matches, whether or not it has the window
            // suffix.
            if (child.name.StartsWith("IapPromote"))
            {
                return child.gameObject.activeSelf;
            }
        }
        return false;
    }

	/*
	 * 判断当前某个界面是否是打开状态
	 * */
	public static bool IsOnlyMainSceneOpen()
	{
		if(s_root == null)
		{
			return false;
		}

        // The ignore list is built lazily on first use and kept for later calls.
        if (m_only_main_ignore_window_list == null)
        {
            m_only_main_ignore_window_list = new List<string>();
            m_only_main_ignore_window_list.Add("Effect_uiwindow");
            m_only_main_ignore_window_list.Add("Main_uiwindow");
            m_only_main_ignore_window_list.Add("MainMetro_uiwindow");
            m_only_main_ignore_window_list.Add("Tip_uiwindow");
        }

		for(int i = 0, len = s_root.childCount; i < len; ++i)
		{
			Transform child = s_root.GetChild(i);
			// Returns true only when every active window is in the ignore list; a missing root
			// gives false.
			if(child.name.EndsWith(WINDOW_END) && !m_only_main_ignore_window_list.Contains(child.name) && child.gameObject.activeSelf)
			{
				return false;
			}
		}
		return true;
	}

    /*
 * 判断当前除某个界面是否是打开状态
 * */
    public static bool IsOnlyOpenWithWindow(string only_window_name)
    {
        if (s_root == null)
        {
            return false;
        }

        if (m_only_openwith_ignore_window_list == null)
        {
            m_only_openwith_ignore_window_list = new List<string>();
            m_only_openwith_ignore_window_list.Add("Effect_uiwindow");
            m_only_openwith_ignore_window_list.Add("Main_uiwindow");
            m_only_openwith_ignore_window_list.Add("Tip_uiwindow");
            m_only_openwith_ignore_window_list.Add("MainMetro_uiwindow");
        }

        bool find_current_open = false;
        for (int i = 0, len = s_root.childCount; i < len; ++i)
        {
            Transform child = s_root.GetChild(i);
            // Prefix match: "Hero" also matches "HeroDetail_uiwindow". Every matching child must
            // be active, any other active window outside the ignore list fails, and no match at
            // all returns false.
            if (child.name.StartsWith(only_window_name))
            {
                find_current_open = true;
                if (!child.gameObject.activeSelf)
                {
                    return false;
                }
            }
            else if (child.name.EndsWith(WINDOW_END) && !m_only_openwith_ignore_window_list.Contains(child.name) && child.gameObject.activeSelf)
            {
                return false;
            }
        }
        return find_current_open;
    }
	/*
	 * 判断当前某个界面是否是打开状态
	 * */
	public static bool IsCanActionTweenPlay()
	{
		if(s_root == null)
		{
			return false;
		}

        if (m_can_action_ignore_list == null)
        {
            m_can_action_ignore_list = new List<string>();
            m_can_action_ignore_list.Add("Effect_uiwindow");
            m_can_action_ignore_list.Add("Main_uiwindow");
            m_can_action_ignore_list.Add("MainMetro_uiwindow");
            m_can_action_ignore_list.Add("Tip_uiwindow");
            m_can_action_ignore_list.Add("Mask_uiwindow");
            m_can_action_ignore_list.Add("QuestGuide_uiwindow");

            // This list is broader than the other ignore lists, so guide and map windows do not
            // block tweens.
            m_can_action_ignore_list.Add("NewHandGuide_uiwindow");//新手引导
            m_can_action_ignore_list.Add("WorldmapTile_uiwindow");//地图切换
            m_can_action_ignore_list.Add("MapNestTile_uiwindow");
            m_can_action_ignore_list.Add("MapMonster_uiwindow");
            m_can_action_ignore_list.Add("TaskEncourage_uiwindow");
        }

		for(int i = 0, len = s_root.childCount; i < len; ++i)
		{
			Transform child = s_root.GetChild(i);
			if(child.name.EndsWith(WINDOW_END) && !m_can_action_ignore_list.Contains(child.name) && child.gameObject.activeSelf)
			{
				return false;
			}
		}
		return true;
	}

    public static bool IsNoFullWindowBeyondMain()
    {
        if (s_root == null)
        {
            return false;
        }
        
        for (int i = 0, len = s_root.childCount; i < len; ++i)
        {
            Transform child = s_root.GetChild(i);
            // Checks every child, with or without the window suffix; UiUtil decides what counts as
            // full screen.
            if (child.gameObject.activeSelf && UiUtil.IsFullScreenWindow(child))
            {
                return false;
            }
        }
        return true;
    }

    public static bool IsNoFullWindowBeyondIap()
    {
        if (s_root == null)
        {
            return false;
        }

        for (int i = 0, len = s_root.childCount; i < len; ++i)
        {
            Transform child = s_root.GetChild(i);
            // Both Iap windows are exempt, so only other full-screen windows block.
            if (child.name != "Iap_uiwindow" && child.name != "IapPromotedefault_uiwindow" && child.gameObject.activeSelf && UiUtil.IsFullScreenWindow(child))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Walks up the parents until a name ends with the suffix, e.g. a button under "Horn_uiwindow"
    /// yields "Horn". With no such ancestor the result is empty.
    /// </summary>
    public static string GetWindowName(Transform trans)
    {
        string name = trans.name;
        while (!name.EndsWith(WindowManager.WINDOW_END))
        {
            trans = trans.parent;
            if (trans == null) 
            {
                break;
            }
            name = trans.name;
        }
        if (trans != null && name.EndsWith(WindowManager.WINDOW_END))
        {
            return name.Replace(WindowManager.WINDOW_END, string.Empty);
        }
        return string.Empty;
    }

    public static bool IsForgeTypeWindowOpen()
    {
        if (s_root == null)
        {
            return false;
        }

        for (int i = 0, len = s_root.childCount; i < len; ++i)
        {
            Transform child = s_root.GetChild(i);
            // A window counts only if its name has the suffix and starts with "Forge".
            if (child.name.EndsWith(WINDOW_END) 
                && child.name.StartsWith("Forge") 
                && child.gameObject.activeSelf)
            {
                return true;
            }
        }
        return false;
    }

    public static List<Transform> GetAllWindow()
    {
        // A missing root yields an empty list, never null.
        List<Transform> children = new List<Transform>(); 
        if (s_root == null)
        {
            return children;
        }

        for (int i = 0, len = s_root.childCount; i < len; ++i)
        {
            Transform child = s_root.GetChild(i);
            if (child.name.EndsWith(WINDOW_END))
            {
                children.Add(child);
            }
        }
        return children;
    }


    /*
     * 窗口动作名
     * */
    public static class WindowAction
    {
        public const string action_open = "action_open";
        public const string action_close = "action_close";
        public const string action_confirm_close = "action_confirm_close";
    }

    /*
     * 获得已加载的窗口对象，不存在时为null
     * */
    public static Transform GetPluginTrans(string plugin_name)
    {
        // Never loads: returns null for windows not yet in the pool.
        return GetPluginTrans(plugin_name, false);
    }
}
