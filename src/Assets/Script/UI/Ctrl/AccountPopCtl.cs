/*
 * Drives the account pop-up window. action_open reads the caller's hash_param and copies the
 * entries the view needs back in through AddParam. It also stores which message names and payload
 * tables the center, left and right buttons should fire, then calls RenderView. The button actions
 * later broadcast those stored names through MsgManager, so an open must come before any button
 * press. Each open overwrites only the callbacks for the layout it picks, so the other buttons
 * keep what an earlier open stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 账户窗口Ctrl
/// </summary>
public class AccountPopCtl:WindowBaseCtl {
    /// <summary>
    /// Message names broadcast by the button actions. They are set in action_open and kept until a
    /// later open picks the same layout.
    /// </summary>
    private string m_center_btn_callback;
    private string m_left_btn_callback;
    private string m_right_btn_callback;

    /// <summary>
    /// Payloads sent with those messages; null means the message goes out with no payload. On open
    /// each one is reset to null when the caller gives none, so a payload from an earlier open is
    /// not sent again.
    /// </summary>
    private Hashtable m_center_btn_callback_param;
    private Hashtable m_left_btn_callback_param;
    private Hashtable m_right_btn_callback_param;
	private IEnumerator action_init(System.Collections.Hashtable hash_param) {
		yield return StartCoroutine (base.action_init (hash_param));
		yield break;
	}
    
	public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
	    // status is copied even when absent, because the Hashtable indexer returns null for a
	    // missing key.
	    AddParam(hash_param, "status", hash_param["status"]);
		// Without page_state nothing below runs, so the view is not rendered on open at all.
		if (hash_param.ContainsKey("page_state")) {
			if (hash_param.ContainsKey ("window_depth")) {
				AddParam (hash_param, "window_depth", hash_param ["window_depth"]);
			} else {
				// The depth defaults to 0 when the caller gives none.
				AddParam (hash_param, "window_depth", (int)0);
			}
			AddParam(hash_param, "page_state", hash_param["page_state"]);
			// The stored value must be a boxed int; any other type makes this unboxing cast throw.
			int page_state = (int)hash_param["page_state"];
			// Key presence is tested before page_state. A caller that supplies the full
			// center-button set therefore gets the single-button layout whatever page_state says.
			// title_desc is optional here.
			if (hash_param.ContainsKey("center_desc") && hash_param.ContainsKey("center_btn_desc") && hash_param.ContainsKey("center_btn_callback")) {
                AddParam(hash_param, "center_desc", hash_param["center_desc"]);
                AddParam(hash_param, "center_btn_desc", hash_param["center_btn_desc"]);
				if(hash_param.ContainsKey("title_desc")){
                    AddParam(hash_param, "title_desc", hash_param["title_desc"]);	
				}
                
                
				if (hash_param.ContainsKey ("center_btn_callback_param")) {
                    m_center_btn_callback_param = (Hashtable)hash_param["center_btn_callback_param"];
				} else {
					m_center_btn_callback_param = null;
				}
                m_center_btn_callback = (string)hash_param["center_btn_callback"];

				RenderView (hash_param);
			} else if (hash_param.ContainsKey("center_desc") && hash_param.ContainsKey("left_btn_desc") && hash_param.ContainsKey("right_btn_desc") && hash_param.ContainsKey("left_btn_callback") && hash_param.ContainsKey("right_btn_callback")) {
				AddParam(hash_param, "center_desc", hash_param["center_desc"]);
				AddParam(hash_param, "left_btn_desc", hash_param["left_btn_desc"]);
				AddParam(hash_param, "right_btn_desc", hash_param["right_btn_desc"]);
				if(hash_param.ContainsKey("title_desc")){
					AddParam(hash_param, "title_desc", hash_param["title_desc"]);
				}
				if (hash_param.ContainsKey ("left_btn_callback_param")) {
					m_left_btn_callback_param = (Hashtable)hash_param["left_btn_callback_param"];
				} else {
					m_left_btn_callback_param = null;
				}
				if (hash_param.ContainsKey ("right_btn_callback_param")) {
					m_right_btn_callback_param = (Hashtable)hash_param["right_btn_callback_param"];
				} else {
					m_right_btn_callback_param = null;
				}
				m_left_btn_callback = (string)hash_param["left_btn_callback"];
				m_right_btn_callback = (string)hash_param["right_btn_callback"];
				
				RenderView (hash_param);						
			} else if (page_state == (int)AccountCommonEnum.AccountOption.LOG_ACCOUNT) {
                List<MultiDeviceBrief> multi_device_brief_list = AccountModel.GetMultiDeviceBriefList();
                AddParam(hash_param, "multi_device_brief_list", multi_device_brief_list);
				RenderView (hash_param);
			} else if(page_state == (int)AccountCommonEnum.AccountOption.CHANGE_LOG_ACCOUNT){
				// Unlike the two-button branch, no keys are required here. A missing
				// left_btn_callback or right_btn_callback reads as null and is stored as null.
				if (hash_param.ContainsKey ("left_btn_callback_param")) {
					m_left_btn_callback_param = (Hashtable)hash_param["left_btn_callback_param"];
				} else {
					m_left_btn_callback_param = null;
				}
				if (hash_param.ContainsKey ("right_btn_callback_param")) {
					m_right_btn_callback_param = (Hashtable)hash_param["right_btn_callback_param"];
				} else {
					m_right_btn_callback_param = null;
				}
				m_left_btn_callback = (string)hash_param["left_btn_callback"];
				m_right_btn_callback = (string)hash_param["right_btn_callback"];
				RenderView(hash_param);
			}
		}
        yield break;
	}
    
	public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
        yield break;
	}

	/// <summary>
	/// The incoming hash_param is ignored. The message name and payload stored by the last
	/// action_open are broadcast instead.
	/// </summary>
	public IEnumerator action_left_btn(Hashtable hash_param) {		
		if (m_left_btn_callback_param != null) {
			MsgManager.Broadcast (m_left_btn_callback, m_left_btn_callback_param);
		} else {
			MsgManager.Broadcast (m_left_btn_callback, null);
		}
		yield break;
	}
    public IEnumerator action_right_btn(Hashtable hash_param)
	{
		if (m_right_btn_callback_param != null) {
			MsgManager.Broadcast (m_right_btn_callback, m_right_btn_callback_param);
		} else {
			MsgManager.Broadcast (m_right_btn_callback, null);
		}
        yield break;
	}
	public IEnumerator action_close_btn(Hashtable hash_param) {
		// Closing goes through a broadcast of this plugin's action_close message rather than a
		// direct call. The view is then rendered with the click's parameters.
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), null);
		RenderView (hash_param);
		yield break;
	}
	public IEnumerator action_enter_btn(Hashtable hash_param) {
		if (m_center_btn_callback_param != null) {
			MsgManager.Broadcast (m_center_btn_callback, m_center_btn_callback_param);
		} else {
			MsgManager.Broadcast (m_center_btn_callback, null);
		}
		yield break;
	}
}
