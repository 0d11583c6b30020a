// Stand-in for Unity's Shader, Material, Texture, Texture2D, TextureFormat and Sprite: they hold their data; Texture2D keeps real pixels.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A shader, known by name only.</summary>
	public sealed class Shader : Object
	{
	}

	/// <summary>A shader and the property values set on it.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Material() { }
		public Material(Shader shader) { this.shader = shader; }

		/// <summary>A copy of source's shader and property values.</summary>
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public Shader shader { get; set; }
		/// <summary>The main colour (property "_Color"), white if unset.</summary>
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		/// <summary>The main texture (property "_MainTex").</summary>
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetFloat(string name, float value) { floats[name] = value; }
		public void SetColor(string name, Color value) { colors[name] = value; }
		public Color GetColor(string name) { Color v; return colors.TryGetValue(name, out v) ? v : Color.white; }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public Texture GetTexture(string name) { Texture v; return textures.TryGetValue(name, out v) ? v : null; }
		public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
	}

	/// <summary>Pixel formats of Texture2D (not kept here).</summary>
	public enum TextureFormat
	{
		Alpha8 = 1,
		RGBA32 = 4
	}

	/// <summary>Base of textures.</summary>
	public class Texture : Object
	{
	}

	/// <summary>A 2D texture with a readable pixel store (row 0 at the bottom, as in Unity).</summary>
	public sealed class Texture2D : Texture
	{
		int w, h;
		Color32[] pixels;

		/// <summary>A blank 0 x 0 texture (a placeholder asset).</summary>
		public Texture2D() { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height, format, mipChain, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear)
		{
			w = Math.Max(0, width);
			h = Math.Max(0, height);
		}

		public int width { get { return w; } }
		public int height { get { return h; } }

		void Reinitialize(int width, int height)
		{
			w = Math.Max(0, width);
			h = Math.Max(0, height);
			pixels = null;
		}

		/// <summary>The pixel array, allocated (transparent black) on first use.</summary>
		Color32[] Store
		{
			get
			{
				if (pixels == null)
					pixels = new Color32[w * h];
				return pixels;
			}
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < w && y < h)
				Store[y * w + x] = color;
		}

		public Color GetPixel(int x, int y)
		{
			if (w == 0 || h == 0)
				return Color.clear;
			x = Mathf.Clamp(x, 0, w - 1);
			y = Mathf.Clamp(y, 0, h - 1);
			return pixels == null ? Color.clear : (Color)pixels[y * w + x];
		}

		/// <summary>Bilinear sample at normalized (u, v), wrapping around (repeat).</summary>
		public Color GetPixelBilinear(float u, float v)
		{
			if (w == 0 || h == 0)
				return Color.clear;
			float fx = u * w - 0.5f, fy = v * h - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			Color a = Color.Lerp(Wrapped(x0, y0), Wrapped(x0 + 1, y0), tx);
			Color b = Color.Lerp(Wrapped(x0, y0 + 1), Wrapped(x0 + 1, y0 + 1), tx);
			return Color.Lerp(a, b, ty);
		}

		Color Wrapped(int x, int y)
		{
			x %= w; if (x < 0) x += w;
			y %= h; if (y < 0) y += h;
			return pixels == null ? Color.clear : (Color)pixels[y * w + x];
		}

		/// <summary>A copy of all pixels, row by row from the bottom.</summary>
		public Color32[] GetPixels32() { return (Color32[])Store.Clone(); }

		/// <summary>Replaces all pixels (the array must hold width * height of them).</summary>
		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length != w * h)
				throw new ArgumentException("Array size must be width * height.");
			pixels = (Color32[])colors.Clone();
		}

		/// <summary>Uploads the pixels to the GPU in Unity; here the pixels are already current.</summary>
		public void Apply() { }

		/// <summary>
		/// Packs the textures into this one, in rows from the bottom left, each texture at most maxSize wide; the atlas is
		/// shrunk to maxSize if larger. Returns each texture's rect in normalized (0..1) atlas coordinates.
		/// </summary>
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maxSize, bool makeNoLongerReadable)
		{
			int n = textures.Length;
			int[] px = new int[n], py = new int[n];
			int x = 0, y = 0, rowH = 0, atlasW = 0;
			for (int i = 0; i < n; i++)
			{
				Texture2D t = textures[i];
				int tw = t == null ? 0 : t.w, th = t == null ? 0 : t.h;
				if (x > 0 && x + tw > maxSize)
				{
					y += rowH + padding;
					x = 0;
					rowH = 0;
				}
				px[i] = x;
				py[i] = y;
				x += tw + padding;
				rowH = Math.Max(rowH, th);
				atlasW = Math.Max(atlasW, x - padding);
			}
			int atlasH = y + rowH;
			Reinitialize(Math.Min(atlasW, maxSize), Math.Min(atlasH, maxSize));
			Rect[] rects = new Rect[n];
			for (int i = 0; i < n; i++)
			{
				Texture2D t = textures[i];
				if (t == null || atlasW == 0 || atlasH == 0)
					continue;
				rects[i] = new Rect((float)px[i] / atlasW, (float)py[i] / atlasH, (float)t.w / atlasW, (float)t.h / atlasH);
				if (t.pixels == null)
					continue;
				int x0 = (int)(rects[i].x * w), y0 = (int)(rects[i].y * h);
				int x1 = (int)((rects[i].x + rects[i].width) * w), y1 = (int)((rects[i].y + rects[i].height) * h);
				for (int dy = y0; dy < y1; dy++)
					for (int dx = x0; dx < x1; dx++)
						Store[dy * w + dx] = t.pixels[Math.Min(t.h - 1, (dy - y0) * t.h / (y1 - y0)) * t.w + Math.Min(t.w - 1, (dx - x0) * t.w / (x1 - x0))];
			}
			return rects;
		}
	}

	/// <summary>A rectangle of a texture used as an image.</summary>
	public sealed class Sprite : Object
	{
		public Sprite() { }

		/// <summary>The sprite's rectangle in the texture, in pixels.</summary>
		public Rect rect { get; set; }

		/// <summary>A sprite showing rect (pixels) of texture; the texture and pivot are not kept.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { rect = rect };
		}
	}
}
