/*
 * Shows the local player's remember-card item status on their own panel. Initialize reveals the
 * section, registers a 5-second item-info handler and requests items for the local uin. The reply
 * is filtered to tool items known to the bag. No match or a failed result shows zero one-time
 * items, and a lone one-time item shows its count. Otherwise each timed item writes its remaining
 * time into the same labels, so the last timed item processed wins.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TSDKMessage;

public class StorePersonalInfoPlugin : MonoBehaviour
{
    public Transform selfBelow;
    public UILabel propName;
    public UILabel haveOrLast;
    public UILabel timeOrCount;

    public List<T2UMsgResponseItemInfo> Items = new List<T2UMsgResponseItemInfo>();
	
    public void Initialize()
    {
		
        selfBelow.gameObject.SetActive(true);
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<T2UMsgResponseItemInfos>(TSDKMessage.TSDKToUnity.RspGetItemInfo, OnGetItemInfoSuccess, () =>
        {
            Alert.ShowNetworkFailedAlert(() =>
            {
            });
        }, 5);
        TSDKWrapper.Instance.OnTSDKMessage(new U2TMsgRequestItemInfo()
        {
            cmdId = (short)TSDKUnityToTSDKCmd.ReqGetItemInfo,
            uin = LocalStorage.Uin
        });
    }

    public int GetOneTimeId(Dictionary<int, CfgAvailableItem> dic)
    {
        // Returns the first one-time item ID in dictionary order, or 0 when none is one-time.
        int currentId = 0;
        foreach (var item in dic)
        {
            var cfg = item.Value;
            if (cfg.RememberCard.Type == "onetime")
            {
                currentId = cfg.ID;
                break;
            }
        }
        return currentId;
    }

    public void OnGetItemInfoSuccess(int iLen, T2UMsgResponseItemInfos itemInfos)
    {
        if (itemInfos.result == (int)Result.ERR_SUCC)
        {
            var dic = MyBag.Data.AllAvailableItems(Item.Type.Tool);
            Items.Clear();
            // Iterates the reply's declared count and keeps only IDs present in the bag's tool
            // items.
            for (int i = 0; i < itemInfos.count; i++)
            {
                if (dic.ContainsKey(itemInfos.infos[i].iD))
                {
                    Items.Add(itemInfos.infos[i]);
                }
            }
            //找到一次性道具的ID
            int onceId = GetOneTimeId(dic);
            if (Items.Count == 0) //自己没有记牌道具
            {
                haveOrLast.text = "持有";
                timeOrCount.text = "×0";
                propName.text = "一次性记牌器";
            }
            else if (Items.Count == 1)  //自己只有一个记牌道具
            {
                // A single item that is not the one-time ID is treated as timed.
                if (Items[0].iD == onceId) //该道具是一次性记牌器的ID
                {
                    propName.text = "一次性记牌器";
                    haveOrLast.text = "持有";
                    timeOrCount.text = "×" + Items[0].count;

                }
                else //该道具是限时记牌道具的ID
                {
                    //求出该记牌道具的剩余时间数值
                    this.GetRememberTime(Items[0]);
                }

            }
            else  //道具数量至少为2
            {
                // With two or more items, one-time items are skipped, and each timed item
                // overwrites the labels written by the one before.
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].iD != onceId)
                    {
                        this.GetRememberTime(Items[i]);
                    }
                   
                }
            }

        }
        else//获取道具失败，相当于自己没有记牌器
        {
            haveOrLast.text = "持有";
            timeOrCount.text = "×0";
            propName.text = "一次性记牌器";
        }
    }

    //计算当前记牌道具中限时道具的剩余时间
    private void GetRememberTime( T2UMsgResponseItemInfo itemInfo)
    {
        // Elapsed ticks from this fixed local base date, divided by 10,000 ticks per millisecond
        // and 1,000 ms per second, give whole seconds comparable to validTime.
        DateTime timeTicksStart = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Local);
        long ticksStart = timeTicksStart.Ticks;
        long ticksEnd = LocalStorage.ToServerTime(System.DateTime.Now).Ticks;
        long nowTime = (ticksEnd - ticksStart) / 10000 / 1000;
        //记牌器的有效时间减现在时间
        long leftTime = itemInfo.validTime - nowTime;
        //剩余的时间为分钟数
        long leftMinute = leftTime / 60;
        //剩余的时间为小时数
        long leftHour = leftTime / 3600;
            
        long leftTimeNum = 0;
        string timeUnit = string.Empty;
        //剩余时间换算成分钟等于小于60分钟
        if (leftMinute <= 60)
        {
            leftTimeNum = leftMinute;
            timeUnit = "分钟";
            // An expired item has a negative remaining time, which is clamped to 0 here and then
            // shown as under one minute.
            if(leftTimeNum < 0)
            {
                leftTimeNum = 0;
            }
        }
        else//剩余时间换算成分钟超过60分钟即换算成小时显示小时数
        {
            leftTimeNum = leftHour;
            timeUnit = "小时";
        }

        propName.text = "记牌器";
        haveOrLast.text = "剩余";
        // Under 60 seconds left also truncates to 0 minutes and shows the under-one-minute text.
        if(leftTimeNum == 0)
        {
            timeOrCount.text = "<1分钟";
        }
        else
        {
            timeOrCount.text = leftTimeNum + timeUnit;
        }
    }
}
