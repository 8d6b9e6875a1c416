/*
 * Handles clicks in the landmark guide window; each picture or coordinate label moves the camera
 * to a world-map spot and then closes the window. Button handlers get the clicked Transform under
 * the "button" key. Picture buttons are told apart by their parent's name, and label buttons by
 * parsing the text of a nearby label. Closing always goes through a broadcast of "action_close" to
 * this window's own plugin, so the base close coroutine and RenderView run in the usual order.
 */
using UnityEngine;
using System.Collections;

public class MapManorGuideCtl : WindowBaseCtl {

	public static void Init() {
		
	}

	#region action
	
	private IEnumerator action_init(Hashtable hash_param) {
		yield return StartCoroutine(base.action_init(hash_param));
	}
	
	public override IEnumerator action_open(Hashtable hash_param) {
		yield return StartCoroutine(base.action_open(hash_param));
		
		RenderView(hash_param);
	}
	
	public override IEnumerator action_close(Hashtable hash_param) {
		yield return StartCoroutine(base.action_close(hash_param));
		RenderView(hash_param);
	}


	/// <summary>
	/// The window is not closed here; the action_close broadcast lets the shared close path run.
	/// </summary>
	public IEnumerator action_close_btn(Hashtable hash_param) {

		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
		yield break;
	}


	public IEnumerator action_img_btn(Hashtable hash_param)
	{

		Transform btn = (Transform)hash_param["button"];         
		
		// The parent named V1 jumps to a fixed position id instead of an entry of
		// MAP_IDOL_POS_LIST.
		if  (btn.parent.name == "V1")
		{
			GuideJump(2500600);
			yield break;
		} 
		
		// Other parents are named "P" plus a number. The loop acts only when i equals index - 1,
		// so "P2" gives index 2 and jumps to MAP_IDOL_POS_LIST[1]. An index of 0 or less jumps
		// nowhere.
		int index = int.Parse(btn.parent.name.Replace("P", string.Empty));
		
		for (int i = 0; i < index; i++) 
		{
			if (i+ 1 == index)
			{
				GuideJump(Const.MAP_IDOL_POS_LIST[i]);
			}
		}
		
		yield break;
	}

	public IEnumerator action_lb_btn(Hashtable hash_param)
	{
		Transform btn = (Transform)hash_param["button"];    
		
		// The coordinate label is looked up under the button's grandparent, not under the button
		// itself.
		Transform lb_trans = Util.GetTrans(btn.parent.parent, "lb_btn");
		
		HandelClickMsg(lb_trans);
		
		yield break;
	}

	private void HandelClickMsg(Transform lb_trans)
	{		
		if(null == lb_trans)
		{
			Debuger.LogError("lb_trans null!");
			return;
		}
		
		string content = lb_trans.GetComponent<UILabel>().text; 
		// Spaces and newlines are stripped, then the text is split on ':'. For example, "K:12,
		// X:300, Y:450" becomes ["K", "12,X", "300,Y", "450"], so cutting each part at its first
		// comma gives k "12", x "300" and y "450".
		string[]   arr = content.Replace(" ", string.Empty).Replace("\n", string.Empty).Split(":"[0]);
		string x_str = arr[2].Split(","[0])[0];
		string y_str = arr[3].Split(","[0])[0];
		string k_str = arr[1].Split(","[0])[0];
		kindom_jump(x_str , y_str , k_str);
	}

	#endregion

	void kindom_jump( string x_str , string y_str, string k_str)
	{
		// A field whose text does not parse stays 0, because TryParse writes 0 on failure.
		int x = 0,y = 0, k = 0;
		
		int.TryParse(x_str , out x);		
		int.TryParse(y_str , out y);		
		int.TryParse(k_str , out k);       

			// The window closes only when the switch to the world map reports success.
			if (MdUtil.SwitchToWorldMap(k,x , y))
			{
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
			}
	}

	/// <summary>
	/// Converts a position id to map coordinates on the current map server. It then closes the
	/// window whatever SwitchToWorldMap returns.
	/// </summary>
	private void GuideJump(int  pos)
	{
		Coord coord  = CityModel.IdToCoord(pos);
		int svr_id   = MapModel.GetMapSvrId();
		MdUtil.SwitchToWorldMap(svr_id, coord.m_x, coord.m_y);                         
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
	}
}
