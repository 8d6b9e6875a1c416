/*
 * Static helpers for advertisement list items. GetAdItemObject instantiates the prefab variant for
 * a numeric ad type under a parent. SetAdvItemValue fills that item's background, description,
 * button and title from an AdvDetail. OnClickHandle turns a click into a MsgManager broadcast.
 * Type 0 carries an AllianceBrief in m_obj_param, types 1 and 2 broadcast the detail's own button
 * action, and other types use the generic adv actions. Filling and clicking both end in
 * broadcasts, so listeners can add per-type behaviour.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 广告公共接口实现
/// </summary>
public class AdvUtil : MonoBehaviour
{
	public static string adv_item_name = "adv_item";
	public static string m_item_path = "prefab/ui/ui_use_item/";

	/// <summary>
	/// 广告点击事件处理
	/// </summary>
	public static void OnClickHandle(Transform m_trans,AdvDetail adv_detail)
	{
		//adv_detail m_param_obj是上一级传进来的附带值，广告入口返回是null
		Debug.Log(m_trans.name+"---OnClickHandle");
		Hashtable hash = new Hashtable();
		switch(adv_detail.m_type){
		//军团广告
		case 0:
			// Type 0 requires m_obj_param to be an AllianceBrief; any other object makes this cast
			// throw InvalidCastException.
			AllianceBrief tempObj = (AllianceBrief)adv_detail.m_obj_param;
			hash.Clear();
			hash.Add("alliance_brief",tempObj);
			MsgManager.Broadcast(adv_detail.m_btn_action,hash);
			break;

		//支持外链广告
		case 1:
			MsgManager.Broadcast(adv_detail.m_btn_action,null);
			break;
		//支持内链广告
		case 2:
			MsgManager.Broadcast(adv_detail.m_btn_action,null);
            break;
		//纯广告(点击无任何事件)
		default:
			hash.Clear();
			hash.Add("adv_detail",adv_detail);
			// Types outside 0 to 2 ignore m_btn_action and broadcast the fixed adv clickhandle
			// action, passing the whole detail for listeners to inspect.
			MsgManager.Broadcast(MsgHelper.Action("adv","clickhandle"),hash);
			break;
		}
	}

	/// <summary>
	/// 填充值到界面
	/// </summary>
	public static void SetAdvItemValue(Transform m_trans,AdvDetail adv_detail)
	{
		Debug.Log(m_trans.name+"---SetAdvItemValue");
		TransContainer container = new TransContainer(m_trans);
		//base data
		container["adv_info_content_root"]["adv_bg"].icon = adv_detail.m_bg_icon;
		container["adv_info_content_root"]["adv_desc"].text = adv_detail.m_content;
		//default、没有管理权限的点击层不可见
		container["adv_info_content_root"]["adv_click_btn"].alpha = 1;
		container["adv_info_content_root"]["adv_click_btn"]["btn_lb"].text = adv_detail.m_btn_doc;
		AllianceBrief self_brief = AllianceModel.GetSelfAllianceBrief();
		if (adv_detail.m_type == 0)
		{
			self_brief = (AllianceBrief)adv_detail.m_obj_param;
			//是自己的军团广告并且有管理权限
			if (self_brief.m_id == UserData.GetAllianceId() && 
			    AllianceModel.CanManageAlliance())
			{
				container["adv_info_content_root"]["adv_click_btn"].alpha = 0;
			}
		}

		//different data set
		switch(adv_detail.m_type)
		{
		//标题是军团名-军团简称 军团icon可以用
		case 0:
			AllianceBrief tempObj = (AllianceBrief)adv_detail.m_obj_param;
			// The title template receives the nick name and name joined by '&', e.g. nick ABC and
			// name Legion give "ABC&Legion".
			container["adv_info_content_root"]["adv_title"].text = DocmData.GetEscLabel(adv_detail.m_title,tempObj.m_nick_name+"&"+tempObj.m_name);
			container["adv_info_content_root"]["adv_img"].icon = tempObj.m_flag_small_icon_name;
			break;

		//支持外链广告
		case 1:
			container["adv_info_content_root"]["adv_title"].text = adv_detail.m_title;
			break;
		//支持内链广告
		case 2:
			container["adv_info_content_root"]["adv_title"].text = adv_detail.m_title;
			break;
		}
		
		
		
		Hashtable hash = new Hashtable();
		hash.Add("adv_detail",adv_detail);
		hash.Add("trans",m_trans);
		// The broadcast runs after the common fields are set, so listeners receive a filled item
		// together with its transform.
		MsgManager.Broadcast(MsgHelper.Action("adv","set_item_value"),hash);
	}
	
	/*
	 * 获取子对象
	 * */
	public static GameObject GetAdItemObject(int type, int layer, Transform parent)
	{
		//加载预设对象
		GameObject adv_item_object = ResourceManager.LoadInstantiate(m_item_path + adv_item_name+"_"+type);
		//创建出来的游戏对象赋值与父对象
		if(adv_item_object != null)
		{
			// For type 3 the prefab path is prefab/ui/ui_use_item/adv_item_3; a failed load
			// returns null and skips this setup.
			adv_item_object.transform.parent = parent;
			adv_item_object.transform.name = Util.AddParam(type) + adv_item_name;
			// Scale and position are reset after reparenting, so the item sits at the parent's
			// origin at unit scale.
			adv_item_object.transform.localScale = Vector3.one;
			adv_item_object.transform.localPosition = Vector3.zero;
			Util.SetLayer(adv_item_object, layer);
		}
		return adv_item_object;
	}
}
