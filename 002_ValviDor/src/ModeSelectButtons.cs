/*
 * Button handlers for the mode-selection screen. All but EnterXiuxian call the assigned
 * LobbyManager, with tab indices 1 to 3 passed to ShowXuanChangWithTap. EnterXiuxian enters a
 * fixed scene directly, and EnterXuanWanFaToMatch sets the match type to Challenge before
 * switching screens.
 */
using UnityEngine;

public class ModeSelectButtons : MonoBehaviour {
	public UIEventManager LobbyManager;
    
    public void EnterXiuxian() {
        QuickEnterGame.Enter( 9243L, null, ROOM_TYPE.NORMAL );
    }
    
	public void EnterMatch() {
		this.LobbyManager.FromModeSelect_ToMatchLobby ();
	}

	public void EnterClassic () {
		this.LobbyManager.ShowXuanChang(0);
	}

	public void EnterChaodi () {
		this.LobbyManager.ShowXuanChangWithTap(1);
	}

	public void Enter510K () {
		this.LobbyManager.ShowXuanChangWithTap(2);
	}

	public void EnterLianda () {
		this.LobbyManager.ShowXuanChangWithTap(3);
	}

	public void EnterXuanWanFaToMatch () {
		Lobby.Match.MatchLobbyPanel.Type = Lobby.Match.MatchType.Challenge;
		this.LobbyManager.XuanWanFa_ToMatch ();
	}
}
