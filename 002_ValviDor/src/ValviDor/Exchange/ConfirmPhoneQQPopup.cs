/*
 * Popup that confirms a phone number or QQ number before an exchange. Initialize must run first:
 * it stores the entry, sets the prompt text and prefills the input from PersonalInfo, accepting
 * only TYPE_PHONE and TYPE_QQ. On click, the trimmed input is validated and passed to
 * Adapter.ItemExchangeExecute as either the phone or the QQ value. The outcome is shown with
 * Alert, and a success also rebuilds any open ExchangeInterfaceInStore list.
 */
using System;

using UnityEngine;

namespace ValviDor.Exchange
{
    public class ConfirmPhoneQQPopup : MonoBehaviour
    {
        public UILabel InfoLabel;
        public UIInput InputBox;
        /// <summary>
        /// Set by Initialize; the click handler and validator switch on its Type, so they cannot
        /// run before Initialize.
        /// </summary>
        Config.Exchange.Entry exchangeEntry;

        public void Initialize(Config.Exchange.Entry exchangeEntry, PersonalInfo personalInfo = null)
        {
            this.exchangeEntry = exchangeEntry;
            switch (exchangeEntry.Type)
            {
                case Config.Exchange.Types.TYPE_PHONE:
                    // Any entry type other than phone or QQ throws here, so the popup is never set
                    // up for delivery entries.
                    this.InfoLabel.text = string.Format("兑换{0}，兑换前请确认您的手机号码。", exchangeEntry.GetItemName);
                    if (personalInfo != null)
                    {
                        this.InputBox.value = personalInfo.Phone;
                    }
                    break;
                case Config.Exchange.Types.TYPE_QQ:
                    this.InfoLabel.text = string.Format("兑换{0}，兑换前请确认您的QQ号码。", exchangeEntry.GetItemName);
                    if (personalInfo != null)
                    {
                        this.InputBox.value = personalInfo.QQNum;
                    }
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        public void DoExchange_OnClick()
        {
            if (this.ValidateInputText())
            {
                string specifyPhone = null;
                string specifyQQ = null;
                // Named for phone but holds whichever number the entry type needs. Exactly one of
                // specifyPhone or specifyQQ is set, and Adapter substitutes its default for the
                // null one.
                var inputPhoneNumber = this.InputBox.value.Trim();
                switch (this.exchangeEntry.Type)
                {
                    case Config.Exchange.Types.TYPE_PHONE:
                        specifyPhone = inputPhoneNumber;
                        break;
                    case Config.Exchange.Types.TYPE_QQ:
                        specifyQQ = inputPhoneNumber;
                        break;
                }
                Adapter.ItemExchangeExecute(
                    entry: this.exchangeEntry,
                    specifyPhone: specifyPhone,
                    specifyQQ: specifyQQ,
                    onSuccess: () =>
                    {
                        // The reply can arrive after the popup was destroyed; Unity's overloaded
                        // null comparison makes this return instead of touching a dead object.
                        if (this == null || this.gameObject == null)
                        {
                            return;
                        }

                        // Rebuilds the store list, if one exists, so updated item counts show; the
                        // popup itself closes only after the user confirms the alert.
                        var lobby = GameObject.FindObjectOfType<ExchangeInterfaceInStore>();
                        if (lobby != null)
                        {
                            lobby.RebuildEntriesList();
                        }
                        string message;
                        switch (this.exchangeEntry.Type)
                        {
                            case Config.Exchange.Types.TYPE_PHONE:
                                message = "兑换成功啦！话费在24小时内充值到账，请注意查收哦。";
                                break;
                            case Config.Exchange.Types.TYPE_QQ:
                                message = "兑换成功啦！Q币在24小时内为您充值，请注意查收哦。";
                                break;
                            default:
                                throw new InvalidOperationException();
                        }
                        Alert.ShowAlert(
                            message,
                            () =>
                            {
                                this.Close();
                            });
                    },
                    onFailure: (errNo, errMsg) =>
                    {
                        if (this == null || this.gameObject == null)
                        {
                            return;
                        }

                        string message;
                        // errNo has a value when TSDK replied with a result code; null comes from
                        // the time-limit path and is shown as a network fault.
                        if (errNo.HasValue) // TSDK 报错
                        {
                            message = string.Format("兑换出错，请稍后再试。({0})", errMsg);
                        }
                        else
                        {
                            message = "网络故障，请稍后再试。";
                        }
                        Alert.ShowAlert(
                            message,
                            () =>
                            {
                            });
                    });
            } else {
				Alert.ShowAlert("您输入的号码有误，请检查。", () => {} );
            }
        }

        public void Close()
        {
			UnityEngine.Object.Destroy(this.gameObject);
        }

		/// <summary>
		/// Checks the trimmed text with the PersonalInfo validator for the entry type; empty or
		/// whitespace-only input is rejected before the format check.
		/// </summary>
		private bool ValidateInputText()
		{
			var s = this.InputBox.value.Trim();
			switch (this.exchangeEntry.Type)
			{
				case Config.Exchange.Types.TYPE_PHONE:
					return !PersonalInfo.Validator.EmptyTrimmed(s) && PersonalInfo.Validator.Phone(s);
				case Config.Exchange.Types.TYPE_QQ:
					return !PersonalInfo.Validator.EmptyTrimmed(s) && PersonalInfo.Validator.QQNum(s);
				default:
					throw new InvalidOperationException();
			}
		}
    }
}
