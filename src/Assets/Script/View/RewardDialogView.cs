/*
 * Shows a small reward tooltip anchored to a tapped widget. view_open fills in the name,
 * description and icons for the Reward in "reward", then places the dialog next to the widget
 * passed in "trans". Placement splits the screen into quadrants around its center. It puts an
 * arrow below or above the widget and shifts the dialog box sideways toward the screen center.
 * While the view is active, any touch or mouse press broadcasts action_close for RewardDialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RewardDialogView : WindowBaseView {

	const float dialog_bg_x_offset = 90f;
	const float dialog_bg_y_offset = 90f;
	const float dialog_arrow_y_offset = 1.5f;
	const float dialog_arrow_x_min_offset = 25f;
	const float dialog_arrow_x_max_offset = 110f;
	const float arrow_y_up_offset = 12f;
	const float arrow_y_down_offset = 13f;

	public override IEnumerator view_open (Hashtable map)
	{
		m_ui_container[m_trans].active = true;
		Reward rd = (Reward)map["reward"];
		Transform trans = (Transform)map["trans"];
		// Content is filled before SetPosition because the position math measures the bounds of
		// common_info, and those depend on the text and icons set here.
		SetRewardDialog(rd);
		SetPosition(trans);
		yield break;
	}

	public override IEnumerator view_close (Hashtable map)
	{
		m_ui_container[m_trans].active = false;
		yield break;
	}

	void SetRewardDialog(Reward reward)
	{
		string reward_type_desc = string.Empty;
		DocmData.TryGetRewardsById(reward.m_type.ToString(), ref reward_type_desc);
		// The description is prefixed with the text looked up for the reward's type id; it starts
		// empty and is used as the lookup leaves it.
		m_ui_container["item_desc"].text = reward_type_desc + ": " + reward.m_desc;
		m_ui_container["item_name"].text = reward.m_name;
		// Type-0 rewards that are equipment chests show the first chest reward's icon and quality
		// instead of their own, and hide normal_bg.
		if(reward.m_type == 0 && ItemModel.IsEquipmentChest(reward.m_id))
		{
			Chest box = ItemModel.GetChestById((int)reward.m_id);
			m_ui_container["box_icon"].icon = box.m_reward_list[0].m_icon_name;
			m_ui_container["box_icon"].limit_tex_size = 100.0f;
			m_ui_container["quality_icon"].icon = box.m_reward_list[0].m_quality_icon;
			m_ui_container["normal_bg"].active = false;
		}
		else
		{
			m_ui_container["box_icon"].icon = reward.m_big_icon_name;
			m_ui_container["box_icon"].limit_tex_size = 100.0f;
		  // Special rewards keep sp_reward visible; for crystal ones (types 24 and 35) the quality
		  // icon is hidden, and the others show it and hide normal_bg. Non-special rewards hide
		  // sp_reward.
		  if(RewardUtil.IsSpecialRewardType(reward))
		  {
				if(IsCrystalReward(reward))
				{
					m_ui_container["quality_icon"].active = false;
				}
				else
				{
					m_ui_container["quality_icon"].icon = reward.m_quality_icon;
					m_ui_container["normal_bg"].active = false;					
				}
		  }
		  else
		  {
				m_ui_container["sp_reward"].active = false;
		  }
		}
	} 
	
	bool IsCrystalReward(Reward reward)
	{
		return  reward.m_type == 24 ||
				reward.m_type == 35;	
	} 
	
	void Update()
	{
		if(Input.touchCount > 0 )
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				 MsgManager.Broadcast(MsgHelper.Action("RewardDialog", "action_close"), null);
			}
		}


		// Either the left or the right mouse button closes the dialog, in addition to the touch
		// check above.
		if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
		{
			 MsgManager.Broadcast(MsgHelper.Action("RewardDialog", "action_close"), null);
		}
	}		

	void SetPosition(Transform trans)
	{
		Camera bg_camera = m_camera_obj.m_camera.GetComponent<Camera>();
		Camera ui_camera = UICamera.currentCamera;

		// Without a current UI camera the widget's screen position cannot be computed, so the
		// dialog is closed instead of placed.
		if(ui_camera == null)
		{
			Debug.LogError("UICamera currentCamera is null");
			MsgManager.Broadcast(MsgHelper.Action("RewardDialog", "action_close"),null);
			return ;
		}

		Vector3 top_left_pos = new Vector3(0, Screen.height, 0);
		Vector3 bottom_right_pos = new Vector3(Screen.width, 0, 0);
		Vector3 screen_middle_pos = (top_left_pos + bottom_right_pos) / 2;  


		Bounds bound = NGUIMath.CalculateAbsoluteWidgetBounds( trans );
		Vector3 screen_pos = ui_camera.WorldToScreenPoint( bound.center);


		// bg is hidden while measuring so the first bounds cover only the content. bg is then
		// centered on that content, and the bounds are measured again with bg included.
		m_ui_container["common_info"]["bg"].active = false;
		Bounds src_bound = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["common_info"].transform);
		m_ui_container["common_info"]["bg"].active = true;



		m_ui_container["common_info"]["bg"].transform.localPosition = new Vector3(
			src_bound.center.x , 
			src_bound.center.y , 
			0);

		//设置dialog的位置
		src_bound = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["common_info"].transform);

		int pos_type = 0 ;

		// Screen y grows upward, so pos_type 1 is upper right, 2 is upper left, 3 is lower left
		// and 4 is lower right. A point exactly on a center line counts as upper or left.
		if(screen_pos.x > screen_middle_pos.x && screen_pos.y >= screen_middle_pos.y)
		{
			pos_type = 1;
		}
		else if(screen_pos.x <= screen_middle_pos.x && screen_pos.y >= screen_middle_pos.y)
		{
			pos_type = 2;
		}
		else if(screen_pos.x <= screen_middle_pos.x && screen_pos.y < screen_middle_pos.y)
		{
			pos_type = 3;
		}
		else
		{
			pos_type = 4;
		}

		Vector3 dialog_pos = Vector3.zero;
		switch(pos_type)
		{
			case 1:
			{
				// In the upper half the arrow sits below the widget: it is moved down by the
				// bound's half height and then by arrow_y_up_offset, left unrotated, and the
				// dialog hangs below it.
				m_ui_container["arrow_bg"].transform.position = bg_camera.ScreenToWorldPoint(screen_pos) + Vector3.down * bound.extents.y;
				m_ui_container["arrow_bg"].transform.localPosition -= Vector3.up * arrow_y_up_offset;
				m_ui_container["arrow_bg"].transform.localEulerAngles = new Vector3(0, 0 , 0);
				
				// InverseLerp clamps to 0..1, so the shift runs from 25 to 110, plus 80. Example
				// on a 1280x720 screen with the widget at x 900: rate = 260/640 = 0.406 and shift
				// = 25 + 0.406*85 + 80 = 139.5, so the dialog is placed that far left of the
				// arrow.
				float rate_x = Mathf.InverseLerp(screen_middle_pos.x, bottom_right_pos.x, screen_pos.x);
				float dialog_arrow_x = dialog_arrow_x_min_offset + rate_x * (dialog_arrow_x_max_offset - dialog_arrow_x_min_offset) + 80f;

				dialog_pos = new Vector3(m_ui_container["arrow_bg"].transform.localPosition.x - dialog_arrow_x, 
					(m_ui_container["arrow_bg"].transform.localPosition.y - dialog_arrow_y_offset - src_bound.extents.y) - src_bound.center.y + 2,
					0);
			}
			break;
			case 2:
			{ 
				m_ui_container["arrow_bg"].transform.position = bg_camera.ScreenToWorldPoint(screen_pos) + Vector3.down * bound.extents.y;
				m_ui_container["arrow_bg"].transform.localPosition -= Vector3.up * arrow_y_up_offset;
				m_ui_container["arrow_bg"].transform.localEulerAngles = new Vector3(0, 0 , 0);

				// Interpolating toward top_left_pos.x, which is 0, makes the rate grow as the
				// widget nears the left edge; the dialog then goes right of the arrow.
				float rate_x = Mathf.InverseLerp(screen_middle_pos.x, top_left_pos.x, screen_pos.x);
				float dialog_arrow_x = dialog_arrow_x_min_offset + rate_x * (dialog_arrow_x_max_offset - dialog_arrow_x_min_offset) + 70f;

				dialog_pos = new Vector3(m_ui_container["arrow_bg"].transform.localPosition.x + dialog_arrow_x, 
					(m_ui_container["arrow_bg"].transform.localPosition.y - dialog_arrow_y_offset - src_bound.extents.y)  - src_bound.center.y + 2,
					0);
			}
			break;
			case 3:
			{
				// In the lower half the arrow goes above the widget, raised by arrow_y_down_offset
				// and flipped 180 degrees, and the dialog sits above it.
				m_ui_container["arrow_bg"].transform.position = bg_camera.ScreenToWorldPoint(screen_pos) - Vector3.down * bound.extents.y;
				m_ui_container["arrow_bg"].transform.localPosition += Vector3.up * arrow_y_down_offset;
				m_ui_container["arrow_bg"].transform.localEulerAngles = new Vector3(0, 0 , 180);
				
				float rate_x = Mathf.InverseLerp(screen_middle_pos.x, top_left_pos.x, screen_pos.x);
				float dialog_arrow_x = dialog_arrow_x_min_offset + rate_x * (dialog_arrow_x_max_offset - dialog_arrow_x_min_offset) + 80f;
				
				dialog_pos = new Vector3(m_ui_container["arrow_bg"].transform.localPosition.x + dialog_arrow_x,
				                         m_ui_container["arrow_bg"].transform.localPosition.y  + dialog_arrow_y_offset + src_bound.extents.y - src_bound.center.y - 3,
				                         0);


			}
			break;
			case 4:
			{
				m_ui_container["arrow_bg"].transform.position = bg_camera.ScreenToWorldPoint(screen_pos) - Vector3.down * bound.extents.y;
				m_ui_container["arrow_bg"].transform.localPosition += Vector3.up * arrow_y_down_offset;
				m_ui_container["arrow_bg"].transform.localEulerAngles = new Vector3(0, 0 , 180);

				float rate_x = Mathf.InverseLerp(screen_middle_pos.x, bottom_right_pos.x, screen_pos.x);
				float dialog_arrow_x = dialog_arrow_x_min_offset + rate_x * (dialog_arrow_x_max_offset - dialog_arrow_x_min_offset) ;

				// This case adds no constant to the shift and subtracts 47 here instead.
				dialog_pos = new Vector3(m_ui_container["arrow_bg"].transform.localPosition.x - dialog_arrow_x - 47f, 
					m_ui_container["arrow_bg"].transform.localPosition.y  + dialog_arrow_y_offset + src_bound.extents.y - src_bound.center.y - 3,
					0);
			}
			break;
		}

		// Only common_info is moved; the arrow was already placed inside the chosen case.
		m_ui_container["common_info"].transform.localPosition = dialog_pos;
	}
}
