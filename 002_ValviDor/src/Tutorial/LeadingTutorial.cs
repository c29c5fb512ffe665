using System;
using UnityEngine;

namespace Tutorial
{
    /// <summary>
    /// The lobby popups that lead into the tutorial (Head: offer to play it) and out of it (Tail:
    /// it is done). Each is shown under the UI root and closes by destroying itself, which its
    /// WithEvents.Destroy reports to the caller.
    /// </summary>
    public static class LeadingTutorial
    {
        public static void Head(out GameObject popup)
        {
            popup = Show("Prefabs/Popup/LeadingTutorialHead");
            GameObject shown = popup;
            OnClick(popup, "Start", () =>
            {
                UnityEngine.Object.Destroy(shown);
                Application.LoadLevel("Tutorial");
            });
            OnClick(popup, "Close", () => UnityEngine.Object.Destroy(shown));
        }

        public static void Tail(out GameObject popup)
        {
            popup = Show("Prefabs/Popup/LeadingTutorialTail");
            GameObject shown = popup;
            OnClick(popup, "Close", () => UnityEngine.Object.Destroy(shown));
        }

        /// <summary>
        /// Throws InvalidOperationException when there is no UI root or no such prefab.
        /// </summary>
        private static GameObject Show(string path)
        {
            var uiRoot = UnityEngine.Object.FindObjectOfType<UIRoot>();
            if (uiRoot == null)
            {
                throw new InvalidOperationException("No UI Root found");
            }
            var prefab = Resources.Load(path) as GameObject;
            if (prefab == null)
            {
                throw new InvalidOperationException("No prefab " + path);
            }
            return NGUITools.AddChild(uiRoot.gameObject, prefab);
        }

        private static void OnClick(GameObject popup, string button, EventDelegate.Callback callback)
        {
            var child = popup.transform.Find(button);
            if (child != null)
            {
                EventDelegate.Set(child.GetComponent<UIButton>().onClick, callback);
            }
        }
    }
}
