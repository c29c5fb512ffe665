/*
 * Drives the elimination popup. Start raises the no-reconnect flag, adds a blurred backdrop and
 * wires the back and sign-up buttons. The buttons' actions depend on whether PlaySceneData marks
 * an Olympic room. OnDestroy lowers the flag again, and SetRank writes the rank text.
 */
using UnityEngine;
using ValviDor.Model;

namespace ValviDor.Eliminate
{
    public class EliminateUI : MonoBehaviour
    {


        void Start()
        {
            // Paired with OnDestroy, so the flag is true exactly while this popup exists.
            LocalStorage.isNoNeedReConnect = true; // 比赛结束  可以不用重连

            GameObject uiRoot = GameObject.Find("UI Root").gameObject;
            GameObject prefab = Resources.Load("Prefabs/Match/BlurBack") as GameObject;
            // The backdrop is a child of the popup, so destroying the popup also removes it.
            GameObject blurBack = NGUITools.AddChild(gameObject, prefab);//将背景添加到淘汰弹窗上
            BlurBackground blur = blurBack.GetComponent<BlurBackground>();
            // Activation must come before Blur. BlurBackground's Awake, which finds the child
            // texture and allocates the render texture, runs only once the object is active.
            blur.gameObject.SetActive(true);
            // No callback or parameter is passed. Show runs right after, so the blurred texture is
            // filled before it becomes visible.
            blur.Blur(null, null);
            blur.Show();

            CompetitionGameUI compeData = uiRoot.GetComponent<CompetitionGameUI>();

            PlaySceneData psd = uiRoot.GetComponent<PlaySceneData>();

            UIButton back_btn = transform.Find("eliminatePanel/back_btn").GetComponent<UIButton>();

            // In an Olympic room, back exits the game and loads the "XuanChang" scene. Otherwise
            // it closes the popup and refreshes the rank UI.
            if (psd != null && psd.isOlympicRoom)
            {
                back_btn.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate ()
                {
                    Logger.Log("MATCH [VictoryUI] signUp_btn_mid");
                    psd.ExitGame();
                    Application.LoadLevel("XuanChang");
                }));
            }
            else
            {
                back_btn.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate ()
                {
                    Logger.Log("MATCH [EliminateUI] backBtn");
                    Destroy(blurBack);
                    Destroy(gameObject);
                    compeData.UpdateRankUI(false);
                }));
            }

            UIButton signUp_btn = transform.Find("eliminatePanel/signUp_btn").GetComponent<UIButton>();
            // In an Olympic room, sign-up gets a new label and behaves like back. Otherwise it
            // closes the popup and requests a new enrollment.
            if (psd != null && psd.isOlympicRoom)
            {
                UILabel signUp_lab = signUp_btn.transform.Find("btn_lab").GetComponent<UILabel>();
                signUp_lab.text = "我知道了";
                signUp_btn.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate ()
                {
                    Logger.Log("MATCH [VictoryUI] signUp_btn_mid");
                    psd.ExitGame();
                    Application.LoadLevel("XuanChang");
                }));
            }
            else
            {
                signUp_btn.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate ()
                {
                    Logger.Log("MATCH [EliminateUI] signUpNext");
                    Destroy(blurBack);
                    Destroy(gameObject);
                    compeData.RequestEnrollMatch();
                }));
            }
        }

        private void OnDestroy()
        {
            LocalStorage.isNoNeedReConnect = false; // 销毁后恢复
        }

        /// <summary>
        /// 设置淘汰名次
        /// </summary>
        /// <param name="rank"></param>
        public void SetRank(int rank)
        {
            UILabel rankLabel = transform.Find("eliminatePanel/eliminateDescription").GetComponent<UILabel>();
            // The bracketed hex codes are NGUI colour tags: the rank is coloured, and the text
            // then switches back to white.
            rankLabel.text = "很遗憾，你在本局获得第[FFDC1D] " + rank + " [FFFFFF]名，再接再厉吧！";
        }

        void Update()
        {
        }
    }
}
