// Stand-in for NGUI's UIDragScrollView: hands presses and drags on its object to a scroll view.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	/// <summary>The scroll view above this object when left empty.</summary>
	[HideInInspector] public UIScrollView scrollView;

	UIScrollView Target
	{
		get { return scrollView != null ? scrollView : GetComponentInParent<UIScrollView>(); }
	}

	void OnPress(bool pressed)
	{
		UIScrollView sv = Target;
		if (sv != null && enabled) sv.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		UIScrollView sv = Target;
		if (sv != null && enabled) sv.Drag(new Vector3(delta.x, delta.y, 0f));
	}
}
