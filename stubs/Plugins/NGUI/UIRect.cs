// Stand-in for NGUI's UIRect (with its AnchorPoint): the base of widgets and panels -- alpha, the four
// anchors and anchor layout (ResetAndUpdateAnchors), sides, cachedTransform. Nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	// One side's anchor: a point at `relative` (0 = left/bottom side of the target, 1 = right/top) of the
	// target's rectangle, plus `absolute` pixels. A side without a target is not anchored.
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		// The target's left, top, right and bottom side centres in relativeTo's space; a target without a
		// UIRect is a point, so all four sides are its position.
		public Vector3[] GetSides(Transform relativeTo)
		{
			UIRect rect = target.GetComponent<UIRect>();
			if (rect != null) return rect.GetSides(relativeTo);
			Vector3 p = relativeTo != null ? relativeTo.InverseTransformPoint(target.position) : target.position;
			return new Vector3[] { p, p, p, p };
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public Transform cachedTransform { get { return transform; } }

	public abstract float alpha { get; set; }

	// Alpha as drawn: this rect's alpha times the alpha of the rect it sits in.
	public abstract float finalAlpha { get; }

	// The nearest UIRect above this one (on a parent object).
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect r = t.GetComponent<UIRect>();
				if (r != null) return r;
			}
			return null;
		}
	}

	public bool isAnchored { get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; } }

	// Left, top, right and bottom side centres, in world space or in relativeTo's local space.
	public abstract Vector3[] GetSides(Transform relativeTo);

	protected Vector3[] SidesOf(float width, float height, Transform relativeTo)
	{
		float w = width * 0.5f, h = height * 0.5f;
		Vector3[] sides = {
			transform.TransformPoint(new Vector3(-w, 0f, 0f)),
			transform.TransformPoint(new Vector3(0f, h, 0f)),
			transform.TransformPoint(new Vector3(w, 0f, 0f)),
			transform.TransformPoint(new Vector3(0f, -h, 0f))
		};
		if (relativeTo != null)
			for (int i = 0; i < 4; i++) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
		return sides;
	}

	// Places this rect again from its anchors.
	public void ResetAndUpdateAnchors()
	{
		if (isAnchored) OnAnchor();
	}

	protected virtual void OnAnchor() { }
}
