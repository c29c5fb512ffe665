/*
 * Swaps the child "go" sprite and the UIButton normal sprite between their pressed and released
 * names whenever NGUI reports a press change.
 */
using UnityEngine;

public class LuckyWheelPress : MonoBehaviour {
    public LuckyWheelPress() {
    }
	private void OnPress (bool isPress) {
        this.transform.FindChild("go").GetComponent<UISprite>().spriteName = isPress ? "BtnGoPress" : "BtnGo";
        GetComponent<UIButton>().normalSprite = isPress ? "BtnGoBgPress" : "BtnGoBg";
	}
}
