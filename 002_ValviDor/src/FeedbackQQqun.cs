/*
 * Fills a label with text downloaded from a web page, stripped of HTML comments and line breaks. A
 * ten-second timeout sets fallback text, but only if nothing has been displayed yet. A failed
 * download only sets NetworkRequestOver, so the label then waits for the timeout's text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class FeedbackQQqun : MonoBehaviour 
{

    private const string LOGPREFIX = "Feedback, QQqun: ";

    private const float TIMEOUT = 10f;

    public UILabel Label;

    private bool NetworkRequestOver;
    private bool Displayed;

    void Start()
    {
        StartCoroutine(LoadQQqunText());
        Invoke("OnTimeout", TIMEOUT);
    }

    void OnDestroy()
    {
        // Cancels the pending timeout and the download when the panel goes away, so neither one
        // writes to a destroyed label.
        CancelInvoke("OnTimeout");
        StopAllCoroutines();
    }

    private IEnumerator LoadQQqunText()
    {
        if (!NetworkRequestOver)
        {
            string url = "http://game-portal.example/m/sj/app/officialqun.html";
            WWW www = new WWW(url);
            yield return www;

            if (!NetworkRequestOver)
            {
                if (www.error == null)
                {
                    NetworkRequestOver = true;
                    try {
                        string text = www.text;
                        // The greedy pattern runs without Singleline and before line breaks are
                        // removed. It therefore removes from the first "<!--" to the last "-->"
                        // within a line, and a comment that spans lines is not matched.
                        text = Regex.Replace(text, @"\<\!\-\-.*\-\-\>", string.Empty);
                        text = text.Replace("\n", string.Empty);
                        text = text.Replace("\r", string.Empty);
                        Displayed = true;
                        Label.text = text;
                    }
                    catch (Exception e) {
                        Logger.Log(LOGPREFIX + e.Message);
                    }
                }
                else
                {
                    NetworkRequestOver = true;
                }
            }
        }
    }

    private void OnTimeout()
    {
        if (!Displayed) {
            Logger.Log(LOGPREFIX + "Timeout reached.");
            Label.text = "123456789";
            Displayed = true;
        }
    }
}
