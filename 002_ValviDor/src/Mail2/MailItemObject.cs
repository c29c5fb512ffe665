/*
 * Each instance renders one mail row in the mail list and handles that row's receive button. The
 * panel creates rows, calls SetPanel and then Set, so a row knows both its mail and the MailPanel
 * whose Loading flag it shares. On a successful receive, the row plays the panel's reward
 * animation and flags itself as JustRemoved. It then destroys itself between the panel's
 * Before/After hooks so the panel can fix separators and relayout. Failures show an alert carrying
 * the error number when one is given.
 */
#define ANDROID
#define IOS
using System;
using UnityEngine;
using Apollo;

namespace Mail2
{
    public class MailItemObject : MonoBehaviour
    {
        // config these in Unity Editor
        public UITexture IconTexure;
        public UISprite IconSprite;
        public UILabel Name;
        public UILabel Description;
        public UILabel Time;
        public GameObject Seperator;
        public Texture SystemMailDefaultTexture;

        /// <summary>
        /// Holds the mail passed to Set; OnClick_ReceiveButton reads it, so Set must have run
        /// before the button can be used.
        /// </summary>
        private Mail Mail;
        /// <summary>
        /// Assigned by SetPanel; the row reads and writes this panel's Loading flag and calls its
        /// animation and relayout hooks.
        /// </summary>
        private MailPanel Panel;

        public void Set(Mail mail)
        {
            Mail = mail;

            // Every mail type draws its icon through the texture widget, so the sprite is always
            // hidden here.
            IconSprite.gameObject.SetActive(false);
            IconTexure.gameObject.SetActive(true);

            if (mail.Type == Type.FriendMail)
            {
                ImageProvider.Instance.SetRemoteImage(IconTexure, mail.FriendMailDetails.AvatarUrl);
                Name.text        = mail.FriendMailDetails.NickName;
                Time.text        = Helpers.TimeSpanText(mail);
                var reward       = mail.FriendMailDetails.Reward;
                var rewardAmount = mail.FriendMailDetails.RewardAmount;
                // Only the Bean and Charm reward types get description text; any other friend
                // reward leaves the description empty.
                switch(reward)
                {
                case Mail.FriendMail.Type.Bean:
                    Description.text = string.Format("送你{0}欢乐豆", rewardAmount);
                    break;
                case Mail.FriendMail.Type.Charm:
                    Description.text = string.Format("送了你一个{0}", mail.FriendMailDetails.AdditionalText);
                    break;
                default:
                    Description.text = string.Empty;
                    break;
                }
            }
            else if (mail.Type == Type.SystemMail)
            {
                IconTexure.mainTexture = SystemMailDefaultTexture;
                Name.text              = mail.SystemMailDetails.NickName;
                Description.text       = mail.SystemMailDetails.Text;
                Time.text              = Helpers.TimeSpanText(mail);
            }
            else
            {
                // Mail of any other type keeps the default icon and blanks all three labels.
                IconTexure.mainTexture = SystemMailDefaultTexture;
                Name.text              = Description.text = Time.text = string.Empty;
            }
        }

        public void HideSeparator()
        {
            Seperator.SetActive(false);
        }

        public void SetPanel(MailPanel panel)
        {
            Panel = panel;
        }

        public void OnClick_ReceiveButton()
        {
            // The daily limit is checked locally and only for friend mail, so system mail never
            // hits this alert and no request is sent when it shows.
            if (Mail.Type == Type.FriendMail && Data.FriendMailRemainingChances <= 0)
            {
                Alert.ShowAlert("今天领取次数没有了，明天再来吧！", () => {}, null, AlertType.NORMAL);
            }
            else if (!Panel.Loading)
            {
                Panel.Loading = true;
                Data.Receive(Mail,
                    (deleted) =>
                    {
                        // The order matters: JustRemoved must be set before
                        // BeforeDestroyingReceivedMail, which searches for flagged rows. Destroy
                        // only takes effect at the end of the frame, so the row is still in the
                        // grid while that hook runs.
                        Panel.Animation_Receive(deleted);
                        JustRemoved = true;
                        Panel.BeforeDestroyingReceivedMail();
                        Destroy(gameObject);
                        Panel.AfterDestroyingReceivedMail();
                    },
                    (errNo) =>
                    {
                        var message = "出错了，请稍后再试。";
                        // A null error number (for example from a timeout) gives the plain
                        // message; a known one is appended in parentheses.
                        if (errNo.HasValue)
                        {
                            message += string.Format("({0})", errNo.Value);
                        }
                        Alert.ShowAlert(message, () => {}, null, AlertType.NORMAL);
                    },
                    () => Panel.Loading = false);
            }
        }

        /// <summary>
        /// Set true only in the success callback; the panel reads it to find rows being removed.
        /// </summary>
        public bool JustRemoved { get; private set; }

        static class Helpers
        {
            /// <summary>
            /// The largest nonzero unit wins: 26 hours gives Days 1, so "1 day ago"; 90 minutes
            /// gives Hours 1, so "1 hour ago". A send time in the future gives negative components
            /// and falls through to the "just now" text.
            /// </summary>
            public static string TimeSpanText(Mail mail) {
                if (mail.SendAt != null) {
                    var timeSpan = DateTime.Now - mail.SendAt.Value;
                    if (timeSpan.Days > 0) {
                        return string.Format("{0}天前", (int)timeSpan.TotalDays);
                    } else if (timeSpan.Hours > 0) {
                        return string.Format("{0}小时前", (int)timeSpan.TotalHours);
                    } else if (timeSpan.Minutes > 0) {
                        return string.Format("{0}分钟前", (int)timeSpan.TotalMinutes);
                    } else {
                        return "刚刚";
                    }
                } else {
                    return string.Empty;
                }
            }
        }
    }
}
