/*
 * A Unity popup with two layouts over the same personal-information object: an editing form and a
 * confirmation screen shown before an item exchange. The Initialize overloads choose the starting
 * state: a blank editable form, a read-only filled form, or the confirmation screen for an
 * exchange entry. Saving reads the six inputs in a fixed index order (Name, IDCard, Phone, QQNum,
 * Postal, Address), validates them and sends them through Adapter.RegisterInfoPut. On success the
 * popup either closes or, when exchangeEntry is set, moves on to confirmation. There the exchange
 * button calls Adapter.ItemExchangeExecute, refreshes any ExchangeInterfaceInStore in the scene
 * and closes. Every network callback first checks whether the popup has already been destroyed.
 */
using System;
using UnityEngine;

namespace ValviDor.Exchange
{
    public class PersonalInfoPopup : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the inspector. Fields must hold at least six objects, in the index order
        /// above. Each one needs child objects named InputBox, ValueLabel and InputBackground, and
        /// a ValidationIcon child for validation feedback. A missing child makes the transform.Find
        /// lookups return null and throw.
        /// </summary>
        [Serializable]
        public class ElementsForEditingLayout
        {
            [Header("容器")]
            public GameObject Container;
            [Header("每一个条目的子容器")]
            public GameObject[] Fields;
            [Header("【保存修改】按钮")]
            public UIButton SaveButton;
            [Header("【修改信息】按钮")]
            public UIButton ModifyButton;
            [Header("加载中提示")]
            public GameObject Loading;
        }

        /// <summary>
        /// Fields uses the same six-entry order as the editing layout, and each field needs a child
        /// named Value.
        /// </summary>
        [Serializable]
        public class ElementsForExchangeConfirmingLayout
        {
            [Header("容器")]
            public GameObject Container;
            [Header("每一个条目的子容器")]
            public GameObject[] Fields;
            [Header("底端，兑换警示的标签")]
            public UILabel WarningText;
            [Header("【修改信息】按钮")]
            public UIButton ModifyButton;
            [Header("【确认兑换】按钮")]
            public UIButton DoExchangeButton;
            [Header("加载中提示")]
            public GameObject Loading;
        }

        [Header("编辑模式的 UI 元素及容器")]
        public ElementsForEditingLayout Editing;
        [Header("兑换前确认模式的 UI 元素及容器")]
        public ElementsForExchangeConfirmingLayout Confirming;

        /// <summary>
        /// When non-null, the popup is part of an exchange. The save success callback checks this
        /// to decide between closing and moving on to confirmation.
        /// </summary>
        [HideInInspector]
        public Config.Exchange.Entry exchangeEntry;
        /// <summary>
        /// The last known info. It prefills the inputs when editing starts and is replaced after a
        /// successful save during an exchange.
        /// </summary>
        private PersonalInfo personalInfo;

        #region 初始化和关闭弹窗

        /// <summary>
        /// Starts with nothing known, so the form opens editable with all validation icons hidden.
        /// The input values themselves are not cleared here.
        /// </summary>
        public void Initialize()
        {
            exchangeEntry = null;
            personalInfo = null;

            Editing.Container.SetActive(true);
            Editing_ToggleEditable(true);
        }

        /// <summary>
        /// Shows the existing info as read-only labels with the Modify button visible; a null
        /// argument gives empty labels. Because exchangeEntry is null, a later successful save
        /// closes the popup.
        /// </summary>
        public void Initialize(PersonalInfo personalInfo)
        {
            exchangeEntry = null;
            this.personalInfo = personalInfo;

            Editing.Container.SetActive(true);
            Editing_ToggleEditable(false);
            Editing_NotEditable_FillInfo(personalInfo);
        }

        /// <summary>
        /// Starts directly on the confirmation layout, so both arguments are required. The editing
        /// container is not touched here.
        /// </summary>
        public void Initialize(
            Config.Exchange.Entry exchangeEntry,
            PersonalInfo personalInfo)
        {
            if (exchangeEntry == null || personalInfo == null)
            {
                throw new System.ArgumentNullException();
            }
            this.exchangeEntry = exchangeEntry;
            this.personalInfo = personalInfo;

            Confirming.Container.SetActive(true);
            Confirming_FillInfo(personalInfo);
            Confirming.WarningText.text = string.Format("兑换{0}，兑换前请确认您的送货地址", exchangeEntry.GetItemName);
        }

        /// <summary>
        /// Destroys the whole popup object. Network callbacks that arrive later see this == null
        /// and return.
        /// </summary>
        public void Close()
        {
            Destroy(gameObject);
        }

        #endregion

        #region 编辑模式相关

        /// <summary>
        /// A null personalInfo leaves every input box empty.
        /// </summary>
        public void Editing_ModifyClick()
        {
            Editing_ToggleEditable(editable: true);
            Editing_Editable_FillInfo(personalInfo);
        }

        /// <summary>
        /// Builds a new PersonalInfo from the input boxes by fixed index, so the Fields order must
        /// match the property order. Only data that passes Validate is sent. Otherwise the error
        /// message is shown and every per-field check runs, so each box shows an OK or Error icon.
        /// </summary>
        public void Editing_SaveClick()
        {
            PersonalInfo personalInfo = new PersonalInfo();
            personalInfo.Name = EditingHelper.GetInputBox(Editing.Fields[0]).value;
            personalInfo.IDCard = EditingHelper.GetInputBox(Editing.Fields[1]).value;
            personalInfo.Phone = EditingHelper.GetInputBox(Editing.Fields[2]).value;
            personalInfo.QQNum = EditingHelper.GetInputBox(Editing.Fields[3]).value;
            personalInfo.Postal = EditingHelper.GetInputBox(Editing.Fields[4]).value;
            personalInfo.Address = EditingHelper.GetInputBox(Editing.Fields[5]).value;

            PersonalInfo.ValidateResult result = personalInfo.Validate();
            if (result.Valid)
            {
                // Hides the Save button, so a second submit can't start while the request is
                // pending. Both callbacks restore it.
                Editing_SetLoading();
                Adapter.RegisterInfoPut(
                    personalInfo,
                    delegate  // AJAX onSuccess
                    {
                        // Unity's overloaded == makes a destroyed component compare equal to null.
                        // This guards callbacks that arrive after Close.
                        if (this == null || gameObject == null)  // Unity view half disposed
                        {
                            return;
                        }
                        Editing_ClearLoading();
                        if (exchangeEntry == null)  // Not exchanging
                        {
                            Alert.ShowAlert("个人信息保存成功！", delegate  // onYes
                            {
                                Close();
                            });
                        }
                        else  // Exchanging
                        {
                            // Stores the saved info so that Confirming_ModifyClick later prefills
                            // the inputs with what was just sent.
                            this.personalInfo = personalInfo;
                            Alert.ShowAlert("个人信息保存成功！", delegate  // onYes
                            {
                                // The switch to the confirmation layout waits until the user
                                // dismisses the alert.
                                Editing.Container.SetActive(false);
                                Confirming.Container.SetActive(true);
                                Confirming_FillInfo(personalInfo);
                            });
                        }
                    },
                    delegate  // AJAX onFailure
                    {
                        if (this == null || gameObject == null)  // Unity view half disposed
                        {
                            return;
                        }
                        Editing_ClearLoading();
                        ShowError_NetworkError();
                    }
                );
            }
            else
            {
                // The empty delegate makes the alert's button only dismiss it.
                Alert.ShowAlert(result.ErrorMsg + "，请您修改。", delegate {});
                Field0_OnChange();
                Field1_OnChange();
                Field2_OnChange();
                Field3_OnChange();
                Field4_OnChange();
                Field5_OnChange();
            }
        }

        /// <summary>
        /// Finds each field's parts by child name on every call. Nothing is cached, so re-parenting
        /// or renaming children in the prefab breaks these lookups.
        /// </summary>
        private static class EditingHelper
        {
            public static UILabel GetValueLabel(GameObject field)
            {
                return field.transform.Find("ValueLabel").GetComponent<UILabel>();
            }

            public static UIInput GetInputBox(GameObject field)
            {
                return field.transform.Find("InputBox").GetComponent<UIInput>();
            }

            /// <summary>
            /// Editable shows the input box and hides the value label; read-only does the reverse.
            /// The background sprite follows the same state.
            /// </summary>
            public static void SetInputBoxEditable(GameObject field, bool editable)
            {
                GameObject inputBox = field.transform.Find("InputBox").gameObject;
                GameObject valueLabel = field.transform.Find("ValueLabel").gameObject;
                UISprite inputBackground = field.transform.Find("InputBackground").GetComponent<UISprite>();
                inputBox.SetActive(editable);
                valueLabel.SetActive(!editable);
                inputBackground.spriteName = editable ? "InputBoxNormal" : "InputBoxInactive";
            }

            public enum ValidationIcon
            {
                Invisible,
                OK,
                Error
            }

            /// <summary>
            /// Acts only while the input box is active in the hierarchy. On read-only fields, or
            /// while the editing container is inactive, it does nothing.
            /// </summary>
            public static void SetInputBoxValidation(GameObject field, ValidationIcon icon)
            {
                GameObject inputBox = field.transform.Find("InputBox").gameObject;
                if (inputBox.activeInHierarchy)
                {
                    UISprite inputBackground = field.transform.Find("InputBackground").GetComponent<UISprite>();
                    UISprite validationIcon = field.transform.Find("ValidationIcon").GetComponent<UISprite>();
                    UIInput uiinput = field.transform.Find("InputBox").GetComponent<UIInput>();
                    switch (icon)
                    {
                        case ValidationIcon.Invisible:
                            validationIcon.gameObject.SetActive(false);
                            inputBackground.spriteName = "InputBoxNormal";
                            // Normal text colour, 168/120/64 out of 255, which is about (0.659,
                            // 0.471, 0.251). The caret copies whichever text colour is set.
                            uiinput.activeTextColor = new Color((float)(168.0 / 255), (float)(120.0 / 255), (float)(64.0 / 255));
                            uiinput.caretColor = uiinput.activeTextColor;
                            break;
                        case ValidationIcon.OK:
                            validationIcon.gameObject.SetActive(true);
                            validationIcon.spriteName = "ValidationIconOK";
                            inputBackground.spriteName = "InputBoxNormal";
                            uiinput.activeTextColor = new Color((float)(168.0 / 255), (float)(120.0 / 255), (float)(64.0 / 255));
                            uiinput.caretColor = uiinput.activeTextColor;
                            break;
                        case ValidationIcon.Error:
                            validationIcon.gameObject.SetActive(true);
                            validationIcon.spriteName = "ValidationIconError";
                            inputBackground.spriteName = "InputBoxError";
                            // Error text colour, 245/97/76 out of 255, which is about (0.961,
                            // 0.380, 0.298).
                            uiinput.activeTextColor = new Color((float)(245.0 / 255), (float)(97.0 / 255), (float)(76.0 / 255));
                            uiinput.caretColor = uiinput.activeTextColor;
                            break;
                        default:
                            // Reached only by an integer cast to ValidationIcon outside its three
                            // defined values.
                            throw new InvalidOperationException();
                    }
                }
            }
        }

        private void Editing_ToggleEditable(bool editable)
        {
            // The six fields are toggled by hard-coded index, while the icon reset below walks the
            // full Fields.Length.
            EditingHelper.SetInputBoxEditable(Editing.Fields[0], editable);
            EditingHelper.SetInputBoxEditable(Editing.Fields[1], editable);
            EditingHelper.SetInputBoxEditable(Editing.Fields[2], editable);
            EditingHelper.SetInputBoxEditable(Editing.Fields[3], editable);
            EditingHelper.SetInputBoxEditable(Editing.Fields[4], editable);
            EditingHelper.SetInputBoxEditable(Editing.Fields[5], editable);
            // Exactly one of Modify and Save is visible: Modify in read-only mode, Save in
            // editable mode.
            Editing.ModifyButton.gameObject.SetActive(!editable);
            Editing.SaveButton.gameObject.SetActive(editable);
            // Reset validation icons on toggle!
            // Toggle -> editable -> reset; or toggle -> not editable -> -- no effects
            if (editable)
            {
                for (int i = 0; i < Editing.Fields.Length; i++)
                {
                    EditingHelper.SetInputBoxValidation(Editing.Fields[i], EditingHelper.ValidationIcon.Invisible);
                }
            }
        }

        /// <summary>
        /// Fills the read-only labels; a null personalInfo gives empty strings.
        /// </summary>
        private void Editing_NotEditable_FillInfo(PersonalInfo personalInfo)
        {
            EditingHelper.GetValueLabel(Editing.Fields[0]).text = personalInfo != null ? personalInfo.Name : string.Empty;
            EditingHelper.GetValueLabel(Editing.Fields[1]).text = personalInfo != null ? personalInfo.IDCard : string.Empty;
            EditingHelper.GetValueLabel(Editing.Fields[2]).text = personalInfo != null ? personalInfo.Phone : string.Empty;
            EditingHelper.GetValueLabel(Editing.Fields[3]).text = personalInfo != null ? personalInfo.QQNum : string.Empty;
            EditingHelper.GetValueLabel(Editing.Fields[4]).text = personalInfo != null ? personalInfo.Postal : string.Empty;
            EditingHelper.GetValueLabel(Editing.Fields[5]).text = personalInfo != null ? personalInfo.Address : string.Empty;
        }

        /// <summary>
        /// Fills the input boxes, not the labels; a null personalInfo gives empty strings.
        /// </summary>
        private void Editing_Editable_FillInfo(PersonalInfo personalInfo)
        {
            EditingHelper.GetInputBox(Editing.Fields[0]).value = personalInfo != null ? personalInfo.Name : string.Empty;
            EditingHelper.GetInputBox(Editing.Fields[1]).value = personalInfo != null ? personalInfo.IDCard : string.Empty;
            EditingHelper.GetInputBox(Editing.Fields[2]).value = personalInfo != null ? personalInfo.Phone : string.Empty;
            EditingHelper.GetInputBox(Editing.Fields[3]).value = personalInfo != null ? personalInfo.QQNum : string.Empty;
            EditingHelper.GetInputBox(Editing.Fields[4]).value = personalInfo != null ? personalInfo.Postal : string.Empty;
            EditingHelper.GetInputBox(Editing.Fields[5]).value = personalInfo != null ? personalInfo.Address : string.Empty;
        }

        /// <summary>
        /// Passes only when the trimmed text is non-empty and the Name validator accepts it. The
        /// &amp;&amp; short-circuits, so the validator never sees blank text. The other five
        /// handlers follow the same pattern for their own index.
        /// </summary>
        public void Field0_OnChange()
        {
            GameObject field = Editing.Fields[0];
            string text = EditingHelper.GetInputBox(field).value;
            bool pass = !PersonalInfo.Validator.EmptyTrimmed(text) &&
                        PersonalInfo.Validator.Name(text);
            EditingHelper.SetInputBoxValidation(field,
                pass ? EditingHelper.ValidationIcon.OK : EditingHelper.ValidationIcon.Error);
        }

        /// <summary>
        /// Index 1, checked with the IDCard validator.
        /// </summary>
        public void Field1_OnChange()
        {
            GameObject field = Editing.Fields[1];
            string text = EditingHelper.GetInputBox(field).value;
            bool pass = !PersonalInfo.Validator.EmptyTrimmed(text) &&
                        PersonalInfo.Validator.IDCard(text);
            EditingHelper.SetInputBoxValidation(field,
                pass ? EditingHelper.ValidationIcon.OK : EditingHelper.ValidationIcon.Error);
        }

        /// <summary>
        /// Index 2, checked with the Phone validator.
        /// </summary>
        public void Field2_OnChange()
        {
            GameObject field = Editing.Fields[2];
            string text = EditingHelper.GetInputBox(field).value;
            bool pass = !PersonalInfo.Validator.EmptyTrimmed(text) &&
                        PersonalInfo.Validator.Phone(text);
            EditingHelper.SetInputBoxValidation(field,
                pass ? EditingHelper.ValidationIcon.OK : EditingHelper.ValidationIcon.Error);
        }

        /// <summary>
        /// Index 3, checked with the QQNum validator.
        /// </summary>
        public void Field3_OnChange()
        {
            GameObject field = Editing.Fields[3];
            string text = EditingHelper.GetInputBox(field).value;
            bool pass = !PersonalInfo.Validator.EmptyTrimmed(text) &&
                        PersonalInfo.Validator.QQNum(text);
            EditingHelper.SetInputBoxValidation(field,
                pass ? EditingHelper.ValidationIcon.OK : EditingHelper.ValidationIcon.Error);
        }

        /// <summary>
        /// Index 4, checked with the Postal validator.
        /// </summary>
        public void Field4_OnChange()
        {
            GameObject field = Editing.Fields[4];
            string text = EditingHelper.GetInputBox(field).value;
            bool pass = !PersonalInfo.Validator.EmptyTrimmed(text) &&
                        PersonalInfo.Validator.Postal(text);
            EditingHelper.SetInputBoxValidation(field,
                pass ? EditingHelper.ValidationIcon.OK : EditingHelper.ValidationIcon.Error);
        }

        /// <summary>
        /// Index 5, checked with the Address validator.
        /// </summary>
        public void Field5_OnChange()
        {
            GameObject field = Editing.Fields[5];
            string text = EditingHelper.GetInputBox(field).value;
            bool pass = !PersonalInfo.Validator.EmptyTrimmed(text) &&
                        PersonalInfo.Validator.Address(text);
            EditingHelper.SetInputBoxValidation(field,
                pass ? EditingHelper.ValidationIcon.OK : EditingHelper.ValidationIcon.Error);
        }

        /// <summary>
        /// Paired with Editing_ClearLoading; each request path calls one and then the other.
        /// </summary>
        private void Editing_SetLoading()
        {
            Editing.Loading.SetActive(true);
            Editing.SaveButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Brings back the Save button, even if the form was read-only before loading began.
        /// </summary>
        private void Editing_ClearLoading()
        {
            Editing.Loading.SetActive(false);
            Editing.SaveButton.gameObject.SetActive(true);
        }

        #endregion

        #region 兑换前确认模式相关

        /// <summary>
        /// The editing container must be active before Editing_ToggleEditable runs. Otherwise
        /// SetInputBoxValidation finds inactive boxes and skips the icon reset.
        /// </summary>
        public void Confirming_ModifyClick()
        {
            Confirming.Container.SetActive(false);
            Editing.Container.SetActive(true);
            Editing_ToggleEditable(editable: true);
            Editing_Editable_FillInfo(personalInfo);
        }

        /// <summary>
        /// Sends the stored exchangeEntry with null for the two middle arguments. On success the
        /// store list is rebuilt and the popup closes once the user accepts the alert.
        /// </summary>
        public void Confirming_DoExchangeClick()
        {
            // Hides the exchange button and disables Modify until a callback answers.
            Confirming_SetLoading();
            Adapter.ItemExchangeExecute(
                exchangeEntry,
                null,
                null,
                delegate  // AJAX onSuccess
                {
                    if (this == null || gameObject == null)  // Unity view half disposed
                    {
                        return;
                    }
                    Confirming_ClearLoading();
                    // Searches the scene for an active ExchangeInterfaceInStore. With none loaded
                    // the rebuild is skipped.
                    ExchangeInterfaceInStore exchangeInterface = FindObjectOfType<ExchangeInterfaceInStore>();
                    if (exchangeInterface != null)
                    {
                        exchangeInterface.RebuildEntriesList();
                    }
                    Alert.ShowAlert("兑换成功啦！物品将在30天内发货，请注意查收哦。", delegate  // onYes
                    {
                        Close();
                    });
                },

                delegate (int? errNo, string errMsg)  // AJAX onFailure
                {
                    if (this == null || gameObject == null)  // Unity view half disposed
                    {
                        return;
                    }
                    Confirming_ClearLoading();
                    string msg;
                    // A non-null errNo means the server answered with an error, and its errMsg is
                    // shown in parentheses. A null errNo is reported as a network failure.
                    if (errNo != null)
                    {
                        msg = string.Format("兑换出错，请稍后再试。({0})", errMsg);
                    }
                    else
                    {
                        msg = "网络故障，请稍后再试。";
                    }
                    Alert.ShowAlert(
                        msg,
                        delegate {}
                    );
                }
            );
        }

        /// <summary>
        /// Has no null check. Its callers pass either the argument checked in Initialize or the
        /// PersonalInfo built during save.
        /// </summary>
        private void Confirming_FillInfo(PersonalInfo personalInfo)
        {
            ConfirmingHelper.GetLabel(Confirming.Fields[0]).text = personalInfo.Name;
            ConfirmingHelper.GetLabel(Confirming.Fields[1]).text = personalInfo.IDCard;
            ConfirmingHelper.GetLabel(Confirming.Fields[2]).text = personalInfo.Phone;
            ConfirmingHelper.GetLabel(Confirming.Fields[3]).text = personalInfo.QQNum;
            ConfirmingHelper.GetLabel(Confirming.Fields[4]).text = personalInfo.Postal;
            ConfirmingHelper.GetLabel(Confirming.Fields[5]).text = personalInfo.Address; 
        }

        private static class ConfirmingHelper
        {
            /// <summary>
            /// Looks up a child named Value, unlike the editing fields' ValueLabel.
            /// </summary>
            public static UILabel GetLabel(GameObject field)
            {
                return field.transform.Find("Value").GetComponent<UILabel>();
            }

            public enum ValidationIcon
            {
                Invisible,
                OK,
                Error
            }
        }

        private void Confirming_SetLoading()
        {
            Confirming.Loading.SetActive(true);
            // Modify is disabled rather than hidden, while the exchange button is hidden, so the
            // layout keeps Modify in place during loading.
            Confirming.ModifyButton.enabled = false;
            Confirming.DoExchangeButton.gameObject.SetActive(false);
        }

        private void Confirming_ClearLoading()
        {
            Confirming.Loading.SetActive(false);
            Confirming.ModifyButton.enabled = true;
            Confirming.DoExchangeButton.gameObject.SetActive(true);
        }

        #endregion

        #region 错误提示集合

        /// <summary>
        /// An optional description is appended in full-width parentheses. For example, a
        /// description of "timeout" gives the base message followed by "（timeout）". The save
        /// failure path calls it without one.
        /// </summary>
        private void ShowError_NetworkError(string description = null)
        {
            string msg = "网络故障，请稍后再试。";
            if (description != null)
            {
                msg += string.Format("（{0}）", description);
            }
            Alert.ShowAlert(msg, delegate {});
        }

        #endregion
    }
}
