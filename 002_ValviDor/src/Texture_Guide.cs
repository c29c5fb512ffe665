/*
 * Drives a three-page tip overlay: Start shows Tip1 and hides Tip2 and Tip3, NextFrame moves
 * forward one tip per call, and CloseView destroys the whole overlay.
 */
using UnityEngine;

public class Texture_Guide : MonoBehaviour {
	private int index;
	// Use this for initialization
	void Awake () {
		// Starts at 1 to match Tip1, the page Start makes visible.
		index = 1;
	}

    void Start()
    {
		Transform tipTran1 = transform.Find ("BG_Board/BG2_WhiteSheet/Tip1");
		if(tipTran1!=null)
		{
			GameObject tipObj1 = tipTran1.gameObject;
			tipObj1.SetActive(true);
		}
	    	    
		Transform tipTran2 = transform.Find ("BG_Board/BG2_WhiteSheet/Tip2");
		if(tipTran2!=null)
		{
			GameObject tipObj2 =tipTran2.gameObject;
			tipObj2.SetActive(false);
		}
		
		Transform tipTran3 = transform.Find ("BG_Board/BG2_WhiteSheet/Tip3");
		if(tipTran3!=null)
		{
			GameObject tipObj3 =tipTran3.gameObject;
			tipObj3.SetActive(false);
		}
	}

    public void CloseView()
    {
        Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Steps Tip1 to Tip2 to Tip3; at index 3 or above it does nothing, so extra taps are ignored.
	/// </summary>
	public void NextFrame()
	{
		if(index<3&&index>0)
		{
			string frameName2=string.Format("BG_Board/BG2_WhiteSheet/Tip{0}", index);
			Transform frameTran2 = transform.Find(frameName2);
			if(frameTran2!=null)
			{
				GameObject frame2_obj = frameTran2.gameObject;
				frame2_obj.SetActive(false);
			}
			// index advances even when the current tip child is missing, because each Find result
			// is only null-checked and then skipped.
			index++;
			string frameName22 = string.Format("BG_Board/BG2_WhiteSheet/Tip{0}", index);
			Transform frameTran22 = transform.Find(frameName22);
			if(frameTran22!=null)
			{
				GameObject frame2_obj2 = frameTran22.gameObject;
				frame2_obj2.SetActive(true);
			}
		}
	}
}
