/*
 * Controls the bounty window, which has a main page and a detail page. m_page_state records which
 * page is showing (0 main, 1 detail) so a refresh redraws the same page. Init must be called once
 * to register a static listener for server bounty updates. That listener forwards action_refresh
 * to the window only while it is active. Every page action first checks BountyModel.HasBounty and
 * closes the window instead of rendering when there is none. Page changes go through broadcasts to
 * this plugin's own actions rather than direct calls.
 */
using System;
using System.Collections;

public class BountyCtl : WindowBaseCtl
{
	/// <summary>
	/// Set by the two page actions and read only by action_refresh.
	/// </summary>
	private int m_page_state;

	public BountyCtl()
	{
	}

	public static void Init()
	{
		MsgManager.AddListener(MsgHelper.Action("data", "action_svr_bounty_update"), new Callback<Hashtable>(BountyCtl.action_svr_bounty_update));
	}

	private IEnumerator action_init(Hashtable hash_param)
	{
		yield return base.StartCoroutine(base.action_init(hash_param));
		yield break;
	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return base.StartCoroutine(base.action_open(hash_param));
		if (!BountyModel.HasBounty())
		{
			MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), new Hashtable());
		}
		else
		{
			this.RenderView(hash_param);
		}
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return base.StartCoroutine(base.action_close(hash_param));
		this.RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_main_bounty_page(Hashtable hash_param)
	{
		if (!BountyModel.HasBounty())
		{
			MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), new Hashtable());
		}
		else
		{
			this.m_page_state = 0;
			BountyDetail bounty_detail = BountyModel.GetBountyDetail();
			// re_pos defaults to true when the caller gives no value. Only action_refresh passes
			// false, so a server update redraws the page without resetting its position.
			bool re_pos = !hash_param.ContainsKey("re_pos") || (bool)hash_param["re_pos"];
			this.AddParam(hash_param, "bounty_detail", bounty_detail);
			this.AddParam(hash_param, "re_pos", re_pos);
			this.RenderView(hash_param);
		}
		yield break;
	}

	public IEnumerator action_main_bounty_page_back_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), new Hashtable());
		this.RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_help_info_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		// The help window is opened with a source type of 47 and no other arguments.
		param.Add("src_type", 47);
		MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), param);
		this.RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_bounty_info_root(Hashtable hash_param)
	{
		// Clicking the info area and the check-detail button both lead to the detail page.
		MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_bounty_detail_page"), new Hashtable());
		this.RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_check_bounty_detail_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_bounty_detail_page"), new Hashtable());
		this.RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_bounty_detail_page(Hashtable hash_param)
	{
		if (!BountyModel.HasBounty())
		{
			MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), new Hashtable());
		}
		else
		{
			this.m_page_state = 1;
			BountyDetail bounty_detail = BountyModel.GetBountyDetail();
			bool re_pos = !hash_param.ContainsKey("re_pos") || (bool)hash_param["re_pos"];
			this.AddParam(hash_param, "bounty_detail", bounty_detail);
			this.AddParam(hash_param, "re_pos", re_pos);
			this.RenderView(hash_param);
		}
		yield break;
	}

	public IEnumerator action_bounty_detail_page_back_btn(Hashtable hash_param)
	{
		// Back from the detail page returns to the main page rather than closing the window.
		MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_main_bounty_page"), new Hashtable());
		this.RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_refresh(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		param.Add("re_pos", false);
		// Any state other than 0 is treated as the detail page.
		if (this.m_page_state == 0)
		{
			MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_main_bounty_page"), param);
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_bounty_detail_page"), param);
		}
		this.RenderView(hash_param);
		yield break;
	}

	private static void action_svr_bounty_update(Hashtable hash_param)
	{
		// Updates that arrive while the window is not active are ignored.
		if (WindowManager.GetAtive("Bounty"))
		{
			MsgManager.Broadcast(MsgHelper.Action("Bounty", "action_refresh"), hash_param);
		}
	}
}
