/*
 * Shows one bean request row and forwards Give and Ignore to the GiveBean panel, passing Dele as
 * the callback to run after a successful reply. Dele then removes the entry from LocalStorage,
 * updates the panel labels and destroys the row.
 */
using UnityEngine;

public class GiveBeanItem : MonoBehaviour
{
	public GiveBeanInfo ItemInfo;
	public UILabel NameLabel;
	public UILabel DescLabel;
	public UITexture IconTexture;
	GiveBean parent_info;

	void Start()
	{
		parent_info = GameObject.FindObjectOfType<GiveBean>();
	}

	public void SetInfo(GiveBeanInfo info)
	{
		ItemInfo = info;
		NameLabel.text = ItemInfo.name;
		DescLabel.text = string.Format("邀请您赠送{0}欢乐豆", LocalStorage.PresentDonerCount);
		ImageProvider.Instance.SetRemoteImage(IconTexture, ItemInfo.avarturl);
	}

	/// <summary>
	/// parent_info is looked up again in case Start has not run yet.
	/// </summary>
	public void Give()
	{
		if(parent_info == null)
		{
			parent_info = GameObject.FindObjectOfType<GiveBean>();
		}

		parent_info.OnGive(ItemInfo, Dele);
	}

	public void Ignore()
	{
		if(parent_info == null)
		{
			parent_info = GameObject.FindObjectOfType<GiveBean>();
		}

		parent_info.OnIgnore(ItemInfo, Dele);
	}

	public void Dele()
	{
		// index ends on the last matching uin; if none matches, the list is refreshed from the
		// server instead of edited locally.
		int index = -1;
		for(int i = 0 ; i < LocalStorage.GiveBeanInfoList.Count; i++)
		{
			if(ItemInfo.uin == LocalStorage.GiveBeanInfoList[i].uin)
			{
				index = i;
			}
		}

		if(index >= 0)
		{
			LocalStorage.GiveBeanInfoList.RemoveAt(index);

			if(parent_info == null)
			{
				parent_info = GameObject.FindObjectOfType<GiveBean>();
			}

			parent_info.SetLabel();

			Ranking ranking = GameObject.FindObjectOfType<Ranking>();
			if (ranking != null)
			{
				ranking.ResetBeanButton();
				ValviDor.Report.UserBehavior.GiveBean();
			}

			Destroy(this.gameObject);
		}
		else
		{
			parent_info.Loading = true;
			parent_info.RefreshList();
			Destroy(this.gameObject);
		}
	}
}
