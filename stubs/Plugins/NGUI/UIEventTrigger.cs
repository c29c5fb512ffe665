// Stand-in for NGUI's UIEventTrigger: runs onPress / onRelease on a press and its end; onDragOver
// is kept but never run (the player has no drag command).
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	static UIEventTrigger current;

	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onDragOver = new List<EventDelegate>();

	void OnPress(bool pressed)
	{
		Run(pressed ? onPress : onRelease);
	}

	void Run(List<EventDelegate> list)
	{
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = null; }
	}
}
