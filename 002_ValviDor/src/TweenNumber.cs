/*
 * Animates a label's number between two integers with iTween, showing each intermediate value
 * formatted by Helper.NumberToCard.
 */
using UnityEngine;

public class TweenNumber : MonoBehaviour
{
    private UILabel targetLabel;
	
	// Use this for initialization
	void Awake ()
	{
	    targetLabel = GetComponent<UILabel>();
	}
	
    public void fromToValue(int from, int to, float time)
    {
        if (from > to)
        {
            // Example: from 10 to 2 becomes a tween from 10 to 15.
            to = to + 13;
        }

        // iTween calls OnUpdateLabel by name, so renaming that method stops the updates.
        iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "time", time, "onupdate", "OnUpdateLabel"));
    }

    void OnUpdateLabel(float f)
    {
        if (targetLabel)
        {
            targetLabel.text = Helper.NumberToCard((int)f);
        }
    }
}
