/*
 * Stand-in of the Unity engine, not Unity itself: vectors, colours, and textures that hold real
 * pixels in memory, row 0 at the bottom as in Unity. PNG decoding and encoding hand on to
 * StbImageSharp and StbImageWriteSharp. Material and Shader only hold what is set on them, since
 * nothing is rendered here.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color operator *(Color x, Color y) { return new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a); }
		public static Color operator *(Color x, float f) { return new Color(x.r * f, x.g * f, x.b * f, x.a * f); }
		public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	}

	public class Texture2D : Texture
	{
		Color[] m_pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			m_pixels = new Color[width * height];
		}

		public Color GetPixel(int x, int y)
		{
			// Coordinates out of range always clamp here, whatever wrapMode says. Unity repeats
			// them when wrapMode is Repeat.
			return m_pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
		}
		public void SetPixel(int x, int y, Color c)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
				m_pixels[y * width + x] = c;
		}
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(m_pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
			return block;
		}
		public void SetPixels(Color[] colors) { Array.Copy(colors, m_pixels, m_pixels.Length); }

		/// <summary>Samples at normalized coordinates, blending the four nearest pixels; edges clamp.</summary>
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * width - 0.5f, y = v * height - 0.5f;
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			float fx = x - x0, fy = y - y0;
			Color bottom = GetPixel(x0, y0) * (1 - fx) + GetPixel(x0 + 1, y0) * fx;
			Color top = GetPixel(x0, y0 + 1) * (1 - fx) + GetPixel(x0 + 1, y0 + 1) * fx;
			return bottom * (1 - fy) + top * fy;
		}

		/// <summary>Uploads to the graphics card in Unity; here the pixels are already where they are read.</summary>
		public void Apply(bool updateMipmaps = true) { }

		public bool LoadImage(byte[] data)
		{
			StbImageSharp.ImageResult img;
			try
			{
				img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			width = img.Width;
			height = img.Height;
			m_pixels = new Color[width * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					int i = ((height - 1 - y) * width + x) * 4;
					m_pixels[y * width + x] = new Color(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f);
				}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			byte[] data = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color c = m_pixels[y * width + x];
					int i = ((height - 1 - y) * width + x) * 4;
					data[i] = toByte(c.r);
					data[i + 1] = toByte(c.g);
					data[i + 2] = toByte(c.b);
					data[i + 3] = toByte(c.a);
				}
			MemoryStream png = new MemoryStream();
			new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
			return png.ToArray();
		}
		static byte toByte(float f) { return (byte)Math.Round(Math.Clamp(f, 0, 1) * 255); }
	}

	public class Shader : Object
	{
		/// <summary>
		/// This stub returns a new Shader for any name. Unity's Shader.Find gives null for a shader
		/// it does not know.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		public Material(Shader shader) { this.shader = shader; }
		public void SetTexture(string name, Texture value) { m_textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; m_textures.TryGetValue(name, out t); return t; }
	}
}
