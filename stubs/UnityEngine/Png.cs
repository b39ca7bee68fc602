// Stand-in for the PNG codec inside Unity's Texture2D.EncodeToPNG / WWW.texture: 8-bit RGB(A), non-interlaced, zlib via ZLibStream.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	static class Png
	{
		static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static readonly uint[] crcTable = MakeCrcTable();

		static uint[] MakeCrcTable()
		{
			var table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}
		static uint Crc(byte[] data, int offset, int count)
		{
			uint c = 0xFFFFFFFFu;
			for (int i = offset; i < offset + count; i++) c = crcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFFu;
		}

		// Unity's pixel rows run bottom to top; PNG rows run top to bottom.
		public static byte[] Encode(int width, int height, Color[] pixels, bool alpha)
		{
			int channels = alpha ? 4 : 3;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + width * channels];
				for (int y = height - 1; y >= 0; y--)
				{
					row[0] = 0;
					for (int x = 0; x < width; x++)
					{
						Color c = pixels[y * width + x];
						int o = 1 + x * channels;
						row[o] = ToByte(c.r); row[o + 1] = ToByte(c.g); row[o + 2] = ToByte(c.b);
						if (alpha) row[o + 3] = ToByte(c.a);
					}
					z.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(Signature, 0, Signature.Length);
			var header = new byte[13];
			WriteBigEndian(header, 0, (uint)width);
			WriteBigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = (byte)(alpha ? 6 : 2);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }
		static void WriteBigEndian(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
		static uint ReadBigEndian(byte[] b, int o) { return (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]); }

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			var len = new byte[4];
			WriteBigEndian(len, 0, (uint)data.Length);
			s.Write(len, 0, 4);
			var body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			data.CopyTo(body, 4);
			s.Write(body, 0, body.Length);
			var crc = new byte[4];
			WriteBigEndian(crc, 0, Crc(body, 0, body.Length));
			s.Write(crc, 0, 4);
		}

		// Decodes 8-bit greyscale, RGB, grey+alpha or RGBA, non-interlaced; null for anything else.
		public static Color[] Decode(byte[] data, out int width, out int height)
		{
			width = height = 0;
			if (data == null || data.Length < 8) return null;
			for (int i = 0; i < 8; i++) if (data[i] != Signature[i]) return null;
			int channels = 0;
			var idat = new MemoryStream();
			for (int p = 8; p + 8 <= data.Length;)
			{
				int len = (int)ReadBigEndian(data, p);
				string type = Encoding.ASCII.GetString(data, p + 4, 4);
				if (p + 12 + len > data.Length) return null;
				if (type == "IHDR")
				{
					width = (int)ReadBigEndian(data, p + 8);
					height = (int)ReadBigEndian(data, p + 12);
					int depth = data[p + 16], colour = data[p + 17], interlace = data[p + 20];
					// Palette images, 16-bit and lower bit depths, and interlaced files all give
					// null here, whereas Unity's LoadImage decodes them and JPG data as well.
					channels = colour == 0 ? 1 : colour == 2 ? 3 : colour == 4 ? 2 : colour == 6 ? 4 : 0;
					if (depth != 8 || interlace != 0 || channels == 0) return null;
				}
				else if (type == "IDAT") idat.Write(data, p + 8, len);
				else if (type == "IEND") break;
				p += 12 + len;
			}
			if (channels == 0) return null;
			int stride = width * channels;
			var raw = new byte[height * (stride + 1)];
			idat.Position = 0;
			using (var z = new ZLibStream(idat, CompressionMode.Decompress))
			{
				int read = 0, n;
				while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0) read += n;
				if (read < raw.Length) return null;
			}
			var prev = new byte[stride];
			var cur = new byte[stride];
			var pixels = new Color[width * height];
			for (int y = 0; y < height; y++)
			{
				int filter = raw[y * (stride + 1)];
				Array.Copy(raw, y * (stride + 1) + 1, cur, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
					int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0;
					cur[i] = (byte)(cur[i] + add);
				}
				int row = height - 1 - y;
				for (int x = 0; x < width; x++)
				{
					int o = x * channels;
					float r = cur[o] / 255f, g = r, bl = r, al = 1f;
					if (channels >= 3) { g = cur[o + 1] / 255f; bl = cur[o + 2] / 255f; }
					if (channels == 2) al = cur[o + 1] / 255f;
					if (channels == 4) al = cur[o + 3] / 255f;
					pixels[row * width + x] = new Color(r, g, bl, al);
				}
				var t = prev; prev = cur; cur = t;
			}
			return pixels;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}
	}
}
