/*
 * Lays out one notice entry as title, content below it and a separator line, hides the line on the
 * last entry, and sizes its widget to fit.
 */
using UnityEngine;

public class MatchNoticeItem : UnityEngine.MonoBehaviour
{
    public UILabel Title;
    public UILabel Content;
    public GameObject line;
    public void SetNotice(Config.Match.MatchNoticeText noticeText, bool isLast = false)
    {
        Title.text = noticeText.title;
        Content.text = noticeText.content;
        // Content's top sits at minus the title height; a 30-high title puts content at y -30,
        // with x fixed at -270.
        Content.transform.localPosition = new Vector3(-270, 0 - Title.height, 0);
        if (isLast)
        {
            line.SetActive(false);
        }
        else
        {
            line.transform.localPosition = new Vector3(0, 0 - Title.height - Content.height, 0);
        }
        gameObject.GetComponent<UIWidget>().SetDimensions(550, (Title.height + Content.height) + 10);
    }
    /// <summary>
    /// Derived from the line position, so it holds only after SetNotice; on the last item the line
    /// keeps its prefab position.
    /// </summary>
    public float NoticeHeight
    {
        get
        {
            return line.transform.localPosition.y - 10;
        }
    }
}
