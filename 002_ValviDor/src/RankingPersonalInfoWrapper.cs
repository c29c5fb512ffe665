/*
 * Opens the single personal-info panel and fills it from static arguments and then from a server
 * reply. Both entry points return silently if any PersonalInfo already exists. Otherwise they
 * instantiate the prefab under UIRoot, set the uin, nickname, avatar, type and account, and
 * request the profile with a 5-second time limit. The reply handler looks the panel up again by
 * name and uin, so a reply for a panel that has since closed is ignored. The handler then fills
 * the stats, resolves the relationship and membership marks, and updates the local coin count for
 * the local player.
 */
using UnityEngine;
using System;
using TSDKMessage;

public static class RankingPersonalInfoWrapper
{
	public static void Instantiate(uint uin, string nickname, string avatar_url, bool vip = false, bool svip = false, bool sqmember = false, PlayerType type = PlayerType.NotSpecified, TSDKPlatform account = TSDKPlatform.NotSpecified)
	{
		try
		{
			// The exception thrown by ConfirmNoExistingInstance is used only as a signal to abort
			// opening a second panel.
			ConfirmNoExistingInstance();
		}
		catch(InvalidOperationException)
		{
			return;
		}
        GameObject panel = InstantiatePrefab();
		InitializePersonalInfoPanel(panel, uin, nickname, avatar_url, vip, svip, sqmember, type, account, (int)UserType.Ranking);
        // Another player's panel gets the GS plugin in non-game mode; the local player's own panel
        // gets the store plugin.
        if(uin != LocalStorage.Uin)
        {
            panel.GetComponent<GSPersonalInfoPanelPlugin>().Initialize(false, uin);
        }
        else
        {
            panel.GetComponent<StorePersonalInfoPlugin>().Initialize();
        }
	}

	public static void InstantiateOtherPlayerInGame(PlayerDataVO playerData)
	{
		try
		{
			ConfirmNoExistingInstance();
		}
		catch(InvalidOperationException)
		{
			return;
		}
		GameObject panel = InstantiatePrefab();
        // In-game panels start as NotSpecified and get their real type from the profile reply.
        InitializePersonalInfoPanel(panel, playerData.playerUin, playerData.nickString, playerData.avatarUrl, playerData.isvip, playerData.issvip, false, PlayerType.NotSpecified, (TSDKPlatform)(int)playerData.nAccountType, playerData.nClientType);
        panel.GetComponent<GSPersonalInfoPanelPlugin>().Initialize(true, playerData.playerUin);
	}

    private static void InitializePersonalInfoPanel(GameObject panel, uint uin, string nickname, string avatar_url, bool vip, bool svip, bool sqmember, PlayerType type, TSDKPlatform account, int clientType)
    {
        PersonalInfo entity = panel.GetComponent<PersonalInfo>();
        entity.vip = vip;
        entity.svip = svip;
        entity.sqMember = sqmember;

        SetStaticValues(panel, uin, nickname, avatar_url);
        entity.Type = type;
        entity.Account = account;
        // Type and Account are already set here, so the friend buttons reflect the initial type
        // until the reply overrides it.
        AsyncFetchData (uin, account, clientType);

        if (type == PlayerType.Myself)
        {
            // Only the local player's panel refreshes the request list, which feeds the requests
            // button's red dot.
            FriendManager.Instance.RefreshRequestList();
        }
    }

    private static void AsyncFetchData(uint uin, TSDKPlatform account = TSDKPlatform.NotSpecified, int clientType = -1)
	{
		TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<T2UMsgPersonalInfo>(TSDKToUnity.OnGetPersonalInfo,
            (x, y) =>
            {
                // The panel is looked up by the uin in the reply, so a reply for a different
                // player than the one on display is discarded.
                GameObject panel = FindExistingPanel(y.uin);
                if (!panel)
                {
                    return;
                }

                PersonalInfo entity = panel.GetComponent<PersonalInfo>();

                entity.UpdateAllDynamicFields(TSDKWrapper.GetString(y.title_raw, 0), y.credit, (float)y.winrate, y.CharmLevel, y.CharmToday, y.game_count, y.AddCharmLimit, y.Charm);

                PlayerType playerType = PlayerType.NotSpecified;
                if (y.uin == LocalStorage.Uin)
                {
                    playerType = PlayerType.Myself;
                }
                else
                {
                    // Relationship codes map as follows: -1 is Stranger, 1 or 2 is AccountFriend,
                    // 243 is InGameFriend. Any other code leaves NotSpecified, which shows no
                    // friend button.
                    switch (y.relationship)
                    {
                        case -1:
                            playerType = PlayerType.Stranger;
                            break;
                        case 1:
                        case 2:
                            playerType = PlayerType.AccountFriend;
                            break;
                        case 243:
                            playerType = PlayerType.InGameFriend;
                            break;
                        default:
                            break;
                    }
                }
                entity.Type = playerType;

                // Only one membership mark is chosen, in this order: WeChat member status, then QQ
                // vip/svip, then SQ member. The WeChat and SQ marks appear only on the local
                // player's panel.
                if (ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().VipSetting.Enabled)
                {
                    if (LocalStorage.WXMemberStatus)
                    {
                        entity.showWXVip(uin == LocalStorage.Uin);
                    }
                    else if (entity.vip || entity.svip)
                    {
                        entity.showQQVip(entity.vip, entity.svip);
                    }
                    else if (entity.sqMember)
                    {
                        entity.showSQVip(uin == LocalStorage.Uin);
                    }

                    if (LoginManager.CurrentPlatform == Apollo.ApolloPlatform.QQ && uin == LocalStorage.Uin)
                    {
                        entity.showSQMemberVipButton();
                    }
                }

                if (y.uin == LocalStorage.Uin)
                {
                    // Keeps the locally stored coin count in step with the credit the server
                    // reports for the local player.
                    LocalStorage.Coin = y.credit;
                }
            },
            () =>
            {
                // On timeout, the uin captured from the request is used. The alert's confirm
                // callback destroys the panel at once.
                GameObject panel = FindExistingPanel(uin);
                if (!panel)
                {
                    return;
                }
                Alert.ShowAlert("连接失败，请检查您的网络。", () => { UnityEngine.Object.DestroyImmediate(panel); panel = null; }, type: AlertType.NORMAL);
            },
            5
            );	// Invokes personal info updating

		// The request is sent only after the handler is registered, so the reply has a listener.
		TSDKWrapper.Instance.OnTSDKMessage(new U2TMsgRequestPersonalInfo
		                                               {
                                                           cmdId = (short)TSDKUnityToTSDKCmd.OnGetPersonalInfo,
                                                           uin = uin,
                                                           accountType = (int)account,
                                                           clientType = clientType
		                                               });
	}

	private static void ConfirmNoExistingInstance()
	{
		// Counts every PersonalInfo found in the scene, whatever uin it shows.
		if (UnityEngine.Object.FindObjectsOfType<PersonalInfo>().Length > 0)
		{
			throw new InvalidOperationException("A panel of the same kind has already been initialized.");
		}
	}

	private static GameObject InstantiatePrefab()
	{
		GameObject prefab = Resources.Load("Prefabs/PersonalInfoPanel") as GameObject;
		UIRoot uiRoot = UnityEngine.Object.FindObjectOfType(typeof(UIRoot)) as UIRoot;
		GameObject copy = NGUITools.AddChild(uiRoot.transform.gameObject, prefab);
		// Gives the copy the prefab's name so that FindExistingPanel's lookup by that name finds
		// it.
		copy.name = prefab.name;
		return copy;
	}

	private static void SetStaticValues(GameObject panel, uint uin, string nickname, string avatar_url)
	{
		PersonalInfo entity = panel.GetComponent<PersonalInfo>();
		entity.Uin = uin;
		entity.Nickname = nickname;

		// Set avatar texture
		GameObject avatar_box = panel.transform.Find("Box/ContentBackground/AvatarPanel/Avatar").gameObject;
		UITexture avatar_tex = avatar_box.GetComponent<UITexture>();
		// For a local guest, the stored nickname replaces the one passed in, and the guest texture
		// is used instead of loading a remote avatar.
		if(LocalStorage.Uin == uin && LoginManager.IsGuest)
		{
			entity.Nickname = LocalStorage.NickString;
			panel.transform.Find("Box/ContentBackground/AvatarPanel/Avatar").GetComponent<UITexture>().mainTexture = panel.GetComponent<PersonalInfo>().guestTex;
		}
		else
		{
			ImageProvider.Instance.SetRemoteImage(avatar_tex, avatar_url);
		}
	}

	public static GameObject FindExistingPanel(uint uin)
	{
		// Looks up the panel by name and then accepts it only if it shows the requested uin;
		// otherwise it returns null.
		GameObject instance = UnityEngine.GameObject.Find("PersonalInfoPanel");
		if(!instance)
		{
			return null;
		}
		PersonalInfo entity = instance.GetComponent<PersonalInfo>();
		if(!entity.CheckUin(uin))
		{
			return null;
		}
		return instance;
	}
}
