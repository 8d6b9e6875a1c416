/*
 * Base class for NGUI windows. On first enable, OnEnable builds the container and finds the gem
 * labels. On every enable it swaps atlas sprites for loose textures in art mode, loads the shared
 * backgrounds, takes a camera from UICameraManeger at the window's depth, and starts a
 * once-per-second refresh of the gem count. OnDisable gives the camera back and records the node
 * count. Subclasses override the view_ methods and reach child objects through m_ui_container.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindowBaseView : BaseView
{
    public static string TEXTURE_PATH = "test_texture/";
    private int m_total_node;
    private int m_window_depth;
    public CameraQueueObj m_camera_obj;
    public TransContainer m_ui_container;
    private AdvDetail m_adv_detail;
    protected string m_item_path = "prefab/ui/ui_use_item/";
    private List<Transform> m_gem_tran_list = new List<Transform>();

    /// <summary>
    /// Setting the depth reacquires the camera at once so the new depth takes effect.
    /// </summary>
    public int window_depth
    {
        get
        {
            return m_window_depth;
        }
        set
        {
            m_window_depth = value;
            SetCamera(true);
        }
    }

    public override void view_init(Hashtable map)
    {
    }

    public override void view_uninit(Hashtable map)
    {
    }

    public override IEnumerator view_open(Hashtable map)
    {
        bool top = false;
        // A true top flag makes the window reacquire its camera, returning the old one with
        // consider_active false.
        if (map.Contains("top"))
        {
            top = (bool)map["top"];
        }
        if (top)
        {
            SetCamera(false);
        }
        yield break;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        yield break;
    }

    public IEnumerator view_gem_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("Iap", "action_open"), new Hashtable());
        yield break;
    }

    public virtual void OnEnable()
    {
        // m_trans is only null on the first enable, so the container and the gem label list are
        // built once.
        if (m_trans == null)
        {
            m_trans = transform;
            m_ui_container = new TransContainer(m_trans);
            m_gem_tran_list = Util.GetAllTrans(m_trans, "gem_btn");
        }
        // Sprites become textures only in art builds, and never for the named IAP window. AddSlide
        // runs after the swap so the sliders can find the new textures.
        if (Const.IS_ART && m_trans.name != "IapPromotedefault_uiwindow")
        {
            TransformSPToTex();
            SetTexture();
            AddSlide();
        }
        SetBackground();
        SetFrameFrontBg();
        m_trans.localPosition = Vector3.zero;
        SetCamera(true);
        // Cancelling first stops repeated enables from stacking several SetGems repeats.
        CancelInvoke("SetGems");
        InvokeRepeating("SetGems", 0.01f, 1f);
    }

    private void AddSlide()
    {
        UISlider[] slider_list = transform.GetComponentsInChildren<UISlider>();
        foreach (UISlider slider in slider_list)
        {
            UITexture[] tex_list = slider.GetComponentsInChildren<UITexture>();
            foreach (UITexture tex in tex_list)
            {
                string tex_name = tex.transform.name;
                // Textures are matched to slider roles by exact name only; textures with any other
                // name are ignored.
                if (tex_name == "fg_sp" || tex_name == "Foreground" || tex_name == "foreground" || tex_name == "hero_energy_fg")
                {
                    slider.foregroundWidget = tex;
                }
                else if (tex_name == "bg_sp" || tex_name == "Background" || tex_name == "backround" || tex_name == "hero_energy_bg")
                {
                    slider.backgroundWidget = tex;
                }
            }
        }
    }

    private void TransformSPToTex()
    {
        // Includes inactive children, unlike SetTexture and AddSlide.
        UISprite[] sprite_list = transform.GetComponentsInChildren<UISprite>(true);
        foreach (UISprite sprite in sprite_list)
        {
            // The sprite name is read before the sprite is destroyed, and it selects the texture
            // loaded from TEXTURE_PATH.
            string sp_name = sprite.spriteName;
            UISprite widget = Util.GetOneWidget<UISprite>(sprite.transform);
            UISpriteData sprite_data = widget.GetAtlasSprite();
            // Sprites with no atlas entry are left unchanged.
            if (sprite_data == null)
            {
                continue;
            }
            UITexture tex = sprite.gameObject.AddComponent<UITexture>();
            if (widget != null)
            {
                Vector3 local_pos = widget.transform.localPosition;
                tex.pivot = widget.pivot;
                tex.transform.localPosition = widget.transform.localPosition;
                tex.depth = widget.depth;
                tex.width = widget.width;
                tex.height = widget.height;
                tex.color = widget.color;
                tex.type = widget.type;
                tex.transform.localPosition = local_pos;
                // The border order is left, bottom, right, top, taken from the atlas sprite data
                // so sliced sprites keep their borders.
                tex.border = new Vector4(sprite_data.borderLeft, sprite_data.borderBottom, sprite_data.borderRight, sprite_data.borderTop);
                Object.DestroyImmediate(widget);
            }
            tex.mainTexture = LoadTexture(sp_name);
        }
    }

    public static Texture LoadTexture(string sp_name)
    {
        // Resources.Load returns null when no asset exists at that path.
        return (Texture)Resources.Load(TEXTURE_PATH + sp_name, typeof(Texture));
    }

    private void SetBackground()
    {
        List<Transform> root_list = Util.GetAllTransContains(m_trans, "window_bg_root");
        for (int i = 0; i < root_list.Count; i++)
        {
            // Each window_bg_root has its bg child centred and background icon 31 loaded into it.
            Transform bg = Util.GetTrans(root_list[i], "bg");
            if (bg != null)
            {
                UISprite sprite = bg.GetComponent<UISprite>();
                if (sprite != null)
                {
                    sprite.pivot = UIWidget.Pivot.Center;
                }
                int icon_id = 31;
                IconCtrl.LoadIcon(bg, DataUtil.GetIconName(ICON_TYPE.ICON_BG, icon_id), false);
            }
        }
    }

    private void SetFrameFrontBg()
    {
        List<Transform> root_list = Util.GetAllTransContains(m_trans, "frame_front_bg_root");
        for (int i = 0; i < root_list.Count; i++)
        {
            // Only roots that carry a UITexture get the frame icon.
            if (root_list[i].GetComponent<UITexture>() != null)
            {
                IconCtrl.LoadIcon(root_list[i], DataUtil.GetIconName(ICON_TYPE.ICON_BG, 32), false);
            }
        }
    }

    private void SetTexture()
    {
        UITexture[] tex_list = m_trans.GetComponentsInChildren<UITexture>();
        foreach (UITexture tex in tex_list)
        {
            // Reloads each active texture through IconCtrl by its current texture name, skipping
            // the one excluded name.
            if (tex.mainTexture != null && tex.mainTexture.name != null && tex.mainTexture.name != "1001-31")
            {
                IconCtrl.LoadIcon(tex.transform, tex.mainTexture.name, false);
            }
        }
    }

    private void SetCamera(bool consider_active = true)
    {
        // The previous camera is returned first so each window holds only one camera; the window
        // is then moved to the new camera's layer.
        if (m_camera_obj != null)
        {
            UICameraManeger.GetInstance().ReturnWindowCamera(m_camera_obj, consider_active);
        }
        m_camera_obj = UICameraManeger.GetInstance().GetCamera(m_trans, true, m_window_depth);
        Util.SetLayer(m_trans.gameObject, m_camera_obj.m_layer);
    }

    protected IEnumerator view_set_adv_info(Hashtable map)
    {
        m_adv_detail = (AdvDetail)map["adv_detail"];
        // An advert with the invalid id leaves the item untouched.
        if (m_adv_detail.m_id != AdvModel.INVALID_ID)
        {
            SetAdvItemValue();
        }
        yield break;
    }

    private void SetAdvItemValue()
    {
        AdvUtil.SetAdvItemValue(m_trans, m_adv_detail);
    }

    private IEnumerator view_refresh_adv_window(Hashtable map)
    {
        // Only a window that is showing advert content reopens the plugin named in the map,
        // passing refresh_adv false.
        if (m_ui_container["adv_info_content_root"] != null && m_ui_container["adv_info_content_root"].active)
        {
            string cur_plugin = (string)map["cur_plugin"];
            Debug.Log(cur_plugin);
            Hashtable hash_table = new Hashtable();
            hash_table.Add("refresh_adv", false);
            MsgManager.Broadcast(MsgHelper.Action(cur_plugin, "action_open"), hash_table);
        }
        yield break;
    }

    public virtual void OnDisable()
    {
        UICameraManeger.GetInstance().ReturnWindowCamera(m_camera_obj, true);
        // Set to null so a later SetCamera does not return the same camera twice.
        m_camera_obj = null;
        m_total_node = Util.GetChildCount(transform);
        // Non-release builds log windows with more than 500 nodes; TotalNodeCount reports the
        // count taken at the last disable.
        if (!Const.IS_RELEASE && m_total_node > 500)
        {
            LogUtil.OperateLog("PREFAB_NODE_STAT:" + transform.name + ", node:" + m_total_node);
        }
    }

    public int TotalNodeCount()
    {
        return m_total_node;
    }

    private void SetGems()
    {
        // The repeat stops itself once the window is inactive; OnEnable starts it again.
        if (!Util.GetActive(m_trans.gameObject))
        {
            CancelInvoke("SetGems");
        }
        else
        {
            string gems = Util.LongValueToCommaString(UserData.GetGems());
            for (int i = m_gem_tran_list.Count - 1; i >= 0; i--)
            {
                m_ui_container[m_gem_tran_list[i]].text = gems;
            }
        }
    }
}
