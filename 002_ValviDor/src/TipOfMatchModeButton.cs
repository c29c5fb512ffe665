/*
 * Shows a badge tip on the match mode button when the match config supplies non-blank badge text,
 * and hides it otherwise. DoUpdate runs at Start and again whenever a config file whose name
 * contains MatchConfig is reloaded. The reload handler is added in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class TipOfMatchModeButton : MonoBehaviour {

		public GameObject TipElement;

		public UILabel Label;

		public UIWidget TipLeftPart;
		public UIWidget TipRightPart;

		/// <summary>
		/// Returns the trimmed Android badge text, or null when any config level is missing or the
		/// text is blank.
		/// </summary>
		string GetTextFromConfig() {
			Config.Match.Root configOlympic = ConfigProvider.Instance.GetConfig<Config.Match.Root> ();
			if (configOlympic != null) {
				if (configOlympic.Lobby != null &&
					configOlympic.Lobby.MatchButtonBadge != null) {

					string valueForAndroid = null;
					if (configOlympic.Lobby.MatchButtonBadge.Android != null) {
						valueForAndroid = configOlympic.Lobby.MatchButtonBadge.Android.Text;
					}
					if (valueForAndroid != null) {
						valueForAndroid = valueForAndroid.Trim();
						if (valueForAndroid != string.Empty) {
							return valueForAndroid;
						}
					}
				}
			}
			return null;
		}

		void Awake() {
			ConfigProvider.OnConfigFileReloaded += DoUpdateOnConfigReload;
		}

		void OnDestroy() {
			ConfigProvider.OnConfigFileReloaded -= DoUpdateOnConfigReload;
		}

		void Start()
		{
			DoUpdate();
		}
		
		void DoUpdateOnConfigReload(string filename, ushort stuffID)
		{
			if (filename.Contains("MatchConfig")) {
				DoUpdate();
			}
		}

		void DoUpdate() {
			string text = GetTextFromConfig();
			if (text != null) {
				NGUITools.SetActive(TipElement, true);
				SetTextAndAdjustLabelWidth(Label, text);
			} else {
				NGUITools.SetActive(TipElement, false);
			}
		}

		void SetTextAndAdjustLabelWidth(UILabel label, string text) {
			// Set text, manually align right (<-- alignment is messed up -_-#), and maximize label width
			label.alignment = NGUIText.Alignment.Right;
			label.overflowMethod = UILabel.Overflow.ResizeFreely;
			label.text = text;
			// Labels narrower than 42 are centered and fixed at 42 wide.
			if (label.width < 42) {
				// Single character width
				label.alignment = NGUIText.Alignment.Center;
				label.overflowMethod = UILabel.Overflow.ClampContent;
				label.width = 42;
			}
			// Half the width beyond 42 widens the right part: a label 100 wide gives 29 with
			// integer division, so TipRightPart becomes 91.
			int lengthExceededNormalMinWidth = (label.width - 42) / 2;
			TipRightPart.width = 90 - 28 + lengthExceededNormalMinWidth;

		}

}
