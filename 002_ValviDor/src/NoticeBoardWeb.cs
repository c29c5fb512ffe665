/*
 * Notice board popup that overlays a native UniWebView on an NGUI panel. The web view's edge
 * insets come from the screen positions of the MinPoint and MaxPoint markers under Background,
 * computed in Start and again every frame in Update so the view follows screen size changes. The
 * URL comes from the match config's web address when present. The view is torn down by a close
 * message from the page or by the close button, which also animates the popup away and destroys
 * it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rules;
using Rules2;
using Config;

public class NoticeBoardWeb : UnityEngine.MonoBehaviour
{
    private GameObject m_NoticeBoardPanel;
    private GameObject m_CloseButton;
    /// <summary>
    /// Markers that bound the web view on screen: MinPoint sets its top and left sides, MaxPoint
    /// its bottom and right.
    /// </summary>
    private GameObject maxPointObject;
    private GameObject minPointObject;

    private int m_ScreenWidth;
    private int m_ScreenHeight;
    private UniWebView m_LocalWebView;

    void Start()
    {
        m_CloseButton = transform.Find("Background/Close").gameObject;
        if (m_CloseButton != null)
        {
            UIEventListener.Get(m_CloseButton).onClick = CloseRulePanel;
        }

        maxPointObject = transform.Find("Background/MaxPoint").gameObject;
        minPointObject = transform.Find("Background/MinPoint").gameObject;
        m_ScreenWidth = Screen.width;
        m_ScreenHeight = Screen.height;

        // Makes the UI camera NGUI's current camera so the WorldToScreenPoint calls below turn
        // marker positions into pixels.
        Camera MainCamera =  GameObject.Find("UI Root").transform.FindChild("Camera").GetComponent<Camera>();
        UICamera.currentCamera = MainCamera;


        float right = m_ScreenWidth - UICamera.currentCamera.WorldToScreenPoint(maxPointObject.transform.position).x;
        float left = right - UICamera.currentCamera.WorldToScreenPoint(maxPointObject.transform.position).x;
        float leftrptmp = UICamera.currentCamera.WorldToScreenPoint(minPointObject.transform.position).x;
        float top = m_ScreenHeight - UICamera.currentCamera.WorldToScreenPoint(minPointObject.transform.position).y;

        float bottomrpctmp = UICamera.currentCamera.WorldToScreenPoint(maxPointObject.transform.position).y;
        float bottom = bottomrpctmp- (m_ScreenHeight - UICamera.currentCamera.WorldToScreenPoint(maxPointObject.transform.position).y);

        GameObject webViewTran = transform.Find("Background/WebView").gameObject;
        m_LocalWebView = webViewTran.GetComponent<UniWebView>();
        if (m_LocalWebView == null)
        {
            m_LocalWebView = webViewTran.gameObject.AddComponent<UniWebView>();
        }

        // These handlers are removed again in OnReceivedMessage or CloseRulePanel.
        m_LocalWebView.OnLoadComplete += OnLoadComplete;
        m_LocalWebView.OnReceivedMessage += OnReceivedMessage;
        m_LocalWebView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
        Logger.Log("Tobin NoticeBoard right  = %d ,left = %d,top = %d,bottom = %d,righttmp = %d,bottomtmp = %d", left, leftrptmp, top, bottom, right, bottomrpctmp);
        // Insets are top = distance from the screen top to MinPoint, left = MinPoint x, bottom =
        // MaxPoint y from the screen bottom, right = distance from MaxPoint to the screen right.
        // On 1280x720 with MinPoint at (100, 600) and MaxPoint at (1180, 80) this gives top 120,
        // left 100, bottom 80, right 100.
        m_LocalWebView.insets = new UniWebViewEdgeInsets((int)top, (int)leftrptmp, (int)bottomrpctmp, (int)right);

        m_LocalWebView.transform.parent = webViewTran.transform;
        m_LocalWebView.url = "http://www.baidu.com";
        Config.Match.Root config = ConfigProvider.Instance.GetConfig<Config.Match.Root>();
		// The config URL replaces the default only when the config, its web block and its address
		// are all present.
		if (config!= null && config.web != null && config.web.WebAddress!=null)
        {
            m_LocalWebView.url = config.web.WebAddress.Text;
        }
            
        // A transparent background lets the NGUI frame show behind the page.
        m_LocalWebView.SetTransparentBackground(true);
        m_LocalWebView.SetShowSpinnerWhenLoading(false);
        m_LocalWebView.backButtonEnable = false;
        m_LocalWebView.Load();
    }

    /// <summary>
    /// Repeats the inset formula from Start every frame, so rotation or resolution changes keep the
    /// view aligned with the markers; skipped once the web view is null or destroyed.
    /// </summary>
    void Update()
    {
        if (m_LocalWebView != null)
        {
            int webBorder = 0;
            m_ScreenWidth = Screen.width;
            m_ScreenHeight = Screen.height;
            Camera MainCamera =  GameObject.Find("UI Root").transform.FindChild("Camera").GetComponent<Camera>();
            UICamera.currentCamera = MainCamera;
            if (maxPointObject != null && minPointObject != null && MainCamera!= null)
            {
                float right = m_ScreenWidth - UICamera.currentCamera.WorldToScreenPoint(maxPointObject.transform.position).x;
                float left = right - UICamera.currentCamera.WorldToScreenPoint(maxPointObject.transform.position).x;
                float leftrptmp = UICamera.currentCamera.WorldToScreenPoint(minPointObject.transform.position).x;
                float top = m_ScreenHeight - UICamera.currentCamera.WorldToScreenPoint(minPointObject.transform.position).y;

                float bottomrpctmp = UICamera.currentCamera.WorldToScreenPoint(maxPointObject.transform.position).y;
                float bottom = bottomrpctmp- (m_ScreenHeight - UICamera.currentCamera.WorldToScreenPoint(maxPointObject.transform.position).y);
                m_LocalWebView.insets = new UniWebViewEdgeInsets((int)top, (int)leftrptmp, (int)bottomrpctmp, (int)right);
            }
        }
    }

    /// <summary>
    /// The view stays hidden until the page loads successfully; a failed load is only logged.
    /// </summary>
    void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        Logger.Log("Tobin NoticeBoard if success({0})", success);
        if (success)
        {
            Logger.Log("Tobin NoticeBoard({0})", success);
            webView.Show();
        }
    }

    void OnEvalJavaScriptFinished(UniWebView webView,string result) {
        Logger.Log("js result: " + result);
    }

    /// <summary>
    /// Clears the field only when asked about its own view, which also stops the inset updates in
    /// Update.
    /// </summary>
    private bool OnWebViewShouldClose(UniWebView webView)
    {
        if (webView == m_LocalWebView)
        {
            m_LocalWebView = null;
            return true;
        }
        return false;
    }
    /// <summary>
    /// A message with path close from the page hides and destroys the web view component and
    /// detaches all of its handlers; the popup itself stays open.
    /// </summary>
    void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        Logger.Log("Tobin OnReceivedMessage ");
        if (string.Equals(message.path, "close"))
        {
            webView.Hide();
            Destroy(webView);
            webView.OnReceivedMessage -= OnReceivedMessage;
            webView.OnLoadComplete -= OnLoadComplete;
            webView.OnWebViewShouldClose -= OnWebViewShouldClose;
            webView.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
        }
    }
    /// <summary>
    /// Tears down the web view first so the native view does not stay on screen during the
    /// slide-out, then runs the same mask and tween close as the notice popup.
    /// </summary>
    void CloseRulePanel(GameObject button)
    {
        if (m_LocalWebView)
        {
            m_LocalWebView.Hide();
            Destroy(m_LocalWebView);
            m_LocalWebView.OnReceivedMessage -= OnReceivedMessage;
            m_LocalWebView.OnLoadComplete -= OnLoadComplete;
            m_LocalWebView.OnWebViewShouldClose -= OnWebViewShouldClose;
            m_LocalWebView.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
        }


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
