/*
 * Every fifth frame after login, takes the front queued reward brief and broadcasts a RewardShow
 * open with it, unless that window is already open. RAID briefs stay queued unless only the main
 * scene or a forge-type window is open, or DragonScene is current.
 */
using UnityEngine;
using System.Collections;

public class RewardShowHelper : MonoBehaviour {

	// Update is called once per frame
	void Update () 
	{
		if(Time.frameCount % 5 == 0)
		{
			if(DataManager.LoginOver)
			{
				ShowRewardWindow();
			}
		}
	}

	void ShowRewardWindow()
	{
		if (WindowManager.GetAtive("RewardShow"))
			return;

		if (RewardShowModel.HasRewardShowBrief())
		{
			RewardShowBrief rsb = RewardShowModel.TopRewardShowBrief();
			if (rsb.m_show_type == (int)(RewardShowBrief.REWARD_SHOW_TYPE.RAID))
			{
				if (!WindowManager.IsOnlyMainSceneOpen() && !WindowManager.IsForgeTypeWindowOpen() && SceneManager.GetCurScene() != "DragonScene")
				{
					return;
				}
			}
			RewardShowModel.PopRewardShowBrief();

			Hashtable data = new Hashtable();
			data.Add("reward_brief", rsb);
			MsgManager.Broadcast(MsgHelper.Action("RewardShow", "action_open"), data);
		}
	}

}
