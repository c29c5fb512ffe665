/*
 * Fills a player's info panel with one button per configured gift and sends the chosen gift to
 * targetUin. When inGame is true it goes through the table's GiftSystem; from the lobby it goes
 * through an SDK request. A click also destroys the panel. If a gift went to the same target less
 * than 20 seconds ago, a coroutine greys out the gifts and counts down the rest of that period.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GSPersonalInfoPanelPlugin : MonoBehaviour {

	public Transform propertyBackground;
	public Transform timeLabel;
	public Transform upperPanel;
	
	public GameObject giftItemPrefab;

	public void Initialize(bool inGame, uint targetUin) {
		// 构建礼物快捷赠送
		Transform gift = transform.Find("Box/propbg/other");
		Transform grid = gift.Find("Grid");
		
		gift.gameObject.SetActive(true);
		
		StoreConfig config = ConfigProvider.Instance.GetConfig<StoreConfig>();
		GiftItem[] array = config.GiftConfig.ItemSet;
		
		// 先构建游戏里的礼物
		foreach (GiftItem item in array) {
			// Copied into a per-iteration local so each click delegate captures its own id.
			int itemId = item.id;
			GameObject giftItemChild = NGUITools.AddChild(grid.gameObject, giftItemPrefab);
			
			giftItemChild.GetComponent<GiftItemUI>().SetInfo(item);
			giftItemChild.name = item.animation;
			giftItemChild.GetComponent<UIButton>().onClick.Add(
				new EventDelegate(delegate (){
					// 赠送游戏里礼物
					SendGift(inGame, targetUin, itemId);
					// 清除属性版
					Destroy(gameObject);
				})
			);
		}
		grid.GetComponent<UIGrid>().repositionNow = true;
		grid.GetComponentInParent<UIScrollView>().ResetPosition();
		
		// The cooldown is 20 seconds per target. For a gift sent 5.3 s ago, cd.Seconds is 5 and
		// the countdown starts from 15.
		if (GiftSystem.GiftRecords.ContainsKey(targetUin)) {
			TimeSpan cd = DateTime.Now - GiftSystem.GiftRecords[targetUin];
			if (cd < new System.TimeSpan(0, 0, 20)) {
				StartCoroutine(GiftSectionCountDown(20 - cd.Seconds));
			}
		}
	}
	
	private void SendGift(bool inGame, uint targetUin, int itemId) {
		// 如果是在游戏里直接赠送
		if (inGame) {
			UIRoot uiRoot = FindObjectOfType<UIRoot>();
			uiRoot.GetComponent<GiftSystem>().SendGift(itemId, (short)PlayerDataMgr.Instance.PlayerMe.tableId, 
			                                           PlayerDataMgr.Instance.PlayerMe.nickString, targetUin);
		} else {
			// 在大厅中
			
			TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgNotifyGiveGiftOnRank>(
				TSDKMessage.TSDKToUnity.OnNotifyGiveGiftOnRank, delegate(int x, TSDKMessage.T2UMsgNotifyGiveGiftOnRank rsp)
				{
				    string prompt = null;
				    // Result 12 offers the store or a bean request, 0 builds a success prompt, and
				    // any other code appears in a failure prompt.
				    switch (rsp.result)
				    {
				        case 12:
				            Alert.ShowAlert("您的豆子太少啦，去商城买点吧", () => StoreNew.ShowStore(0), () => RequestBean.ShowRequestBeanTimeLimit());
				            break;
				        case 0:
				            prompt = "礼物赠送成功";
				            // A charm result of -1 or 1 means the daily lower or upper limit was
				            // reached and is reported instead of the delta; otherwise a non-zero
				            // delta is appended with its sign, so -3 appends a minus sign and 3.
				            if (rsp.sourceCharmResult == -1)
				            {
				                prompt += "，您的今日魅力值达到下限";
				            }
				            else if (rsp.sourceCharmResult == 1)
				            {
				                prompt += "，您的今日魅力值达到上限";
				            }
				            else if (rsp.sourceCharmDelta != 0)
				            {
				                prompt += "，魅力值";
				                prompt += rsp.sourceCharmDelta > 0 ? "+" : "-";
				                prompt += System.Math.Abs(rsp.sourceCharmDelta);
				            }
				            break;
				        default:
				            prompt = "赠送礼物失败，错误码为" + rsp.result + "，请稍后重试";
				            break;
				    }
				    if (prompt != null) Prompt.Show(prompt, Prompt.PromptPosition.UP, false);
				},
				delegate() {
					Prompt.Show("网络无连接，赠送礼物失败", Prompt.PromptPosition.UP, false);
				}, 5);
			
			// Sent after the handler is registered so the reply finds it; nick and avatar are
			// packed into byte fields of 256 and 1024.
			TSDKMessage.U2TMsgRequestGiveGiftOnRank request = new TSDKMessage.U2TMsgRequestGiveGiftOnRank();
			request.cmd = (int)TSDKMessage.UnityToTSDK.GiveGiftOnRank;
			request.sourceUin = LocalStorage.Uin;
			request.sourceNick = TSDKWrapper.GetBytes(LocalStorage.NickString, 256);
			request.sourceAvatar = TSDKWrapper.GetBytes(LocalStorage.AvatarUrl, 1024);
			request.itemId = itemId;
			request.targetUin = targetUin;
			
			TSDKWrapper.Instance.OnTSDKMessage(request);
		}
	}
	
	/// <summary>
	/// The first tick shows time - 1, so a time of 15 shows 14 down to 1, one per second, and then
	/// restores the panel. time is at least 1 here because cd is under 20 s, and a time of 1
	/// restores at once.
	/// </summary>
	private IEnumerator GiftSectionCountDown(int time) {
		DisableGiftClick();
		time -= 1;
		while (time != 0) {
			timeLabel.GetComponent<UILabel>().text = "恢复时间 " + time + "秒";
			time -= 1;
			yield return new WaitForSeconds(1);
		}
		propertyBackground.GetComponent<UISprite>().enabled = true;
		upperPanel.gameObject.SetActive(false);
		timeLabel.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Hides the background and shows a translucent cover over the gifts together with the
	/// countdown label.
	/// </summary>
	private void DisableGiftClick() {
		propertyBackground.GetComponent<UISprite>().enabled = false;
		upperPanel.GetComponent<UIPanel>().alpha = 0.6f;
		upperPanel.gameObject.SetActive(true);
		timeLabel.gameObject.SetActive(true);
	}
}
