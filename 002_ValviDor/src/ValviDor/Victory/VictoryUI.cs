/*
 * Builds and wires the end-of-match victory screen. VictoryManager adds the VictoryUI prefab under
 * the UI root as VictoryRoot and sets the rank. When the root has PlaySceneData, it also fills the
 * prize text through ShowOlypicMatchUI for Olympic rooms or through SetDesc otherwise. Remove
 * destroys VictoryRoot, calls MatchShare.Remove and empties the match info queue. VictoryUI.Start
 * adds a blurred background and attaches button handlers that either leave for the XuanChang scene
 * or close the overlay. LocalStorage.isNoNeedReConnect is true from Start until OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using Lobby.Match;
using PartyProtocol;
 using Http;
using ValviDor;
namespace ValviDor.Victory
{
    using ValviDor.Model;

    public class VictoryManager
    {
        /// <summary>
        /// Component on the added prefab, available to callers after construction.
        /// </summary>
        public VictoryUI victoryUI;

        /// <summary>
        /// Needs an object named UI Root in the scene. Without PlaySceneData on it, only the rank
        /// is filled in.
        /// </summary>
        public VictoryManager(TSDKMessage.RspMatchInfo eli_VicMatchInfo)
        {
            GameObject rootGo = GameObject.Find("UI Root").gameObject;
            GameObject victoryGo = Resources.Load("Prefabs/Match/VictoryUI") as GameObject;
            GameObject cgo = NGUITools.AddChild(rootGo, victoryGo);
            // The fixed name lets Remove find the screen again.
            cgo.name = "VictoryRoot";
            victoryUI = cgo.GetComponent<VictoryUI>();
            victoryUI.SetRank(eli_VicMatchInfo.iRank);
            PlaySceneData psd = rootGo.GetComponent<PlaySceneData>();
            if (psd != null)
            {
                if(psd.isOlympicRoom)
                {
                    victoryUI.ShowOlypicMatchUI(TSDKWrapper.GetString(eli_VicMatchInfo.szDesc, 0));
                }else{
                    victoryUI.SetDesc(TSDKWrapper.GetString(eli_VicMatchInfo.szDesc, 0));
                }
            }

        }


        /// <summary>
        /// Looks the screen up by the VictoryRoot name set in the constructor. Clearing the queue
        /// discards match messages that the polling in PromotionUI would otherwise read.
        /// </summary>
        public void Remove()
        {
            GameObject victoryRoot = GameObject.Find("VictoryRoot");
            if (victoryRoot != null)
            {
                GameObject.Destroy(victoryRoot);
                victoryRoot = null;
            }
            MatchShare.Remove();
            if(LocalStorage.matchInfoQueue.Count > 0)
            {
                LocalStorage.matchInfoQueue.Clear();
            }
        }
    }
}
namespace ValviDor.Victory
{
    using ValviDor.Model;

    public class VictoryUI : MonoBehaviour
    {

        void Start()
        {
            //判断exit时是否需要断线重连(比谁快除外)
            LocalStorage.isNoNeedReConnect = true;

            //场景中心根节点
            GameObject rootGo = GameObject.Find("UI Root").gameObject;

            //添加背景模糊
            GameObject blurBack = Resources.Load("Prefabs/Match/BlurBack") as GameObject;
            // The blur is parented to this screen, so destroying the screen also removes it; the
            // handlers below destroy it explicitly first.
            GameObject blurBackParent = NGUITools.AddChild(this.gameObject, blurBack);
            BlurBackground AddblurBackground = blurBackParent.GetComponent<BlurBackground>();
            AddblurBackground.gameObject.SetActive(true);
            AddblurBackground.Blur(null, null);
            AddblurBackground.Show();

            //CompetitionGameUI
            CompetitionGameUI compeData = rootGo.GetComponent<CompetitionGameUI>();
            //退出btn

            PlaySceneData psd = rootGo.GetComponent<PlaySceneData>();
            UIButton back = gameObject.transform.Find("VictoryPanel/back_btn").GetComponent<UIButton>();
            // Olympic rooms get the mail tip, and the back button exits the game and loads
            // XuanChang. Other rooms close the overlay, call MatchShare.Remove and then
            // UpdateRankUI(false) without leaving the scene.
            if(psd != null && psd.isOlympicRoom)
            {
                UILabel winTip = gameObject.transform.Find("VictoryPanel/winTip").GetComponent<UILabel>();
                winTip.text = "奖励已发放到邮件，请查收";
                back.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
                {
                    Logger.Log("MATCH [VictoryUI] signUp_btn_mid");
                    psd.ExitGame();
                    Application.LoadLevel("XuanChang");
                }));
            }else{
                back.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
                {       
                    Logger.Log("MATCH [VictoryUI] backBtn");   
                    Destroy(blurBackParent);
                    Destroy(this.gameObject);  
                    MatchShare.Remove();
                    compeData.UpdateRankUI(false); 
                }));
            }


            //继续下一期
            UIButton signUpNext = gameObject.transform.Find("VictoryPanel/signUp_btn").GetComponent<UIButton>();
            // The next-entry button uses the same Olympic split: Olympic rooms leave the scene,
            // while others close the overlay and call RequestEnrollMatch.
            if(psd != null && psd.isOlympicRoom)
            {
                signUpNext.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
                {
                    Logger.Log("MATCH [VictoryUI] signUp_btn_mid");
                    psd.ExitGame();
                    Application.LoadLevel("XuanChang");
                }));
            }else{
                signUpNext.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
                {
                    Logger.Log("MATCH [VictoryUI] signUpNext");
                    Destroy(blurBackParent);
                    Destroy(this.gameObject);

                    compeData.RequestEnrollMatch();

                }));
            }

            //分享
            UIButton flauntBtn = gameObject.transform.Find("VictoryPanel/flaunt_btn").GetComponent<UIButton>();
            // When sharing is off or the player is a guest, the share and next-entry buttons lose
            // their sprite and label but stay in place. The centred signUp_btn_mid is shown and
            // gets the same room-specific handler.
            if (!IOSFunctionConfig.Enabled("share") || LoginManager.IsGuest)
            {
                flauntBtn.GetComponent<UISprite>().enabled = false;
                flauntBtn.transform.Find("btn_lab").gameObject.SetActive(false);
                signUpNext.GetComponent<UISprite>().enabled = false;
                signUpNext.transform.Find("btn_lab").gameObject.SetActive(false);
                UIButton signUpNext_mid = gameObject.transform.Find("VictoryPanel/signUp_btn_mid").GetComponent<UIButton>();
                signUpNext_mid.gameObject.SetActive(true);
                if(psd != null && psd.isOlympicRoom)
                {
                    signUpNext_mid.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
                    {
                        Logger.Log("MATCH [VictoryUI] signUp_btn_mid");
                        psd.ExitGame();
                        Application.LoadLevel("XuanChang");
                    }));
                }else{
                    signUpNext_mid.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
                    {
                        Logger.Log("MATCH [VictoryUI] signUp_btn_mid");
                        Destroy(blurBackParent);
                        Destroy(this.gameObject);

                        compeData.RequestEnrollMatch();

                    }));
                }
            }
            // Sharing hides both side buttons and the win tip before MatchShare.Show.
            // MatchShare.Remove in the back handler or in VictoryManager.Remove is what takes it
            // away.
            flauntBtn.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
            {
                Logger.Log("MATCH [VictoryUI] flaunt_btn");
                flauntBtn.GetComponent<UISprite>().enabled = false;
                signUpNext.GetComponent<UISprite>().enabled = false;
                flauntBtn.transform.Find("btn_lab").gameObject.SetActive(false);
                signUpNext.transform.Find("btn_lab").gameObject.SetActive(false);
                gameObject.transform.Find("VictoryPanel/winTip").gameObject.SetActive(false);
                MatchShare.Show(false);
            }));

        }

        /// <summary>
        /// Undoes the flag set in Start whenever the screen is destroyed, including by a scene
        /// load.
        /// </summary>
        void OnDestroy()
        {
            LocalStorage.isNoNeedReConnect = false;
        }

        public void SetRank(int rank)
        {
            UILabel rankLab = gameObject.transform.Find("VictoryPanel/RankID_lab").GetComponent<UILabel>();
            rankLab.text = "第" + rank + "名";
        }


        /// <summary>
        /// Each ';'-separated entry is split on ','. Index 1 is the item id looked up in the bag's
        /// item table, and index 2 is the amount shown. For tickets and other types, index 3 is
        /// written before an 'x', so a ticket entry with fields 2 and 3 of 5 and Card reads Cardx5.
        /// ItemGroupN is chosen by the total entry count N, and entry i fills Item_labi. An id
        /// missing from the table leaves its label as it is, and an entry with too few fields or a
        /// non-numeric id throws.
        /// </summary>
        public void SetDesc(string desc)
        {
            Logger.Log("MATCH [Share] desStr=====2222=====" + desc);
            string[] prizeArrayStr = desc.Split(';');
            bool hasBean = false;
            GameObject itemRoot = gameObject.transform.Find("VictoryPanel/v_word_bg").gameObject;
            for (int i = 0; i < prizeArrayStr.Length; i++)
            {
                string[] itemStr = prizeArrayStr[i].Split(',');
                // hasBean comes from matching one fixed id directly, apart from the item table
                // lookup.
                if (int.Parse(itemStr[1]) == 40000001)
                {
                    hasBean = true;
                }
                GameObject itemGo = itemRoot.transform.Find("ItemGroup" + prizeArrayStr.Length).gameObject;
                itemGo.SetActive(true);

                Dictionary<int, CfgAvailableItem> itemDic = MyBag.Data.AllAvailableItems();

                if (itemDic.ContainsKey(int.Parse(itemStr[1])))
                {
                    CfgAvailableItem cfgItem = itemDic[int.Parse(itemStr[1])];

                    if (cfgItem.Type == Item.Type.Bean)
                    {
                        UILabel itemLab = itemGo.transform.Find("Item_lab" + i).GetComponent<UILabel>();
                        itemLab.text = itemStr[2];
                        itemLab.transform.Find("Item_icon").gameObject.SetActive(true);
                    }
                    else if (cfgItem.Type == Item.Type.Diamond)
                    {
                        UILabel itemLab = itemGo.transform.Find("Item_lab" + i).GetComponent<UILabel>();
                        itemLab.text = itemStr[2];
                        itemLab.transform.Find("Item_icon1").gameObject.SetActive(true);
                    }
                    else if (cfgItem.Type == Item.Type.Ticket)
                    {
                        UILabel itemLab = itemGo.transform.Find("Item_lab" + i).GetComponent<UILabel>();
                        itemLab.text = itemStr[3] +"x"+ itemStr[2];
                        itemLab.transform.Find("Item_icon2").gameObject.SetActive(true);
                    }
                    else
                    {
                        UILabel itemLab = itemGo.transform.Find("Item_lab" + i).GetComponent<UILabel>();
                        itemLab.text =itemStr[3] +"x"+ itemStr[2];
                    }
                }
            }
                   
           // Without that entry, all eight bean decoration objects are hidden; with it they keep
           // their prefab state.
           if (!hasBean)
            {
                gameObject.transform.Find("VictoryPanel/front_bean1").gameObject.SetActive(false);
                gameObject.transform.Find("VictoryPanel/front_bean2").gameObject.SetActive(false);
                gameObject.transform.Find("VictoryPanel/back_bean1").gameObject.SetActive(false);
                gameObject.transform.Find("VictoryPanel/back_bean2").gameObject.SetActive(false);
                gameObject.transform.Find("VictoryPanel/front_bean1_bg").gameObject.SetActive(false);
                gameObject.transform.Find("VictoryPanel/front_bean_bg2").gameObject.SetActive(false);
                gameObject.transform.Find("VictoryPanel/back_bean_bg1").gameObject.SetActive(false);
                gameObject.transform.Find("VictoryPanel/back_bean_bg2").gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Called for Olympic rooms. It relabels signUp_btn and signUp_btn_mid with an
        /// acknowledgement text to match their scene-leaving handlers, then fills the prizes
        /// through SetDesc.
        /// </summary>
        public void ShowOlypicMatchUI(string desc)
        {

            UILabel backBtnLab = gameObject.transform.Find("VictoryPanel/signUp_btn/btn_lab").GetComponent<UILabel>();
            backBtnLab.text = "我知道了";
            UILabel nextBtnLab = gameObject.transform.Find("VictoryPanel/signUp_btn_mid/btn_lab").GetComponent<UILabel>();
            nextBtnLab.text = "我知道了";
            SetDesc(desc);
        }
    }
}
