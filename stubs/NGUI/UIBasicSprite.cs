// Stand-in for NGUI: UIBasicSprite, UISprite (a sprite of an atlas), UITexture (a whole texture), UIAtlas and
// UISpriteData. They keep what they show (sprite name, atlas, texture, uv rect, border, type, fill amount).
using System.Collections.Generic;
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
		// the game's own additions to NGUI's sprite types
		AlphaGradient,
		AlphaGradientInvert,
		Focus,
	}

	protected Type mType = Type.Simple;
	protected float mFillAmount = 1f;
	protected bool mInvert = false;

	public virtual Type type
	{
		get { return mType; }
		set { mType = value; }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	public bool invert
	{
		get { return mInvert; }
		set { mInvert = value; }
	}
}

[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x = 0;
	public int y = 0;
	public int width = 0;
	public int height = 0;

	public int borderLeft = 0;
	public int borderRight = 0;
	public int borderTop = 0;
	public int borderBottom = 0;

	public int paddingLeft = 0;
	public int paddingRight = 0;
	public int paddingTop = 0;
	public int paddingBottom = 0;
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0; i < spriteList.Count; ++i)
		{
			UISpriteData s = spriteList[i];
			if (s != null && s.name == name) return s;
		}
		return null;
	}
}

public class UISprite : UIBasicSprite
{
	UIAtlas mAtlas;
	string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	public override Vector4 border
	{
		get
		{
			UISpriteData sp = GetAtlasSprite();
			if (sp == null) return Vector4.zero;
			return new Vector4(sp.borderLeft, sp.borderBottom, sp.borderRight, sp.borderTop);
		}
		set { }
	}

	public UISpriteData GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	/// A simple or filled sprite takes the size of its sprite in the atlas.
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mType != Type.Simple && mType != Type.Filled) return;
		UISpriteData sp = GetAtlasSprite();
		if (sp == null) return;
		int w = sp.width + sp.paddingLeft + sp.paddingRight;
		int h = sp.height + sp.paddingTop + sp.paddingBottom;
		if (w > 0) width = w;
		if (h > 0) height = h;
	}
}

public class UITexture : UIBasicSprite
{
	Texture mTexture;
	Rect mRect = new Rect(0f, 0f, 1f, 1f);
	Vector4 mBorder = Vector4.zero;

	public override Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; }
	}

	public override Vector4 border
	{
		get { return mBorder; }
		set { mBorder = value; }
	}

	/// A simple or filled texture takes the size of its part (uv rect) of the texture.
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mType != Type.Simple && mType != Type.Filled) return;
		Texture tex = mainTexture;
		if (tex == null) return;
		int w = Mathf.RoundToInt(tex.width * mRect.width);
		int h = Mathf.RoundToInt(tex.height * mRect.height);
		if (w > 0) width = w;
		if (h > 0) height = h;
	}
}
