/*
 * Shows a popup from the WXMembersPrivillage prefab. On Start it appends a colour-marked
 * percentage to the fixed text of one label, taking the percentage from the WX game-center setting
 * in IOSPrivateConfig and falling back to the percentage field.
 */
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WeChatMemberPrivillage : MonoBehaviour {
	public string percentage = "5%";

	/// <summary>
	/// Does nothing if the label path or its UILabel is missing. A null VipSetting, or any
	/// exception while reading the config, keeps the default; with "5%" the label ends with
	/// "+[ff5a00]5%[-]", NGUI colour markup around the value.
	/// </summary>
	void Start() {
		Transform cb = transform.Find("BG_Yellow/BG_Gray/PrivillageBoard/P2/Label");
		if(cb != null) {
			UILabel label = cb.gameObject.GetComponent<UILabel>();
			if(label != null) {
                string oriStr = "游戏中心启动用户\n独享连续登录奖励";
                string percentage_tmp = percentage;
                try {
                    var config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
                    if (config.VipSetting != null) {
                        percentage_tmp = config.VipSetting.WXGameCenterPercent;
                    }
                }
                catch {
                    Logger.Log("Fetch IOSPrivateConfig failed! USE DEFAULT SETTING");
                }
                string fetchStr = string.Format("+[ff5a00]{0}[-]", percentage_tmp);
                oriStr = new StringBuilder().Append(oriStr).Append(fetchStr).ToString();
                label.text = oriStr;
			}
		}
	}

	public static void ShowWeChatMemberPrivillageTips() {
		UIRoot root = FindObjectOfType<UIRoot>();
		GameObject child = (GameObject) Resources.Load("Prefabs/WXMembersPrivillage");
		GameObject rel = NGUITools.AddChild(root.transform.gameObject, child);
		// The Mask sprite is anchored to the root with zero offsets so it stretches over the
		// root's bounds.
		var sprite = rel.transform.Find("Mask").gameObject.GetComponent<UISprite>();
		sprite.SetAnchor(root.gameObject, 0, 0, 0, 0);
				
	}

	public void Dismiss() {
		Destroy(gameObject);

	}
}
