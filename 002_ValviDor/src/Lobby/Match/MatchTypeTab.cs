/*
 * Tab bar that switches the lobby between the Olympic and Challenge lists by writing the static
 * MatchLobbyPanel.Type, toggling the two highlight objects and telling the panel to re-render.
 * Challenge renders straight from the current config. Olympic clears the list and, after a 0.2
 * second delay, asks the panel to re-download the config, and the resulting reload event rebuilds
 * the list. Each switch also asks the Roll text control for text of the new type, looking it up
 * under the UI root when it is not assigned.
 */
using System;
using UnityEngine;

namespace Lobby.Match
{
    public class MatchTypeTab : UnityEngine.MonoBehaviour
    {
        public MatchLobbyPanel Panel;
        public RollControl RollCon;

        public GameObject OlympicHighlighted;
        public GameObject ChallengeHighlighted;

        /// <summary>
        /// Falls back to the nearest parent panel and to the Roll child that the panel creates; the
        /// Roll lookup can come up empty if that object does not exist yet, and the click handlers
        /// retry it.
        /// </summary>
        void Awake()
        {
            if (this.Panel == null)
            {
                this.Panel = this.GetComponentInParent<MatchLobbyPanel>();
            }
            if (this.RollCon == null)
            {
                var uiRoot = GameObject.FindObjectOfType<UIRoot>();
                var rollCon = uiRoot.transform.FindChild("MatchLobbyPanel/Roll");
                if (rollCon)
                {
                    this.RollCon = rollCon.gameObject.GetComponent<RollControl>();
                }
            }
        }
        void Start()
        {
            this.Refresh();
        }

        /// <summary>
        /// Also called from Start, so opening the lobby re-applies whatever Type was left from the
        /// last visit.
        /// </summary>
        private void Refresh()
        {
            this.RefreshTabDisplay();

            if (MatchLobbyPanel.Type == MatchType.Challenge)
            {
                this.Panel.RenderMatches();
            }
            else if (MatchLobbyPanel.Type == MatchType.Olympic)
            {
                // Olympic content needs a fresh config: the old list is removed and the reload tip
                // hidden, and the delayed ReloadConfig leads to OnConfigReload rendering the list.
                this.Panel.ClearPreviousMatchListZone();
                this.Panel.ReloadTipLabel.alpha = 0;
                // Invoke calls the method by its name string, so renaming
                // Coroutine_Panel_ReloadConfig breaks this call without a compile error.
                this.Invoke("Coroutine_Panel_ReloadConfig", 0.2f);
            }
        }

        private void Coroutine_Panel_ReloadConfig()
        {
            this.Panel.ReloadConfig();
        }

        /// <summary>
        /// Any Type other than the two known values hides both highlights.
        /// </summary>
        private void RefreshTabDisplay()
        {
            if (MatchLobbyPanel.Type == MatchType.Olympic)
            {
                NGUITools.SetActive(this.OlympicHighlighted, true);
                NGUITools.SetActive(this.ChallengeHighlighted, false);

            }
            else if (MatchLobbyPanel.Type == MatchType.Challenge)
            {
                NGUITools.SetActive(this.OlympicHighlighted, false);
                NGUITools.SetActive(this.ChallengeHighlighted, true);
            }
            else
            {
                NGUITools.SetActive(this.OlympicHighlighted, false);
                NGUITools.SetActive(this.ChallengeHighlighted, false);
            }
        }
        /// <summary>
        /// Acts only when switching away from Challenge; clicking the already selected tab does
        /// nothing. Click_Challenge mirrors this.
        /// </summary>
        public void Click_Olympic()
        {
            if (MatchLobbyPanel.Type == MatchType.Challenge)
            {
                MatchLobbyPanel.Type = MatchType.Olympic;
                this.Refresh();
                if (this.RollCon==null)
                {
                    var uiRoot = GameObject.FindObjectOfType<UIRoot>();
                    var rollCon = uiRoot.transform.FindChild("MatchLobbyPanel/Roll");
                    if (rollCon)
                    {
                        this.RollCon = rollCon.gameObject.GetComponent<RollControl>();
                    }
                }
                if (this.RollCon)
                {
                    this.RollCon.requestRollText(MatchType.Olympic);
                }
            }
        }
        public void Click_Challenge()
        {
            if (MatchLobbyPanel.Type == MatchType.Olympic)
            {
                MatchLobbyPanel.Type = MatchType.Challenge;
                this.Refresh();
                if (this.RollCon == null)
                {
                    var uiRoot = GameObject.FindObjectOfType<UIRoot>();
                    var rollCon = uiRoot.transform.FindChild("MatchLobbyPanel/Roll");
                    if (rollCon)
                    {
                        this.RollCon = rollCon.gameObject.GetComponent<RollControl>();
                    }
                }
                if (this.RollCon)
                {
                    this.RollCon.requestRollText(MatchType.Challenge);
                }
            }
        }
    }
}
