using UnityEngine;
using System.Collections.Generic;

namespace ValviDor.Friend
{
	/// <summary>
	/// 玩家好友界面的弹窗/提示管理器。
	/// </summary>
	public class Prompt
	{
		private FriendManager Manager;

		#region accessible members..

		/// <summary>
		/// 会建立同当前实例设定的 FriendManager 实例的强引用。
		/// </summary>
		public Prompt(FriendManager manager)
		{
			Manager = manager;
		}

		/// <summary>
		/// 显示好友操作请求的相关结果提示。
		/// </summary>
		/// <param name="msgId">请求的返回结果代码.</param>
		public bool ShowGenericMessage(int msgId)
		{
			string text;
			switch (msgId) {
				case 29: text = "你的游戏好友达到上限200个，请先取消一些再来加好友吧！"; break;
				case 30: text = "对方的游戏好友已经达到上限200个。"; break;
				case 42: text = "您已经给对方发送过好友请求。"; break;
				case 46: text = "申请加好友失败，对方只想专心游戏，暂时不要打扰哈！"; break;
				case 47: text = "你今天加游戏好友已达上限20个啦，明天再继续吧！"; break;
				default: return false;
			}
			TopPrompt(text);
			return true;
		}

		/// <summary>
		/// 显示好友操作请求的相关结果提示。
		/// </summary>
		/// <param name="actionCode">操作代码.</param>
		/// <param name="err">返回结果代码.</param>
		public void ShowFriendActionErrorCode(int actionCode, int err)
		{
			// Shows both codes in the text, e.g. "(3, 17)", because there is no friendly text for
			// them.
			global::Prompt.Show(string.Format("好友操作失败。({0}, {1})", actionCode, err), global::Prompt.PromptPosition.CENTER, false);
		}

		/// <summary>
		/// 显示好友请求成功的相关提示。
		/// </summary>
		public void ShowRequestSuccess()
		{
			TopPrompt("好友请求发送成功！");
		}

		/// <summary>
		/// 显示确认好友请求成功的相关提示。
		/// </summary>
		/// <param name="req">相关的好友请求.</param>
		public void ShowAcceptSuccess(Request req)
		{
			TopPrompt(string.Format("您和{0}已经是游戏好友啦！", req.Nickname));
		}

		/// <summary>
		/// 显示取消好友申请成功。
		/// </summary>
		public void ShowDeclineSuccess()
		{
		}

		/// <summary>
		/// 显示解除好友成功。
		/// </summary>
		/// <param name="uin">对应用户的 uin。</param>
		public void ShowRemoveSuccess(uint uin)
		{
			string text;
			string nickname; // mandatory nickname..
			// The stored nickname is removed once shown, so each removal prompt uses it at most
			// once.
			if (Manager.DeletedFriendNicknames.TryGetValue(uin, out nickname)) {
				Manager.DeletedFriendNicknames.Remove(uin);
				text = string.Format("解除好友成功，您与{0}不再是游戏好友。", nickname);
			}
			else {
				// Without a stored nickname, a generic text is shown instead.
				text = "解除好友成功。";
			}
			TopPrompt(text);
		}

		/// <summary>
		/// 显示网络问题的相关提示。
		/// </summary>
		public void ShowNetworkFailure()
		{
			Alert.ShowNetworkFailedAlert(
				delegate {}
			);
		}

		/// <summary>
		/// 显示页面上方的提示。
		/// </summary>
		/// <param name="text">提示的文本.</param>
		public void TopPrompt(string text)
		{
			ValviDor.Prompt.Top.Show(text);
		}

		#endregion
	}
}
