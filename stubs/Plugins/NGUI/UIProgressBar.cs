// Stand-in for NGUI's UIProgressBar: a value between 0 and 1; the base of sliders and scroll bars.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	[HideInInspector] [SerializeField] protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
