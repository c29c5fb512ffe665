// Stand-in for NGUI's UIDragScrollView: hands the touches and drags on its object to its scroll view
// (the one named, else the nearest in its parents).
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	[HideInInspector] public UIScrollView scrollView;

	UIScrollView Target()
	{
		if (scrollView == null) scrollView = GetComponentInParent<UIScrollView>();
		return scrollView;
	}

	void OnPress(bool pressed)
	{
		if (enabled && Target() != null) scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && Target() != null) scrollView.Drag(delta);
	}
}
