// Stand-in for NGUI's TweenAlpha: fades the widget or panel on the object from `from` to `to`.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		float a = Mathf.Lerp(from, to, factor);
		foreach (UIRect rect in GetComponents<UIRect>())
		{
			rect.alpha = a;
			break;
		}
	}
}
