/*
 * View for the delayed-purchase notice. view_init registers the single description label,
 * view_open shows the window and writes the gem count into that label, and view_close hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IapDelayPurchaseView : WindowBaseView
{
    public IapDelayPurchaseView()
    {
    }
    
   
    private static readonly string DESCRIPTION_LB = "description_lb";

    private static string[] needAddWidgetObj = new string[]{		
        DESCRIPTION_LB,
    };
    public override void view_init(Hashtable map)
    {
        m_ui_container.Prepare(needAddWidgetObj);
    }

    public override IEnumerator view_open(Hashtable map)
    {
        // Stays 0 when "gem" is absent, so the label then reads "... you get 0 gems". With gem 300
        // it reads "... you get 300 gems".
        int gem = 0;

		if (map.ContainsKey("gem")) {
			gem = (int)map["gem"];
		}

		
        m_ui_container[m_trans].active = true;

        m_ui_container[DESCRIPTION_LB].text = "iap delay purchase successfully! you get " + gem + " gems";
		LogManager.DebugLog("IapDelayPurchase: view_open");
        yield break;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        m_ui_container[m_trans].active = false;
        yield break;
    }

}
