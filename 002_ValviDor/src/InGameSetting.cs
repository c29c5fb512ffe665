/*
 * Runs the in-game settings panel. Music, sound and card-margin switches are stored as 0/1 ints in
 * PlayerPrefs and applied through Setting, while the friend-request switch mirrors a server-backed
 * FriendManager value. For guests, Start removes the friend-request row instead of subscribing to
 * its changes. The static Show method adds the panel prefab under the scene's UIRoot.
 */
using UnityEngine;

public class InGameSetting : MonoBehaviour
{
	public enum E_Switch { Off = 0, On = 1 };
	public GameObject FriendReceiveRequestSwitch;
	public GameObject FriendReceiveRequestSwitchContainer;
	public UIGrid SwitchesGrid;

	public string musicSpriteName = "Switch_off";
	public string soundSpriteName = "Switch_off";
	public string cardSpriteName = "Switch_off";

	void Start()
	{
		UpdateSwitchSpriteName(out musicSpriteName, ReadPlayerPref("mMusicVolume"));
		UpdateSwitchSpriteName(out soundSpriteName, ReadPlayerPref("mSoundVolume"));
		UpdateSwitchSpriteName(out cardSpriteName, ReadPlayerPref("mCardMargin"));

		if (!LoginManager.IsGuest)
		{
			SetFriendReceiveRequestSwitchAppearance();
			FriendManager.Instance.EnableRequest.OnLocalValueChange += SetFriendReceiveRequestSwitchAppearance;
		}
		else
		{
			// DestroyImmediate removes the row at once, before the grid is repositioned.
			DestroyImmediate(FriendReceiveRequestSwitchContainer);

			// 调整好友开关那一行带来的 UIGrid 高度变化，把间距放宽。
			float gridCellWidthHeightRatio = 4.0f;
			// With one of four rows gone, cell height grows by 4/3 (60 becomes 80), so the 3
			// remaining rows span the height that 4 used to.
			SwitchesGrid.cellHeight = SwitchesGrid.cellHeight * gridCellWidthHeightRatio / (gridCellWidthHeightRatio - 1.0f);
			SwitchesGrid.repositionNow = true;
		}
	}

	public void MusicSwitch_Toggle()
	{
		bool on = TogglePlayerPref("mMusicVolume");
		UpdateSwitchSpriteName(out musicSpriteName, on);
		Setting.SyncAudioSetting();
	}
	public void SoundSwitch_Toggle()
	{
		bool on = TogglePlayerPref("mSoundVolume");
		UpdateSwitchSpriteName(out soundSpriteName, on);
		Setting.SyncAudioSetting();
	}
	public void CardMarginSwitch_Toggle()
	{
		bool on = TogglePlayerPref("mCardMargin");
		UpdateSwitchSpriteName(out cardSpriteName, on);
		Setting.SyncCardMarginSetting();
	}
	public void FriendRequestSwitch_Toggle()
	{
		// The button stays disabled until OnLocalValueChange calls
		// SetFriendReceiveRequestSwitchAppearance, which re-enables it.
		FriendReceiveRequestSwitch.GetComponent<UIButton>().isEnabled = false;
		FriendManager.Instance.EnableRequest.SetServerValue(!FriendManager.Instance.EnableRequest.Value);
	}
	void SetFriendReceiveRequestSwitchAppearance()
	{
		FriendReceiveRequestSwitch.GetComponent<UIButton>().isEnabled = true;
		string spriteName = GetSpriteName(FriendManager.Instance.EnableRequest.Value);
		FriendReceiveRequestSwitch.GetComponent<UISprite>().spriteName = spriteName;
		FriendReceiveRequestSwitch.GetComponent<UIButton>().normalSprite = spriteName;
    }

	public void Close()
	{
		Destroy(this.gameObject);
	}
	void OnDestroy()
	{
		if (FriendManager.Instance != null) // 因为在登出的过程中可能会先执行这行代码
		{
			// Unsubscribes, so the handler no longer points at this destroyed panel.
			FriendManager.Instance.EnableRequest.OnLocalValueChange -= SetFriendReceiveRequestSwitchAppearance;
		}
	}

	bool TogglePlayerPref(string prefName)
	{
		if (ReadPlayerPref(prefName))
		{
			PlayerPrefs.SetInt(prefName, 0);
			return false;
		}
		else
		{
			PlayerPrefs.SetInt(prefName, 1);
			return true;
		}
	}
	bool ReadPlayerPref(string prefName)
	{
		// A missing key defaults to 1, so each switch starts on.
		if (PlayerPrefs.GetInt(prefName, 1) == 1)
			{return true;} else {return false;}
	}

	void UpdateSwitchSpriteName(out string spriteName, bool onOff)
	{ spriteName = GetSpriteName(onOff); }
	string GetSpriteName(bool onOff)
	{ return onOff? "Switch_on" : "Switch_off"; }

	public static void Show ()
	{
		UIRoot SetRoot = GameObject.FindObjectOfType<UIRoot>();
		GameObject SetPrefab = (GameObject)Resources.Load("Prefabs/Game/InGameSettingPanel");
		NGUITools.AddChild(SetRoot.transform.gameObject, SetPrefab);
	}
}
