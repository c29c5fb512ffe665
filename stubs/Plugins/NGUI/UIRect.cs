// Stand-in for NGUI's UIRect: the base of widgets and panels, with its four anchors.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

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

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			Set(relative, absolute);
		}
	}

	[HideInInspector] public AnchorPoint leftAnchor = new AnchorPoint();
	[HideInInspector] public AnchorPoint rightAnchor = new AnchorPoint(1f);
	[HideInInspector] public AnchorPoint bottomAnchor = new AnchorPoint();
	[HideInInspector] public AnchorPoint topAnchor = new AnchorPoint(1f);
	[HideInInspector] public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	public abstract float alpha { get; set; }

	bool isAnchored
	{
		get { return leftAnchor.target || rightAnchor.target || topAnchor.target || bottomAnchor.target; }
	}

	public void SetAnchor(GameObject go)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.target = rightAnchor.target = topAnchor.target = bottomAnchor.target = t;
		leftAnchor.relative = bottomAnchor.relative = 0f;
		rightAnchor.relative = topAnchor.relative = 1f;
		leftAnchor.absolute = rightAnchor.absolute = topAnchor.absolute = bottomAnchor.absolute = 0;
		UpdateAnchors();
	}

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		SetAnchor(go);
		leftAnchor.absolute = left;
		bottomAnchor.absolute = bottom;
		rightAnchor.absolute = right;
		topAnchor.absolute = top;
		UpdateAnchors();
	}

	/// <summary>Places the rect's edges against the targets that have a size.</summary>
	public void UpdateAnchors()
	{
		OnAnchor();
	}

	protected virtual void OnAnchor() { }

	protected virtual void Update()
	{
		if (updateAnchors == AnchorUpdate.OnUpdate && isAnchored) OnAnchor();
	}

	/// <summary>The size of an anchor target, if it has one (a widget).</summary>
	internal static bool GetSize(Transform t, out float width, out float height)
	{
		width = height = 0f;
		if (t == null) return false;
		// Only a UIWidget on the target gives a size in this stub, while NGUI also takes the sides
		// of panels and cameras used as anchor targets.
		foreach (UIWidget w in t.GetComponents<UIWidget>())
		{
			width = w.width;
			height = w.height;
			return true;
		}
		return false;
	}
}
