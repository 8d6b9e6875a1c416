/*
 * Drives the window that adds or renames a map bookmark. action_open works out which bookmark is
 * being edited and whether it is new, then passes the bookmark, province name and create flag to
 * the view through the map. The view edits the name and group type on its own copy.
 * action_confirm_btn reads the typed text and hands it back to the view, which sends its whole
 * bookmark to action_confirm. action_confirm checks the name, sends an add or change request
 * depending on m_is_create, and on success closes the window and notifies the user module.
 * m_is_create and m_bookmark persist between calls, so action_confirm uses the flag set by the
 * latest action_open.
 */
using System;
using System.Collections;
using UnityEngine;

public class BookmarkRenameCtl : WindowBaseCtl
{
	/// <summary>
	/// True when the bookmark does not exist yet, so confirm sends an add request instead of a
	/// change request.
	/// </summary>
	private bool m_is_create;
	private BookmarkBrief m_bookmark = default(BookmarkBrief);

	public BookmarkRenameCtl()
	{
	}

	public override IEnumerator action_init(Hashtable map)
	{
		yield return base.StartCoroutine(base.action_init(map));
		yield break;
	}

	public override IEnumerator action_open(Hashtable map)
	{
		yield return base.StartCoroutine(base.action_open(map));
		string province = string.Empty;
		// An explicit bookmark means editing an existing one. If neither key is present,
		// m_bookmark and m_is_create keep their values from the previous open.
		if (map.ContainsKey("bookmark"))
		{
			this.m_is_create = false;
			this.m_bookmark = (BookmarkBrief)map["bookmark"];
		}
		else if (map.ContainsKey("map_tile_base"))
		{
			MapTileBase tile_base = (MapTileBase)map["map_tile_base"];
			// When a bookmark for this server and tile already exists, HasMarked fills m_bookmark
			// with it and the window renames it.
			bool has_marked = BookmarkModel.HasMarked(tile_base.m_server_id, tile_base.m_tile_id, out this.m_bookmark);
			if (has_marked)
			{
				this.m_is_create = false;
			}
			else
			{
				this.m_is_create = true;
				this.SetBookmark(tile_base);
			}
			// Runs in both branches so the bookmark's position always matches the tile that opened
			// the window.
			this.m_bookmark.m_pos = tile_base.m_tile_id;
		}
		province = this.GetProvinceNameByCord(this.m_bookmark.m_coord);
		// Clearing first means only bookmark, province and is_create reach RenderView.
		this.ClearParam(map);
		this.AddParam(map, "bookmark", this.m_bookmark);
		this.AddParam(map, "province", province);
		this.AddParam(map, "is_create", this.m_is_create);
		this.RenderView(map);
		yield return false;
		yield break;
	}

	public override IEnumerator action_close(Hashtable map)
	{
		this.ClearParam(map);
		this.RenderView(map);
		yield return null;
	}

	public IEnumerator action_close_btn(Hashtable map)
	{
		this.ClearParam(map);
		yield return MsgManager.Broadcast(MsgHelper.Action("BookmarkRename", "action_close"), null);
		yield break;
	}

	public IEnumerator action_sel_friend_group_btn(Hashtable map)
	{
		this.ClearParam(map);
		this.RenderView(map);
		yield return null;
	}

	public IEnumerator action_sel_favourite_group_btn(Hashtable map)
	{
		this.ClearParam(map);
		this.RenderView(map);
		yield return null;
	}

	public IEnumerator action_sel_enemy_group_btn(Hashtable map)
	{
		this.ClearParam(map);
		this.RenderView(map);
		yield return null;
	}

	public IEnumerator action_confirm_btn(Hashtable map)
	{
		// The button's parent must hold an "input_lb" child whose text is the name typed so far.
		UITransform tran = new UITransform(((Transform)map["button"]).parent);
		this.m_bookmark.m_name = tran["input_lb"].text;
		this.ClearParam(map);
		this.AddParam(map, "input_value", this.m_bookmark.m_name);
		this.AddParam(map, "pos", this.m_bookmark.m_pos);
		this.RenderView(map);
		yield break;
	}

	public IEnumerator action_confirm(Hashtable map)
	{
		this.m_bookmark = (BookmarkBrief)map["bookmark"];
		// Trimming first means a name made only of spaces counts as empty and shows the error
		// window instead of reaching the server.
		this.m_bookmark.m_name = this.m_bookmark.m_name.Trim();
		if (string.IsNullOrEmpty(this.m_bookmark.m_name))
		{
			this.SetErrorWindow(DocmData.GetErrorDesc(10171), 0);
		}
		else
		{
			MdNetParam net_param = null;
			// The flag comes from the last action_open, not from the bookmark the view sent back.
			if (this.m_is_create)
			{
				net_param = BookmarkModel.RequestAdd(this.m_bookmark.m_pos, this.m_bookmark.m_type, this.m_bookmark.m_name, this.m_bookmark.m_sid);
			}
			else
			{
				net_param = BookmarkModel.RequestChange(this.m_bookmark.m_pos, this.m_bookmark.m_type, this.m_bookmark.m_name, this.m_bookmark.m_sid);
			}
			// Waits for the response before reading the error code. On any nonzero code the window
			// stays open.
			yield return base.StartCoroutine(NetProtocol.SyncRequest(net_param));
			int err_code = NetProtocol.GetErrCode(net_param, true);
			if (err_code == 0)
			{
				MsgManager.Broadcast(MsgHelper.Action("BookmarkRename", "action_close"), new Hashtable());
				MsgManager.Broadcast(MsgHelper.Action("user", "bookmark_rename"), new Hashtable());
			}
		}
		yield break;
	}

	private string GetProvinceNameByCord(Coord coord)
	{
		int num = CityModel.CoordToProvince(coord);
		DocmBaseData.Province val = default(DocmBaseData.Province);
		string result;
		// Falls back to the literal "fake_province" when no province matches the coordinate.
		if (DocmData.TryGetProvinceById(num, ref val))
		{
			result = val.name;
		}
		else
		{
			result = "fake_province";
		}
		return result;
	}

	/// <summary>
	/// Fills defaults for a new bookmark: group type 1, which the view shows as the favourite
	/// group, and a name chosen by the tile's server type.
	/// </summary>
	private void SetBookmark(MapTileBase tile_base)
	{
		MapModel.UpdateTileNameDesc(ref tile_base);
		this.m_bookmark.m_coord = tile_base.m_tile_coord;
		this.m_bookmark.m_pos = tile_base.m_tile_id;
		this.m_bookmark.m_type = 1;
		this.m_bookmark.m_sid = tile_base.m_server_id;
		if (tile_base.m_server_type == 1)
		{
			this.m_bookmark.m_name = tile_base.m_owner_name;
		}
		else if (tile_base.m_server_type == 0 || tile_base.m_server_type == 7)
		{
			this.m_bookmark.m_name = MapModel.TileName(tile_base.m_tile_type);
		}
		else if (tile_base.m_server_type == 8)
		{
			this.m_bookmark.m_name = ManorModel.GetManorName(tile_base);
		}
		else if (tile_base.m_server_type == 10)
		{
			this.m_bookmark.m_name = DocmData.GetLabel(33189);
		}
		else if (tile_base.m_server_type == 11)
		{
			this.m_bookmark.m_name = tile_base.m_tile_name;
		}
		else
		{
			string text = string.Empty;
			// Builds "name&level" as escape arguments. For example, tile name "Fort" at level 5
			// gives "Fort&5".
			text = tile_base.m_tile_name + '&' + tile_base.m_tile_level;
			this.m_bookmark.m_name = DocmData.GetEscLabel(3, text);
		}
	}

	private void SetErrorWindow(string content, int status = 0)
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("status", status);
		hashtable.Add("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hashtable);
	}
}
