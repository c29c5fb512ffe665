/*
 * Plain data holder for one game record: banker, winning side, both levels and per-player results.
 */
using ValviDor;
using ValviDor.PBCSharp;

public class GameRecordItem
{
	public int Banker { get; set; }
	public bool WeWin { get; set; }
	public int OurLevel { get; set; }
	public int OpponentLevel { get; set; }
	public GameRecordPlayerItem[] PlayerData { get; set; }

	public GameRecordItem()
	{
	}


}
