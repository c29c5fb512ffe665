/*
 * Plain data holder for one player's avatar, nickname and result in a record.
 */
using ValviDor;
using ValviDor.PBCSharp;

public class GameRecordPlayerItem
{

	public string Avatar { get; set; }
	public string Nick { get; set; }
	public int Result { get; set; }

	public GameRecordPlayerItem()
	{
	}
}
