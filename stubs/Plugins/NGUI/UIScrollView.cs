// Stand-in for NGUI's UIScrollView (this project's build: onDragOver hands on the drag offset).
// Moving shifts the object and the opposite clip offset of its panel; a drag (from UIDragScrollView)
// moves it and raises the drag events; it stops at once on release (no momentum or spring back).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();
	public delegate void OnDragOverNotification(Vector3 offset);

	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	[HideInInspector] public UIScrollBar verticalScrollBar;

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onStoppedMoving;
	public OnDragOverNotification onDragOver;

	[System.NonSerialized] UIPanel mPanel;
	[System.NonSerialized] bool mStarted;
	[System.NonSerialized] Vector3 mStartPosition;
	[System.NonSerialized] Vector2 mStartOffset;
	[System.NonSerialized] bool mDragStarted;

	/// <summary>True when the content under the panel is taller than the clip region.</summary>
	public bool shouldMoveVertically
	{
		get
		{
			Init();
			float min = float.MaxValue, max = float.MinValue;
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
			{
				if (w.transform == transform) continue;
				Vector3 p = transform.InverseTransformPoint(w.transform.position);
				Vector2 o = w.pivotOffset;
				min = Mathf.Min(min, p.y - o.y * w.height);
				max = Mathf.Max(max, p.y - o.y * w.height + w.height);
			}
			if (max < min) return false;
			float view = mPanel != null ? mPanel.baseClipRegion.w : 0f;
			return max - min > view + 0.5f;
		}
	}

	void Awake() { Init(); }

	void Init()
	{
		if (mStarted) return;
		mStarted = true;
		foreach (UIPanel p in GetComponents<UIPanel>()) { mPanel = p; break; }
		mStartPosition = transform.localPosition;
		mStartOffset = mPanel != null ? mPanel.clipOffset : Vector2.zero;
	}

	public void MoveRelative(Vector3 relative)
	{
		Init();
		transform.localPosition += relative;
		if (mPanel != null)
		{
			Vector2 co = mPanel.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			mPanel.clipOffset = co;
		}
		UpdateScrollbars();
	}

	/// <summary>A touch on the content goes down or up; the release finishes the drag.</summary>
	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		if (pressed) { mDragStarted = false; return; }
		if (mDragStarted && onDragFinished != null) onDragFinished();
		mDragStarted = false;
		if (onStoppedMoving != null) onStoppedMoving();
	}

	/// <summary>The touch moved by this much: the content follows it.</summary>
	public void Drag(Vector2 delta)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null) onDragStarted();
		}
		Vector3 offset = new Vector3(delta.x, delta.y, 0f);
		MoveRelative(offset);
		if (onDragOver != null) onDragOver(offset);
	}

	/// <summary>Back to where the content started.</summary>
	public void ResetPosition()
	{
		Init();
		DisableSpring();
		transform.localPosition = mStartPosition;
		if (mPanel != null) mPanel.clipOffset = mStartOffset;
		UpdateScrollbars();
	}

	public void UpdatePosition()
	{
		UpdateScrollbars();
	}

	public void DisableSpring()
	{
		foreach (SpringPanel sp in GetComponents<SpringPanel>()) sp.enabled = false;
	}

	/// <summary>The scroll bar shows how far down the content has moved from its start.</summary>
	void UpdateScrollbars()
	{
		if (verticalScrollBar == null || mPanel == null) return;
		float moved = transform.localPosition.y - mStartPosition.y;
		float range = Mathf.Max(1f, mPanel.baseClipRegion.w);
		verticalScrollBar.value = Mathf.Clamp01(moved / range);
	}
}
