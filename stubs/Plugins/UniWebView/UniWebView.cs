// Stand-in for the UniWebView plug-in: a web view with no network. It keeps its url and insets,
// logs the page it is asked to show, and on the next frame reports the load as failed.
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
	public delegate UniWebViewEdgeInsets InsetsForScreenOreitationDelegate(UniWebView webView, UniWebViewOrientation orientation);

	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;
	public event InsetsForScreenOreitationDelegate InsetsForScreenOreitation;

	public string url;
	public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
	public bool backButtonEnable = true;

	bool mShown;
	readonly List<string> mLoads = new List<string>();
	readonly List<string> mScripts = new List<string>();

	public void Load() { Load(url); }

	public void Load(string aUrl)
	{
		url = aUrl;
		Debug.Log("UniWebView: load " + aUrl);
		mLoads.Add(aUrl);
	}

	public void Show()
	{
		if (InsetsForScreenOreitation != null)
			insets = InsetsForScreenOreitation(this, Screen.width > Screen.height ? UniWebViewOrientation.LandScape : UniWebViewOrientation.Portrait);
		mShown = true;
		Debug.Log("UniWebView: show " + url + " (insets " + insets + ")");
	}

	public void Hide()
	{
		if (mShown) Debug.Log("UniWebView: hide " + url);
		mShown = false;
	}

	public void SetTransparentBackground(bool transparent) { }

	public void SetShowSpinnerWhenLoading(bool show) { }

	public void SetSpinnerLabelText(string text) { }

	/// <summary>There is no page to run it in: the result is empty.</summary>
	public void EvaluatingJavaScript(string javaScript)
	{
		Debug.Log("UniWebView: eval " + javaScript);
		mScripts.Add(javaScript);
	}

	void Update()
	{
		foreach (string page in mLoads.ToArray())
		{
			mLoads.Remove(page);
			if (OnLoadComplete != null) OnLoadComplete(this, false, "The Internet connection appears to be offline: " + page);
		}
		foreach (string js in mScripts.ToArray())
		{
			mScripts.Remove(js);
			if (OnEvalJavaScriptFinished != null) OnEvalJavaScriptFinished(this, "");
		}
		// The back key closes a shown page unless the handler says no.
		if (mShown && backButtonEnable && Input.GetKeyDown(KeyCode.Escape))
		{
			if (OnWebViewShouldClose == null || OnWebViewShouldClose(this))
			{
				Hide();
				Destroy(this);
			}
		}
	}
}

/// <summary>A message a page sends through a "uniwebview://path?args" link.</summary>
public struct UniWebViewMessage
{
	public string rawMessage { get; private set; }
	public string path { get; private set; }

	public UniWebViewMessage(string rawMessage) : this()
	{
		this.rawMessage = rawMessage;
		string rest = rawMessage.Contains("://") ? rawMessage.Substring(rawMessage.IndexOf("://") + 3) : rawMessage;
		int q = rest.IndexOf('?');
		path = q >= 0 ? rest.Substring(0, q) : rest;
	}
}

public class UniWebViewEdgeInsets
{
	public int top, left, bottom, right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}

	public override string ToString()
	{
		return top + "," + left + "," + bottom + "," + right;
	}
}
