// Stand-in for NGUI's widgets: UIWidget (colour, alpha, size, aspect rule, anchor layout) and the kinds
// src uses -- UIBasicSprite (fill), UISprite (sprite name), UI2DSprite (Sprite), UITexture (texture, uv
// rect) and UILabel (text). They keep their values; nothing is drawn. The pivot is always the centre.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;

	// As in NGUI: BasedOnWidth makes the height follow the width (and ignores height changes), and
	// BasedOnHeight the reverse; Free keeps aspectRatio up to date with the size.
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;

	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }

	public override float finalAlpha
	{
		get
		{
			UIRect p = parent;
			return p != null ? p.finalAlpha * mColor.a : mColor.a;
		}
	}

	public int width
	{
		get { return mWidth; }
		set { if (keepAspectRatio != AspectRatioSource.BasedOnHeight) SetDimensions(value, mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { if (keepAspectRatio != AspectRatioSource.BasedOnWidth) SetDimensions(mWidth, value); }
	}

	// The panel that holds this widget: the nearest UIPanel on this object or above it.
	public UIPanel panel
	{
		get
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				UIPanel p = t.GetComponent<UIPanel>();
				if (p != null) return p;
			}
			return null;
		}
	}

	void SetDimensions(int w, int h)
	{
		mWidth = w;
		mHeight = h;
		if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
		else if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
		else if (mHeight != 0) aspectRatio = (float)mWidth / mHeight;
	}

	public override Vector3[] GetSides(Transform relativeTo)
	{
		return SidesOf(mWidth, mHeight, relativeTo);
	}

	// Each anchored side goes to its anchor's point (in the parent's space); unanchored sides stay.
	protected override void OnAnchor()
	{
		Transform p = transform.parent;
		Vector3 pos = transform.localPosition;
		float lt = pos.x - mWidth * 0.5f, rt = pos.x + mWidth * 0.5f;
		float bt = pos.y - mHeight * 0.5f, tt = pos.y + mHeight * 0.5f;

		if (leftAnchor.target != null) lt = Horizontal(leftAnchor, p);
		if (rightAnchor.target != null) rt = Horizontal(rightAnchor, p);
		if (bottomAnchor.target != null) bt = Vertical(bottomAnchor, p);
		if (topAnchor.target != null) tt = Vertical(topAnchor, p);

		transform.localPosition = new Vector3((lt + rt) * 0.5f, (bt + tt) * 0.5f, pos.z);
		SetDimensions(Mathf.RoundToInt(rt - lt), Mathf.RoundToInt(tt - bt));
	}

	static float Horizontal(AnchorPoint a, Transform relativeTo)
	{
		Vector3[] s = a.GetSides(relativeTo);
		return Mathf.Lerp(s[0].x, s[2].x, a.relative) + a.absolute;
	}

	static float Vertical(AnchorPoint a, Transform relativeTo)
	{
		Vector3[] s = a.GetSides(relativeTo);
		return Mathf.Lerp(s[3].y, s[1].y, a.relative) + a.absolute;
	}
}

public class UIBasicSprite : UIWidget
{
	[SerializeField] protected float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UI2DSprite : UIBasicSprite
{
	[SerializeField] Sprite mSprite;

	public Sprite sprite2D { get { return mSprite; } set { mSprite = value; } }
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public Rect uvRect { get { return mRect; } set { mRect = value; } }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }
}
