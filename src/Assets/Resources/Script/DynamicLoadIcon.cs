/*
 * Waits until an icon's downloadable asset bundle is present, hands the icon to IconCtrl.LoadIcon,
 * applies one sizing rule and then removes itself. SetIcon resets the sizing and starts a check
 * that repeats every 0.1 seconds, and the size setters choose the sizing after that. CacheTexInfo
 * gives the UITexture a placeholder look and saves its original border and type. StopSetIcon, or a
 * successful check, puts the saved border and type back.
 */
using System;
using UnityEngine;

public class DynamicLoadIcon : MonoBehaviour
{
	/// <summary>
	/// Package name used by the download check; IconCtrl passes the same literal.
	/// </summary>
	public static string m_pkg_name = "dyn_resource_icon";

	[SerializeField]
	private string m_icon_name;

	[SerializeField]
	private float m_icon_size = -1f;

	[SerializeField]
	private float m_icon_relative_size = -1f;

	[SerializeField]
	private bool m_pixel_perfect;

	/// <summary>
	/// True while m_size and m_tex_type hold the UITexture's original border and type.
	/// </summary>
	[SerializeField]
	private bool m_has_init;

	[SerializeField]
	private UITexture m_tex;

	[SerializeField]
	private Vector4 m_size;

	[SerializeField]
	private UIBasicSprite.Type m_tex_type;

	public void SetIcon(string icon_name)
	{
		this.m_pixel_perfect = false;
		this.m_icon_size = -1f;
		this.m_icon_name = icon_name;
		// Cancels any earlier check or delayed load, so only one check runs, for the latest name.
		base.CancelInvoke();
		base.InvokeRepeating("CheckLoadIcon", 0f, 0.1f);
	}

	public void StopSetIcon()
	{
		base.CancelInvoke();
		if (this.m_has_init)
		{
			this.m_tex = base.transform.GetComponent<UITexture>();
			if (this.m_tex != null)
			{
				this.m_tex.border = this.m_size;
				this.m_tex.type = this.m_tex_type;
			}
			this.m_has_init = false;
		}
	}

	public void DelayLoadIcon()
	{
		base.Invoke("RealDelayLoadIcon", 0.2f);
	}

	private void RealDelayLoadIcon()
	{
		IconCtrl.LoadIcon(base.transform, this.m_icon_name, false);
	}

	private void CheckLoadIcon()
	{
		if (AssetUpdateManager.IsAssetDownloaded(DynamicLoadIcon.m_pkg_name, this.m_icon_name + ".assetbundle", false, 10))
		{
			if (this.m_has_init)
			{
				this.m_tex = base.transform.GetComponent<UITexture>();
				if (this.m_tex != null)
				{
					this.m_tex.border = this.m_size;
					this.m_tex.type = this.m_tex_type;
				}
			}
			IconCtrl.LoadIcon(base.transform, this.m_icon_name, false);
			// Only the first sizing rule that applies runs: an explicit max size, then a positive
			// relative size, then pixel-perfect.
			if (this.m_icon_size != -1f)
			{
				UiUtil.AdjustToMaxSize(base.transform, this.m_icon_size);
			}
			else if (this.m_icon_relative_size > 0f)
			{
				UiUtil.SetObjAdaptTexture(base.transform, this.m_icon_relative_size);
			}
			else if (this.m_pixel_perfect)
			{
				UiUtil.MakePixelPerfect(base.transform);
			}
			base.CancelInvoke();
			// Destroys this component at once, so checking stops and a later LoadIcon call finds
			// no DynamicLoadIcon on the object.
			UnityEngine.Object.DestroyImmediate(this);
		}
	}

	public void SetIconLimitSize(float size)
	{
		this.m_icon_size = size;
	}

	public void SetIconRelativeSize(float size)
	{
		this.m_icon_relative_size = size;
	}

	public void SetPixelPerfect()
	{
		this.m_pixel_perfect = true;
	}

	public void CacheTexInfo()
	{
		if (!this.m_has_init)
		{
			this.m_tex = base.transform.GetComponent<UITexture>();
			if (this.m_tex != null)
			{
				this.m_size = this.m_tex.border;
				this.m_tex_type = this.m_tex.type;
				// Placeholder look while waiting: a border of 6 on every side and the Focus type.
				// m_has_init stops a second call from overwriting the saved originals.
				this.m_tex.border = new Vector4(6f, 6f, 6f, 6f);
				this.m_tex.type = UIBasicSprite.Type.Focus;
				this.m_has_init = true;
			}
		}
	}
}
