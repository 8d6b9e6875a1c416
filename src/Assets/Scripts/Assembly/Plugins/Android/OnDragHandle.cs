/*
 * Handles drag events the same way clicks are handled: walks up from the dragged element, merges
 * FormParam values from Form ancestors and stops at the first window or scene node. It then
 * broadcasts "action_drag_" plus the element name to that window or scene, passing the element and
 * the drag delta.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnDragHandle:MonoBehaviour {

    private void OnDrag( Vector2 delta ) {
    	HandleDrag (delta);
	}

	private void HandleDrag(Vector2 delta) {
		Hashtable hash_param = new Hashtable();
		
		
		hash_param.Add(MsgConst.DATA_BUTTON, transform);
		hash_param.Add(MsgConst.DATA_DELTA, delta);
		
		GameObject target_obj = null;
		Transform trans = transform;
		
		string target_name = string.Empty;
		while (trans != null) {
			
			if ( trans.GetComponent<Form>() != null ){
				List<FormParam> form_list = new List<FormParam>();
				Util.GetAllWidget<FormParam>( trans , ref form_list );
				for ( int i = 0; i < form_list.Count; ++i ){
					// Removing the key first keeps Hashtable.Add from throwing when two forms
					// share a parameter key.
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
		
		// With no window or scene ancestor, each drag event only logs an error.
		if (target_obj == null) {
			Debuger.LogError("uiwindow not exist!");
			return;
		} 
		
		string action = MsgHelper.Action( target_name, "action_drag_" + transform.name );
		
		MsgManager.Broadcast( action, hash_param );
	}
}
