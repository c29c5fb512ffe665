/*
 * Drives the in-game mission entry button. While enabled it listens to the controller's
 * missionCompletedDelegate, toggles a red dot and a tip bubble, and opens the mission view when
 * pressed. Start shows the dot if any mission is already claimable. A completion pushed together
 * with its model shows a congratulation tip once, and the tip hides itself after eight seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TSDK;

public class MissionInGame : MonoBehaviour {

    public GameObject MissionNotifyRedDot;
    public UISprite TipsBg;
    public UILabel Tips;

	UIButton missionBtn
	{
		get;set;
	}

	private const string btnNormalName = "renwu";
	private const string btnPressedName = "renwu2";
	private const string btnName = "renwu3";


	// Use this for initialization
	void Awake () {
		MissionNotifyRedDot = transform.Find("RedDot").gameObject;
		TipsBg = transform.Find("Tips").GetComponent<UISprite>();
		Tips = transform.Find("Tips/Label").GetComponent<UILabel>();
		missionBtn = GetComponent<UIButton>();
	}

	void OnEnable()
	{
		//红点绑定
		MissionSystemController.Instance.missionCompletedDelegate += ShowMissionRedDot;
	}

	void OnDisable()
	{
		//红点解绑
		MissionSystemController.Instance.missionCompletedDelegate -= ShowMissionRedDot;
	}

	void Start()
	{
		if( MissionSystemController.Instance.bShowRedDot )
		{
			ShowMissionRedDot( true );
		}
	}

	/// <summary>
	/// 控制任务红点逻辑,GUI和红点同时控制
	/// </summary>
	void ShowMissionRedDot( bool acitve, MissionModel mission = null )
	{
		if(MissionNotifyRedDot != null)
    {
			MissionNotifyRedDot.SetActive(acitve);
			missionBtn.normalSprite = btnNormalName;
			missionBtn.pressedSprite = btnPressedName;
			// Without a model, as in the red-dot refreshes after status queries, the tip bubble is
			// always hidden.
			if( mission == null )
			{
				TipsBg.gameObject.SetActive( false );
			}
			else
			{
				TipsBg.gameObject.SetActive(acitve);
			}
    }

		// tips
		if(acitve && Tips !=null && TipsBg.gameObject.activeSelf && !MissionSystemController.Instance.hasShowtips) {
			MissionSystemController.Instance.hasShowtips = true;

      if( mission.Description == null )
      {return;}

			// e.g. the Description "Win %d games" with TotalProgress 5 becomes "Win 5 games".
			string temp =  mission.Description.Contains("%d") ? mission.Description.Replace("%d", mission.TotalProgress.ToString()) : mission.Description;
			Tips.text = string.Format("恭喜亲完成\"{0}\"任务哦！", temp);
			missionBtn.normalSprite = missionBtn.pressedSprite = btnName;

			StartCoroutine(DelayHideTips(8.0F));
		}
	}

	// IEnumerator
  IEnumerator DelayHideTips(float delay)
    {
		yield return new WaitForSeconds(delay);
		if(TipsBg !=null && TipsBg.gameObject.activeSelf) {
			TipsBg.gameObject.SetActive(false);
		}
    }

	 // 点击按钮时的Handler ：ButtonPressHandler
	public void ShowMissionSystemGUI()
	{
		//为了播放开场动画，使用协程分步完成,将ShowView从逻辑层中剥离出来。
		MissionSystemController.Instance.ShowViewCoroutine = StartCoroutine(MissionSystemController.Instance.ShowView());
	}
}
