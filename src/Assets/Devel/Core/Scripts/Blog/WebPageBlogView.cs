/*
 * Hosts the blog page in a UniWebView component on the web_page_obj widget. On open it creates and
 * hooks the web view if needed, loads the URL the controller supplied, and starts a loading
 * animation and a 30-second timeout. A finished load stops the timer, clears the animation on the
 * first completion, records the read time and shows the page. A failed load or a timeout raises an
 * error and closes the window. Links using the custom blog scheme are routed back to controller
 * actions. The web view is unhooked and destroyed on close or when the app is paused.
 */
using System.Collections;
using SmartLocalization;
using UnityEngine;
using System;
using System.Collections.Generic;

public class WebPageBlogView : WindowBaseView
{
    /// <summary>
    /// These widget names are passed to m_ui_container.Prepare so the view can look them up by name
    /// later.
    /// </summary>
    private static string[] needAddWidgetObj = new string[] {
		"web_page",
        "web_page_obj",
        "top_left_root",
        "bottom_right_root",
        "mail_us_btn",
    };

    private UIPlayTween m_play_tween;

    private UniWebView m_web_view;
    /// <summary>
    /// This flag is true from the start of a load until the next OnLoadComplete. It decides whether
    /// the loading animation is cleaned up, and it makes DelayRefresh skip a reload while a load is
    /// still pending.
    /// </summary>
    private bool m_is_first_time;
    
    //TAB物件 
    private TabGroup m_web_page_help_tab_group = new TabGroup();


    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        //TAB物件 
        m_web_page_help_tab_group.AddTab(m_ui_container["web_page"].transform);
	}

    public override IEnumerator view_open(Hashtable hash_param)
    {
        //開啟點擊防護
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;

        m_play_tween.Play(true);

        // An existing component is reused. Only a newly added one gets the handlers and the
        // scheme, so the handlers are never attached twice. view_close and HideWebView destroy the
        // component, so the next open adds and hooks a fresh one.
        m_web_view = m_ui_container["web_page_obj"].gameObject.GetComponent<UniWebView>();
        if (m_web_view == null) {
            m_web_view = m_ui_container["web_page_obj"].gameObject.AddComponent<UniWebView>();
            m_web_view.OnReceivedMessage += OnReceivedMessage;
            m_web_view.OnLoadComplete += OnLoadComplete;
            m_web_view.OnWebViewShouldClose += OnWebViewShouldClose;
            m_web_view.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
            m_web_view.InsetsForScreenOreitation += InsetsForScreenOreitation;
            m_web_view.AddUrlScheme("blog");
        }
        m_web_view.SetShowSpinnerWhenLoading(false);

        // page_state is fixed at 0, so SetWebPage is the branch that runs.
        int page_state = 0;
        switch (page_state) {
            case 0:
                SetWebPage(hash_param);
                break;
            default:
                break;
        }
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // The timeout is cancelled first so it cannot fire an error broadcast after the window has
        // started closing.
        CancelInvoke("TimeOutCallback");
        if (m_web_view != null) {
            m_web_view.Hide();
            m_web_view.OnReceivedMessage -= OnReceivedMessage;
            m_web_view.OnLoadComplete -= OnLoadComplete;
            m_web_view.OnWebViewShouldClose -= OnWebViewShouldClose;
            m_web_view.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
            m_web_view.InsetsForScreenOreitation -= InsetsForScreenOreitation;

            // Destroy takes effect at the end of the frame, but the field is cleared at once so
            // later checks find no web view.
            UnityEngine.GameObject.Destroy(m_web_view);
            m_web_view = null;
        }

        // SetClickable returns a collider, which is enabled again here if one was returned.
        var max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null) {
            max_box_collider.enabled = true;
        }
        if (m_play_tween != null) {
            m_play_tween.Play(false);
        } else {
            m_ui_container[m_trans].active = false;
        }

        CancelInvoke();
        yield break;
    }

    private void SetWebPage(Hashtable hash_param)
    {
        // 切换至网页TAB
        m_web_page_help_tab_group.SetTab("web_page");

        m_ui_container["window_top_root"]["title_desc"].text = DocmData.GetLabel(137);

        // "url" must hold a string in the table; the controller's action_open sets it.
        m_web_view.url = (string)hash_param["url"];
        m_web_view.Load();

        m_is_first_time = true;
        m_ui_container["web_page_root"]["anim_root"].active = true;
        ResourceManager.LoadAnimation(m_ui_container["web_page_root"]["anim_root"].transform, "animation/ui_weak_load", null);
        // If OnLoadComplete does not arrive within 30 seconds, TimeOutCallback reports the load
        // error and closes the window.
        Invoke("TimeOutCallback", 30f);
        m_ui_container["mail_us_btn"].active = false;
    }

    void view_svr_blog_time_update(Hashtable hash_param)
    {
        StopCoroutine(DelayRefresh());
        // Each refresh request starts DelayRefresh, which reloads only when no load is pending.
        StartCoroutine(DelayRefresh());
    }

    IEnumerator DelayRefresh()
    {
        // This loop behaves like an if. While an earlier load is still pending, the refresh is
        // dropped rather than queued.
        while (m_is_first_time) {
            yield break;
        }

        // Load runs again on the URL set in SetWebPage, and the same animation and timeout steps
        // follow.
        m_web_view.Load();

        m_is_first_time = true;
        m_ui_container["web_page_root"]["anim_root"].active = true;
        ResourceManager.LoadAnimation(m_ui_container["web_page_root"]["anim_root"].transform, "animation/ui_weak_load", null);
        Invoke("TimeOutCallback", 30f);
        m_ui_container["mail_us_btn"].active = false;
    }

    void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        // The timeout is cancelled for both success and failure. A failure instead calls
        // TimeOutCallback directly further down.
        CancelInvoke("TimeOutCallback");

        if (m_is_first_time) {
            m_ui_container["web_page_root"]["anim_root"].active = false;
            // The animation is removed and its resource unloaded once per load cycle, guarded by
            // m_is_first_time.
            DestroyImmediate(m_ui_container["web_page_root"]["anim_root"]["ui_weak_load"].gameObject);
            ResourceManager.UnLoad("animation/ui_weak_load");

            MoreModel.UpdateBlogLastReadTime();

            m_is_first_time = false;
        }

        // A successful load sends the data plugin an update with need_refresh false and then makes
        // the page visible. A failed load is logged and treated like a timeout, which shows an
        // error and closes the window.
        if (success) {
            var hash_table = new Hashtable();
            hash_table.Add("plugin_name", "WebPageBlog");
            hash_table.Add("need_refresh", false);
            MsgManager.Broadcast(
                MsgHelper.Action("data",
                                 "action_svr_blog_time_update"), 
                hash_table);

            webView.Show();
        } else {
            Debug.Log("Something wrong in webview loading: " + errorMessage);
            TimeOutCallback();
        }
    }

    void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        Debug.Log("Received a message from native");
        Debug.Log(message.rawMessage);

        if (string.Equals(message.path, "jump")) {
            // blog://jump/?key=
            string key = string.Empty;
            if (message.args.ContainsKey("key")) {
                key = message.args["key"];
            }


            var hash_table = new Hashtable();
            hash_table.Add("args", WWW.UnEscapeURL(key));
            MsgManager.Broadcast(MsgHelper.Action("WebPageBlog", "action_page_msg"), hash_table);

        } else if (string.Equals(message.path, "open_url")) {
            // blog://open_url/?key=
            string key = string.Empty;
            if (message.args.ContainsKey("key")) {
                key = message.args["key"];
            }

            var hash_table = new Hashtable();

            hash_table.Add("args", Uri.UnescapeDataString(key));
            MsgManager.Broadcast(MsgHelper.Action("WebPageBlog", "action_open_url"), hash_table);

        } else if (string.Equals(message.path, "close")) {
            // blog://close/
            MsgManager.Broadcast(MsgHelper.Action("WebPageBlog", "action_close"), new Hashtable());
        }
    }

    public void ShowAlertInWebview(float time, bool first)
    {
        // The JavaScript call runs only when first is true. It calls the page function sample with
        // the float as C# formats it to text.
        if (!first) return;
        m_web_view.EvaluatingJavaScript("sample(" + time + ")");
    }

    void OnEvalJavaScriptFinished(UniWebView webView, string result)
    {
        Debug.Log("js result: " + result);
    }

    bool OnWebViewShouldClose(UniWebView webView)
    {
        // The close is allowed only for this window's own web view. Clearing the field lets
        // view_close and HideWebView skip the teardown. Any other web view stays open.
        if (webView == m_web_view) {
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
        // Both anchor widgets are converted to screen pixels and then scaled into UniWebView's
        // height units by UniWebViewHelper.screenHeight / Screen.height. The top inset is the
        // space above top_left_root and the bottom inset is the height below bottom_right_root;
        // the left and right insets are 0. For example, with Screen.height 1920, a UniWebView
        // height of 960, the top anchor at y 1700 and the bottom anchor at y 200, the insets are
        // top = 960 - 850 = 110 and bottom = 100.
        var cam = UICameraManeger.GetInstance().GetUICamera();
        Vector3 screenPosition1 = cam.WorldToScreenPoint(m_ui_container["top_left_root"].transform.position);
        Vector3 screenPosition2 = cam.WorldToScreenPoint(m_ui_container["bottom_right_root"].transform.position);
        int uwX = 0, uwY = 0, uwWid = 0, uwHei = 0;
        uwY = UniWebViewHelper.screenHeight - (int)(screenPosition1.y * UniWebViewHelper.screenHeight / Screen.height);
        uwHei = (int)(screenPosition2.y * UniWebViewHelper.screenHeight / Screen.height);
        UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(uwY, uwX, uwHei, uwWid);
        return insets;
    }

    private void TimeOutCallback()
    {
        // This is also called on a failed load. It opens the Error window with the load-error text
        // and then closes the blog window.
        var error = DocmData.GetErrorDesc((int)ERROR_CODE.WEB_LOAD_ERROR);

        var hash_table = new Hashtable();
        hash_table.Add("content", error);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);

        MsgManager.Broadcast(MsgHelper.Action("WebPageBlog", "action_close"), new Hashtable());
    }

    private void HideWebView()
    {
        // This does the same teardown as view_close, but DestroyImmediate removes the component at
        // once.
        if (m_web_view != null) {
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

    private void OnApplicationPause(bool pause)
    {
        // On pause the web view is removed, and on resume the controller closes the window.
        if (pause) {
            HideWebView();
        }
    }
}
