/*
 * Rebuilds the Olympic ranking list from a game-rank response. Existing row components under the
 * grid are destroyed, then one row prefab is added for each of the first nRankListLen entries, and
 * the grid is flagged to lay the rows out again.
 */
using Config.I18N;
using UnityEngine;
using Http;
using PartyProtocol;
namespace Lobby.Match
{
	public class DetailsOlympicRankingListZone : MonoBehaviour
	{
		public UIGrid Grid;


		public void Render(TSDKMessage.RspGameRank response)
		{
			Clear();
			for (int i = 0; i < response.nRankListLen; i++)
			{
				AddNew(ref response.astRankList[i]);
			}

			Grid.repositionNow = true;
		}

		void AddNew(ref TSDKMessage .CTPlayerRankInfo info)
		{
			GameObject rankingRow = Resources.Load("Prefabs/Lobby/Match/MatchOlympicRankingRow") as GameObject;
			GameObject cgo = NGUITools.AddChild(Grid.gameObject, rankingRow);
			var sc = cgo.GetComponent<DetailsOlympicRankingItem>();
			sc.Set(ref info);
		}

		void Clear()
		{

			var allChildren = Grid.GetComponentsInChildren<DetailsOlympicRankingItem> ();
			foreach (var child in allChildren)
			{
				// Immediate destruction keeps old rows out of the grid's next reposition.
				DestroyImmediate(child.gameObject);
			}
		}
	}
}
