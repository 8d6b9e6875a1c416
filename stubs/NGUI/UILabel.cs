// Stand-in for NGUI: UILabel (a text widget) and NGUIText's alignment. A label keeps its text, font size,
// style and colour; with ResizeFreely / ResizeHeight it sizes itself to its text, measured with a plain
// metric (half the font size a narrow character, the font size a wide one, a line the font size high).
using System.Text;
using UnityEngine;

public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}

	/// Remove NGUI's markup ([ff0000], [-], [b], [url=...] ...) from a text.
	public static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text) || text.IndexOf('[') < 0) return text;
		StringBuilder sb = new StringBuilder(text.Length);
		int i = 0;
		while (i < text.Length)
		{
			char c = text[i];
			if (c == '[')
			{
				int close = text.IndexOf(']', i + 1);
				if (close > i && IsSymbol(text.Substring(i + 1, close - i - 1)))
				{
					i = close + 1;
					continue;
				}
			}
			sb.Append(c);
			++i;
		}
		return sb.ToString();
	}

	static bool IsSymbol(string s)
	{
		switch (s)
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
			case "c": case "/c": case "sub": case "/sub": case "sup": case "/sup": case "/url":
				return true;
		}
		if (s.StartsWith("url=")) return true;
		if (s.Length != 6 && s.Length != 8) return false;
		foreach (char ch in s)
		{
			bool hex = (ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'f') || (ch >= 'A' && ch <= 'F');
			if (!hex) return false;
		}
		return true;
	}

	/// The width a character takes at the given font size.
	public static float GetGlyphWidth(char ch, int fontSize)
	{
		return ch < 0x2E80 ? fontSize * 0.5f : fontSize;
	}

	/// The size of a plain text (no markup) printed at the given font size, wrapped at maxWidth (no wrap if maxWidth <= 0).
	public static Vector2 CalculatePrintedSize(string text, int fontSize, int spacingX, int spacingY, int maxWidth)
	{
		text = text ?? "";
		float lineHeight = fontSize + spacingY;
		float widest = 0f;
		float x = 0f;
		int lines = 1;
		foreach (char ch in text)
		{
			if (ch == '\r') continue;
			if (ch == '\n')
			{
				if (x > widest) widest = x;
				x = 0f;
				++lines;
				continue;
			}
			float w = GetGlyphWidth(ch, fontSize) + spacingX;
			if (maxWidth > 0 && x > 0f && x + w > maxWidth)
			{
				if (x > widest) widest = x;
				x = 0f;
				++lines;
			}
			x += w;
		}
		if (x > widest) widest = x;
		if (text.Length == 0) return new Vector2(0f, lineHeight);
		return new Vector2(widest, lines * lineHeight - spacingY);
	}
}

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
		Outline8,
	}

	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	string mText = "";
	int mFontSize = 16;
	Font mTrueTypeFont;
	FontStyle mFontStyle = FontStyle.Normal;
	Overflow mOverflow = Overflow.ShrinkContent;
	NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	Effect mEffectStyle = Effect.None;
	Color mEffectColor = Color.black;
	Vector2 mEffectDistance = Vector2.one;
	int mSpacingX = 0;
	int mSpacingY = 0;
	int mMaxLineCount = 0;

	public string text
	{
		get { return mText; }
		set
		{
			string v = value ?? "";
			if (mText == v) return;
			mText = v;
			ProcessText();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			value = Mathf.Clamp(value, 0, 256);
			if (mFontSize == value) return;
			mFontSize = value;
			ProcessText();
		}
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set { mTrueTypeFont = value; }
	}

	public FontStyle fontStyle
	{
		get { return mFontStyle; }
		set { mFontStyle = value; }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set
		{
			if (mOverflow == value) return;
			mOverflow = value;
			ProcessText();
		}
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { mAlignment = value; }
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { mEffectStyle = value; }
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set { mEffectColor = value; }
	}

	public Vector2 effectDistance
	{
		get { return mEffectDistance; }
		set { mEffectDistance = value; }
	}

	public int spacingX
	{
		get { return mSpacingX; }
		set { mSpacingX = value; ProcessText(); }
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set { mSpacingY = value; ProcessText(); }
	}

	public bool multiLine
	{
		get { return mMaxLineCount != 1; }
		set { mMaxLineCount = value ? 0 : 1; ProcessText(); }
	}

	public override int width
	{
		get { return mWidth; }
		set
		{
			base.width = value;
			if (mOverflow == Overflow.ResizeHeight) ProcessText();
		}
	}

	/// Measure the text and, with ResizeFreely / ResizeHeight, size the label to it (the pivot stays put).
	void ProcessText()
	{
		// ShrinkContent and ClampContent do nothing here; NGUI shrinks the print size or cuts the
		// text to fit the label.
		int wrap = (mOverflow == Overflow.ResizeFreely || mMaxLineCount == 1) ? 0 : mWidth;
		Vector2 printed = NGUIText.CalculatePrintedSize(NGUIText.StripSymbols(mText), mFontSize, mSpacingX, mSpacingY, wrap);
		if (mOverflow == Overflow.ResizeFreely)
		{
			mWidth = Mathf.Max(minWidth, Mathf.CeilToInt(printed.x));
			mHeight = Mathf.Max(minHeight, Mathf.CeilToInt(printed.y));
		}
		else if (mOverflow == Overflow.ResizeHeight)
		{
			mHeight = Mathf.Max(minHeight, Mathf.CeilToInt(printed.y));
		}
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		ProcessText();
	}
}
