/*
 * Shows a help web page inside a UI window through a UniWebView component on the web_page_obj
 * widget. view_init prepares the widgets once, and view_open creates or reuses the web view, wires
 * its callbacks and loads the URL from the parameters. A 30-second timer or a failed load reports
 * an error and asks the window to close. Messages that the page sends under the help scheme are
 * forwarded as broadcasts. view_close or an application pause tears the web view down, after which
 * the next open creates a fresh one.
 */
using System;
using System.Collections;

using UnityEngine;

public class WebPageHelpView : WindowBaseView 
{
    /// <summary>
    /// Widget names registered with the container in view_init so they can later be looked up by
    /// name.
    /// </summary>
    private static string[] needAddWidgetObj = new string[]
    {
        "web_page",
        "web_page_obj",
        "top_left_root",
        "bottom_right_root",
        "mail_us_btn",
    };

    private UIPlayTween m_play_tween;
    private UniWebView m_web_view;

    /// <summary>
    /// True from a load request until that load first completes; only that first completion removes
    /// the loading animation.
    /// </summary>
    private bool m_is_first_time;

    private TabGroup m_web_page_help_tab_group = new TabGroup();

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_web_page_help_tab_group.AddTab(m_ui_container["web_page"].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        m_web_view = m_ui_container["web_page_obj"].gameObject.GetComponent<UniWebView>();

        // Handlers and the help scheme are attached only when the component is created here; a
        // component already on the object is used as it is.
        if(m_web_view == null)
        {                                            
            m_web_view = m_ui_container["web_page_obj"].gameObject.AddComponent<UniWebView>();
            m_web_view.OnReceivedMessage += OnReceivedMessage;
            m_web_view.OnLoadComplete += OnLoadComplete;
            m_web_view.OnWebViewShouldClose += OnWebViewShouldClose;
            m_web_view.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
            m_web_view.InsetsForScreenOreitation += InsetsForScreenOreitation;
            // Registering the help scheme makes links with that scheme arrive in OnReceivedMessage
            // instead of being navigated to.
            m_web_view.AddUrlScheme("help"); 
        }

        m_web_view.SetShowSpinnerWhenLoading(false);

        // page_state is fixed at 0, so SetWebPage is the only branch taken.
        int page_state = 0;

        switch (page_state)
        { 
            case 0: SetWebPage(hash_param);  break;
        }

        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), new Hashtable());

        if (m_web_view != null)
        {
            m_web_view.Hide();
            m_web_view.OnReceivedMessage -= OnReceivedMessage;
            m_web_view.OnLoadComplete -= OnLoadComplete;
            m_web_view.OnWebViewShouldClose -= OnWebViewShouldClose;
            m_web_view.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
            m_web_view.InsetsForScreenOreitation -= InsetsForScreenOreitation;
            Destroy(m_web_view);
            m_web_view = null;
        }

        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null) 
            max_box_collider.enabled = true;

        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        // Cancels a pending TimeOutCallback so a closed window does not raise the timeout error
        // later.
        CancelInvoke();

        yield break;
    }

    void SetWebPage(Hashtable hash_param)
    {
        m_web_page_help_tab_group.SetTab("web_page");
        // The status entry must be present and boxed as an int or the cast throws; 0 and 1 pick
        // different title labels, and other values leave the title unchanged.
        int page_state = (int)hash_param["status"];

        if (page_state == 0)
        {
            m_ui_container["window_top_root"]["title_desc"].text = DocmData.GetLabel(63021);
        }
        else if(page_state == 1)
        {
            m_ui_container["window_top_root"]["title_desc"].text = DocmData.GetLabel(63046);
        }

        m_web_view.url = (string)hash_param["url"];
        m_web_view.Load();
        m_is_first_time = true;

        m_ui_container["web_page_root"]["anim_root"].active = true;
        ResourceManager.LoadAnimation(m_ui_container["web_page_root"]["anim_root"].transform, "animation/ui_weak_load", null);

        // Starts the 30-second timeout; OnLoadComplete cancels it when any load finishes.
        Invoke("TimeOutCallback", 30);
        m_ui_container["mail_us_btn"].active =  false;
    }

    void OnLoadComplete(UniWebView webView, bool success, string errorMessage) 
    {
        CancelInvoke("TimeOutCallback");

        if (m_is_first_time)
        {
            m_ui_container["web_page_root"]["anim_root"].active = false;
            DestroyImmediate(m_ui_container["web_page_root"]["anim_root"]["ui_weak_load"].gameObject);
            m_is_first_time = false;
        }

        if (success)
        {
            webView.Show();
        }
        else
        {
            Debug.Log("Something wrong in webview loading: " + errorMessage);
            // A failed load is handled like a timeout, opening the error window and then closing
            // this one.
            TimeOutCallback();
        }
    }

    void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) 
    {
        Debug.Log("Received a message from native");
        Debug.Log(message.rawMessage);

        if (string.Equals(message.path, "jump"))
        {
            string args = string.Empty;
            // A missing key leaves args empty, so the broadcast carries an empty string.
            if (message.args.ContainsKey("key"))
            {
                args = message.args["key"]; 
            }
            Hashtable hash = new Hashtable();
            hash.Add("args", WWW.UnEscapeURL(args));
            MsgManager.Broadcast(MsgHelper.Action("WebPageHelp", "action_page_msg"), hash);
        }

        else if (string.Equals(message.path, "close"))
        {
            MsgManager.Broadcast(MsgHelper.Action("WebPageHelp", "action_close"), new Hashtable());
        }
    }

    public void ShowAlertInWebview(float time,bool first)
    {
        if (first)
        {
            // Builds a call such as sample(2.5) from the float and runs it in the page, but only
            // when first is true.
            m_web_view.EvaluatingJavaScript("sample(" + time + ")");
        }
    }

    void OnEvalJavaScriptFinished(UniWebView webView, string result) 
    {
        Debug.Log("js result: " + result);
    }

    bool OnWebViewShouldClose(UniWebView webView) 
    {
        if (webView == m_web_view) 
        {
            // Clearing the reference lets the web view close and makes view_close and HideWebView
            // skip their teardown.
            m_web_view = null;
            return true;
        } 
        return false;
    }

    UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation) 
    {
        return InsetsForScreenOreitation();
    }

    UniWebViewEdgeInsets InsetsForScreenOreitation()
    {
        Camera cur_camera = UICameraManeger.GetInstance().GetUICamera();
        Vector3 top_left = cur_camera.WorldToScreenPoint(m_ui_container["top_left_root"].transform.position);
        Vector3 bottom_right = cur_camera.WorldToScreenPoint(m_ui_container["bottom_right_root"].transform.position);
        // WorldToScreenPoint measures y from the bottom of the screen, so the top inset is the
        // distance down from the top edge, and both values are rescaled from Screen.height to
        // UniWebViewHelper.screenHeight. For example, with Screen.height 2000, screenHeight 1000,
        // top_left.y 1800 and bottom_right.y 200, top is 1000 - 900 = 100 and bottom is 100.
        int top = UniWebViewHelper.screenHeight - (int)((top_left.y * UniWebViewHelper.screenHeight) / Screen.height);
        int bottom = (int)((bottom_right.y * UniWebViewHelper.screenHeight) / Screen.height);

        UniWebViewEdgeInsets edge_insets = new UniWebViewEdgeInsets(top, 0, bottom, 0);

        return edge_insets;
    }

    void TimeOutCallback()
    {
        string str_msg = DocmData.GetErrorDesc(10000);
        Hashtable hash = new Hashtable();
        hash.Add("content", str_msg);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
        MsgManager.Broadcast(MsgHelper.Action("WebPageHelp", "action_close"), new Hashtable());
    }

    void HideWebView()
    {
        if (m_web_view != null)
        {
            m_web_view.Hide();
            m_web_view.OnReceivedMessage -= OnReceivedMessage;
            m_web_view.OnLoadComplete -= OnLoadComplete;
            m_web_view.OnWebViewShouldClose -= OnWebViewShouldClose;
            m_web_view.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
            m_web_view.InsetsForScreenOreitation -= InsetsForScreenOreitation;
            DestroyImmediate(m_web_view);
            m_web_view = null;
        }
    }

    /// <summary>
    /// Pausing the app destroys the web view at once; because m_web_view is then null, view_close
    /// skips it and the next view_open creates a new one.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            HideWebView();
        }
    }
}
