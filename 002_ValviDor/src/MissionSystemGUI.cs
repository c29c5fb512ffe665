/*
 * Drives the NGUI mission panel: it slides in on Start, and BuildMissionItems creates one item per
 * mission, each rising into its grid cell. ShowLoading shows a spinner and schedules ShowTimeOut
 * after 20 seconds. The timeout clears the items and shows a failure sign, whose click restarts
 * the controller's ShowView coroutine. The shared MissionSystemController.Instance.MissionList
 * must stay in the same order as the on-screen items, because each item reads its model by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class MissionSystemGUI : MonoBehaviour
{
    public UIScrollView MissionListScrollView;
    UIGrid grid;
    GameObject itemPrefab;
    GameObject LoadingGo;
    GameObject TimeOutGo;

    void Awake()
    {
        if (MissionListScrollView == null)
        {
            MissionListScrollView = this.transform.Find("Scroll View").GetComponent<UIScrollView>();
        }
        grid = MissionListScrollView.GetComponentInChildren<UIGrid>();
        // Custom sorting makes the grid order items through ItemCustomSort, which Start subscribes
        // and OnDisable removes.
        grid.sorting = UIGrid.Sorting.Custom;

        itemPrefab = Resources.Load("Prefabs/MissionItem") as GameObject;
    }

    int ItemCustomSort(Transform x, Transform y)
    {
        // Orders items by ascending mission Type; items of equal Type compare as 0.
        int result = x.GetComponent<MissionItem>().mission.Type.CompareTo(y.GetComponent<MissionItem>().mission.Type);
        return result;
    }

    public void ShowLoading()
    {
        HideTimeOut();

        if (LoadingGo != null)
        {
            Destroy(LoadingGo);
            LoadingGo = null;
            Resources.UnloadUnusedAssets();
        }

        GameObject LoadingPre = Resources.Load("Prefabs/Prefabs_effects/juhua_loding_centered") as GameObject;
        LoadingGo = NGUITools.AddChild(this.gameObject, LoadingPre);

        // ShowTimeOut fires after 20 seconds unless HideLoading cancels it first.
        Invoke("ShowTimeOut", 20);
    }

    public void HideLoading()
    {
        if (this != null)
        {
            CancelInvoke("ShowTimeOut");
        }

        if (LoadingGo != null)
        {
            Destroy(LoadingGo);
            LoadingGo = null;
            Resources.UnloadUnusedAssets();
        }
    }

    public void ShowTimeOut()
    {
        Logger.Log("ShowTimeOut | frameCount" + Time.frameCount);
        HideLoading();

        // Stops the controller's running ShowView so it does not go on after the panel has
        // switched to the failure sign.
        Coroutine coroutineRef = MissionSystemController.Instance.ShowViewCoroutine;
        if (coroutineRef != null)
        {
            StopCoroutine(coroutineRef);
        }

        DestoryMissionItems(); 

        if (TimeOutGo != null)
        {
            Destroy(TimeOutGo);
            TimeOutGo = null;
            Resources.UnloadUnusedAssets();
        }

        GameObject TimeOutPre = Resources.Load("Prefabs/Prefabs_effects/Fail Sign_cat animate") as GameObject;
        TimeOutGo = NGUITools.AddChild(this.gameObject, TimeOutPre);
        Logger.Log("TimeOutGo | frameCount" + Time.frameCount);

        // Set replaces any earlier click handlers. The new coroutine is stored back on the
        // controller so Hide and a later timeout can stop it.
        EventDelegate.Set(TimeOutGo.GetComponent<UIButton>().onClick, delegate
        {
            HideTimeOut();
            MissionSystemController.Instance.ShowViewCoroutine = StartCoroutine(MissionSystemController.Instance.ShowView());
        });
    }

    public void HideTimeOut()
    {
        if (TimeOutGo != null)
        {
            Destroy(TimeOutGo);
            TimeOutGo = null;
            Resources.UnloadUnusedAssets();
        }
    }

    void Start()
    {
        Show();
        grid.onCustomSort += ItemCustomSort;
    }

    void OnDisable()
    {
        // Undoes the sort subscription made in Start and unregisters the TSDK handlers for mission
        // list, award and status notifications.
        grid.onCustomSort -= ItemCustomSort;
        TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.OnNotifyAllMissions);
        TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.OnNotifyMissionAward);
        TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.OnNotifyMissionStatus);
    }

    public void Show()
    {
        TweenPosition tp = this.gameObject.GetComponent<TweenPosition>();
        // Slides the panel down from y 1400 to 0, snapping to exactly zero when the tween ends.
        tp.from.y = 1400;
        tp.to.y = 0;
        tp.ResetToBeginning();
        EventDelegate.Callback callback = delegate()
        {
            this.gameObject.transform.localPosition = Vector3.zero;
        };
        EventDelegate.Add(tp.onFinished, callback);
        tp.PlayForward();
    }

    public void Hide()
    {
        Coroutine coroutineRef = MissionSystemController.Instance.ShowViewCoroutine;
        if (coroutineRef != null)
        {
            StopCoroutine(coroutineRef);
        }

        // Enables the AlertMask animator, then slides the panel up to y 1400 over 0.4 seconds and
        // destroys it when the tween finishes.
        Animator animator = this.gameObject.transform.Find("AlertMask").GetComponent<Animator>();
        animator.enabled = true;

        TweenPosition tp = this.gameObject.GetComponent<TweenPosition>();
        tp.from.y = 0;
        tp.to.y = 1400;
        tp.duration = 0.4f;
        tp.ResetToBeginning();
        EventDelegate.Callback callback = delegate()
        {
            Destroy(this.gameObject);
        };
        EventDelegate.Add(tp.onFinished, callback);
        tp.PlayForward();
    }

    public void BuildMissionItems(List<MissionModel> list)
    {
        Logger.Log("++++++ MissionList.size: " + list.Count);

        // An empty list or a missing scroll view shows the failure sign instead of items.
        if (list.Count == 0 || MissionListScrollView == null)
        {
            ShowTimeOut();
            return;
        }

        // Exactly four missions are centred with 234-wide cells, shifted 10 units right with a
        // matching -10 clip offset. More than four use 227-wide cells; fewer keep the existing
        // width.
        if (list.Count == 4)
        {
            MissionListScrollView.contentPivot = UIWidget.Pivot.Center;
            grid.cellWidth = 234;
            MissionListScrollView.transform.localPosition = new Vector3(10, MissionListScrollView.transform.localPosition.y, MissionListScrollView.transform.localPosition.z);
            MissionListScrollView.GetComponent<UIPanel>().clipOffset = new Vector2(-10, 0);
        }
        else if (list.Count > 4)
        {
            grid.cellWidth = 227;
        }

        // The passed list only supplies the count. Each item takes its model from the controller's
        // MissionList at the same index, so the two must match.
        for (int i = 0; i < list.Count; i++)
        {
            InsertMissionItem(i);
        }
    }

    void InsertMissionItem(int index)
    {
        GameObject item = NGUITools.AddChild(grid.gameObject, itemPrefab);
        item.GetComponent<MissionItem>().mission = MissionSystemController.Instance.MissionList[index];

        // Each item starts 1400 below its cell and rises in 0.4 seconds; with cellWidth 227, index
        // 2 sits at x 454.
        item.transform.localPosition = new Vector3(grid.cellWidth * index, -1400, 0);

        TweenPosition tp = item.gameObject.GetComponent<TweenPosition>();
        tp.from = new Vector3(grid.cellWidth * index, -1400, 0);
        tp.to = new Vector3(grid.cellWidth * index, 0, 0);
        tp.duration = 0.4f;
        tp.ResetToBeginning();
        tp.onFinished.Clear();
        EventDelegate.Add(tp.onFinished, delegate()
        {
            item.transform.localPosition = new Vector3(grid.cellWidth * index, 0, 0);
        });
        tp.enabled = true;
        tp.PlayForward();
    }

    void RemoveOneMissionItem(int newID, int oldID, int index)
    {
        MissionItem[] items = GetComponentsInChildren<MissionItem>();
        // Finds the on-screen item by the removed model's ID, since RemoveAndInsertItem has
        // already taken the model out of MissionList.
        MissionItem mi = Array.Find(items, delegate(MissionItem m)
        {
            return m.mission.ID == oldID;
        });

        // Raises the item to y 1400. Only after it is destroyed is newID looked up in
        // newMissionDic; a cached model is then inserted at the same index, and otherwise nothing
        // is inserted.
        TweenPosition tp = mi.gameObject.GetComponent<TweenPosition>();
        tp.from = new Vector3(grid.cellWidth * index, 0, 0);
        tp.to = new Vector3(grid.cellWidth * index, 1400, 0);
        tp.duration = 0.4f;
        tp.ResetToBeginning();
        tp.onFinished.Clear();
        EventDelegate.Add(tp.onFinished, delegate()
        {
            Destroy(mi.gameObject);
            Logger.Log("RemoveOneMissionItem Destroy.");

            MissionSystemController.NewMissionCache cache;
            bool b = MissionSystemController.Instance.newMissionDic.TryGetValue(newID, out cache);
            if (b)
            {
                InsertItem(index, cache.mm);
            }
        });
        tp.enabled = true;
        tp.PlayForward();
    }

    public void RemoveAndInsertItem(int newID, int index)
    {
        MissionModel oldMM = MissionSystemController.Instance.MissionList[index];
        // The model is removed at once, while the view item leaves 0.4 seconds later, so
        // MissionList is one entry short until the replacement is inserted.
        MissionSystemController.Instance.MissionList.RemoveAt(index);

        Logger.Log("RemoveItem " + Time.frameCount);

        RemoveOneMissionItem(newID, oldMM.ID, index);
    }

    public void InsertItem(int index, MissionModel model)
    {
        // The model must be inserted before InsertMissionItem runs, because it reads
        // MissionList[index] for the new item.
        MissionSystemController.Instance.MissionList.Insert(index, model);

        InsertMissionItem(index);

        Logger.Log("InsertItem " + Time.frameCount);
    }

    public void Animation_Receive(int amount, AwardType type)
    {
        GameObject rePre = Resources.Load("Prefabs/Receive") as GameObject;
        GameObject reGo = NGUITools.AddChild(this.gameObject, rePre);
        // Animation_Receive_Destroy removes the popup after 1.5 seconds, even when an unknown
        // award type returns early below.
        StartCoroutine(Animation_Receive_Destroy(reGo));

        GameObject itemBean = reGo.transform.Find("Item_bean").gameObject;
        GameObject itemDiamond = reGo.transform.Find("Item_diamond").gameObject;
        // Money shows the bean icon and Diamond the diamond icon. Any other type leaves the popup
        // as loaded, with no amount set and no balance refresh.
        if (type == AwardType.Money)
        {
            NGUITools.SetActive(itemBean, true);
            NGUITools.SetActive(itemDiamond, false);
        }
        else if (type == AwardType.Diamond)
        {
            NGUITools.SetActive(itemBean, false);
            NGUITools.SetActive(itemDiamond, true);
        }
        else
        {
            return;
        }

        UILabel awardAmount = reGo.transform.Find("Number Shadow/Number").GetComponent<UILabel>();
        awardAmount.text = string.Format("X{0}", amount);

        try
        {
            // Requests fresh money and diamond balances; an exception from either is only logged.
            TSDKWrapper.Instance.QueryPlayerMoney(LocalStorage.Uin);
            CGIManager.GetDiamondNumber(null);
        }
        catch (Exception e)
        {
            Logger.Log(e.Message);
        }
    }

    public IEnumerator Animation_Receive_Destroy(GameObject go)
    {
        float seconds = 1.5f;
        yield return new WaitForSeconds(seconds);
        Destroy(go);
        go = null;
        Resources.UnloadUnusedAssets();
    }

    public void ShowMissionAwardTimeout()
    {
        // Shows a "network error, claim failed" alert whose callback switches the panel to the
        // failure sign.
        Alert.ShowAlert("网络错误，领取失败。", delegate()
        {
            ShowTimeOut();
        },
        null, AlertType.NORMAL);
    }

    public void DestoryMissionItems()
    {
        Logger.Log("DestoryMissionItems");

        MissionItem[] missionItems = this.transform.GetComponentsInChildren<MissionItem>();
        if (missionItems != null && missionItems.Length > 0)
        {
            for (int i = 0; i < missionItems.Length; i++)
            {
                Destroy(missionItems[i].gameObject);
            }
        }
    }
}
