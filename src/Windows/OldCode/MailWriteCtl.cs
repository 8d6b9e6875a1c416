/*
 * Controls the mail compose window by reading the caller's open parameters, turning them into a
 * fixed set of keys, and passing them to the view to render. Type 4 locks the recipient to a fixed
 * label. Its iap_content is kept in a field so the send button can pass it to the view. The close,
 * send, input and background actions clear the map and re-render, and confirm-close broadcasts
 * this window's own close action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MailWriteCtl : WindowBaseCtl
{
	private string iap_content;
	private int m_send_type;

	public override IEnumerator action_init(Hashtable map){ 
		yield return StartCoroutine(base.action_init(map));
	}

	public override IEnumerator action_open(Hashtable map){
		yield return StartCoroutine(base.action_open(map));
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		
		string address = string.Empty;
		string title = string.Empty;
		string content = string.Empty;
		bool is_re = false;
		bool can_addr_edit = true;
		string call_back = string.Empty;
		string plugin_name = string.Empty;
		Hashtable call_back_param = new Hashtable();
		int uid = -1;

        iap_content = string.Empty;
		if(map.ContainsKey("uid"))
		{
			uid = (int)map["uid"];
		}

        if (map.ContainsKey("type"))
        {
            m_send_type = (int)map["type"];
			// Type 4 sets a fixed address label that cannot be edited. It drops address_list and
			// can_addr_edit so that the later steps cannot override them.
			if(m_send_type == 4)
			{
				address = DocmData.GetLabel(63022);
				can_addr_edit = false;
				if(map.ContainsKey("address_list")) {
					map.Remove("address_list");
				}
				if(map.ContainsKey("can_addr_edit")) {
					map.Remove("can_addr_edit");
				}
			}
        }
        else
        {
            m_send_type = 0;
        }

        if (map.Contains("iap_content")) {
            iap_content = (string)map["iap_content"];
        }

		// Each name is put in with a leading ";" and the first one is then removed, e.g. ["a","b"]
		// becomes ";a;b" and then "a;b".
		if (map.ContainsKey("address_list"))
		{
			List<string> address_list = new List<string>();
			address_list = (List<string>)map["address_list"];
			
			foreach(string name in address_list)
			{
				address = address + ";" + name;
			}
			if (!string.IsNullOrEmpty(address))
			{
				address = address.Substring(1);
			}
		}
		
		if (map.ContainsKey("is_re"))
		{
			is_re = (bool)map["is_re"];
		}

		if (map.ContainsKey("content"))
		{
			content = (string)map["content"];
		}

		// When from and to are both given, the content is wrapped in label 46007, filled with
		// "from&to", and label 46008; type 4 skips this.
		if (map.ContainsKey("from") && map.ContainsKey("to") && m_send_type != 4)
		{
			string param = (string)map["from"] + '&' + (string)map["to"];
			content = DocmData.GetEscLabel(46007, param) + '\n' + content + '\n' + DocmData.GetLabel(46008) + '\n';
		}
		
		if (map.ContainsKey("can_addr_edit"))
		{
			can_addr_edit = (bool)map["can_addr_edit"];
		}
		
		if (map.ContainsKey("call_back"))
		{
			call_back = (string)map["call_back"];
		}
		
		if (map.ContainsKey("call_back_param"))
		{
			call_back_param = (Hashtable)map["call_back_param"];
		}

		// The outgoing map holds only these keys; title, is_re and plugin_name are read above but
		// are not passed on.
		ClearParam(map);
		AddParam(map, "type", m_send_type);
		AddParam(map, "address", address);
		AddParam(map, "content", content);
		AddParam(map, "can_addr_edit", can_addr_edit);
		AddParam(map, "call_back", call_back);
		AddParam(map, "call_back_param", call_back_param);
		AddParam(map, "uid", uid);
		RenderView(map);
        yield return false;
	}
	
	public override IEnumerator action_close(Hashtable map){
		ClearParam(map);
		RenderView(map);
		yield return null;
	}

	public IEnumerator action_close_btn(Hashtable map){
		ClearParam(map);
		RenderView(map);
		yield break;
	}

	public IEnumerator action_confirm_close(Hashtable map){
		ClearParam(map);
		yield return MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_close"), null);		
	}

	/// <summary>
	/// Gives the view the send type, plus the stored iap_content when the type is 4 and that
	/// content is not empty.
	/// </summary>
	public IEnumerator action_send_btn(Hashtable map){
		ClearParam(map);
		AddParam(map, "type", m_send_type);
        if (m_send_type == 4 && iap_content != string.Empty)
        {
            AddParam(map, "iap_content", iap_content);
        }
		RenderView(map);
		yield return false;
	}

	public IEnumerator action_to_input_sp(Hashtable map){
		ClearParam(map);
		RenderView(map);
        yield return false;
    }

    public IEnumerator action_black_bg(Hashtable map)
    {
        ClearParam(map);
        RenderView(map);
        yield break;
    }
}
