// Stand-in for NGUI's UIPlayAnimation: a click plays the object's animation; there is no clip to
// run here, so it ends at once and onFinished runs.
using System.Collections.Generic;
using UnityEngine;

public class UIPlayAnimation : MonoBehaviour
{
	static UIPlayAnimation current;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	void OnClick()
	{
		if (!enabled || current != null) return;
		current = this;
		try { EventDelegate.Execute(onFinished); }
		finally { current = null; }
	}
}
