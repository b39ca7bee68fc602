// Stand-in for Unity's Debug (UnityEngine): each log is one line on standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write(message); }
		public static void LogWarning(object message) { Write(message); }
		public static void LogError(object message) { Write(message); }

		internal static void Write(object message)
		{
			Console.Out.WriteLine(message == null ? "Null" : message.ToString());
			Console.Out.Flush();
		}
	}
}
