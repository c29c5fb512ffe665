/*
 * Shows the alert confirming a successful Olympic signup. Show instantiates the prefab under the
 * scene's UIRoot and fills its three labels, using each label's prefab text as a format string
 * with a {0} slot. FeeText rebuilds the fee from the volatile data and the signup mode, and the
 * alert destroys itself when the confirm button's animation finishes.
 */
using UnityEngine;

namespace Lobby.Match {

	public class OlympicSignupSuccessAlert : MonoBehaviour 
	{
		public UIButton ConfirmButton;
		public UILabel LabelName;
		public UILabel LabelStartTime;
		public UILabel LabelFee;
		public GameObject AlertMask;

		public static void Show(Config.Match.MatchItem item, Olympic.Volatile v, OlympicSignup.SignupUsing signupUsing) {
			GameObject prefab = Resources.Load<GameObject>("Prefabs/Lobby/Match/OlympicSignupSuccessAlert");
			GameObject result = NGUITools.AddChild(GameObject.FindObjectOfType<UIRoot>().gameObject, prefab);
			OlympicSignupSuccessAlert instance = result.GetComponent<OlympicSignupSuccessAlert>();
			instance.LabelName.text = string.Format(instance.LabelName.text, item.Name);
			// Uses the server-clock start time, formatted as month, day and 24-hour time.
			instance.LabelStartTime.text = string.Format(instance.LabelStartTime.text, v.StartTime_Accurate.ToString("M月d日 HH:mm"));
			instance.LabelFee.text = string.Format(instance.LabelFee.text, FeeText(item, v, signupUsing));
			instance.ConfirmButton.GetComponent<UIPlayAnimation>().onFinished.Add(
				new EventDelegate(() => {
					instance.AlertMask.GetComponent<Animator>().enabled = true;
					GameObject.Destroy(result);
				})
			);
		}

		private static string FeeText(Config.Match.MatchItem item, Olympic.Volatile v, OlympicSignup.SignupUsing signupUsing) {
			// An all-zero fee reads as free whatever the mode. The buy-ticket modes multiply the
			// per-ticket price by TicketNum, and NotSpecified falls to the default text.
			if (v.Fee.TicketNum == 0 && v.Fee.BeanNum == 0 && v.Fee.DiamondNum == 0) {
				return "免费";
			} else {
				switch (signupUsing) {
					case OlympicSignup.SignupUsing.Free:
						return "免费";
					case OlympicSignup.SignupUsing.Bean:
						return string.Format("{0}欢乐豆", v.Fee.BeanNum);
					case OlympicSignup.SignupUsing.BeanBuyTicket:
						return string.Format("{0}欢乐豆", v.Fee.BeanNum * v.Fee.TicketNum);
					case OlympicSignup.SignupUsing.Diamond:
						return string.Format("{0}钻石", v.Fee.DiamondNum);
					case OlympicSignup.SignupUsing.DiamondBuyTicket:
						return string.Format("{0}钻石", v.Fee.DiamondNum * v.Fee.TicketNum);
					case OlympicSignup.SignupUsing.Ticket:
						return string.Format("门票×{0}", v.Fee.TicketNum);
					default:
						return "参见比赛详情";
				}
			}
		}

	}

}
