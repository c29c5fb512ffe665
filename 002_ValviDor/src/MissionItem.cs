/*
 * Renders one mission card from a MissionModel and keeps it up to date. While enabled, the card
 * subscribes UpdateItem to the model's NotityStatusChanged event. Each call rewrites the title,
 * description, reward icon and amount, then uses Status to pick what the card shows. Doing
 * missions show a progress bar, or, for the exchange type, an ExchangeButton that opens the store.
 * CanAward gets an AwardButton whose click asks the controller to claim the reward. AwardSuccess,
 * Ended and Over show the button as done. Child references not set in the Inspector are found by
 * fixed child names in Init.
 */
using System;
using System.Collections.Generic;
using TSDK;
using UnityEngine;

public class MissionItem:MonoBehaviour{
    const int ExchargeMissionType = 30;  //兑换类任务的类型
	private List<UIWidget> widgetsOfMissionItem = new List<UIWidget>();

	public UILabel missionTitleLable;
	public UILabel missionDescriptionLabel;
	public UISprite AwardTypeSprite;
	public UILabel MissionRewardNumLabel;
	public GameObject MissionCompleteGo;
	public UISlider TaskProgressBar;
	public GameObject MissionCommonButtonGo;
	public MissionModel mission
    {
       get;
       set;
    }
	//任务功能更新后 将外部触发更改为组内自己维护
	void Start()
	{
		Init();
		// OnEnable does nothing while mission is null, so a model assigned after enabling is bound
		// here; removing before adding keeps exactly one subscription.
		if( mission != null )
		{
			UpdateItem();
			mission.NotityStatusChanged -= UpdateItem;
			mission.NotityStatusChanged += UpdateItem;
		}
	}
	void Init()
  {
		if( missionTitleLable == null )
    {
			missionTitleLable = transform.Find("Name").GetComponent<UILabel>();
    }
		if( missionDescriptionLabel == null )
			{
					missionDescriptionLabel = transform.Find("Description").GetComponent<UILabel>();
			}
		if( AwardTypeSprite == null )
			{
					AwardTypeSprite = transform.Find("AwardTypeSprite").GetComponent<UISprite>();
			}
		if( MissionRewardNumLabel == null )
			{
					MissionRewardNumLabel = transform.Find("MissionRewardNum").GetComponent<UILabel>();
			}
		if( MissionCompleteGo == null )
			{
					MissionCompleteGo = transform.Find("MissionComplete").gameObject;
			}
		if( TaskProgressBar == null )
			{
					TaskProgressBar = transform.Find("TaskProgressBar").GetComponent<UISlider>();
			}
		if( MissionCommonButtonGo == null )
			{
					MissionCommonButtonGo = transform.Find("MissionCommonButton").gameObject;
			}
  }
	void OnEnable()
	{
		if( mission != null )
		{
			// Init runs here too because OnEnable can run before Start on the first activation.
			Init();
			UpdateItem();
			mission.NotityStatusChanged -= UpdateItem;
			mission.NotityStatusChanged += UpdateItem;
		}
	}
	void OnDisable()
	{
		if( mission != null )
		{
			// Unsubscribing keeps a disabled card from being redrawn by status changes.
			mission.NotityStatusChanged -= UpdateItem;
		}
	}

	void UpdateItem()
  {
  	try
    {
      if( mission != null )
      {
        missionTitleLable.text = mission.Name;
        // A null description returns early, leaving the reward, progress and button parts as they
        // were.
        if( mission.Description == null )
                {
                    return;
                }
                if( mission.Description.Contains("%d") )
                {
                    missionDescriptionLabel.text = mission.Description.Replace("%d", mission.TotalProgress.ToString());
                }
                else
                {
                    missionDescriptionLabel.text = mission.Description;
                }

                switch( mission.RewardItem )
                {
                case AwardType.Money:
                    AwardTypeSprite.spriteName = "douzi";
                    break;
                case AwardType.Diamond:
                    AwardTypeSprite.spriteName = "zuanshi";
                    break;
                case AwardType.None:
                    break;
                }

                MissionRewardNumLabel.text = string.Format("X{0}", mission.RewardAmount);

                TaskProgressBar.gameObject.SetActive( false );

                // The button is hidden first, so statuses with no button (Received, Refresh,
                // Unknown) end up showing none.
                MissionCommonButton commonButton = MissionCommonButtonGo.GetComponent<MissionCommonButton>();
                if( commonButton != null )
                {
                    commonButton.Hide();
                }

                switch( mission.Status )
                {
                case TaskLinkStatus.Received:
                    break;
                case TaskLinkStatus.Doing:
                    if( mission.Type == ExchargeMissionType )
                    {
                        if( commonButton )
                        {
                            // The existing button component is destroyed and a new subclass is
                            // added, so each redraw attaches a fresh Clicked handler.
                            Destroy( commonButton );
                        }

                        commonButton = MissionCommonButtonGo.AddComponent<ExchangeButton>();
                        commonButton.Clicked = () =>
                        {
                            MissionSystemController.Instance.UI.Hide();
                            StoreNew.ShowStore(0);
                            Logger.Log("Exchange Mission Clicked.");
                        };
                        commonButton.Show();
                    }
                    else
                    {
                        TaskProgressBar.gameObject.SetActive( true );
                        // Casting to float before dividing makes 3 of 10 give 0.3 instead of the
                        // integer 0.
                        TaskProgressBar.value = (float)mission.CurrentProgress / (float)mission.TotalProgress;
                        TaskProgressBar.transform.Find
                        (
                            "ProgressLabel"
                        ).GetComponent<UILabel>().text = (mission.CurrentProgress + "/" + mission.TotalProgress);
                    }
                    break;
                case TaskLinkStatus.CanAward:
                    if( commonButton )
                    {
                        Destroy( commonButton );
                    }

                    commonButton = MissionCommonButtonGo.AddComponent<AwardButton>();
                    commonButton.Clicked = () =>
                    {
                        // Only the claim request is sent here. NotifyMissionAward later sets the
                        // model to AwardSuccess, and that redraws this card through the status
                        // event.
                        if( mission.RewardItem != AwardType.None )
                        {
			                     MissionSystemController.Instance.AcceptMissionAward( mission.ID, mission.Type );
                        }
				                else
				                {
				                	Logger.Log("ERROR: mission.RewardItem == AwardType.None");
				                }
                    };
                    commonButton.Show();
                    break;
                case TaskLinkStatus.AwardSuccess:
                    // An AwardButton is added only when no button exists; an existing one of
                    // either kind is shown as done.
                    if( commonButton == null )
                    {
                       commonButton = MissionCommonButtonGo.AddComponent<AwardButton>();
                    }
                    commonButton.Done();
                    break;
                case TaskLinkStatus.Refresh:
                    break;
                /// NOTE: 过期或结束的任务显示为已完成
                case TaskLinkStatus.Ended:
                case TaskLinkStatus.Over:
                    if( commonButton == null )
                    {
                       commonButton = MissionCommonButtonGo.AddComponent<AwardButton>();
                    }
                    commonButton.Done();
                    // Ended and Over also show the completed marker.
                    MissionCompleteGo.SetActive( true );
                    Logger.Log("Missions End..");
                    break;
                case TaskLinkStatus.Unknown:
                    break;
                }
            }
        }
        catch(Exception e)
        {
            // Any exception during the redraw is logged with the mission ID and leaves the card
            // partly updated.
            Logger.Log("MissionItem Exception:" + e.Message);
            if( mission != null )
            {
                Logger.Log("Mission ID:" + mission.ID);
            }
        }
    }
}
