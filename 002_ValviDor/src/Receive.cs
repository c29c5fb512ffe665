/*
 * Spawns a reward popup under the scene's UIRoot from a Resources prefab, then sets its icon and
 * count label.
 */
using UnityEngine;

public class Receive
{
	public static void ShowReceive (ReceiveType type, int number)
	{
		UIRoot uRoot = GameObject.FindObjectOfType<UIRoot>();
		GameObject go_Prefab = (GameObject)Resources.Load("Prefabs/Receive");
		
		Transform tran_rec = NGUITools.AddChild(uRoot.gameObject, go_Prefab).transform;
		
		// Only DIAMOND swaps the icon sprite; other types keep the prefab's own sprite.
		if(type==ReceiveType.DIAMOND)
			tran_rec.Find("Item").GetComponent<UISprite>().spriteName = "receive_diamond";
		tran_rec.Find("Number Shadow/Number").GetComponent<UILabel>().text = "X "+number.ToString();
	}
}
