/*
 * Shows the red dot with the total mail count from Data, hiding it at zero. It updates only when
 * Data raises OnAnyChange, so until the first change the dot keeps its prefab state.
 */
#define ANDROID
#define IOS
using UnityEngine;

namespace Mail2
{
    public class MailPanelLaunchButtonRedDot : MonoBehaviour
    {
        /* Configure these via inspector */
        public GameObject RedDot;
        public UILabel NumberLabel;

        void Awake() {
            Data.OnAnyChange += OnAnyChange;
        }

        void OnDestroy() {
            Data.OnAnyChange -= OnAnyChange;
        }

        void OnAnyChange() {
            if (Data.Count == 0) {
                RedDot.SetActive(false);
            } else {
                RedDot.SetActive(true);
                NumberLabel.text = Data.Count.ToString();
            }
        }
    }
}
