/*
 * Central singleton for the mission system. It sends requests through the SDK wrapper and receives
 * the results through its public Notify methods, keeping MissionList, each model's status and the
 * GUI in step. A load round starts with GetAllMissions, which clears state and pulls the mission
 * list. NotifyAllMissions builds models from the reply and the mission config and queries their
 * statuses. NotifyMissionStatus then fills progress and status and marks the round complete, which
 * ShowView polls for every frame. A reward claim goes out through AcceptMissionAward and comes
 * back in NotifyMissionAward, which may cache a replacement mission in newMissionDic until that
 * mission's status query returns.
 */
using TSDK;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 玩家手册总控制器
/// 负责所有信息交换和流程管控
/// </summary>
public class MissionSystemController
{
	//配表
	private MissionConfig config;
	//记录列表
	public List<MissionModel> MissionList = new List<MissionModel>();
	//奖励已领取刷新数据缓存列表
	public Dictionary<int, NewMissionCache> newMissionDic = new Dictionary<int, NewMissionCache>();

	//构造函数初始化
	private MissionSystemController()
	{
	}


	//实例化对象
	private static MissionSystemController instance = null;
	/// <summary>
	/// Created on first access. Logout clears it, so the next access starts with empty lists, no
	/// GUI and no event subscribers.
	/// </summary>
	public static MissionSystemController Instance
	{
		get
		{
			if( instance == null )
			{
				instance = new MissionSystemController();
			}
			return instance;
		}
	}

	//GUI实例，当前必须如此使用
	public MissionSystemGUI UI
	{
		get;
		private set;
	}

	//红点是否要显示
	public bool bShowRedDot
	{
		get
		{
			//MissionList!=null逻辑上不可能为空，防止延迟调取未能初始列表不会报错Out Range
			if( MissionList != null && MissionList.Count > 0 )
			{
				for( int i = 0; i < MissionList.Count; i++ )
				{
					//任务可领取则返回True
					if( MissionList[i].Status == TaskLinkStatus.CanAward )
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Set once the in-game tip has been shown for the latest completion;
	/// NotifyMissionProgressUpdate clears it.
	/// </summary>
	public bool hasShowtips
	{
		get;
		set;
	}

	//协程初始流程用
	public Coroutine ShowViewCoroutine
	{
		get;
		set;
	}

	//任务列表和任务状态是否都已到齐
	public bool isMissionsAndStatusCompleted
	{
		get;
		private set;
	}

	public bool isTimeOut
	{
		get;
		private set;
	}

	//协程检测任务状态是否全部到齐？
	public IEnumerator ShowView()
	{
	// The GUI is created once and reused by later calls.
	if( UI == null )
		{
			UI = CreateMissionSystemGUI().GetComponent<MissionSystemGUI>();
		}
		// GetAllMissions resets both flags, so the loop below waits only for this round's replies.
		GetAllMissions();
		UI.ShowLoading();
		// Polls once per frame until NotifyMissionStatus, or NotifyAllMissions with zero missions,
		// sets the completed flag, or until a timeout or failed reply sets isTimeOut.
		while( !isMissionsAndStatusCompleted )
		{
			if( isTimeOut )
			{
				UI.ShowTimeOut();
				yield break;
			}
			yield return null;
		}
		Logger.Log("Completed | frameCount" + Time.frameCount);
		UI.HideLoading();

		//创建GUI需要的数据结构
		//查找所有isDataComplete()%==%true Remove其它
		List<MissionModel> filteredList = MissionList.FindAll(
            delegate( MissionModel m )
            {
                // Drops models missing any field: those without a usable config entry, and, unless
                // a progress push set it, those absent from the status reply whose CurrentProgress
                // was never set. It also drops models with a server state that was not mapped.
                return m.isDataComplete() && m.Status != TaskLinkStatus.Unknown;
            }
        );

		//重新填充配表数据
		MissionList.Clear();
		// The list is refilled in place, so anything holding MissionList sees the filtered
		// contents.
		MissionList.AddRange( filteredList );

		//构建Mission卡片预设并插入面板，锁定准备好的GUI保证不会创建出多个
		UI.BuildMissionItems( MissionList );
	}

	//拉取所有任务并订阅任务状态推送
	public void Init()
	{
		Logger.Log("++++++Init MissionSystemController++++++");
		GetAllMissions();
		RegisterCompletedMissionNotification();
	}

	//从TSDK获取所有数据
	public void GetAllMissions()
	{
		//确保每次CallBack返回回来都是Clear,以防万一造成冗余
		MissionList.Clear();
		newMissionDic.Clear();
		// Clearing both flags starts a fresh round for ShowView's loop.
		isMissionsAndStatusCompleted = false;
		isTimeOut = false;
		Logger.Log("Mission System call GetAllMissions");
		TSDKWrapper.Instance.PullAllMissions();
	}

	//订阅任务状态推送
	private void RegisterCompletedMissionNotification()
	{
		Logger.Log("Mission System call RegisterCompletedMissionNotification");
		TSDKWrapper.Instance.RegisterMissionStatusSubject();
	}

	//领取奖励
	public void AcceptMissionAward( int id, int type )
	{
		Logger.Log("Mission System call AcceptMissionAward id = " + id);
		Logger.Log("Mission System call AcceptMissionAward type = " + type);
		// Only the request is sent here; the result arrives in NotifyMissionAward or
		// NotifyMissionAwardTimeout.
		TSDKWrapper.Instance.AcceptMissionAward( id, type );
	}

	//距上次拉取已过一天则重新拉取所有任务
	public void PassOneDayGetAllMission()
	{
		DateTime now = LocalStorage.ToServerTime(DateTime.Now);
		// Refetches when there was never a fetch, or when at least one day and two minutes have
		// passed since the start of the last fetch's server-time day. e.g. a fetch at 23:00 leads
		// to a refetch from 00:02 the next day.
		if( LocalStorage.LastGetMissionTime == DateTime.MinValue
		    || (now - LocalStorage.ToServerTime(LocalStorage.LastGetMissionTime).Date) >= new TimeSpan(1, 0, 2, 0) )
		{
			GetAllMissions();
			Logger.Log("PassOneDayGetAllMission");
		}
	}

	//查询任务状态超时
	public void NotifyMissionStatusTimeout()
    {
		// All three timeout handlers set the same flag, which ends a waiting ShowView with the
		// timeout view.
		isTimeOut = true;
		Logger.Log("NotifyMissionStatusTimeout");
	}

	//获取Mission总数时发生错误
	public void NotifyAllMissionsTimeout()
	{
		isTimeOut = true;
		Logger.Log("NotifyAllMissionsTimeout | frameCount" + Time.frameCount);
	}

	//领取奖励超时
	public void NotifyMissionAwardTimeout()
	{
		isTimeOut = true;
		// This handler also tells the GUI directly, so UI must already exist.
		UI.ShowMissionAwardTimeout();
		Logger.Log("NotifyMissionAwardExpired");
	}

	//TSDK返回所有任务，填充到MissionModel内
	public void NotifyAllMissions(TSDKMessage.T2UMissions all)
	{
		Logger.Log("Mission System call NotifyAllMissions");
		//确保每次CallBack返回回来都是Clear,以防万一造成冗余
		MissionList.Clear();
		newMissionDic.Clear();

		// Kept in the field because NotifyMissionAward reuses it later to fill in replacement
		// missions.
		config = ConfigProvider.Instance.GetConfig<MissionConfig>();
		if( config == null )
		{
			isTimeOut = true;
			return;
		}


		// A non-zero result leaves the list empty and sets the timeout flag.
		if( all.result == 0 )
		{
			// Stored as local time; PassOneDayGetAllMission converts it to server time when
			// comparing.
			LocalStorage.LastGetMissionTime = DateTime.Now;

			int i = 0;
			//获取到的任务总数，从ts_api返回的httpResonceNode.util中来的
			int missionCnt = all.missionNum;
			//初始所有Missions ID的指针
			int[] missionIDpointer = new int[missionCnt];


			//建立任务模型，注意内容顺序
			for( i = 0; i < missionCnt; i++ )
			{
				missionIDpointer[i] = all.missionInfo[i].missionID;//用来做查询指针

				MissionModel m = new MissionModel();

				m.ID = missionIDpointer[i];//对应MissionDsp里missionID
				m.Type = all.missionInfo[i].missionType;//对应MissionDsp里missionType

				// Only server states 1, 5 and 6 are mapped; any other state becomes Unknown and is
				// filtered out in ShowView.
				switch( all.missionInfo[i].missionStat )
				{
				case 1: m.Status = TaskLinkStatus.Received; // 收到一次服务器数据
					break;
				case 5: m.Status = TaskLinkStatus.Over; // 任务过期
					break;
				case 6: m.Status = TaskLinkStatus.Ended; // 服务器结束推送
					break;
				default: m.Status = TaskLinkStatus.Unknown;
					break;
				}

				try
				{
					foreach( MissionDsp dsp in config.MissionDetailList )
					{
						/// NOTE:
						/// 由于TSDK Mission的设计缺陷，当前ID是由missionType和missionID共同确定的唯一值
						/// 但是返回的数据模型ts_api.message.T2UIMission里missionID和missionType被分开来了
						/// 需要写成双重判断来得到唯一值
						if( dsp.missionID == m.ID && m.Type == dsp.missionType )
						{
							// An empty title or description, or a null reward, leaves that field
							// unset, so the model fails isDataComplete and is dropped later.
							if( !string.IsNullOrEmpty( dsp.title ) )
							{
								m.Name = dsp.title;
							}

							if( !string.IsNullOrEmpty( dsp.description ) )
							{
								m.Description = dsp.description;
							}

							m.TotalProgress = dsp.count;

							if( dsp.reward != null )
							{
								m.RewardItem = dsp.reward.reType == 1 ? AwardType.Money : AwardType.Diamond;
								m.RewardAmount = dsp.reward.value;
							}

							break;//强制退出循环
						}
					}
				}
				catch( NullReferenceException e )
				{
					// A null config list or entry is logged, and the model is still added without
					// its config fields.
					Logger.Log("MissionDescription Exp :" + e.ToString());
				}
				MissionList.Add(m);
			}
			// With zero missions no status query is sent, so the round is marked complete with an
			// empty list.
			if( missionCnt > 0 )
			{
				//通知外部做进一步处理，就是调TSDK里的函数
				TSDKWrapper.Instance.QueryMissionStatus( missionCnt, missionIDpointer );
			}
			else
			{
				isMissionsAndStatusCompleted = true;
			}
		}
		else
		{
			isTimeOut = true;
		}
	}

	//TSDK返回任务状态，更新到MissionModel内
	public void NotifyMissionStatus(TSDKMessage.T2UMsgMissionStatusMgr stat)
	{
		bool isFoundMissionID = false;
		// A failed reply or an empty list leaves the round incomplete, so ShowView keeps waiting
		// until a timeout.
		if( stat.resultID == 0 && MissionList.Count > 0 )
		{
			for( int i = 0, missonNum = stat.missionNum; i < missonNum; i++ )
			{
				isFoundMissionID = false;
				int MissionID = stat.missionStatus[i].missionID;
				// Matches on ID alone and stops at the first match.
				foreach( MissionModel m in MissionList )
				{
					if( m.ID == MissionID )
					{
						isFoundMissionID = true;
						m.CurrentProgress = 0;//先归零,以防万一，不然数据会直接增加
						// State 1 and any state not listed leave Status unchanged, with progress
						// reset to 0.
						switch((int)stat.missionStatus[i].missionStatus)//state:1accept 2doing 3canaward 4getaward
						{
						case 2:
							m.CurrentProgress = (int)stat.missionStatus[i].countValue[0];//【重要】确保数组只填充0.第一项
							// Progress is assigned before Status, so a card redrawn by the status
							// change already shows the new count.
							m.Status = TaskLinkStatus.Doing;
							break;
						case 3:
							m.Status = TaskLinkStatus.CanAward;
							break;
						case 4:
							// A claimed state does not overwrite Ended or Over, so those cards
							// stay marked complete.
							if( m.Status != TaskLinkStatus.Ended && m.Status != TaskLinkStatus.Over )
							{
								m.Status = TaskLinkStatus.AwardSuccess;
							}

							break;
						}
						break;
					}
				}

				//可能出现已经领取完奖励的在MissionList列表中找不到识别的情况 [需要从5-6个的卡片里替换一个空缺]
				if( !isFoundMissionID )
				{
					// An ID missing from MissionList may be a replacement cached by
					// NotifyMissionAward. Its cached model gets the same status handling, then the
					// GUI swaps in the card at the cached index.
					NewMissionCache newMissionModel = null;
					bool isKeyExisted = newMissionDic.TryGetValue(MissionID, out newMissionModel);
					if( isKeyExisted && newMissionModel.isOccupied && newMissionModel.oldIndex != -1 && newMissionModel.mm.ID == MissionID )
					{
						newMissionModel.mm.CurrentProgress = 0;//先归零,以防万一，不然数据会直接增加
						switch((int)stat.missionStatus[i].missionStatus)//state:1accept 2doing 3canaward 4getaward
						{
						case 2:
							newMissionModel.mm.CurrentProgress = (int)stat.missionStatus[i].countValue[0];//【重要】确保数组只填充0.第一项
							newMissionModel.mm.Status = TaskLinkStatus.Doing;
							break;
						case 3:
							newMissionModel.mm.Status = TaskLinkStatus.CanAward;
							break;
						case 4:
							if( newMissionModel.mm.Status != TaskLinkStatus.Ended && newMissionModel.mm.Status != TaskLinkStatus.Over )
							{
								newMissionModel.mm.Status = TaskLinkStatus.AwardSuccess;
							}
							break;
						}

						int oldMissionIndex = newMissionModel.oldIndex;
						UI.RemoveAndInsertItem( MissionID, oldMissionIndex );
					}

				}
			}
			// Every successful reply tells listeners, without a model, whether any mission is
			// claimable, so MissionInGame updates the dot and hides its tip.
			if( bShowRedDot )
			{
				if( missionCompletedDelegate != null )
				{
					missionCompletedDelegate( true );
				}
			}
			else
      {
				if( missionCompletedDelegate != null )
        {
					missionCompletedDelegate( false );
        }
      }
			isMissionsAndStatusCompleted = true;
		}
		else
		{
			Logger.Log(stat.resultID + " | " + MissionList.Count);
			isMissionsAndStatusCompleted = false;
		}
	}

	//任务进度推送，更新到MissionModel内
	public void NotifyMissionProgressUpdate( TSDKMessage.T2UMissionProgress ms )
	{
		int missionID = ms.m_shMissionID;
		//找出ID
		MissionModel m = MissionList.Find(
			delegate( MissionModel mm )
			{
				return mm.ID == missionID;
			}
		);

		//数据模式改变
		if( m != null )
		{
			// Only states 2 and 3 are handled; other pushed states change nothing.
			switch(ms.m_shMissionStatus)//state:1accept 2doing 3canaward 4getaward
			{
			case 2:
				m.Status = TaskLinkStatus.Doing;
				m.CurrentProgress = (int)ms.m_i64ConditionValue;//【重要】这个数据字段只像官方提供的API提供的，并没有说明哪一个段是必填
				break;

			case 3:
				m.Status = TaskLinkStatus.CanAward;
				Logger.Log("Mission System Mission(" + missionID + ") Done!");
				if( missionCompletedDelegate != null )
				{
					// Clears the shown-tip flag so MissionInGame shows a tip for this completion;
					// this happens only while a listener is subscribed.
					this.hasShowtips = false;
					missionCompletedDelegate( true, m );
				}
				break;
			}
		}
	}

	public delegate void MissionCompletedDelegate( bool isCompleted, MissionModel model = null);
	public event MissionCompletedDelegate missionCompletedDelegate;




	private GameObject CreateMissionSystemGUI()
	{
		// Loads the prefab from Resources and parents it under the first UIRoot found, using
		// NGUITools.AddChild.
		GameObject prefab = Resources.Load("Prefabs/"+"MissionSystemGUI") as GameObject;
		UIRoot root = GameObject.FindObjectOfType<UIRoot>();
		return NGUITools.AddChild( root.transform.gameObject, prefab );
	}

	/// <summary>
	/// 绑定任务领取成功回调消息
	/// 任务状态操作结果请求，主动推送
	/// 无论玩家是否静在界面,都要调用
	/// </summary>
	public void NotifyMissionAward( TSDKMessage.T2UMissionAward award )
	{
		// Created up front, but stored only when a replacement mission is cached below.
		NewMissionCache cacheMission = new NewMissionCache();
        Logger.Log("award.resultID: " + award.resultID);
		if( 0 == award.resultID )
		{
			//数据模式改变 receive data extraction
			int nReceivedMissionID = 0;
			//extract int from bytes deduced from T2UMissionAward
			for( int i = 0; i < award.transparentLen; i++ )
			{
				// Builds the ID from the transparent bytes, least significant first: 16^(2i)
				// equals 256^i, so the bytes 0x34, 0x12 give 0x34 + 0x12 × 256 = 0x1234.
				nReceivedMissionID +=
				(int)(award.transparent[i] * Math.Pow( 16, i * 2 ));
				Logger.Log("Mission System transparent" + award.transparent[i]);
			}
			Logger.Log("Mission System Award id = " + nReceivedMissionID);
			//没领取过的任务是不会触发此函数的，只有领取过奖励才会触发
			MissionModel m = MissionList.Find( delegate( MissionModel temp )
				{
					return temp.ID == nReceivedMissionID;
				}
			);//找出已经领取的Model


			if( m != null )
			{
				// Ended and Over models are left untouched; a model in any status other than
				// CanAward is only logged.
				if(
					m.Status == TaskLinkStatus.Ended
					||
					m.Status == TaskLinkStatus.Over
				)
				{
					//过期或结束运营两个状态不做处理
				}
				else if( m.Status == TaskLinkStatus.CanAward )//只有可领取状态才有动画
				{
					// Setting AwardSuccess raises NotityStatusChanged, so the card shows its done
					// button before the server state below is applied.
					m.Status = TaskLinkStatus.AwardSuccess;

					UI.Animation_Receive( m.RewardAmount, m.RewardItem );

					// The state in the award reply decides what follows: 6 and 5 end the mission
					// and send false to listeners, and any other state means the mission in
					// award.missionInfo replaces this one.
					switch((int)award.missionInfo.missionStat)//state:1accept 2doing 3canaward 4getaward
					{
						case 6:
							// 玩家领取奖励 重复领取上限用完 服务器结束推送
							m.Status = TaskLinkStatus.Ended;
							if( missionCompletedDelegate != null )
							{
								missionCompletedDelegate( false );
							}

							break;
						case 5:
							// 玩家领取奖励 不能重复领取 账号永久限量任务上限用完
							m.Status = TaskLinkStatus.Over;
							if( missionCompletedDelegate != null )
							{
								missionCompletedDelegate( false );
							}
							break;
						default:
							// 玩家领取奖励 自动替换 只有这一种情况
                            int[] s = { 0 };

							// Records the claimed card's index so the replacement can be inserted
							// there once its status arrives.
							cacheMission.oldIndex = MissionList.IndexOf(m);
							cacheMission.isOccupied = true;
							//重新设定这个数据模型，因为以前的数据模式已经被抹掉了，被替换掉了
							cacheMission.mm.ID = award.missionInfo.missionID;
							// s is the one-element ID array sent with the single status query
							// below.
							s[0] = cacheMission.mm.ID;
							cacheMission.mm.Type = award.missionInfo.missionType;
							switch((int)award.missionInfo.missionStat)
							{
								case 1:
									cacheMission.mm.Status = TaskLinkStatus.Received;
									break;
								default:
									// 回调没有Status
									cacheMission.mm.Status = TaskLinkStatus.Unknown;
									break;
							}
                            /// filling the new data model
                            bool isCompleted = false;
                            try
                            {
                                // Uses the config loaded by the last NotifyAllMissions; if that is
                                // null, the exception is caught and nothing is cached.
                                foreach (MissionDsp dsp in config.MissionDetailList)
                                {
                                    if (dsp.missionID == cacheMission.mm.ID && cacheMission.mm.Type == dsp.missionType)
                                    {
                                        if (!string.IsNullOrEmpty(dsp.title))
                                        {
                                            cacheMission.mm.Name = dsp.title;
                                        }
                                        else
                                        {
                                            // A missing title, description or reward stops the
                                            // filling and leaves isCompleted false, so no
                                            // incomplete replacement is cached.
                                            break;
                                        }

                                        if (!string.IsNullOrEmpty(dsp.description))
                                        {
                                            cacheMission.mm.Description = dsp.description;
                                        }
                                        else { break; }

                                        cacheMission.mm.TotalProgress = dsp.count;

                                        if (dsp.reward != null)
                                        {
                                            cacheMission.mm.RewardItem = dsp.reward.reType == 1 ? AwardType.Money : AwardType.Diamond;
                                            cacheMission.mm.RewardAmount = dsp.reward.value;
                                        }
                                        else { break; }
                                        isCompleted = true;

                                        break;//强制退出循环
                                    }
                                }
                            }
                            catch (NullReferenceException)
                            {
                                isCompleted = false;
                            }

                            /// cached
                            if (isCompleted)
                            {
                                NewMissionCache newMissionCache = null;
                                bool isKeyExisted = newMissionDic.TryGetValue(cacheMission.mm.ID, out newMissionCache);
                                /// 倘若新入栈的key值已存在直接替换
                                if (isKeyExisted)
                                {
                                    // A later award for the same ID replaces the earlier cache
                                    // entry.
                                    newMissionDic[cacheMission.mm.ID] = cacheMission;
                                }
                                else
                                {
                                    newMissionDic.Add(cacheMission.mm.ID, cacheMission);
                                }
                                // NotifyMissionStatus will not find this ID in MissionList, so it
                                // completes the swap from newMissionDic.
                                TSDKWrapper.Instance.QueryMissionStatus( 1, s );
                            }
                            else
                            {
                                cacheMission = null;
                            }

							break;
					}
				}
    		else
    		{
    			Logger.Log("Mission System Accept Reward :Something goes WRONG!!");
    		}
			}
		}
		else
		{
			Logger.Log("Mission System 1");
		}
	}
		/// <summary>
		/// 供新Mission替换local数据时上一个位置的缓存信息
		/// </summary>
		public class NewMissionCache
		{
			/// <summary>
			/// An oldIndex of -1 marks no position; NotifyMissionStatus uses an entry only when
			/// isOccupied is true and oldIndex is not -1.
			/// </summary>
			public NewMissionCache()
			{
				isOccupied  = false;
				oldIndex    = -1;
				mm          = new MissionModel();
			}

			public MissionModel mm;    // 暂存的需要替换的目标Mission
			public int           oldIndex; // 旧的数据插座，因为替换时先Remove再Insert因此需要缓存
			public bool          isOccupied; // 标记位，暂时用途不大
		}

    /// <summary>
    /// 清除任务缓存数据，供注销账号使用
    /// </summary>
    public static void Logout()
    {
        instance = null;
    }
}
