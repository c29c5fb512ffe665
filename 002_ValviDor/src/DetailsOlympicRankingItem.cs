/*
 * Fills one ranking row from a player rank record. Ranks 1 to 3 show a medal sprite and every
 * other rank hides it; the rank, nickname and score are then written as label text.
 */
using UnityEngine;
using Http;
using PartyProtocol;
public class DetailsOlympicRankingItem : MonoBehaviour
{
	public UISprite Icon;

	public UILabel Rank;

	public UILabel Name;

	public UILabel Score;

	public GameObject Separator;





	public void Set(ref TSDKMessage .CTPlayerRankInfo info)
	{

		var rank = info.nRank;
		switch (rank)
		{
		case 1:
			Icon.gameObject.SetActive(true);
			Icon.spriteName = "list_icon_1st";
			break;
		case 2:
			Icon.gameObject.SetActive(true);
			Icon.spriteName = "list_icon_2nd";
			break;
		case 3:
			Icon.gameObject.SetActive(true);
			Icon.spriteName = "list_icon_3rd";
			break;
		default:
			Icon.gameObject.SetActive(false);
			break;
		}
		Rank.text = string.Format("第{0}名", rank);
		Name.text = TSDKWrapper.GetString( info.szNick,0);

		Score.text = info.nScore.ToString();
		// The separator is hidden only on the first-ranked row.
		Separator.SetActive(rank != 1);

	}
}
