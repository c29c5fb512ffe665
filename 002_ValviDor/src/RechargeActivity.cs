/*
 * Runs a recharge offer panel for either a first-charge offer or a wealth management card, chosen
 * by which SetInfo overload is called. SetInfo picks the button sprites from the offer's Status
 * and adds a click handler that either pays or claims. ToCharge starts a diamond purchase and
 * closes the panel at once, and its callback refreshes the activity icons. RefreshInfoAfterPay
 * rewires the button to claiming. ToGet uses type 1 for the first-charge reward and 2 for the card
 * reward, which it claims through ActivitiesUI.
 */
using UnityEngine;
using System.Collections;

public class RechargeActivity : MonoBehaviour {

	/// <summary>
	/// RefreshInfoAfterPay claims reward type 1 when the first-charge info is set, otherwise type
	/// 2.
	/// </summary>
	private FirstChargeInfo m_firstInfo = null;
	private WealthManagementCardInfo m_wmCardinfo = null;

	public UIButton ClickButton;		//底下的按键

	/// <summary>
	/// Set by GetPayType to the last active diamond item whose price equals the amount; stays null
	/// if none matches.
	/// </summary>
	private GoodsItem m_chargeType = null;

	public UITexture Bg;

	void Awake()
	{
		ImageProvider.Instance.SetRemoteImage(Bg, LocalStorage.ReActivityBgURL);
	}

	//设置信息
	public void SetInfo(FirstChargeInfo info)
	{
		m_firstInfo = info;

		// Status 1 sends the button to payment; any other value wires it to claim the first-charge
		// reward.
		if(info.Status == 1)
		{
			ClickButton.normalSprite = "Charge";
			ClickButton.pressedSprite = "ChargeClick";
			ClickButton.onClick.Add(new EventDelegate(delegate(){
				ToCharge(info.MoneyNum);
			}));
		}
		else
		{
			ClickButton.normalSprite = "Get";
			ClickButton.pressedSprite = "GetClick";
			ClickButton.onClick.Add(new EventDelegate(delegate(){
				ToGet(1);
			}));
		}
	}
	
	//设置信息
	public void SetInfo(WealthManagementCardInfo info)
	{
		m_wmCardinfo = info;

		// Card status 2 claims, 1 goes to payment, and any other value shows the Have sprite with
		// no click handler.
		if(info.Status == 2)
		{
			ClickButton.normalSprite = "Get";
			ClickButton.pressedSprite = "GetClick";
			ClickButton.onClick.Add(new EventDelegate(delegate(){
				ToGet(2);
			}));
		}
		else if(info.Status == 1)
		{
			ClickButton.normalSprite = "Go";
			ClickButton.pressedSprite = "GoClick";
			ClickButton.onClick.Add(new EventDelegate(delegate(){
				ToCharge(info.MoneyNum);
			}));
		}
		else
		{
			ClickButton.normalSprite = "Have";
			ClickButton.pressedSprite = "";
		}
	}

	//获得支付
	public void GetPayType(int payNum)
	{
		StorePlatformConfig conf = ConfigProvider.Instance.GetConfig<StoreConfig> ().Config;        
        System.Collections.Generic.IEnumerable<GoodsItem> itemSet = conf.GetActiveItemSet("diamond");
		
		foreach (GoodsItem info in itemSet)
		{
			// int.Parse throws on a price that is not a whole number; a later match overwrites an
			// earlier one.
			if(int.Parse(info.Price) == payNum)
			{
				m_chargeType = info;
			}
		}
		
	}

	public void RefreshInfoAfterPay()
	{
		ClickButton.normalSprite = "Get";
		ClickButton.pressedSprite = "GetClick";
		
		// Clearing first drops the payment handler that SetInfo added, so a click now claims
		// instead.
		ClickButton.onClick.Clear();
        if (m_firstInfo != null)
        {
            ClickButton.onClick.Add(new EventDelegate(delegate()
            {
                ToGet(1);
            }));
        }
        else
        {
            ClickButton.onClick.Add(new EventDelegate(delegate()
            {
                ToGet(2);
            }));
        }

		ClickButton.isEnabled = true;
	}

	//去支付
	public void ToCharge(int moneyNum)
	{
		if(Application.internetReachability == NetworkReachability.NotReachable) 
		{
			Alert.ShowAlert("连接失败，请检查您的网络",()=>{},
			                null,AlertType.NORMAL);
			return;
		}
		
		// The amount sent is moneyNum times ShopRate, e.g. 6 with a rate of 10 gives "60"; the
		// callback refreshes the diamond count and activity icons.
		PayWrapper.Instance.GetDiamond((moneyNum * LocalStorage.ShopRate).ToString(),()=>{
			
			CGIManager.GetDiamondNumber(null);
			TSDKWrapper.Instance.RefreshMidasInfo();
			
            ActivitiesUI actUI = GameObject.FindObjectOfType<ActivitiesUI>();
            if (actUI != null)
            {
                actUI.ShowFirstChargeIcon();
                actUI.ShowWealthManagementCardIcon();
            }
		});

		// The panel is destroyed right after the purchase starts, so the callback looks up
		// ActivitiesUI by search rather than using this object.
		Destroy(this.gameObject);
	}

	//去领取奖励
	public void ToGet(int type)
	{
		ActivitiesUI actUI = GameObject.FindObjectOfType<ActivitiesUI>();
		// Without an ActivitiesUI in the scene, nothing is claimed and the panel stays open.
		if(actUI != null)
		{
            if (type == 1)
            {
                Logger.Log("tester get GetFirstChargeReward");
                actUI.GetFirstChargeReward();
            }
            else
            {
                Logger.Log("tester get GetWealthManagementCardReward");
                actUI.GetWealthManagementCardReward();
            }
		
			Destroy(this.gameObject);
		}
	}

	//关闭
	public void Close()
	{
		Destroy(this.gameObject);
	}
}
