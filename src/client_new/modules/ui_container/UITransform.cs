//-----------------------------------------
//            界面节点
// 包装一个界面节点，按名字查找子孙节点，并读写节点上NGUI控件的常用属性
//-----------------------------------------

using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UITransform
{
	/// <summary>
	/// Matches a capitalised word, digits and N or B at the very end of a style name, e.g.
	/// "TitleRed24B" gives "Red", "24", "B"; earlier text is ignored.
	/// </summary>
	static Regex LABEL_STYLE_REGEX = new Regex(@"([A-Z][a-z]+)(\d+)([NB])$");

	Transform m_trans;
	/// <summary>
	/// Name cache for this[string]: a key is the name or path as asked, and an entry whose node was
	/// destroyed is replaced on the next lookup.
	/// </summary>
	Dictionary<string, UITransform> m_child_hash = new Dictionary<string, UITransform>();
	string m_icon = string.Empty;
	/// <summary>
	/// Zero or below means no limit; LimitTexSize uses m_limit_tex_size first and the relative size
	/// only when that is unset.
	/// </summary>
	float m_limit_tex_size = 0;
	float m_limit_relative_size = 0;
	/// <summary>
	/// Widget size taken the first time a limit is applied; Vector2.zero means it has not been
	/// taken yet.
	/// </summary>
	Vector2 m_origin_size = Vector2.zero;
	LabelStyle m_label_style;
	Reward m_reward;

	public UITransform(Transform trans)
	{
		m_trans = trans;
	}

	/*
	 * 名为name的子孙节点，找不到时为null
	 * */
	public UITransform this[string name]
	{
		get
		{
			if (m_trans == null || name == null)
			{
				return null;
			}
			UITransform child = null;
			// Unity's == reports a destroyed Transform as null, so a stale cache entry falls
			// through to a new search.
			if (m_child_hash.TryGetValue(name, out child) && child.m_trans != null)
			{
				return child;
			}
			// The breadth-first search matches a single node name, shallowest first;
			// Transform.Find then handles paths such as "a/b", which it resolves starting from the
			// direct children.
			Transform trans = FindChild(m_trans, name);
			if (trans == null)
			{
				trans = m_trans.Find(name);
			}
			if (trans == null)
			{
				return null;
			}
			child = new UITransform(trans);
			// Cached under the requested string, so the same node looked up by name and by path
			// holds two entries.
			m_child_hash[name] = child;
			return child;
		}
	}

	public UITransform this[Transform trans]
	{
		get
		{
			if (trans == null)
			{
				return null;
			}
			// Never cached: each call makes a fresh wrapper, so icon, limits, reward and
			// labelStyle set through one wrapper are not seen by another.
			return new UITransform(trans);
		}
	}

	/// <summary>
	/// Only descendants are compared, never root itself; at one depth the lower child index wins,
	/// e.g. two "btn" nodes under children 0 and 1 return the one under child 0.
	/// </summary>
	static Transform FindChild(Transform root, string name)
	{
		Queue<Transform> queue = new Queue<Transform>();
		queue.Enqueue(root);
		while (queue.Count > 0)
		{
			Transform cur = queue.Dequeue();
			for (int i = 0; i < cur.childCount; i++)
			{
				Transform child = cur.GetChild(i);
				if (child.name == name)
				{
					return child;
				}
				queue.Enqueue(child);
			}
		}
		return null;
	}

	#region 节点
	public Transform transform
	{
		get { return m_trans; }
	}

	public GameObject gameObject
	{
		get { return m_trans.gameObject; }
	}

	public Transform parent
	{
		get { return m_trans.parent; }
		set { m_trans.parent = value; }
	}

	public bool active
	{
		// Goes through NGUITools, while selfActive reads and writes only the GameObject's own
		// flag.
		get { return NGUITools.GetActive(m_trans.gameObject); }
		set { NGUITools.SetActive(m_trans.gameObject, value); }
	}

	public bool selfActive
	{
		get { return m_trans.gameObject.activeSelf; }
		set { m_trans.gameObject.SetActive(value); }
	}

	public int layer
	{
		get { return m_trans.gameObject.layer; }
		set { Util.SetLayer(m_trans.gameObject, value); }
	}

	/*
	 * 显示这个节点，隐藏同级的节点；父节点的TabGroupGameobject列出这个节点时，只切换该组的页签
	 * */
	public void SetTab()
	{
		Transform parent_trans = m_trans.parent;
		TabGroupGameobject[] group = parent_trans != null ? parent_trans.GetComponents<TabGroupGameobject>() : null;
		// Only the parent's first TabGroupGameobject is checked; when it lists this node, the
		// switch is left to it and no sibling is touched here.
		if (group != null && group.Length > 0 && group[0].m_tab.Contains(m_trans))
		{
			group[0].SetTab(m_trans);
			return;
		}
		if (parent_trans != null)
		{
			// Otherwise every other sibling is hidden, whatever it is; with no parent, only this
			// node is shown.
			for (int i = 0; i < parent_trans.childCount; i++)
			{
				Transform child = parent_trans.GetChild(i);
				if (child != m_trans)
				{
					child.gameObject.SetActive(false);
				}
			}
		}
		m_trans.gameObject.SetActive(true);
	}

	/*
	 * 选中这个按钮，同级按钮取消选中
	 * */
	public void SetButton()
	{
		Transform parent_trans = m_trans.parent;
		if (parent_trans != null)
		{
			// Every sibling gets status false, not only those that are buttons.
			for (int i = 0; i < parent_trans.childCount; i++)
			{
				Transform child = parent_trans.GetChild(i);
				if (child != m_trans)
				{
					ButtonGroup.SetButtonStatus(child, false);
				}
			}
		}
		ButtonGroup.SetButtonStatus(m_trans, true);
	}
	#endregion

	#region 点击
	public BoxCollider boxcollider
	{
		get { return m_trans.GetComponent<BoxCollider>(); }
	}

	/*
	 * 节点及子节点是否可点击
	 * */
	public bool clickable
	{
		get
		{
			// The getter reads only this node's collider, while the setter below reaches all
			// descendants, inactive ones too; a node without its own collider reads false even
			// when its children can be clicked.
			BoxCollider collider = m_trans.GetComponent<BoxCollider>();
			return collider != null && collider.enabled;
		}
		set
		{
			BoxCollider[] colliders = m_trans.GetComponentsInChildren<BoxCollider>(true);
			for (int i = 0; i < colliders.Length; i++)
			{
				colliders[i].enabled = value;
			}
		}
	}

	/*
	 * 只有节点自身是否可点击
	 * */
	public bool self_clickable
	{
		get
		{
			BoxCollider collider = m_trans.GetComponent<BoxCollider>();
			return collider != null && collider.enabled;
		}
		set
		{
			BoxCollider collider = m_trans.GetComponent<BoxCollider>();
			if (collider != null)
			{
				collider.enabled = value;
			}
		}
	}

	public EventDelegate.Callback touchCallBack
	{
		set
		{
			EventDelegate.Callback call_back = value;
			// Assignment replaces any earlier click handler on this node, so only the last
			// callback set here runs; setting null makes clicks do nothing.
			UIEventListener.Get(m_trans.gameObject).onClick = delegate(GameObject go)
			{
				if (call_back != null)
				{
					call_back();
				}
			};
		}
	}
	#endregion

	#region 文字
	UILabel label
	{
		get { return m_trans.GetComponent<UILabel>(); }
	}

	public string text
	{
		get
		{
			// An input field wins over a label, so a node with both reads and writes the input's
			// value.
			UIInput cur_input = m_trans.GetComponent<UIInput>();
			if (cur_input != null)
			{
				return cur_input.value;
			}
			UILabel cur_label = label;
			// A node with neither gives an empty string, never null.
			return cur_label == null ? string.Empty : cur_label.text;
		}
		set
		{
			UIInput cur_input = m_trans.GetComponent<UIInput>();
			if (cur_input != null)
			{
				cur_input.value = value;
				return;
			}
			UILabel cur_label = label;
			if (cur_label != null)
			{
				cur_label.text = value;
			}
		}
	}

	public int fnt_size
	{
		get
		{
			UILabel cur_label = label;
			return cur_label == null ? 0 : cur_label.fontSize;
		}
		set
		{
			UILabel cur_label = label;
			if (cur_label != null)
			{
				cur_label.fontSize = value;
			}
		}
	}

	public Vector2 lb_size
	{
		get
		{
			UILabel cur_label = label;
			return cur_label == null ? Vector2.zero : new Vector2(cur_label.width, cur_label.height);
		}
		set
		{
			UILabel cur_label = label;
			if (cur_label != null)
			{
				// The cast truncates, e.g. 120.9 becomes 120.
				cur_label.width = (int)value.x;
				cur_label.height = (int)value.y;
			}
		}
	}

	/*
	 * 文字样式，样式名结尾为 颜色+字号+N(普通)/B(粗体)  eg:Green20N
	 * */
	public LabelStyle labelStyle
	{
		get { return m_label_style; }
		set
		{
			// Stored before any check, so the getter returns the last style even when the node has
			// no label or the name does not match.
			m_label_style = value;
			UILabel cur_label = label;
			if (cur_label == null)
			{
				return;
			}
			// The enum member's name is matched; a name without the pattern leaves the label
			// untouched.
			Match match = LABEL_STYLE_REGEX.Match(value.ToString());
			if (!match.Success)
			{
				return;
			}
			cur_label.fontSize = int.Parse(match.Groups[2].Value);
			cur_label.fontStyle = match.Groups[3].Value == "B" ? FontStyle.Bold : FontStyle.Normal;
			// An unknown colour word still sets size and weight, e.g. "Orange18B" gives size 18
			// bold with the colour unchanged.
			switch (match.Groups[1].Value)
			{
				case "White": cur_label.color = Color.white; break;
				case "Black": cur_label.color = Color.black; break;
				case "Red": cur_label.color = Color.red; break;
				case "Green": cur_label.color = Color.green; break;
				case "Blue": cur_label.color = Color.blue; break;
				case "Yellow": cur_label.color = Color.yellow; break;
				case "Gray": cur_label.color = Color.gray; break;
				case "Grey": cur_label.color = Color.grey; break;
				case "Cyan": cur_label.color = Color.cyan; break;
				case "Magenta": cur_label.color = Color.magenta; break;
			}
		}
	}
	#endregion

	#region 输入
	public UIInput input
	{
		get { return m_trans.GetComponent<UIInput>(); }
	}

	public NativeEditBox nativeEdit
	{
		get { return m_trans.GetComponent<NativeEditBox>(); }
	}

	/*
	 * 输入提交回调
	 * */
	public EventDelegate.Callback inputCallBack
	{
		set
		{
			UIInput cur_input = input;
			if (cur_input != null)
			{
				// EventDelegate.Set clears the list before adding, so this replaces earlier submit
				// callbacks; without a UIInput the value is dropped.
				EventDelegate.Set(cur_input.onSubmit, value);
			}
		}
	}

	/*
	 * 输入变化回调
	 * */
	public EventDelegate.Callback inputChange
	{
		set
		{
			UIInput cur_input = input;
			if (cur_input != null)
			{
				EventDelegate.Set(cur_input.onChange, value);
			}
		}
	}

	/*
	 * 输入取消(失去焦点)回调
	 * */
	public EventDelegate.Callback inputCancel
	{
		set
		{
			EventDelegate.Callback call_back = value;
			// Fires only on losing selection, and like touchCallBack it replaces any earlier
			// select handler.
			UIEventListener.Get(m_trans.gameObject).onSelect = delegate(GameObject go, bool selected)
			{
				if (!selected && call_back != null)
				{
					call_back();
				}
			};
		}
	}
	#endregion

	#region 进度条
	public float sliderValue
	{
		get
		{
			UISlider slider = m_trans.GetComponent<UISlider>();
			return slider == null ? 0f : slider.value;
		}
		set
		{
			UISlider slider = m_trans.GetComponent<UISlider>();
			if (slider != null)
			{
				slider.value = value;
			}
		}
	}

	public EventDelegate.Callback sliderCallBack
	{
		set
		{
			UISlider slider = m_trans.GetComponent<UISlider>();
			if (slider != null)
			{
				// Replaces earlier change callbacks; without a UISlider nothing happens.
				EventDelegate.Set(slider.onChange, value);
			}
		}
	}
	#endregion

	#region 图片
	UIWidget widget
	{
		get { return m_trans.GetComponent<UIWidget>(); }
	}

	/*
	 * 图标名，设置时加载图标
	 * */
	public string icon
	{
		get { return m_icon; }
		set
		{
			m_icon = value;
			// LimitTexSize runs right after loading so the new icon is sized to the current
			// limits.
			IconUtil.LoadIcon(m_trans, value);
			LimitTexSize();
		}
	}

	/*
	 * 奖励图标
	 * */
	public Reward reward
	{
		get { return m_reward; }
		set
		{
			m_reward = value;
			// Goes through icon, so the size limits apply to the reward's icon too.
			icon = value.m_icon_name;
		}
	}

	/*
	 * 清除奖励信息，只留图标
	 * */
	public void clearReward()
	{
		// The icon name and the shown icon stay as they are.
		m_reward = default(Reward);
	}

	public string sprite
	{
		get
		{
			UISprite cur_sprite = m_trans.GetComponent<UISprite>();
			return cur_sprite == null ? string.Empty : cur_sprite.spriteName;
		}
		set
		{
			UISprite cur_sprite = m_trans.GetComponent<UISprite>();
			if (cur_sprite != null)
			{
				cur_sprite.spriteName = value;
			}
		}
	}

	public Texture texture
	{
		get
		{
			UITexture tex = m_trans.GetComponent<UITexture>();
			return tex == null ? null : tex.mainTexture;
		}
		set
		{
			UITexture tex = m_trans.GetComponent<UITexture>();
			if (tex == null)
			{
				// Adds a UITexture when the node has none, so setting a texture can create the
				// component.
				tex = m_trans.gameObject.AddComponent<UITexture>();
			}
			tex.mainTexture = value;
		}
	}

	public Vector2 tex_size
	{
		get
		{
			UIWidget cur_widget = widget;
			return cur_widget == null ? Vector2.zero : new Vector2(cur_widget.width, cur_widget.height);
		}
		set
		{
			// tex_size writes through widget_size and widget_size reads through tex_size, so both
			// name the same widget size without looping.
			widget_size = value;
		}
	}

	public Vector2 widget_size
	{
		get { return tex_size; }
		set
		{
			UIWidget cur_widget = widget;
			if (cur_widget != null)
			{
				cur_widget.width = (int)value.x;
				cur_widget.height = (int)value.y;
			}
		}
	}

	/*
	 * 图标的最大边长
	 * */
	public float limit_tex_size
	{
		get { return m_limit_tex_size; }
		set
		{
			m_limit_tex_size = value;
			LimitTexSize();
		}
	}

	/*
	 * 图标的最大边长为原大小的倍数
	 * */
	public float limit_relative_size
	{
		get { return m_limit_relative_size; }
		set
		{
			m_limit_relative_size = value;
			LimitTexSize();
		}
	}

	void LimitTexSize()
	{
		UIWidget cur_widget = widget;
		// Nothing changes unless the node has a widget and at least one limit is above zero.
		if (cur_widget == null || (m_limit_tex_size <= 0 && m_limit_relative_size <= 0))
		{
			return;
		}
		// Taken once and kept, so later resizes by this method do not change the base of the
		// relative limit.
		if (m_origin_size == Vector2.zero)
		{
			m_origin_size = new Vector2(cur_widget.width, cur_widget.height);
		}
		float limit_size = m_limit_tex_size;
		if (limit_size <= 0)
		{
			// E.g. an original size of 100 x 80 with a relative limit of 1.5 gives a limit of 150.
			limit_size = Mathf.Max(m_origin_size.x, m_origin_size.y) * m_limit_relative_size;
		}
		float width = cur_widget.width;
		float height = cur_widget.height;
		Texture tex = texture;
		// The texture's own size is used when known, so the aspect ratio follows the image rather
		// than the widget.
		if (tex != null && tex.width > 0 && tex.height > 0)
		{
			width = tex.width;
			height = tex.height;
		}
		float max_side = Mathf.Max(width, height);
		// Guards the division below when widget and texture are both zero-sized.
		if (max_side <= 0)
		{
			return;
		}
		// The longer side is set to the limit, so small images grow as well as large ones shrink:
		// a 256 x 128 texture with limit 150 becomes 150 x 75, and a 64 x 64 one becomes 150 x
		// 150.
		float scale = limit_size / max_side;
		cur_widget.width = Mathf.RoundToInt(width * scale);
		cur_widget.height = Mathf.RoundToInt(height * scale);
	}

	public void MakePixelPerfect()
	{
		UIWidget cur_widget = widget;
		if (cur_widget != null)
		{
			cur_widget.MakePixelPerfect();
		}
	}

	public Color color
	{
		get
		{
			UIWidget cur_widget = widget;
			// No widget reads as white.
			return cur_widget == null ? Color.white : cur_widget.color;
		}
		set
		{
			UIWidget cur_widget = widget;
			if (cur_widget != null)
			{
				cur_widget.color = value;
			}
		}
	}

	public Color spriteRendercolor
	{
		set
		{
			SpriteRenderer sprite_renderer = m_trans.GetComponent<SpriteRenderer>();
			if (sprite_renderer != null)
			{
				sprite_renderer.color = value;
			}
		}
	}

	public float alpha
	{
		get
		{
			UIWidget cur_widget = widget;
			if (cur_widget != null)
			{
				return cur_widget.alpha;
			}
			// Without a widget the panel's alpha is used; with neither, alpha reads as 1 and
			// setting it does nothing.
			UIPanel cur_panel = panel;
			return cur_panel == null ? 1f : cur_panel.alpha;
		}
		set
		{
			UIWidget cur_widget = widget;
			if (cur_widget != null)
			{
				cur_widget.alpha = value;
				return;
			}
			UIPanel cur_panel = panel;
			if (cur_panel != null)
			{
				cur_panel.alpha = value;
			}
		}
	}

	public int depth
	{
		get
		{
			UIWidget cur_widget = widget;
			return cur_widget == null ? 0 : cur_widget.depth;
		}
		set
		{
			UIWidget cur_widget = widget;
			if (cur_widget != null)
			{
				cur_widget.depth = value;
			}
		}
	}
	#endregion

	#region 渲染
	public UIPanel panel
	{
		get { return m_trans.GetComponent<UIPanel>(); }
	}

	/*
	 * 节点及子节点渲染器的排序
	 * */
	public int sortingOrder
	{
		get
		{
			// The getter reads only this node's renderer, while the setter changes every renderer
			// below it, inactive ones included.
			Renderer renderer = m_trans.GetComponent<Renderer>();
			return renderer == null ? 0 : renderer.sortingOrder;
		}
		set
		{
			Renderer[] renderers = m_trans.GetComponentsInChildren<Renderer>(true);
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].sortingOrder = value;
			}
		}
	}

	public int sortingLayerID
	{
		get
		{
			Renderer renderer = m_trans.GetComponent<Renderer>();
			return renderer == null ? 0 : renderer.sortingLayerID;
		}
		set
		{
			Renderer[] renderers = m_trans.GetComponentsInChildren<Renderer>(true);
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].sortingLayerID = value;
			}
		}
	}

	public int renderQueue
	{
		get
		{
			// GetComponentInChildren without true skips inactive objects, unlike the setter;
			// reading Renderer.material gives each renderer its own material copy, so the shared
			// material's queue stays unchanged.
			Renderer renderer = m_trans.GetComponentInChildren<Renderer>();
			return renderer == null || renderer.material == null ? 0 : renderer.material.renderQueue;
		}
		set
		{
			Renderer[] renderers = m_trans.GetComponentsInChildren<Renderer>(true);
			for (int i = 0; i < renderers.Length; i++)
			{
				if (renderers[i].material != null)
				{
					renderers[i].material.renderQueue = value;
				}
			}
		}
	}

	/*
	 * 播放节点上的UIPlayTween，播完回调call_back
	 * */
	public void PlayTween(bool forward, EventDelegate.Callback call_back = null)
	{
		UIPlayTween play_tween = m_trans.GetComponent<UIPlayTween>();
		if (play_tween == null)
		{
			// With no UIPlayTween the node is just shown or hidden and call_back runs at once.
			m_trans.gameObject.SetActive(forward);
			if (call_back != null)
			{
				call_back();
			}
			return;
		}
		if (call_back != null)
		{
			EventDelegate.Set(play_tween.onFinished, call_back);
		}
		else
		{
			// Clearing keeps a callback from an earlier play from firing at the end of this one.
			play_tween.onFinished.Clear();
		}
		play_tween.Play(forward);
	}
	#endregion

	#region 滚动相机
	public UIDraggableCamera draggableCamera
	{
		get { return m_trans.GetComponent<UIDraggableCamera>(); }
	}

	public Camera sourceCamera
	{
		set
		{
			UIViewport viewport = m_trans.GetComponent<UIViewport>();
			if (viewport != null)
			{
				viewport.sourceCamera = value;
			}
		}
	}

	/*
	 * 让节点上的拖动都拖动camera_view的相机
	 * */
	public void addDragCamera(CameraView camera_view)
	{
		// Both overloads only take the UIDraggableCamera out of their argument.
		SetDragCamera(camera_view.cur_dragable_camera_sp);
	}

	public void addDragCamera(InstantianObjList obj_list)
	{
		SetDragCamera(obj_list.cur_dragable_camera_sp);
	}

	void SetDragCamera(UIDraggableCamera draggable)
	{
		UIDragCamera[] drag_list = m_trans.GetComponentsInChildren<UIDragCamera>(true);
		// When no UIDragCamera exists below, one is added to this node, but only if it has a
		// BoxCollider; otherwise nothing is wired.
		if (drag_list.Length == 0 && m_trans.GetComponent<BoxCollider>() != null)
		{
			drag_list = new UIDragCamera[] { m_trans.gameObject.AddComponent<UIDragCamera>() };
		}
		for (int i = 0; i < drag_list.Length; i++)
		{
			drag_list[i].draggableCamera = draggable;
		}
	}
	#endregion
}
