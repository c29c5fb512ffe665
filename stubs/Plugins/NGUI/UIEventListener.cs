// Stand-in for NGUI's UIEventListener: a per-object listener whose onClick runs on a click.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}

	public static UIEventListener Get(GameObject go)
	{
		foreach (UIEventListener l in go.GetComponents<UIEventListener>()) return l;
		return go.AddComponent<UIEventListener>();
	}
}
