using UnityEngine;

public class ChatButtonBackground : MonoBehaviour {
	public UIButton button;
	public UISprite background;
	// Update is called once per frame
	void Update () {
		// Re-evaluated every frame, so the background hides as soon as the press ends.
		background.enabled = button.state == UIButtonColor.State.Pressed;
	}
}
