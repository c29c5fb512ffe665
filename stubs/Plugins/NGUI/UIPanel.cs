// Stand-in for NGUI's UIPanel: alpha, and the clip region that scroll views move.
using UnityEngine;

public class UIPanel : UIRect
{
	[HideInInspector] [SerializeField] float mAlpha = 1f;
	[HideInInspector] [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[HideInInspector] [SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>Centre (x, y) and size (z, w) of the clip region, before the offset.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector4 clipRange
	{
		get { return baseClipRegion; }
		set { baseClipRegion = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public float height
	{
		get { return mClipRange.w; }
	}
}
