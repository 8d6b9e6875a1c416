/*
 * Turns a click on a UI element into a message for the window or scene that contains it. OnClick
 * plays the click sound, then HandleClick walks up the hierarchy, recording the path and gathering
 * FormParam pairs from each ancestor with a Form, until a node name ends with the window or scene
 * suffix. The suffix-free name plus "action_" and the button name forms the broadcast action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

public class OnClickHandle : MonoBehaviour {
    public Enum_Music m_music = Enum_Music.Click_Common;

    /// <summary>
    /// Shared by all instances and cleared at the start of each click.
    /// </summary>
    static StringBuilder m_trans_path_name = new StringBuilder ();
	private void OnClick() {
        // During the guide or while QuestGuide is open, buttons whose names contain
        // first_queue_btn or upgrade_btn play no click sound.
        if (GuideModel.IsGuideing() || WindowManager.GetAtive("QuestGuide")) {
            if (transform.name.Contains("first_queue_btn") || transform.name.Contains("upgrade_btn")) {} 
            else {
                AudioModel.HandleClickAudio(transform, m_music);
            }
        } else {
            AudioModel.HandleClickAudio(transform, m_music);
        }

        HandleClick();
    }

    private void HandleClick() {
        Hashtable hash_param = new Hashtable ();
        m_trans_path_name.Remove (0, m_trans_path_name.Length);


        hash_param.Add(MsgConst.DATA_BUTTON, transform);

		GameObject target_obj = null;
		Transform trans = transform;

		string target_name = string.Empty;
		while (trans != null) {
            
            // Names are prepended, so button buy_btn under panel under window node Shop gives
            // Shop/panel/buy_btn; the window or scene node is added before the loop breaks.
            if (m_trans_path_name.Length == 0) {
                m_trans_path_name.Insert (0, trans.name);
            } else {
                m_trans_path_name.Insert (0, trans.name + "/");
            }

			if ( trans.GetComponent<Form>() != null ){
				List<FormParam> form_list = new List<FormParam>();
				Util.GetAllWidget<FormParam>( trans , ref form_list );
				for ( int i = 0; i < form_list.Count; ++i ){
					// The old key is removed because Hashtable.Add throws on duplicates; as the
					// walk goes upward, an outer form's value replaces an inner one's.
					if ( hash_param.Contains ( form_list[i].ParamKey() ) ){
						Debuger.LogError("[FormParam exist].");
						hash_param.Remove(form_list[i].ParamKey() );
					}
					Debuger.LogWarning( form_list[i].ParamKey() + ", " + form_list[i].ParamValue() );
					hash_param.Add(form_list[i].ParamKey(), form_list[i].ParamValue());
				}
			}

			if (trans.name.EndsWith(WindowManager.WINDOW_END)) {
				target_obj = trans.gameObject;
				target_name = target_obj.name.Replace(WindowManager.WINDOW_END, string.Empty);
				break;
			}

            if (trans.name.EndsWith(SceneManager.SCENE_END)) {
                target_obj = trans.gameObject;
                target_name = target_obj.name.Replace(SceneManager.SCENE_END, string.Empty);
                break;
			}
			
			trans = trans.parent;
		}
		
		// Without a window or scene ancestor the click is only logged as an error and never
		// broadcast.
		if (target_obj == null) {
			Debuger.LogError("uiwindow not exist!");
            return;
		} 

        LogManager.CBLog ("click_button:" + m_trans_path_name.ToString(), false);
        BuglyAgent.PrintLog (LogSeverity.LogWarning, "click_button:{0}", m_trans_path_name.ToString ());

        // A RewardForm on the clicked element itself opens RewardDialog with its reward instead,
        // and the gathered parameters are dropped.
        RewardForm form = transform.GetComponent<RewardForm> ();
        if (form != null) {
            Hashtable param = new Hashtable ();
            param.Add (MsgConst.DATA_TRANS, transform);
            param.Add (MsgConst.DATA_REWARD, form.m_reward);
            MsgManager.Broadcast (MsgHelper.Action ("RewardDialog", "action_open"), param);
            return;
        }

		string action = MsgHelper.Action( target_name, "action_" + transform.name );
		
		MsgManager.Broadcast( action, hash_param );
    }
}
