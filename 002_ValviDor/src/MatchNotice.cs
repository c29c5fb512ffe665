/*
 * Notice popup that stacks one MatchNoticeItem per NoticeText entry from the match config inside a
 * scroll view, then disables scrolling if the content fits. Closing plays the mask animation and
 * slides the background up before the whole popup is destroyed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rules;
using Config;

public class MatchNotice : UnityEngine.MonoBehaviour
{
    private GameObject m_CloseButton;
    public UIScrollView NoticeScroll;
    public GameObject NoticeGO;
    private float m_NoticeY = 0;
    void Start()
    {
        m_CloseButton = transform.Find("Background/Close").gameObject;
        if (m_CloseButton != null)
        {
            UIEventListener.Get(m_CloseButton).onClick = CloseRulePanel;
        }

        // Throws if the match config root is null; a null NoticeText array renders nothing.
        Config.Match.MatchNoticeText[] texts = ConfigProvider.Instance.GetConfig<Config.Match.Root>().NoticeText;

        Render(texts);
    }

    public void Render(Config.Match.MatchNoticeText[] items)
    {
        for (int i = 0; items != null && i < items.Length; i++)
        {
            GameObject noticeScroll = NGUITools.AddChild(NoticeScroll.gameObject, NoticeGO);
            noticeScroll.transform.localPosition = new Vector3(0, m_NoticeY, 0);
            MatchNoticeItem matchNotice = noticeScroll.GetComponent<MatchNoticeItem>();
            matchNotice.SetNotice(items[i], i == items.Length - 1);
            // NoticeHeight is negative, so each item goes below the previous one; an item whose
            // line sits at y -90 moves the next item down to y -100.
            m_NoticeY += matchNotice.NoticeHeight;
        }
        NoticeScroll.ResetPosition();
        // Checked after 0.5 seconds; if the content then needs no vertical movement, the scroll
        // view is disabled so it cannot be dragged.
        Invoke("CheckNoticeFit", 0.5f);
    }

    void CheckNoticeFit()
    {
        if (!NoticeScroll.shouldMoveVertically)
        {
            NoticeScroll.enabled = false;
        }
    }

    /// <summary>
    /// The tween moves the background from y 0 up to 1400, and the popup is destroyed only in the
    /// tween's finished callback.
    /// </summary>
    void CloseRulePanel(GameObject button)
    {
        Animator mask = transform.Find("Mask").GetComponent<Animator>();
        mask.enabled = true;
        TweenPosition tween = transform.Find("Background").gameObject.GetComponent<TweenPosition>();
        tween.from.y = 0;
        tween.to.y = 1400;
        tween.ResetToBeginning();
        EventDelegate.Add(tween.onFinished, delegate()
        {
            Destroy(gameObject);
        });
        tween.PlayForward();
    }
}
