/*
 * Controls the create-alliance window. It keeps the chosen language in m_select_language, passes
 * the language icon and label to the view on open, and lets the language picker report a new
 * choice through action_change_language. action_can_create_btn checks the name, then the nickname,
 * and only when both pass sends the create request with that language.
 */
using System;
using System.Collections;

public class AllianceCreateCtl : WindowBaseCtl
{
	/// <summary>
	/// Language id sent with the create request; reset to 0 on each open unless the opener passes
	/// one.
	/// </summary>
	private int m_select_language;

	public override IEnumerator action_open(Hashtable map)
	{
		yield return base.StartCoroutine(base.action_open(map));
		this.m_select_language = 0;
		if (map.ContainsKey("language_id"))
		{
			this.m_select_language = (int)map["language_id"];
		}
		// Clearing first leaves only the language icon and text for the view.
		base.ClearParam(map);
		base.AddParam(map, "language_icon", DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 11));
		base.AddParam(map, "language_desc", AllianceModel.GetLanguageDesc(this.m_select_language));
		this.RenderView(map);
		yield break;
	}

	public override IEnumerator action_close(Hashtable map)
	{
		base.ClearParam(map);
		this.RenderView(map);
		yield break;
	}

	public IEnumerator action_language_change_button(Hashtable map)
	{
		Hashtable hash_table = new Hashtable();
		// The picker is opened with status 1 and the current selection.
		hash_table.Add("status", 1);
		hash_table.Add("select_id", this.m_select_language);
		MsgManager.Broadcast(MsgHelper.Action("AllianceSelectLanguage", "action_open"), hash_table);
		yield break;
	}

	public IEnumerator action_can_create_btn(Hashtable map)
	{
		string name = (string)map["create_alliance_name_insert"];
		string nickname = (string)map["create_alliance_nickname_insert"];
		string desc = (string)map["create_alliance_desc_insert"];
		EnumErrType error_type = Util.CheckInputName(name, 3);
		EnumErrType error_nickname_type = Util.CheckInputNickName(nickname);
		// Only the first failing field is reported: the name is checked before the nickname, and
		// an empty field gets its own message.
		if (error_type != EnumErrType.none)
		{
			Hashtable hash_table = new Hashtable();
			string content = string.Empty;
			if (error_type == EnumErrType.empty)
			{
				content = DocmData.GetErrorDesc(10143);
			}
			else
			{
				content = DocmData.GetErrorDesc(10008);
			}
			hash_table.Add("content", content);
			MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);
		}
		else if (error_nickname_type != EnumErrType.none)
		{
			Hashtable hash_table = new Hashtable();
			string content = string.Empty;
			if (error_nickname_type == EnumErrType.empty)
			{
				content = DocmData.GetErrorDesc(10143);
			}
			else
			{
				content = DocmData.GetErrorDesc(10148);
			}
			hash_table.Add("content", content);
			MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);
		}
		else
		{
			MdNetParam mdnp = AllianceModel.RequestCreate(name, nickname, desc, this.m_select_language);
			yield return base.StartCoroutine(NetProtocol.SyncRequest(mdnp));
			int ret = NetProtocol.GetErrCode(mdnp, true);
			// On success the new alliance window opens and both this window and the recommend
			// window close; on a non-zero code everything stays open.
			if (ret == 0)
			{
				MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), null);
				MsgManager.Broadcast(MsgHelper.Action("AllianceCreate", "action_close"), null);
				MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_close"), null);
			}
		}
		yield break;
	}

	public IEnumerator action_close_button(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), null);
		yield break;
	}

	public IEnumerator action_change_language(Hashtable map)
	{
		int language_id = 0;
		// Only a supplied language_id changes the stored selection.
		if (map.ContainsKey("language_id"))
		{
			language_id = (int)map["language_id"];
			this.m_select_language = language_id;
		}
		base.ClearParam(map);
		base.AddParam(map, "language_id", language_id);
		this.RenderView(map);
		yield break;
	}
}
