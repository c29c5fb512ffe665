/*
 * Keeps a chat bubble visible for 1.5 seconds, fades its alpha to zero, then destroys it.
 */
using UnityEngine;
using System.Collections;

public class ChatBubble : MonoBehaviour {
	// Use this for initialization
	void Start () {
		StartCoroutine (FadeOutAfterTimeout (1.5F));
	}

	IEnumerator FadeOutAfterTimeout(float delay) {
		TweenAlpha tween = gameObject.AddComponent<TweenAlpha> ();
		tween.from = 1f;
		tween.to = 0f;
		tween.delay = delay;
		tween.duration = 0.25F;
		tween.Play (true);
		// Removal at 1.75 seconds waits until the fade has ended.
		Destroy (gameObject, delay + 0.25F);
		yield break;
	}
}
