// Stand-in for Unity's PlayerPrefs (UnityEngine): typed key/value settings kept in the text file PlayerPrefs.FilePath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string filePath, loadedFrom;

		// Driver API: where the prefs live (null: memory only). Loaded on first access after it is set.
		public static string FilePath { get { return filePath; } set { filePath = value; loadedFrom = null; } }

		static Dictionary<string, object> Store
		{
			get
			{
				if (filePath != null && loadedFrom != filePath)
				{
					loadedFrom = filePath;
					values.Clear();
					if (File.Exists(filePath))
						foreach (string line in File.ReadAllLines(filePath, Encoding.UTF8))
						{
							string[] parts = line.Split('\t');
							if (parts.Length != 3) continue;
							string key = Unescape(parts[1]), value = Unescape(parts[2]);
							switch (parts[0])
							{
								case "int": values[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
								case "float": values[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
								case "string": values[key] = value; break;
							}
						}
				}
				return values;
			}
		}

		/// <summary>
		/// Setters change only the values in memory, and the file changes only when Save runs;
		/// Unity also writes its prefs to disk by itself when the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { Store[key] = value; }
		public static void SetFloat(string key, float value) { Store[key] = value; }
		public static void SetString(string key, string value) { Store[key] = value ?? ""; }
		public static int GetInt(string key, int defaultValue = 0) { object v; return Store.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { object v; return Store.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return Store.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Store.ContainsKey(key); }

		// One line per key: type, key, value (tab-separated; tabs, newlines and backslashes escaped).
		public static void Save()
		{
			// With no FilePath, nothing is written and the values live in memory only.
			if (filePath == null) return;
			var sb = new StringBuilder();
			foreach (var pair in Store)
			{
				string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
				string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
			Directory.CreateDirectory(dir);
			File.WriteAllText(filePath, sb.ToString(), new UTF8Encoding(false));
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}
}
