// Stand-in for NGUI's UIWidget: colour and alpha, depth, size, pivot; the base of labels, sprites
// and textures.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[HideInInspector] [SerializeField] protected Color mColor = Color.white;
	[HideInInspector] [SerializeField] protected Pivot mPivot = Pivot.Center;
	[HideInInspector] [SerializeField] protected int mWidth = 100;
	[HideInInspector] [SerializeField] protected int mHeight = 100;
	[HideInInspector] [SerializeField] protected int mDepth = 0;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>Where the pivot sits in the widget: (0, 0) bottom left to (1, 1) top right.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			int i = (int)mPivot;
			return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
		}
	}

	public virtual int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, 2); }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(value, 2); }
	}

	public bool isVisible
	{
		get { return enabled && gameObject.activeInHierarchy && mColor.a > 0.001f; }
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	/// <summary>Takes the natural size of what the widget shows, when it knows one.</summary>
	public virtual void MakePixelPerfect() { }

	public void ResizeCollider() { }

	protected override void OnAnchor()
	{
		float w, h;
		if (leftAnchor.target != null && leftAnchor.target == rightAnchor.target && GetSize(leftAnchor.target, out w, out h))
			width = Mathf.RoundToInt((rightAnchor.relative - leftAnchor.relative) * w + rightAnchor.absolute - leftAnchor.absolute);
		if (bottomAnchor.target != null && bottomAnchor.target == topAnchor.target && GetSize(bottomAnchor.target, out w, out h))
			height = Mathf.RoundToInt((topAnchor.relative - bottomAnchor.relative) * h + topAnchor.absolute - bottomAnchor.absolute);
	}
}
