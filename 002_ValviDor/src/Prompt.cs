    /*
     * Shows short text boxes under the UIRoot, built from the PromptBox prefab. Show fills static
     * prefab and root fields lazily through EnsureInit, sets the lblPromptText label, and places
     * the box at a viewport height chosen by PromptPosition. By default it also starts a fade that
     * destroys the box; with vanishManually, the caller calls FadeOut on the returned instance.
     */
    using UnityEngine;
    using System.Collections;
    using System;
    using System.Collections.Generic;


    public class Prompt : MonoBehaviour
    {
        /// <summary>
        /// Cached between calls; EnsureInit's Unity null check reloads them after the referenced
        /// objects are destroyed, for example by a scene change.
        /// </summary>
        private static GameObject objUIRoot;
        private static GameObject objPromptPrefab = null;

        public enum PromptPosition
        {
            UP, CENTER, BOTTOM
        }
		
        public static Prompt Show(string text, PromptPosition pos = PromptPosition.CENTER, bool vanishManually = false)
        {
            EnsureInit();

            var promptBox = NGUITools.AddChild(objUIRoot, objPromptPrefab);
            var prompt = promptBox.GetComponent<Prompt>();

            UILabel PromptText = promptBox.transform.Find("lblPromptText").gameObject.GetComponent<UILabel>();
            PromptText.text = text;
			
            setPosition(promptBox, pos);

            if (!vanishManually)
                prompt.FadeOut(2.0f);

            return prompt;
        }

        public static void ClearAll()
        {
            Prompt[] oldPromptBoxes = FindObjectsOfType(typeof(Prompt)) as Prompt[];

            foreach (Prompt old in oldPromptBoxes)
            {
                // Deactivating hides each prompt immediately, before the end-of-frame destroy.
                NGUITools.SetActive(old.gameObject, false);
                Destroy(old);
            }
        }

        private static void setPosition(GameObject promptbox, PromptPosition pos)
        {
            Camera[] cs = UnityEngine.Object.FindObjectsOfType<Camera>();

            Camera c = null;
			
            if (cs.Length == 0)
            {
                return;
            }
            else
            {
                // Uses the first camera whose own GameObject is active; activeSelf ignores whether
                // its parents are active.
                for (int i = 0; i < cs.Length; i++)
                {
                    if (cs[i].gameObject.activeSelf)
                    {
                        c = cs[i];
                        break;
                    }
                }
            }
			
            switch (pos)
            {
                case PromptPosition.UP:
                    // Viewport y values of 0.8, 0.5 and 0.2 place the box near the top, middle or
                    // bottom, centred horizontally. The depth of minus the camera's z makes a
                    // camera at z -10 facing +z yield a point on world z 0.
                    promptbox.transform.position = c.ViewportToWorldPoint(new Vector3(0.5f, 0.8f, -c.transform.position.z));
                    break;
                case PromptPosition.CENTER:
                    promptbox.transform.position = c.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, -c.transform.position.z));
                    break;
                case PromptPosition.BOTTOM:
                    promptbox.transform.position = c.ViewportToWorldPoint(new Vector3(0.5f, 0.2f, -c.transform.position.z));
                    break;
            }
			
        }

        private static void EnsureInit()
        {
            if (!objPromptPrefab)
            {
                objPromptPrefab = Resources.Load("Prefabs/PromptBox") as GameObject;
            }

            if (!objUIRoot)
            {
                objUIRoot = FindObjectOfType<UIRoot>().gameObject;
            }
        }

        /// <summary>
        /// The tween starts after delay, and the object is destroyed once delay plus the
        /// 0.25-second tween has passed.
        /// </summary>
        public void FadeOut(float delay = 0f)
        {
            StartCoroutine(FadeOutAfterTimeout(delay));   
        }

        IEnumerator FadeOutAfterTimeout(float delay)
        {
            var tween = gameObject.AddComponent<TweenAlpha>();
            tween.from = 1.0f;
            tween.to = 0.0f;
            tween.delay = delay;
            tween.duration = 0.25f;
            tween.Play(true);

            Destroy(gameObject, delay + 0.25f);

            // Everything is set up in one step; the tween and the delayed Destroy carry on after
            // the coroutine ends.
            yield break;
        }
    }
