/*
 * Runs a scrolling marquee. requestRollText asks for the marquee texts of a match type, queues
 * them and starts RefreshRollText. That method slides one text at a time across the label and
 * calls itself from iTween's oncomplete until the queue is empty, then hides the label. Start
 * requests the Olympic texts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lobby.Match;
using MiniJSON;
using TSDKMessage;
using UnityEngine;



public class RollControl : MonoBehaviour {


	Queue<string> RollQueue;
	UILabel RollText;
	void Start()
	{
		initRollQueue ();
		requestRollText (MatchType.Olympic);
	}

	/// <summary>
	/// Clears pending texts and hides the label; because requestRollText calls this first, each new
	/// request drops whatever was still queued.
	/// </summary>
	public void initRollQueue()
	{
		if (RollQueue != null) {
			RollQueue.Clear ();
		} else {
			RollQueue = new Queue<string> ();
		}
		RollText = transform.Find ("RollText").GetComponent<UILabel> ();
		RollText.gameObject.SetActive (false);
	}

	public void requestRollText(MatchType Type)
	{

		initRollQueue ();

		TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<T2UResRollText>(
			TSDKMessage.TSDKToUnity.OnNotifyRollTextInfo,
			(ILen, message) => {
				T2UResRollText tempMessage = new T2UResRollText();
				tempMessage = message;
				if(tempMessage.nMarqueeListLen > 0)
				{
					string[] RollArray = new string[tempMessage.nMarqueeListLen];
					for(int i=0;i<tempMessage.nMarqueeListLen;i++)
					{
						RollItemInfo tempInfo = new RollItemInfo ();
						tempInfo = tempMessage.astMarqueeList[i];
						// Each entry's bytes are decoded as UTF-8, up to its nTextLen.
						RollArray[i] = Encoding.UTF8.GetString(tempInfo.szText,0,tempInfo.nTextLen);
					}
					// The whole list is queued five times, so three texts yield fifteen passes
					// before the marquee stops.
					for(int j=0;j<5;j++)
					{
						for(int i=0;i<RollArray.Length;i++)
						{
							RollQueue.Enqueue(RollArray[i]);
						}
					}
					RefreshRollText();
				}
			},
			() => {
			},
			5
		);
		
		U2TReqRollText request = new U2TReqRollText();
		request.cmdId = (ushort)UnityToTSDK.RollTextInfoReq;


		//nMatchId 正式测试用24301
		request .nMatchId = 24301;
		// The config's roll type overrides the default match id; int.Parse throws if the
		// configured text is not a number.
		Config.Match.Root configOlympic = ConfigProvider.Instance.GetConfig<Config.Match.Root> ();
		if (configOlympic != null) {
			if (configOlympic.RollType != null)
			{
				if(configOlympic.RollType.TypeOfRoll != null)
				{
					switch (Type) {
					case MatchType.Olympic:
						request .nMatchId = int.Parse(configOlympic.RollType.TypeOfRoll.Olympic.Text);
						break;
					case MatchType.Challenge:
						request .nMatchId = int.Parse(configOlympic.RollType.TypeOfRoll.Challenge.Text);
						break;
					default:
						request .nMatchId = 24301;
						break;
					}
				}
			}
		}
		
		request.nGameId = ValviDorPublicDefine.GAMEID;  
		TSDKWrapper.Instance.OnTSDKMessage(request);
	}


	private void RefreshRollText()
	{
		RollText.gameObject.SetActive (false);
		RollText.transform.localPosition = new Vector2 (402, 0);
		if (RollQueue != null && RollQueue.Count > 0) {
			RollText.text = RollQueue.Dequeue();
			// The label moves from x 402 to just past its own width on the left, at speed 70 after
			// a 3-second delay; for example, a label 300 wide ends at -700.
			int MoveRange = - (RollText.width + 400);
			RollText.gameObject.SetActive (true);
			iTween.MoveTo(RollText.gameObject, iTween.Hash(
				"position", new Vector3(MoveRange, 0f, 0f),
				"speed", 70,
				"islocal", true,
				"delay",3,
				"EaseType","linear",
				"oncomplete", "RefreshRollText",
				"oncompletetarget", this.gameObject
				)
			);

		} else {
			initRollQueue();
		}
	}
}
