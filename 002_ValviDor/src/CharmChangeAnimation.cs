/*
 * Plays a charm-change pop-up: Initialize sets the delta text, places the tween and mask at the
 * target and schedules StartAnimation one second later. StartAnimation runs the fade and the
 * slide, and shows the mask only for the local player.
 */
using UnityEngine;

public class CharmChangeAnimation : MonoBehaviour {

	public Transform animation;
	public Transform mask;
	
	private bool isLocalPlayer;

	
	public void Initialize(bool isLocalPlayer, Vector3 targetPosition, int charmDelta) {
		animation.GetComponent<UISprite>().alpha = 0;
		animation.Find("Charm Delta").GetComponent<UILabel>().text = Helper.GetDeltaString(charmDelta);
		
		TweenPosition tween = animation.GetComponent<TweenPosition>();
		// Slides up 20 units into place; a target of (100, 50) starts at (100, 30).
		tween.from = targetPosition - new Vector3(0, 20);
		tween.to = targetPosition;
		
		Invoke("StartAnimation", 1f);
		
		mask.localPosition = targetPosition;
		
		this.isLocalPlayer = isLocalPlayer;
	}

	public void StartAnimation() {
		animation.GetComponent<TweenAlpha>().enabled = true;
		animation.GetComponent<TweenPosition>().enabled = true;
		if (isLocalPlayer) {
			mask.gameObject.SetActive(true);
		}		
	}

	public void Close() {
		Destroy(gameObject);
	}

}
