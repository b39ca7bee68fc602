// Stand-in for Unity's WWW (UnityEngine): reads the address from a local folder standing for the web; nothing leaves the machine.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW
	{
		// Driver API: "https://host/a/b?q" reads <WebFolder>/host/a/b. Null: every request fails.
		public static string WebFolder;

		readonly int startFrame;
		readonly byte[] data;
		readonly string failure;

		public string url { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			startFrame = Time.frameCount;
			string file = LocalPath(url);
			if (file == null || !File.Exists(file)) failure = "404 Not Found";
			else data = File.ReadAllBytes(file);
		}

		static string LocalPath(string url)
		{
			if (WebFolder == null || string.IsNullOrEmpty(url)) return null;
			string path = url;
			int scheme = path.IndexOf("://", StringComparison.Ordinal);
			if (scheme >= 0) path = path.Substring(scheme + 3);
			int cut = path.IndexOfAny(new[] { '?', '#' });
			if (cut >= 0) path = path.Substring(0, cut);
			string full = Path.GetFullPath(Path.Combine(WebFolder, path.Replace('/', Path.DirectorySeparatorChar)));
			string root = Path.GetFullPath(WebFolder);
			return full.StartsWith(root, StringComparison.Ordinal) ? full : null;
		}

		// The request completes on the frame after it was made.
		public bool isDone { get { return Time.frameCount > startFrame; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		// A new texture each call, decoded from the PNG data (blank 8x8 when the data is not a PNG this can read).
		public Texture2D texture
		{
			get
			{
				var tex = new Texture2D(8, 8);
				if (!tex.LoadImage(bytes)) tex.SetPixels(new Color[64]);
				return tex;
			}
		}
	}
}
