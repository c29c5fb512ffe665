/*
 * Keeps a newest-first history of finished rounds and shows it in a scrollable dialog. A message
 * from the PlaySceneData on the same GameObject drives the list. A balance message builds one
 * entry from the scene data and inserts it at the front. A reconnect message rebuilds the whole
 * list from the game-records block of the relay info. ShowGameRecord reads the list when the
 * dialog opens, so rounds recorded while it is open appear only after it is reopened.
 */
using System.Collections.Generic;
using UnityEngine;
using HuanLeGameSo;
using ValviDor.Model;

public class GameRecord : MonoBehaviour
{
    public GameObject gameRecordPrefab;
    public GameObject gameRecordRowPrefab;

    private GameObject gameRecordDialog;
    /// <summary>
    /// Required on the same GameObject; Awake reads it and OnEnable subscribes to it, so a missing
    /// component fails at those points.
    /// </summary>
    private PlaySceneData psd;
    
    /// <summary>
    /// Index 0 is the latest round. Record caps the list at 60 entries, but a reconnect can load
    /// any number.
    /// </summary>
    private List<GameRecordItem> records = new List<GameRecordItem>();
    
    public void Awake()
    {
        psd = this.GetComponent<PlaySceneData>();
    }

    public void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps disabled instances from recording
        // rounds or handling reconnects.
        psd.OnDataLayerMessage += OnDataLayerMessage;
    }

    public void OnDisable()
    {
        psd.OnDataLayerMessage -= OnDataLayerMessage;
    }
    
    /// <summary>
    /// Each call instantiates a fresh dialog, so CloseGameRecord should run before the next call or
    /// earlier dialogs stay alive.
    /// </summary>
    public void ShowGameRecord()
    {
        gameRecordDialog = NGUITools.AddChild(this.gameObject, this.gameRecordPrefab);
        gameRecordDialog.transform.Find("Close Button").GetComponent<UIButton>().onClick.Add(new EventDelegate(CloseGameRecord));
        GameObject recordScroll = gameRecordDialog.transform.Find("Game Record Scroll").gameObject;
        // With no records the tips child stays visible and every row below is transparent.
        if (records.Count > 0)
        {
            gameRecordDialog.transform.FindChild("tips").gameObject.SetActive(false);
        }
        // Unity's Clamp raises a count below 4 to 4 and leaves larger counts unchanged. For
        // example, 2 records give 4 rows, where rows 2 and 3 fall to the alpha-0 branch and only
        // keep the grid's shape.
        for (int index = 0; index < Mathf.Clamp(records.Count, 4, records.Count); index++)
        {
            Transform copiedRow = (NGUITools.AddChild(recordScroll, this.gameRecordRowPrefab)).transform;
            if (index < records.Count)
            {
                GameRecordItem record = records[index];
                copiedRow.Find("Index/Number").GetComponent<UILabel>().text = (index + 1).ToString();
                if (!record.WeWin)
                {
                    copiedRow.Find("Bar").GetComponent<UISprite>().spriteName = "game_record_bar_2";
                }
                UILabel[] playerResult = {copiedRow.Find("Result 0").GetComponent<UILabel>(),
                                          copiedRow.Find("Result 1").GetComponent<UILabel>() };

                UILabel[] playerLevel = {copiedRow.Find("Level 0").GetComponent<UILabel>(),
                                         copiedRow.Find("Level 1").GetComponent<UILabel>() };

                // Result and level index 0 show our side and index 1 the opponent. Whichever side
                // won gets the first colour.
                playerLevel[0].effectColor = playerResult[0].effectColor = record.WeWin ? new Color32(189, 103, 19, 255)
                                                                                        : new Color32(116, 116, 116, 255);
                playerLevel[1].effectColor = playerResult[1].effectColor = record.WeWin ? new Color32(116, 116, 116, 255)
                                                                                        : new Color32(189, 103, 19, 255);

                // The result labels are set to the win and loss words, so both sides always read
                // opposite results.
                playerResult[0].text = record.WeWin ? "胜" : "败";
                playerResult[1].text = record.WeWin ? "败" : "胜";

                playerLevel[0].text = record.OurLevel.ToString();
                playerLevel[1].text = record.OpponentLevel.ToString();

                Transform[] playerCom = new Transform[4];
                UILabel[] playerName = new UILabel[4];
                UILabel[] score = new UILabel[4];
                for (int i = 0; i != 4; i++)
                {
                    playerCom[i] = copiedRow.Find("Player " + i);
                    // PlayerData must hold four entries, indexed by local seat, as both Record and
                    // Reconnect build them.
                    GameRecordPlayerItem gameRecordPlayerItem = record.PlayerData[i];
                    ImageProvider.Instance.SetRemoteImage(playerCom[i].Find("Face").GetComponent<UITexture>(), gameRecordPlayerItem.Avatar);
                    playerName[i] = playerCom[i].Find("Nick").GetComponent<UILabel>();
                    playerName[i].text = gameRecordPlayerItem.Nick;
                    score[i] = playerCom[i].Find("Coin").GetComponent<UILabel>();
                    score[i].text = Helper.GetDeltaString(gameRecordPlayerItem.Result);
                }
                // Banker is a local seat from 0 to 3. It places the banker icon at that seat's row
                // position, shifted left and down.
                copiedRow.Find("Banker Icon").localPosition = playerCom[record.Banker].localPosition + new Vector3(-25, -20);
                // When WeWin is true, seats 1 and 3 get the highlight colours for names and
                // scores, and otherwise seats 0 and 2 do.
                playerName[3].color = playerName[1].color = record.WeWin ? new Color32(179, 83, 25, 255) : new Color32(104, 104, 104, 255);
                playerName[0].color = playerName[2].color = record.WeWin ? new Color32(104, 104, 104, 255) : new Color32(179, 83, 25, 255);
                score[3].color = score[1].color = record.WeWin ? new Color32(254, 89, 0, 255) : new Color32(116, 116, 116, 255);
                score[0].color = score[2].color = record.WeWin ? new Color32(116, 116, 116, 255) : new Color32(254, 89, 0, 255);
            }
            else
            {
                copiedRow.GetComponent<UIWidget>().alpha = 0;
            }
        }
        // The grid is told to lay out the newly added rows on its next update.
        recordScroll.GetComponent<UIGrid>().repositionNow = true;
    }
    
    public void CloseGameRecord()
    {
        // Destroy without a live dialog is given null here, for example if close runs twice.
        Destroy(gameRecordDialog);
        gameRecordDialog = null;
    }
    
    public void OnDataLayerMessage(DataLayerMessage message)
    {
        switch (message)
        {
            case DataLayerMessage.Balance:
                // record本局
                Logger.Log("Receive Balance");
                Record();
                break;
            case DataLayerMessage.Reconnect:
                Logger.Log("Receive Reconnect");
                Reconnect();
                break;
            default:
                break;

        }
    }

    /// <summary>
    /// Only the first relay block of the game-records type is used, because the break stops the
    /// search.
    /// </summary>
    private void Reconnect()
    {
        var m_RelayInfo = psd.m_RelayInfo;
        if (m_RelayInfo != null)
        {
            for (int i = 0; i < m_RelayInfo.nTLVNum; i++)
            {
                if (m_RelayInfo.astTLVInfo[i].nType == (int)ENETTLVTYPE.TLVTYPE_GAMERECORDS)
                {
                    int number = m_RelayInfo.astTLVInfo[i].stValue.stGameRecords.iRecordsNum;
                    // The list is cleared only when the server sends at least one record, so a
                    // reconnect with zero records keeps the existing history.
                    if (number > 0)
                    {
                        //clear old records
                        records.Clear();
                    }
                    for (int j = 0; j < number; j++)
                    {
                        GameRecordItem item = new GameRecordItem();
                        int mySeatId = PlayerDataMgr.Instance.MySeatId;
                        item.Banker = psd.GetLocalSeatFrom(m_RelayInfo.astTLVInfo[i].stValue.stGameRecords.astRecords[j].nBanker);
                        // mySeatId indexes Score and Level directly, while the per-player scores
                        // below convert each local seat with GetServerSeatFrom.
                        item.WeWin = (m_RelayInfo.astTLVInfo[i].stValue.stGameRecords.astRecords[j].Score[mySeatId] > 0);
                        item.OurLevel = m_RelayInfo.astTLVInfo[i].stValue.stGameRecords.astRecords[j].Level[mySeatId];
                        // The opponent level comes from the next seat round the table, so seat 3
                        // wraps to seat 0.
                        item.OpponentLevel = m_RelayInfo.astTLVInfo[i].stValue.stGameRecords.astRecords[j].Level[(mySeatId + 1) % 4];

                        item.PlayerData = new GameRecordPlayerItem[4];
                        for (int k = 0; k < 4; k++)
                        {
                            GameRecordPlayerItem player = new GameRecordPlayerItem();
                            // Avatar and nickname come from the current player data, not from the
                            // stored record.
                            PlayerDataVO vo = PlayerDataMgr.Instance.M_PlayerData[k];
                            player.Avatar = vo.avatarUrl;
                            player.Nick = vo.nickString;
                            player.Result = m_RelayInfo.astTLVInfo[i].stValue.stGameRecords.astRecords[j].Score[PlayerDataMgr.Instance.GetServerSeatFrom(k)];
                            item.PlayerData[k] = player;
                        }

                        // Records are appended in the server's array order with no length cap.
                        records.Add(item);
                    }
                    break;
                }
            }
        }
    }

    public void Record()
    {
        GameRecordItem item = new GameRecordItem();
        // The fields are read at balance time and assume the scene data already holds the finished
        // round's results.
        item.Banker = psd.whoPreviousBanker;
        item.WeWin = psd.IsWinner(1);
        item.OurLevel = psd.OurLastLevel;
        item.OpponentLevel = psd.OtherLastLevel;

        item.PlayerData = new GameRecordPlayerItem[4];
        for (int i = 0; i != 4; i++)
        {
            GameRecordPlayerItem player = new GameRecordPlayerItem();
            PlayerDataVO vo = PlayerDataMgr.Instance.M_PlayerData[i];
            player.Avatar = vo.avatarUrl;
            player.Nick = vo.nickString;
            player.Result = psd.GetResultScoreOrMoneyByLocalSeatID(i);
            item.PlayerData[i] = player;
        }
        // Inserting at the front gives newest-first order. After one insert the list holds at most
        // one extra entry, so removing index 60 drops only the oldest.
        records.Insert(0, item);

        if (records.Count > 60)
        {
            records.RemoveAt(60);
        }
    }

    public void ClearGameRecords()
    {
        records.Clear();
    }
}
