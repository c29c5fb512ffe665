/*
 * Handles a back button whose action depends on the public currentPath field. Each value maps to a
 * confirmed return to the Login scene, a scene load, or a panel swap through UIEventManager.
 */
using UnityEngine;

public class UIBackButton : Singleton<UIBackButton> {

    public enum BackPath
    {
        Login,
        XuanWanfa,
        XuanChang,
        HaoYouTongWan,
        MatchLobby,
        XuanChangToMatch
    }
    /// <summary>
    /// Starts at Login. Only the XuanWanfa branch changes it, back to Login; all other branches
    /// leave it as it is.
    /// </summary>
    public BackPath currentPath = BackPath.Login;

	// Use this for initialization
	void Start () {
	
	}

    void OnClick()
    {
        switch (currentPath)
        {
            case BackPath.Login:
                // Only the confirm callback acts. It resets the SDK, zeroes SceneId and PlayerId,
                // clears bag and mail data, then loads Login. The cancel callback is empty.
                Alert.ShowAlert("您确定要退出到登录选择界面么？", () =>
                {
                    TSDKWrapper.Instance.ResetTSDK(true);
                    LocalStorage.SceneId = 0;
                    LocalStorage.PlayerId = 0;
                    MyBag.Data.Clear();
                    Mail2.Data.Clear();
                    Application.LoadLevel("Login");
                }, () =>
                {
                }, AlertType.NORMAL);
                break;
            case BackPath.XuanWanfa:
                UIEventManager.Instance.ShowXuanWanfa();
                // After returning to the XuanWanfa view, the next press brings up the logout
                // confirmation.
                currentPath = BackPath.Login;
                break;
            case BackPath.XuanChang:
                Application.LoadLevel("XuanChang");
                break;
            case BackPath.HaoYouTongWan:
                Lobby.BottomNavigationBar bnbhaoyou = GameObject.FindObjectOfType<Lobby.BottomNavigationBar>();  
                // When no BottomNavigationBar exists, the match lobby is not destroyed. The
                // HaoYouTongWan panel is still hidden and XuanWanfa still shown.
                if(bnbhaoyou!= null)
                {
                    bnbhaoyou.Show();
                    UIEventManager.Instance.DestroyMatchLobby();
                }
                UIEventManager.Instance.HideHaoYouTongWan();
                UIEventManager.Instance.ShowXuanWanfa();
                break;
            case BackPath.MatchLobby:
                Lobby.BottomNavigationBar bnb = GameObject.FindObjectOfType<Lobby.BottomNavigationBar>();  
                bnb.Show();
                UIEventManager.Instance.DestroyMatchLobby();
                UIEventManager.Instance.ShowXuanWanfa();
                break;
            case BackPath.XuanChangToMatch:
                UIEventManager.Instance.DestroyMatchLobby();
                // Scene type 0 goes to ShowXuanChang; any other type goes to ShowXuanChangWithTap.
                // Both receive the current type.
                if (UIEventManager.Instance.currentDisplayingSceneType == 0)
                {
                    UIEventManager.Instance.ShowXuanChang(UIEventManager.Instance.currentDisplayingSceneType);
                }
                else
                {
                    UIEventManager.Instance.ShowXuanChangWithTap(UIEventManager.Instance.currentDisplayingSceneType);
                }
                break;
            default:
                break;
        }
    }
}
