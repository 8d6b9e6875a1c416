/*
 * Shows a guide warning window with a text and an optional callback message name, and handles its
 * continue button. When a callback is set and the current scene is not "FreeMap", continuing
 * switches to the main scene and polls until the scene change ends. Only then does it broadcast
 * the callback and close its own plugin. The shared flag m_change_scene is set by
 * action_continue_btn and cleared by action_changed_scene_end, which Init wires to Cloud's
 * action_close message.
 */
using UnityEngine;
using System.Collections;

public class GuideWarningCtl : WindowBaseCtl
{
	public GuideWarningCtl()
	{
	}
	
	public static void Init()
	{
        // Without this listener nothing shown clears m_change_scene, so action_continue_btn would
        // poll forever after a scene switch.
        MsgManager.AddListener(MsgHelper.Action("Cloud", "action_close"), MsgHelper.Action("GuideWarning", "action_changed_scene_end"), false);
	}
		
	private IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
	}
	
	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		// m_call_back is only overwritten when the key is present, so a previous open's callback
		// carries over otherwise.
		if (hash_param.Contains("call_back"))
		{
			m_call_back = (string)hash_param["call_back"];
		}
		string text = string.Empty;
		if (hash_param.Contains("text"))
		{
			text = (string)hash_param["text"];
		}
		if (hash_param.Contains("layer"))
		{
			// The caller's layer value is replaced by true; the view only tests whether the key
			// exists.
			AddParam(hash_param, "layer", true);
		}
		AddParam(hash_param, "text", text);
		RenderView(hash_param);
	}
	
	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		RenderView(hash_param);
	}
	
 	public IEnumerator action_continue_btn(Hashtable hash_param)
	{
		// For example, with a callback set while in any scene other than FreeMap, the flag is
		// raised and the loop below waits for the scene change to finish.
		if (m_call_back != string.Empty && SceneManager.GetCurScene() != "FreeMap")
		{
			m_change_scene = true;
			MdUtil.SwitchToMainScene();
		}
		while (m_change_scene)
		{
			yield return new WaitForSeconds(0.1f);
		}
		// The callback fires after any scene switch has finished, and then this window closes
		// itself.
		MsgManager.Broadcast(m_call_back, new Hashtable());
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		RenderView(hash_param);
	}
	
	public IEnumerator action_changed_scene_end(Hashtable param)
	{
		m_change_scene = false;
		yield break;
	}
	
	private bool m_change_scene = false;
	private string m_call_back = string.Empty;
}
