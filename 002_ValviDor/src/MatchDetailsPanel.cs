/*
 * Shows a details popup for one match. ShowMatchDetails creates a copy of the MatchDetails prefab
 * under the scene's UIRoot and keeps it in a static field. It then looks up the match by ID in the
 * configured list and fills three tabs: description labels, a rules label and an awards ranking
 * grid. Finally it hands the item to the signup button and the ranking page. The close button and
 * SignUpMatch both hide and destroy the panel held in that static field. SignUpMatch first repeats
 * the click on the list entry's MatchItemMajorButton.
 */
using UnityEngine;
using System.Collections;
using Config.Match;
using ValviDor.Model;
using Lobby.Match;
using Olympic;
using Smart;

/// <summary>
/// 比赛详情
/// </summary>
public class MatchDetailsPanel : MonoBehaviour
{
    /// <summary>
    /// Holds the panel created by the latest Init call. The close and signup paths destroy whatever
    /// it points to.
    /// </summary>
    private static GameObject matchDetailsPanel;
    private PlaySceneData psd;
    private uint currentMatchID;
    private MatchItem item;
    public UIToggle[] TabButtons;
    public DetailsPanelSignupButton DetailsPanelSignupButton;
    /// <summary>
    /// The list entry that opened the panel. If it is null, SignUpMatch only closes the panel.
    /// </summary>
    MatchItemObject matchItemComponent;

	// Use this for initialization
	void Start () {
		Logger.Log("Start beyond");
	    psd = gameObject.GetComponent<PlaySceneData>();
	    UIRoot nguiRoot = FindObjectOfType<UIRoot>();
	}

    /// <summary>
    /// 切换TAG
    /// </summary>
    public void Tab_OnValueChange()
    {
        // TabButtons[1] is the rules tab. Its label's collider is resized whenever that tab is
        // switched on.
        if (TabButtons[1].value == true)
        {
            StartCoroutine(Coroutine_Tab2Label_ResizeCollider());           
        }
    }
    /// <summary>
    /// 等待一帧结束，动态调整标签尺寸
    /// </summary>
    /// <returns></returns>
    IEnumerator Coroutine_Tab2Label_ResizeCollider()
    {
        // Waiting for the end of the frame lets the label finish its layout for the newly shown
        // tab before the collider is sized to fit it.
        yield return new WaitForEndOfFrame();
        UILabel rulesLabel = gameObject.transform.Find("MatchDetailsSprite/Tab2Details/ScrollView/Tab2Label").GetComponent<UILabel>();
        rulesLabel.ResizeCollider();
        yield break;
    }

    /// <summary>
    /// 初始化详情视图
    /// </summary>
    private static void Init()
    {
        UIRoot nguiRoot = FindObjectOfType<UIRoot>();
        GameObject pf = (GameObject)Resources.Load("Prefabs/MatchDetails");
        // AddChild parents the prefab copy under the UIRoot object. Each call makes a new panel
        // and overwrites the static reference.
        matchDetailsPanel = NGUITools.AddChild(nguiRoot.transform.gameObject, pf);
        matchDetailsPanel.name = "MatchDetails";
        UIButton closeBtn = matchDetailsPanel.transform.Find("CloseSprite").GetComponent<UIButton>();
        closeBtn.onClick.Add(new EventDelegate(() =>
        {
            CloseMatchDetailsPanel();
        }));
    }

    /// <summary>
    /// 隐藏活动详情
    /// </summary>
    private static void CloseMatchDetailsPanel()
    {
        // Deactivating first hides the panel at once, because Destroy only takes effect after the
        // current frame's update.
        matchDetailsPanel.gameObject.SetActive(false);
        GameObject.Destroy(matchDetailsPanel);
    }

    /// <summary>
    /// 点击活动详情里的报名按钮后的动作
    /// </summary>
    public void SignUpMatch()
    {
        if (matchItemComponent != null)
        {
            // Delegates to the entry's main button, so the action taken is the one its last
            // Refresh stored.
            MatchItemMajorButton majorButton = matchItemComponent.GetComponentInChildren<MatchItemMajorButton>();
            majorButton.OnClick();
        }
        matchDetailsPanel.gameObject.SetActive(false);
        GameObject.Destroy(matchDetailsPanel);
    }

    /// <summary>
    /// 显示比赛详情
    /// </summary>
    /// <param name="MatchID">比赛ID</param>
    public static void ShowMatchDetails(uint MatchID ,MatchItemObject component)
    {
        // All configured matches. The first one with a matching ID fills the panel and the loop
        // stops; if none matches, the panel keeps its prefab content.
        MatchItem[] matchItems = ConfigProvider.Instance.GetConfig<Root>().Match;
        Logger.Log("items.length:" + matchItems.Length);
        Init();
        MatchDetailsPanel script = matchDetailsPanel.GetComponent<MatchDetailsPanel>();
        // The ID and source entry are stored before the search, so they are set even when no item
        // matches.
        script.SetMatchID(MatchID);
        script.SetMatchItemComponent(component);
        for (int i = 0; i < matchItems.Length; i++)
        {
            if (matchItems[i].ID == MatchID)
            {
                MatchItem item = matchItems[i];
                script.SetMatchItem(item);
                for (int j = 0; j < item.Details.Length; j++)
                {
                    Detail detail = item.Details[j];
                    // Detail j goes into Tab1 label j+1, so only the first six details are shown.
                    switch (j)
                    { 
                        case 0:
                            UILabel label1 = matchDetailsPanel.transform.Find("MatchDetailsSprite/Tab1Details/Label1").GetComponent<UILabel>();
                            label1.text = detail.Text;
                            break;
                        case 1:
                            UILabel label2 = matchDetailsPanel.transform.Find("MatchDetailsSprite/Tab1Details/Label2").GetComponent<UILabel>();
                            label2.text = detail.Text;
                            break;
                        case 2:
                            UILabel label3 = matchDetailsPanel.transform.Find("MatchDetailsSprite/Tab1Details/Label3").GetComponent<UILabel>();
                            label3.text = detail.Text;
                            break;
                        case 3:
                            UILabel label4 = matchDetailsPanel.transform.Find("MatchDetailsSprite/Tab1Details/Label4").GetComponent<UILabel>();
                            label4.text = detail.Text;
                            break;
                        case 4:
                            UILabel label5 = matchDetailsPanel.transform.Find("MatchDetailsSprite/Tab1Details/Label5").GetComponent<UILabel>();
                            label5.text = detail.Text;
                            break;
                        case 5:
                            UILabel label6 = matchDetailsPanel.transform.Find("MatchDetailsSprite/Tab1Details/Label6").GetComponent<UILabel>();
                            label6.text = detail.Text;
                            break;
                        default:
                            break;
                    }
                }
                UILabel tab2Label = matchDetailsPanel.transform.Find("MatchDetailsSprite/Tab2Details/ScrollView/Tab2Label").GetComponent<UILabel>();
                tab2Label.text = item.Rules.Text;
				// Sized here for the initial text. The coroutine repeats this whenever the rules
				// tab is opened.
				tab2Label.ResizeCollider ();
                UIGrid grid = matchDetailsPanel.transform.Find("MatchDetailsSprite/Tab3Details/RankingGrid").GetComponent<UIGrid>();

                for (int j = 0; j < item.Awards.Length;j++)
                {
                    Award award = item.Awards[j];
                    GameObject rankingRowPF = (GameObject)Resources.Load("Prefabs/MatchRankingRow");
                    GameObject rankingRow = NGUITools.AddChild(grid.transform.gameObject, rankingRowPF);
                   
                    rankingRow.transform.Find("RankingLabel").GetComponent<UILabel>().text = award.Label;
                    rankingRow.transform.Find("RewardLabel").GetComponent<UILabel>().text = award.Name;
                    UISprite rankingSprite = rankingRow.transform.Find("RankingSprite").GetComponent<UISprite>();
                    // The first three rows get the 1st, 2nd and 3rd medal sprites. The first row
                    // also hides its end line by setting its alpha to 0.
                    if (j == 0)
                    {
                        rankingSprite.spriteName = "list_icon_1st";
                        rankingSprite.gameObject.SetActive(true);
                        rankingRow.transform.Find("EndLineSprite").GetComponent<UISprite>().alpha = 0;
                    }
                    else if (j == 1)
                    {
                        rankingSprite.spriteName = "list_icon_2nd";
                        rankingSprite.gameObject.SetActive(true);
                    }
                    else if (j == 2)
                    {
                        rankingSprite.spriteName = "list_icon_3rd";
                        rankingSprite.gameObject.SetActive(true);
                    }
                }
                // Pads the grid to five rows with invisible copies. Example: 3 awards add 2 blank
                // rows, and 5 or more add none.
                if (item.Awards.Length < 5)
                {
                    for (int j = 0; j < 5 - item.Awards.Length; j++)
                    {
                        GameObject rankingRowPF = (GameObject)Resources.Load("Prefabs/MatchRankingRow");
                        GameObject rankingRow = NGUITools.AddChild(grid.transform.gameObject, rankingRowPF);
                        rankingRow.GetComponent<UIWidget>().alpha = 0;
                    }
                }
                script.DetailsPanelSignupButton.Set(item);
                break;
            }       
        }
                
    }

    private void SetMatchID(uint matchID)
    {
        currentMatchID = matchID;
    }

    private void SetMatchItemComponent(MatchItemObject component)
    {
        matchItemComponent = component;
    }
    private void SetMatchItem(MatchItem item)
    {
        this.item = item;
        // The true argument lets the search find the ranking page even when it is inactive.
        GetComponentInChildren<OlympicRankingPage>(true).SetMatchItem(item);
    }
}
