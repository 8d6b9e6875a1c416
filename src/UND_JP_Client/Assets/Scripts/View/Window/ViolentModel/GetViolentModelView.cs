/*
 * Draws the violent mode window. When own_num is above zero, view_open shows the use tab with the
 * owned count and the item icon; otherwise it shows the gem tab and hides the count, then plays
 * the open tween. view_go_to_use_btn follows the controller's request steps. Step 0 hides the
 * button and opens the Mask window over its screen position, and step 1 shows the button again and
 * closes the mask.
 */
using UnityEngine;
using System.Collections;

public class GetViolentModelView : WindowBaseView 
{
	    private UIPlayTween m_play_tween;

	    public override void view_init( Hashtable map )
        {           
            base.view_init(map);
     		m_play_tween = m_trans.GetComponent<UIPlayTween>();       
        }

         public override IEnumerator view_open(Hashtable map)
        {             
            Util.SetActive(m_trans,true);
			m_ui_container["pop_window_center"]["bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 32);
			// own_num is required here, and the controller always supplies it from
			// ItemModel.GetItemOwn.
			int num = (int)map["own_num"];
			if(num>0){				
				m_ui_container["go_to_use_btn"].SetTab();
				m_ui_container["own_root"].active = true;
 				m_ui_container["own_root"]["own_desc"].text = DocmData.GetEscLabel(11003, num.ToString());
				m_ui_container["own_root"]["item_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ITEM,835);
			}
			else{
				m_ui_container["go_gem_btn"].SetTab();
				m_ui_container["own_root"].active = false;
			}
			 m_play_tween.Play(true);
			yield break;
        }
		public override IEnumerator view_close(Hashtable map)    
        {
            // With no tween the root is hidden directly; with one, the tween is played in reverse
            // and the root is not deactivated here.
            if (m_play_tween != null)
            {
                  m_play_tween.Play(false);
			}            
            else
            {
                m_ui_container[m_trans].active = false;
            }

            yield break;
        }

    

    public void view_go_to_use_btn(Hashtable map)
    {
        // The button comes from the nested "action_param" table, not from map itself; steps other
        // than 0 and 1 do nothing.
        int request_step = (int)map["request_step"];
        Hashtable data = (Hashtable)map["action_param"];
        Transform button = (Transform)data["button"];
        if (request_step == 0)
        {
            Hashtable tmp_table = new Hashtable();
            // Mask gets status 2, the button, its bounds, its screen position through the window
            // camera, and that camera.
            Camera cur_camera = m_camera_obj.m_camera.GetComponent<Camera>();
            Vector3 screen_pos = cur_camera.WorldToScreenPoint(button.position);            
            tmp_table.Add("status", 2);
            tmp_table.Add("button", button);
            tmp_table.Add("bounds", NGUIMath.CalculateRelativeWidgetBounds(button));
            tmp_table.Add("screen_pos", screen_pos);
            tmp_table.Add("camera", cur_camera);
            m_ui_container[button].active = false;
            MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), tmp_table);
        }
        else if (request_step == 1)
        {
            m_ui_container[button].active = true;
            MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"));
        }        
    }
}
