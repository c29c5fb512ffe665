// Stand-in for NGUI's SpringPanel: eases a panel's object to a target position on the virtual
// clock, moving the panel's clip offset the opposite way.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	[System.NonSerialized] float mLastTime = -1f;

	void OnEnable() { mLastTime = -1f; }

	void Update()
	{
		float now = Time.time;
		float delta = mLastTime < 0f ? 0f : now - mLastTime;
		mLastTime = now;
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - System.MathF.Exp(-strength * delta));
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
		}
		transform.localPosition = after;
		foreach (UIPanel panel in GetComponents<UIPanel>())
		{
			Vector2 co = panel.clipOffset;
			co.x -= after.x - before.x;
			co.y -= after.y - before.y;
			panel.clipOffset = co;
		}
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = null;
		foreach (SpringPanel s in go.GetComponents<SpringPanel>()) { sp = s; break; }
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}
