/*
 * Wraps the friend module's outward events; each Invoke method fires its event only when it has
 * listeners, and logs any exception a listener throws instead of passing it to the caller.
 */
using System;

namespace ValviDor.Friend {
    public class EventManager {
        private const string LOG_PREFIX = "Friend (Event Hooks), ";

        /// <summary>
        /// 通用通知（通知中心有新通知时）
        /// </summary>
        public event System.Action OnNotification;

        /// <summary>
        /// 通知 （新好友请求）
        /// 参数1 发出人的 UIN
        /// </summary>
        public event Action<uint> OnNotificationOfNewRequestArrived;

        /// <summary>
        /// 事件 （申请发送成功）
        /// 参数1 对方UIN
        /// </summary>
        public event Action<uint> OnRequestSent;

        public event System.Action OnRemoveFriend;

        public EventManager() { }

        public void OnNotificationInvoke()
        {
            if (OnNotification != null)
            {
                // An exception from one listener stops the remaining listeners of the multicast
                // delegate but does not reach the TSDK handler that called this.
                try
                {
                    OnNotification();
                }
                catch (Exception ex)
                {
                    Logger.Log(LOG_PREFIX + "Notification, " + ex.Message);
                }
            }
        }

        public void OnNotificationOfNewRequestArrivedInvoke(uint from)
        {
            if (OnNotificationOfNewRequestArrived != null)
            {
                try
                {
                    // Carries the sender's uin from a new-request notification.
                    OnNotificationOfNewRequestArrived(from);
                }
                catch (Exception ex)
                {
                    Logger.Log(LOG_PREFIX + "Notification (New Request Arrived), " + ex.Message);
                }
            }
        }

        public void OnRequestSentInvoke(uint to)
        {
            if (OnRequestSent != null)
            {
                try
                {
                    // Raised after a successful Add reply, with the target's uin.
                    OnRequestSent(to);
                }
                catch (Exception ex)
                {
                    Logger.Log(LOG_PREFIX + "Request Sent, " + ex.Message);
                }
            }
        }

        public void OnRemoveFriendInvoke()
        {
            if (OnRemoveFriend != null)
            {
                try
                {
                    // Raised with no uin after a successful Remove reply.
                    this.OnRemoveFriend();
                }
                catch (Exception ex)
                {
                    Logger.Log(LOG_PREFIX + "Friend Removed, " + ex.Message);
                }
            }
        }
    }
}
