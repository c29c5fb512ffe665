/*
 * Shows a single top tip from the UTips prefab. Existing UTips objects are destroyed first so only
 * one tip is on screen; a new one is then added under the UIRoot, given the text, sized to fit it
 * and faded out through its TweenAlpha.
 */
using UnityEngine;

namespace ValviDor.Prompt
{
    public static class Top
    {
        public static void Show(string text)
        {
            DestroyExistingInstances();
            var newlyGameObject = Instantiate();
            if (newlyGameObject != null)
            {
                SetText(newlyGameObject, text);
                SetTweenAlpha(newlyGameObject);
            }
        }

        private static void DestroyExistingInstances()
        {
            var existingComponents = GameObject.FindObjectsOfType<UTips>();
            for (int i = 0; i < existingComponents.Length; ++i)
            {
                // DestroyImmediate removes old tips within this call, so they are gone before the
                // new one is added.
                GameObject.DestroyImmediate(existingComponents[i].gameObject);
            }
        }

        private static GameObject Instantiate()
        {
            var root = GameObject.FindObjectOfType<UIRoot>();
            var go = Resources.Load("Prefabs/Game/UTips") as GameObject;
            return NGUITools.AddChild(root.transform.gameObject, go);
        }

        private static void SetText(GameObject go, string text)
        {
            var promptPanel = go.transform.Find("Parent/Transparent_BG").GetComponent<UISprite>();
            var tips = go.transform.Find("Parent/Transparent_BG/Tips").GetComponent<UILabel>();
            tips.text = text;
            // Width grows with the text's byte count in the default encoding; for example, font
            // size 20 and 10 bytes give 20 * 10 / 2 + 100 = 200, using integer division.
            promptPanel.width = tips.fontSize * System.Text.Encoding.Default.GetByteCount(text) / 2 + 100;
        }

        private static void SetTweenAlpha(GameObject go)
        {
            var promptPanel = go.transform.Find("Parent/Transparent_BG").GetComponent<UISprite>();
            var tween = promptPanel.GetComponent<TweenAlpha>();
            // The panel stays fully shown for 5.125 seconds, then the tween plays from its start
            // values.
            tween.delay = 5.125f;
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }
}
