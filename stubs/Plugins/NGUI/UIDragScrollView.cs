// Stand-in for NGUI's UIDragScrollView: hands presses and drags on its object to a scroll view.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void OnPress(bool pressed)
	{
		if (scrollView != null && enabled) scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && enabled) scrollView.Drag(new Vector3(delta.x, delta.y, 0f));
	}
}
