/*
 * Drives one shop list entry. SetInfo fills in the icon, name, price sprite, discounted price and
 * countdown from a GoodsItem, and clears any broke-shop data. SetBroken and SetMpInfo then add
 * bonus tags on top and read the goods set by SetInfo, so they must come after it. Update ticks
 * the countdown each frame against server time until the offer ends. BuyPrice returns the discount
 * when there is one, else the list price.
 */
using UnityEngine;

public class ShopsItem : MonoBehaviour {
    
    private GoodsItem m_goodsInfo = null;
	private BrokeShopItem m_brokeInfo = null;
	public GoodsItem Info
	{
        get { return m_goodsInfo; }
	}
	public string BuyPrice
	{
        get {
            if (m_goodsInfo != null)
            {
                if (m_goodsInfo.Discount != string.Empty)
                {
                    return m_goodsInfo.Discount;
                }
                else
                {
                    return m_goodsInfo.Price;
                }
            }
            else
            {
                return string.Empty;
            }
		}
	}
	
	public UITexture Icon;							//道具图标
	public UISprite SpecialTag;						//特殊标签
	public UISprite PriceTag;						//价钱标签
	
	public UILabel Name;							//道具名称
	public UILabel Price;							//价钱
	public UIButton BuyButton;						//购买按钮（暂时无用）
	public GameObject CountTime;					//倒计时
	public UILabel CountTimeLabel;					//倒计时时间
	private bool m_showCountTime = false;			//是否显示倒计时
	public GameObject LastDay;						//道具记牌器天数
	public GameObject BlueTag;						//超值赠送标签（蓝色）
	public GameObject RedTag;						//超值赠送标签（红色）
	public GameObject Original;						//原价
	public UILabel OriginalPrice;					//原始价钱

	//设置信息
	public void SetInfo(GoodsItem info)
	{
		//初始化倒计时系统
		CountTime.SetActive(false);
        m_showCountTime = false;
		// Reset so broke-shop pricing from an earlier use does not carry over; SetBroken must be
		// called after this.
		m_brokeInfo = null;
		
	    m_goodsInfo = info;
		//道具图标
		if(m_goodsInfo.Image.StartsWith("http://")) 
		{
			ImageProvider.Instance.SetRemoteImage(Icon, m_goodsInfo.Image);
		} 
		else 
		{
			ImageProvider.Instance.SetLocalImage(Icon, m_goodsInfo.Image);
		}
		
		//道具名称
		if(m_goodsInfo.Type == "tools"){
			if(m_goodsInfo.Number != string.Empty){
				Name.text = m_goodsInfo.Number + "天记牌器";
			}else{
				Name.text = m_goodsInfo.Name;
			}
		}else{
			Name.text = StoreNew.NumberToString(m_goodsInfo.Number);
		}
		//久天记牌器显示
		if(m_goodsInfo.Type == "tools" && m_goodsInfo.Number != string.Empty){
			LastDay.SetActive(true);
			LastDay.transform.Find("Description").GetComponent<UILabel>().text = m_goodsInfo.Number+"天";
		}else{
			LastDay.SetActive(false);
		}
		
		//总价图标
		if(m_goodsInfo.PayType == "rmb"){
			PriceTag.spriteName = "renminbi";
            PriceTag.height = 28;
            PriceTag.width = 24;
		}else if(m_goodsInfo.PayType == "happydou"){
			PriceTag.spriteName = "douzishuliang";
			PriceTag.height = 58;
            PriceTag.width = 58;
		}else{
			PriceTag.spriteName = "zuanshishuliang";
			PriceTag.height = 58;
            PriceTag.width = 58;
		}
		
		//总价
		if(m_goodsInfo.Discount != string.Empty)
		{
			Original.SetActive(true);
			
			Price.text = m_goodsInfo.Discount;
			OriginalPrice.text = string.Format("[s]原价{0}[/s]",m_goodsInfo.Price);
		}
		else
		{
			Original.SetActive(false);
			
			Price.text = m_goodsInfo.Price;
		}
		
		//显示倒计时
		if(m_goodsInfo.TimeLimit != string.Empty)
		{
			CountTime.SetActive(true);
			m_showCountTime = true;
		}
	}
	
	public void SetBroken(BrokeShopItem info)
	{
		m_brokeInfo = info;
	}
	
	public void SetMpInfo(int type, StoreMPInfo info, int rate = 1)
	{
		// With no MP info, broke-shop data takes priority over Proportion for the blue tag, and
		// the red tag is hidden.
		if(info == null)
		{
            if (m_brokeInfo != null)
            {
                BlueTag.SetActive(true);
                BlueTag.transform.Find("Description").GetComponent<UILabel>().text = m_brokeInfo.discount;
                Price.text = m_brokeInfo.price;
                // The struck-through original price is shown only when the broke price differs;
                // both strings must parse as integers.
                if (int.Parse(m_goodsInfo.Price) != int.Parse(m_brokeInfo.price))
                {
                    Original.SetActive(true);
                    OriginalPrice.text = string.Format("[s]原价{0}[/s]", m_goodsInfo.Price);
                }
            }
            else if (m_goodsInfo.Proportion != string.Empty)
            {
				BlueTag.SetActive(true);
				BlueTag.transform.Find("Description").GetComponent<UILabel>().text = "多送"+m_goodsInfo.Proportion+"%";
			}
			else
			{
				BlueTag.SetActive(false);
			}
			
			RedTag.SetActive(false);
			
			if(m_goodsInfo.Flag != null)
			{
				SpecialTag.spriteName = m_goodsInfo.Flag;
			}
			return;
		}
		
		BlueTag.SetActive(false);
		RedTag.SetActive(false);
		
		// Send type 1 is a percentage bonus on the blue tag and type 2 a fixed diamond bonus on
		// the red tag; on the first-charge page (type 1), a rate of 100 reads as double.
		if(info.SendType == 1 && info.SendRate > 0)
		{
			BlueTag.SetActive(true);
			UILabel tagLabel = BlueTag.transform.Find("Description").GetComponent<UILabel>();
			if(type == 1)
			{
				if(info.SendRate == 100)
				{
					tagLabel.text = "首充双倍";
				}
				else
				{
					tagLabel.text = "首充多送"+info.SendRate+"%";
				}
			}
			else
			{
				tagLabel.text = "多送"+info.SendRate+"%";
			}
		}
		else if(info.SendType == 2 & info.SendNum > 0)
		{
			RedTag.SetActive(true);
			UILabel tagLabel = RedTag.transform.Find("Description").GetComponent<UILabel>();
			if(type == 1)
			{
				// Counts as double when the bonus equals price times rate, e.g. price 6, rate 10,
				// SendNum 60.
				if(info.SendNum == int.Parse(m_goodsInfo.Price) * rate)
				{
					tagLabel.text = "首充双倍";
				}
				else
				{
					tagLabel.text = "首充多送"+info.SendNum+"钻";
				}
			}
			else
			{
				tagLabel.text = "多送"+info.SendNum+"钻";
			}
		}
		
		// An extra gift overwrites any red tag text set above; only the first ExSend entry is
		// shown.
		if(info.ExSend != null)
		{
			if(type == 1)
			{
				RedTag.SetActive(true);
				UILabel tagLabel =  RedTag.transform.Find("Description").GetComponent<UILabel>();
				tagLabel.text = "首充送"+info.ExSend[0];
			}
			else
			{
				RedTag.SetActive(true);
				UILabel tagLabel =  RedTag.transform.Find("Description").GetComponent<UILabel>();
				tagLabel.text = "送"+info.ExSend[0];
			}
		}
		
		// activeInHierarchy is false while this item is inactive, so in that case the special tag
		// is left unchanged.
		if(BlueTag.activeInHierarchy || RedTag.activeInHierarchy)
		{
			if(info.Only)
			{
				SpecialTag.spriteName = "only";
			}
			else
			{
				SpecialTag.spriteName = "xianshi";
			}
		}
	}
	
	//更新信息
	void Update()
	{
		//倒计时刷新
		if(m_showCountTime)
		{
			// The local clock is mapped to server time before the time left is measured against
			// the TimeLimit end.
			System.DateTime serverTime = LocalStorage.ToServerTime(System.DateTime.Now);
			System.DateTime endTime = System.Convert.ToDateTime(m_goodsInfo.TimeLimit);
			System.TimeSpan timeSpan = endTime - serverTime;
			
			// With two seconds or less left, the countdown hides and stops. Hours include whole
			// days without zero padding, e.g. 1 day 3 h 5 min 9 s shows 27:5:9.
			if(timeSpan > new System.TimeSpan(0,0,2))
			{
				CountTimeLabel.text = (timeSpan.Days*24 + timeSpan.Hours).ToString()+":"+timeSpan.Minutes+":"+timeSpan.Seconds;
			}
			else
			{
				m_showCountTime = false;
				CountTime.SetActive(false);
			}
		}
	}
}
