/*
 * Flies a gift sprite from source to target and plays its frame animation. Initialize picks the
 * atlas holding the first frame, EnableSpriteAnimation switches to that atlas and starts the
 * frames, and Update destroys the object once both animations have stopped.
 */
using UnityEngine;

public class GiftAnimation : MonoBehaviour {
	public TweenPosition positionAnimation;
	public UISpriteAnimation spriteAnimation;
	public UIAtlas[] giftAtlas;
	
	private UIAtlas animationAtlas;

	public void Initialize(Vector3 sourcePosition, Vector3 targetPosition, string animationName) {
		// Frames are named animationName plus a four-digit number from 0001, so heart gives
		// heart0001 and the prefix heart00; a name found in no atlas leaves animationAtlas null.
		string firstFrameName = animationName + "0001";
		foreach (UIAtlas atlas in giftAtlas) {
			if (atlas.spriteList.Exists((UISpriteData x) => {
				return x.name == firstFrameName;
			})) {
				animationAtlas = atlas;
				break;
			}
		}
		
		UISprite sprite = GetComponent<UISprite>();
		sprite.spriteName = firstFrameName;
		sprite.MakePixelPerfect();
		
		positionAnimation.from = sourcePosition;
		positionAnimation.to = targetPosition;
		
		spriteAnimation.namePrefix = animationName + "00";
}

	public void EnableSpriteAnimation() {
		GetComponent<UISprite>().atlas = animationAtlas;
		spriteAnimation.enabled = true;
	}
	
	public void Update() {
		if (!positionAnimation.enabled && !spriteAnimation.isPlaying) {
			Destroy(gameObject);
		}
	}
}
