/*
 * Shows a sequence of popup prefabs one at a time under the NGUI UIRoot, with a mask object kept
 * on screen for the whole run. Begin creates the mask and schedules ShowNext. Each ShowNext call
 * instantiates the prefab at index Current and subscribes itself to that popup's
 * WithEvents.Destroy event, so the next popup appears when that event fires. A failed step logs
 * the error and reschedules ShowNext after DELAY. When the list runs out or Terminate has been
 * called, the mask is removed.
 */
using System;
using UnityEngine;
using WithEvents;

namespace Lobby
{
    public class PopupsController : MonoBehaviour
    {
        /// <summary>
        /// Varables in log.
        /// </summary>
        private const string LOGPREFIX = "Popups, Controller: ";
        /// <summary>
        /// Seconds to wait before moving on to the next popup after a failed step.
        /// </summary>
        private const float DELAY = 0.5f;

        /// <summary>
        /// 选择需要弹出的视图顺序.
        /// </summary>
        [Header("指定各个弹窗的 Prefab.")]
        public GameObject[] PopupPrefabs;

        /// <summary>
        /// Index of the next prefab to show. It is advanced before the prefab is checked, so a bad
        /// slot is skipped rather than retried.
        /// </summary>
        private int Current;
        private bool Terminated;
        private GameObject CurrentPopupObject;
        private GameObject dummyMask;

        public static PopupsController Find()
        {
            // Returns null when no active controller exists, so callers must check the result.
            return GameObject.FindObjectOfType<PopupsController>();
        }

        /// <summary>
        /// 强制终止所.
        /// </summary>
        public void Terminate()
        {
            Logger.Log(LOGPREFIX + "Popups displaying is terminated.");
            // Only stops further popups. The mask stays until a later ShowNext call reaches the
            // end branch.
            this.Terminated = true;
            if (this.CurrentPopupObject != null)
            {
                GameObject.Destroy(CurrentPopupObject);
                CurrentPopupObject = null;
            }
        }

        private void Awake()
        {
            Current = 0;
            CurrentPopupObject = null;
            Terminated = false;
        }

        void Start()
        {
        }



        /// <summary>
        /// 开始弹出.
        /// </summary>
        public void Begin()
        {
            if (this.PopupPrefabs == null || this.PopupPrefabs.Length == 0)
            {
                Logger.Log(LOGPREFIX + "No popups to display.");
            }
            else
            {
                Logger.Log(LOGPREFIX + "Start displaying {0} popups.", PopupPrefabs.Length);

                // Show mask.
                var maskPrefab = Resources.Load("Prefabs/Popup/DummyMask") as GameObject;
                dummyMask = NGUITools.AddChild(FindObjectOfType<UIRoot>().gameObject, maskPrefab);

                // Invoke looks the method up by its name string, so renaming ShowNext breaks the
                // sequence without a compile error.
                this.Invoke("ShowNext", 0.1f);
            }
        }

        private void ShowNext()
        {
            // Unity's overloaded equality treats a destroyed object as null, so a delayed Invoke
            // or a popup event that arrives after this controller is gone does nothing.
            if (this == null || this.gameObject == null)
            {
                return;
            }

            if (!this.Terminated && Current >= 0 && Current < this.PopupPrefabs.Length)
            {
                CurrentPopupObject = null;
                Logger.Log(LOGPREFIX + "Displaying popup #{0}.", Current);

                try
                {
                    // Example: with prefabs [A, null, B], A is shown first. When A's event fires,
                    // slot 1 throws, and after DELAY B is shown. The call after that ends the run.
                    var prefab = this.PopupPrefabs[Current++];

                    if (prefab == null)
                    {
                        throw new System.InvalidOperationException("Prefab is null");
                    }

                    var uiRoot = FindObjectOfType<UIRoot>();
                    if (uiRoot == null)
                    {
                        throw new System.InvalidOperationException("No UI Root found");
                    }

                    var instance = NGUITools.AddChild(uiRoot.gameObject, prefab);

                    if (instance == null)
                    {
                        throw new System.InvalidOperationException("Instantiating failed");
                    }

                    var destroyEvent = instance.GetComponent<Destroy>();
                    if (destroyEvent == null)
                    {
                        // The popup is destroyed because without the event, nothing would ever
                        // advance the sequence past it.
                        GameObject.Destroy(instance);
                        throw new System.InvalidOperationException("No WithEvents.Destroy found (GameObject destroyed)");
                    }

                    destroyEvent.Event += ShowNext;

                    this.CurrentPopupObject = instance;

                }
                catch (System.InvalidOperationException e)
                {
                    Logger.Log(LOGPREFIX + "An error has just occured! ({0}) Displaying next popup.", e.Message);
                    this.Invoke("ShowNext", DELAY);
                }
            }
            else
            {
                Logger.Log(LOGPREFIX + "End displaying popups.");

                // Kill mask.
                if (dummyMask != null)
                {
                    GameObject.Destroy(dummyMask);
                    dummyMask = null;
                }

                if (this.gameObject == null)
                {
                    GameObject.Destroy(this.gameObject);
                }
            }
        }
    }
}
