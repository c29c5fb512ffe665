/*
 * Creates the friends-to-play panel under the scene's UI Root, removes it again, and forwards
 * ranking failures to its OnlineFriendUI.
 */
namespace ValviDor.FriendsToPlay
{
	using UnityEngine;
	using global;
	using TSDKMessage;
	using Apollo;

	public class FriendsToPlayManager
	{
		public OnlineFriendUI friendUI;

		public FriendsToPlayManager()
		{
			GameObject newUIRoot = GameObject.Find("UI Root").gameObject;
			GameObject templateRoot = Resources.Load("Prefabs/FriendToPlayRoot") as GameObject;
			GameObject FriendToPlayRoot = NGUITools.AddChild(newUIRoot, templateRoot);
			FriendToPlayRoot.name = "FriendToPlayRoot";

			Adapter adapter = new Adapter(this);
			friendUI = FriendToPlayRoot.GetComponent<OnlineFriendUI> ();
		}

		public void Remove()
		{
			// Found by name, and GameObject.Find sees only active objects; removing the panel
			// marks both friend rankings to refresh when they next start.
			GameObject OldFriendToPlayRoot = GameObject.Find ("FriendToPlayRoot");
			if (OldFriendToPlayRoot != null) 
			{
				GameObject.Destroy (OldFriendToPlayRoot);
				LocalStorage.FriendPrivateRankingShouldFlush = true;
				LocalStorage.FriendScoreRankingShouldFlush = true;
				OldFriendToPlayRoot = null;
			}
		}

		public void OnReceiveFriendRankingDataFailed()
		{
			friendUI.OnReceiveFriendRankingDataFailed ();
		}
	}
}
