/*
 * Shows the upkeep info popup. view_open activates and tweens the window, then chooses the title
 * and body labels by the UPKEEP_ENTRY_TYPE the controller passed, with one label pair each for
 * FARM and HOUSE. Any other type leaves both labels unchanged and logs a message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UpkeepInfoView :  WindowBaseView 
{
	private UIPlayTween play_tween;



    public override void view_init(Hashtable map)
    {
        m_ui_container.Prepare(new string[] { "title_desc", "info_desc"});

		play_tween = m_trans.GetComponent<UIPlayTween>();
    }

	public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans,true);
		if (play_tween != null) {
			play_tween.Play(true);
		}
        UPKEEP_ENTRY_TYPE type = (UPKEEP_ENTRY_TYPE)(int)map["type"];

        switch (type)
        {
            case UPKEEP_ENTRY_TYPE.FARM :
                m_ui_container["title_desc"].text =  DocmData.GetLabel(44008);
                m_ui_container["info_desc"].text = DocmData.GetLabel(44010);
                break;
            case UPKEEP_ENTRY_TYPE.HOUSE :
                m_ui_container["title_desc"].text =  DocmData.GetLabel(42009);
                m_ui_container["info_desc"].text = DocmData.GetLabel(42010);
                break;
            default:
                Debug.Log("UpkeepInfo type error");
                break;
        }
		yield return false;
	}

	public override IEnumerator view_close (Hashtable map)
	{
		// With no tween the container is deactivated directly instead of being played out.
		if(play_tween != null) {
			play_tween.Play(false);
		} else {
			m_ui_container[m_trans].active = false;
		}
		yield return false;
	}

}
