// Stand-in for Unity's engine: asset types (Font, Texture, Texture2D, Material, Shader, Sprite, AudioClip) as plain state, no rendering.
using System;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		TextureFormat m_format = TextureFormat.RGBA32;
		public Texture2D() { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; m_format = format; }
		public TextureFormat format => m_format;
		/// <summary>Reads the size from PNG or JPEG bytes; keeps no pixels.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				m_format = TextureFormat.RGBA32;
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 8 < data.Length;)
				{
					if (data[i] != 0xFF) { i++; continue; }
					int marker = data[i + 1];
					int len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						height = (data[i + 5] << 8) | data[i + 6];
						width = (data[i + 7] << 8) | data[i + 8];
						m_format = TextureFormat.RGB24;
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
		public void LoadRawTextureData(byte[] data) { }
		public Color[] GetPixels() { return new Color[width * height]; }
		public void SetPixels(Color[] colors) { }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
	}

	public class Shader : Object
	{
		public int renderQueue { get; set; } = 2000;
	}

	public class Material : Object
	{
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			if (source == null) return;
			shader = source.shader; mainTexture = source.mainTexture; color = source.color; renderQueue = source.renderQueue; name = source.name;
		}
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
		public int renderQueue { get; set; } = 2000;
	}

	public sealed class Font : Object
	{
		/// <summary>The font's material, with a glyph texture that grows as characters are requested.</summary>
		public Material material { get; set; } = new Material { mainTexture = new Texture2D(256, 256) };
		public int fontSize { get; set; } = 16;
		public void RequestCharactersInTexture(string characters)
		{
			var tex = material?.mainTexture;
			if (string.IsNullOrEmpty(characters) || tex == null) return;
			long need = (long)characters.Length * fontSize * fontSize;
			while ((long)tex.width * tex.height < need && tex.width < 4096) { tex.width *= 2; tex.height *= 2; }
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Rect rect { get; set; }
		public Vector2 pivot { get; set; }
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0f));
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}
}
