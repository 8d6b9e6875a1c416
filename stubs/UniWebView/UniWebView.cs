// Stand-in for UniWebView (the in-app web view plug-in). There is no browser here: the view keeps its url,
// scheme list and visibility; Load completes on the view's next Update (OnLoadComplete, success when it has a
// url) without fetching anything, and EvaluatingJavaScript answers an empty result the same way. No page
// runs, so OnReceivedMessage, OnWebViewShouldClose and InsetsForScreenOreitation are never raised.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewOrientation
{
	Portrait,
	LandScape,
}

public class UniWebViewEdgeInsets
{
	public int top;
	public int left;
	public int bottom;
	public int right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

// A message from a page: a url in one of the added schemes, "scheme://path?key=value&...".
public struct UniWebViewMessage
{
	public string rawMessage { get; private set; }
	public string scheme { get; private set; }
	public string path { get; private set; }
	public Dictionary<string, string> args { get; private set; }

	public UniWebViewMessage(string rawMessage) : this()
	{
		this.rawMessage = rawMessage;
		args = new Dictionary<string, string>();
		string rest = rawMessage;
		int sep = rest.IndexOf("://", StringComparison.Ordinal);
		scheme = sep < 0 ? string.Empty : rest.Substring(0, sep);
		rest = sep < 0 ? rest : rest.Substring(sep + 3);
		int q = rest.IndexOf('?');
		string query = q < 0 ? string.Empty : rest.Substring(q + 1);
		path = Uri.UnescapeDataString((q < 0 ? rest : rest.Substring(0, q)).TrimEnd('/'));
		foreach (string pair in query.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
			args[key] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1));
		}
	}
}

public static class UniWebViewHelper
{
	public static int screenHeight
	{
		get { return Screen.height; }
	}
}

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

	readonly List<string> m_schemes = new List<string> { "uniwebview" };
	bool m_show_spinner = true;
	bool m_visible;
	bool m_loading;
	readonly List<string> m_js_results = new List<string>();

	public void Load()
	{
		m_loading = true;
	}

	public void Load(string aUrl)
	{
		url = aUrl;
		Load();
	}

	public void Show()
	{
		m_visible = true;
	}

	public void Hide()
	{
		m_visible = false;
	}

	public void AddUrlScheme(string scheme)
	{
		if (!m_schemes.Contains(scheme))
			m_schemes.Add(scheme);
	}

	public void SetShowSpinnerWhenLoading(bool show)
	{
		m_show_spinner = show;
	}

	public void EvaluatingJavaScript(string javaScript)
	{
		m_js_results.Add(string.Empty);
	}

	void Update()
	{
		if (m_loading)
		{
			m_loading = false;
			// Any url that is not empty counts as loaded, even one no browser could open, where
			// the real web view reports the page's load error through OnLoadComplete.
			bool ok = !string.IsNullOrEmpty(url);
			if (OnLoadComplete != null)
				OnLoadComplete(this, ok, ok ? null : "no url to load");
		}
		if (m_js_results.Count > 0)
		{
			string[] results = m_js_results.ToArray();
			m_js_results.Clear();
			foreach (string r in results)
				if (OnEvalJavaScriptFinished != null)
					OnEvalJavaScriptFinished(this, r);
		}
	}
}
