// Stand-in for NGUI's TweenTransform: moves and scales the object from where it was (or from
// `from`) to the position and scale of `to`.
using UnityEngine;

public class TweenTransform : UITweener
{
	[HideInInspector] public Transform from;
	[HideInInspector] public Transform to;

	[System.NonSerialized] bool mCaptured;
	[System.NonSerialized] Vector3 mPos;
	[System.NonSerialized] Vector3 mScale;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null) return;
		if (!mCaptured)
		{
			mCaptured = true;
			mPos = transform.position;
			mScale = transform.localScale;
		}
		Vector3 pos = from != null ? from.position : mPos;
		Vector3 scale = from != null ? from.localScale : mScale;
		transform.position = pos * (1f - factor) + to.position * factor;
		transform.localScale = scale * (1f - factor) + to.localScale * factor;
	}
}
