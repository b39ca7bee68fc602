// Stand-in for Unity's Texture, Texture2D, RenderTexture and Sprite (UnityEngine): textures hold pixels; nothing is drawn.
using System;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		[NonSerialized] internal Color[] pixels;
		[NonSerialized] int w, h;
		public TextureWrapMode wrapMode;

		internal Texture(int width, int height)
		{
			Resize(width, height);
		}
		internal void Resize(int width, int height)
		{
			w = width;
			h = height;
			pixels = new Color[Math.Max(0, width) * Math.Max(0, height)];
		}
		public int width { get { return w; } }
		public int height { get { return h; } }

		internal override Object CloneAsset()
		{
			var copy = (Texture)base.CloneAsset();
			copy.pixels = (Color[])pixels.Clone();
			return copy;
		}
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : base(width, height) { this.format = format; }

		public Color GetPixel(int x, int y)
		{
			if (width == 0 || height == 0) return Color.clear;
			x = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(x, 0, width - 1) : ((x % width) + width) % width;
			y = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(y, 0, height - 1) : ((y % height) + height) % height;
			return pixels[y * width + x];
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
		}
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}
		public void Apply() { }

		// Copies from RenderTexture.active (or a black screen when none) into this texture at (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			RenderTexture rt = RenderTexture.active;
			int sw = rt != null ? rt.width : Screen.width, sh = rt != null ? rt.height : Screen.height;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y;
					if (sx < 0 || sy < 0 || sx >= sw || sy >= sh) continue;
					SetPixel(destX + x, destY + y, rt != null ? rt.pixels[sy * sw + sx] : Color.black);
				}
		}
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

		public byte[] EncodeToPNG() { return Png.Encode(width, height, pixels, format != TextureFormat.RGB24); }

		// Replaces size and pixels with a decoded PNG, as Unity's LoadImage does.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			Color[] decoded = Png.Decode(data, out w, out h);
			if (decoded == null) return false;
			Resize(w, h);
			decoded.CopyTo(pixels, 0);
			return true;
		}
	}

	// A render target: its pixels are cleared, because Camera.Render draws nothing.
	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) : base(width, height) { }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		// Sprites here are never packed into an atlas, so the texture area is the sprite's rect.
		public Rect textureRect { get { return rect; } }
		Vector2 pivot; // normalized, as given to Create
		float pixelsPerUnit;


		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}

		// Local bounds in world units around the pivot.
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
				Vector3 centre = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
				return new Bounds(centre, size);
			}
		}
	}
}
