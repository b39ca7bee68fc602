// Stand-in for NGUI's UIPanel, UIRoot and UICamera: a panel's alpha and the widgets it holds, the root's
// virtual screen height, and the event camera with its input switches. UIPanel.list and UICamera.list
// hold the enabled ones. Nothing is drawn.
using UnityEngine;
using System.Collections.Generic;

public class UIPanel : UIRect
{
	public static List<UIPanel> list = new List<UIPanel>();

	[SerializeField] float mAlpha = 1f;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	// A disabled panel draws nothing.
	public override float finalAlpha
	{
		get
		{
			if (!enabled) return 0f;
			UIRect p = parent;
			return p != null ? p.finalAlpha * mAlpha : mAlpha;
		}
	}

	// The enabled widgets on active objects under this panel that belong to it (not to a nested panel).
	public List<UIWidget> widgets
	{
		get
		{
			List<UIWidget> found = new List<UIWidget>();
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
				if (w.enabled && w.panel == this) found.Add(w);
			return found;
		}
	}

	// The panel covers the screen, measured in the root's virtual pixels.
	public float width { get { return ViewSize().x; } }
	public float height { get { return ViewSize().y; } }

	Vector2 ViewSize()
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			UIRoot root = t.GetComponent<UIRoot>();
			if (root != null)
			{
				float adjust = (float)root.activeHeight / Screen.height;
				return new Vector2(Screen.width * adjust, Screen.height * adjust);
			}
		}
		return new Vector2(Screen.width, Screen.height);
	}

	public override Vector3[] GetSides(Transform relativeTo)
	{
		return SidesOf(width, height, relativeTo);
	}

	// Draw calls are NGUI's meshes; there is nothing to build here.
	public void RebuildAllDrawCalls() { }

	// NGUI refreshes its draw calls here each frame; with no drawing there is nothing to refresh.
	public void Update() { }

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}

public class UIRoot : MonoBehaviour
{
	// The virtual screen height the UI is laid out for (NGUI's constrained / fixed-size scaling).
	public int manualHeight = 720;

	public int activeHeight { get { return manualHeight; } }
}

public class UICamera : MonoBehaviour
{
	public static List<UICamera> list = new List<UICamera>();

	// Whether this camera passes mouse and touch events (clicks, hovers) on to the widgets it sees.
	public bool useMouse = true;
	public bool useTouch = true;

	Camera mCam;

	public Camera cachedCamera
	{
		get
		{
			if (mCam == null) mCam = GetComponent<Camera>();
			return mCam;
		}
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}
