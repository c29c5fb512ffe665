/*
 * Fills the return-bonus panel's labels from the Lifetime object found in the scene, treating each
 * label's design-time text as a format string. Start does this once, and only if a Lifetime
 * exists. RefreshStatus reads task status through Lifetime's adapter and passes the Lifetime as
 * the callback context; on success, four status entries are copied into Lifetime.Data.
 * Animation_Receive spawns a reward effect with a bean icon and the amount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ReturnBonus {

    public class Panel : MonoBehaviour 
    {

        private const string LOGPREFIX = "Return Bonus, UI: ";

        private Lifetime Lifetime;

        [Header("指定脚本所对应的 UI 元素")]
        public UIElements Elements;

        [Serializable]
        public class UIElements
        {
            [Header("顶部提示（同时用于显示 {0}用户昵称 和 {1}离开的天数")]
            public UILabel TopPrompt;

            [Header("登录奖励的数量")]
            public UILabel LoginBonus;

            [Header("每日任务的对局次数")]
            public UILabel RequiredGamesPerDay;

            [Header("第1天对局奖励的数量")]
            public UILabel FirstDayBonus;

            [Header("第2天对局奖励的数量")]
            public UILabel SecondDayBonus;

            [Header("第3天对局奖励的数量")]
            public UILabel ThirdDayBonus;
        }

        void Awake()
        {
            Lifetime = FindObjectOfType<Lifetime>();
        }

        void Start()
        {
            // Without a Lifetime, the labels keep their unformatted placeholder text.
            if (Lifetime != null) {
                PutContentToLabels();
            }
        }

        public void RefreshStatus()
        {
            Lifetime.Adapter.ReadStatus(new Callback(Callbacks.StatusSuccess), new Callback(Callbacks.StatusFailed),
                                        Lifetime, 30f);
        }

        private void PutContentToLabels()
        {
            this.UpdateTopPrompt();
            // TaskBonusAmount supplies the login bonus at index 0 and the day 1 to 3 game bonuses
            // at 1 to 3, so it needs at least four entries.
            this.UpdateLabelWithInteger(Elements.LoginBonus, Lifetime.Data.TaskBonusAmount[0]);
            this.UpdateLabelWithInteger(Elements.RequiredGamesPerDay, Lifetime.Data.TaskRequiredGamesPerDay);
            this.UpdateLabelWithInteger(Elements.FirstDayBonus, Lifetime.Data.TaskBonusAmount[1]);
            this.UpdateLabelWithInteger(Elements.SecondDayBonus, Lifetime.Data.TaskBonusAmount[2]);
            this.UpdateLabelWithInteger(Elements.ThirdDayBonus, Lifetime.Data.TaskBonusAmount[3]);
        }

        private void UpdateTopPrompt()
        {
            try {
                string nick = LocalStorage.NickString;
                // Nicknames are cut to 8 characters; for example, a 10-character nickname keeps
                // only its first 8.
                if (nick.Length > 8) {
                    nick = nick.Substring(0, 8);
                }
                // Formatting replaces the label's own text, so a second call would find no
                // placeholders left to fill.
                Elements.TopPrompt.text = string.Format(Elements.TopPrompt.text, nick, Lifetime.Data.LeaveDays);
            } catch (Exception e) {
                Logger.Log(LOGPREFIX + "UpdateTopPrompt: " + e.Message);
            }
        }

        private void UpdateLabelWithInteger(UILabel label, int value)
        {
            label.text = FormatSingleInteger(label.text, value);
        }

        private string FormatSingleInteger(string format, int value)
        {
            try {
                // Example: a label reading "x{0}" with value 50 becomes "x50". Text with a stray
                // brace or an index above {0} throws FormatException, and the text is left
                // unchanged.
                return string.Format(format, value);
            } catch (FormatException) {
                Logger.Log(LOGPREFIX + "Format Error has just occurred.");
                return format;
            }
        }

        // Here is just for test
        public void Test1()
        {
            Alert.ShowAlert("对不起，礼包领取失败。", delegate() {}, null, AlertType.NORMAL);
        }

        public void Close()
        {
            Destroy(this.gameObject);
        }

        #region Animation
        
        public void Animation_Receive(int amount)
        {
            GameObject prefab = Resources.Load("Prefabs/Receive") as GameObject;
            GameObject go = NGUITools.AddChild(this.gameObject, prefab);
            ValviDor.Effect.Receive receive = go.GetComponent<ValviDor.Effect.Receive>();
            receive.SetIcon(ValviDor.Effect.Receive.IconType.Bean);
            receive.SetPrompt(string.Empty, amount);
        }

        private IEnumerator Animation_Receive_Destroy(GameObject go)
        {
            float seconds = 1.5f;

            yield return new WaitForSeconds(seconds);

            Destroy(go);
            go = null;
            Resources.UnloadUnusedAssets();
        }

        #endregion

        #region Callbacks

        public static class Callbacks
        {
            public static void StatusSuccess(object context, object data)
            {
                Logger.Log(LOGPREFIX + "Read status SUCCESS.");
                // The context is the Lifetime passed by RefreshStatus; if the cast gives null,
                // nothing is copied.
                Lifetime Lifetime = (Lifetime)context;
                if (Lifetime == null) {
                    return;
                }
                Response.Status status = (Response.Status)data;
                // Exactly four entries are copied, so status.status and TaskStatus must each hold
                // at least four, or indexing throws.
                for (int i = 0; i < 4; ++i) {
                    Lifetime.Data.TaskStatus[i] = status.status[i];
                }
            }

            public static void StatusFailed(object context, object data)
            {
                Logger.Log(LOGPREFIX + "Read status FAILED. (silent fail)");
            }
        }

        #endregion
    }
}
