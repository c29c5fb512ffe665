/*
 * Hides the pull-to-refresh tip at start, taking the label from the parent MatchLobbyPanel when
 * none is set.
 */
using UnityEngine;

namespace Lobby.Match
{
    public class MatchListNoMatchTip : MonoBehaviour
    {
        UILabel ReloadTip;

        void Start()
        {
            if (ReloadTip == null)
            {
                MatchLobbyPanel panel = GetComponentInParent<MatchLobbyPanel>();
                ReloadTip = panel.ReloadTipLabel;
            }
            ReloadTip.alpha = 0;
        }// void Start()
    } // class MatchListNoMatchTip
} // namespace
