// Stand-in for Unity's Application (UnityEngine): Quit and LoadLevel at the end of the frame (see EngineLoop), OpenURL prints.
namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate = -1;

		public static void Quit() { EngineLoop.quitRequested = true; }
		public static void LoadLevel(int index) { EngineLoop.levelRequested = index; }
		public static void OpenURL(string url) { Debug.Write("OpenURL: " + url); }
	}
}
