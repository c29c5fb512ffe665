// Stand-in for NGUI's UIDragScrollView: names the scroll view that drags on its object would move
// (the player has no drag command).
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	[HideInInspector] public UIScrollView scrollView;
}
