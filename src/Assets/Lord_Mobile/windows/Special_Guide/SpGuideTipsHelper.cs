/*
 * Every fifth frame after login, pops the pending special guide when only the main scene is open
 * and guides may start.
 */
using UnityEngine;

public class SpGuideTipsHelper : MonoBehaviour {

	void Update () {

		if(Time.frameCount % 5 != 0)
			return;

		if(DataManager.LoginOver && MdUtil.IsOnlyMainSceneOpen() && SpecialGuideModel.HasTaskTips() && CanPopTask())
		{
			SpecialGuideModel.PopTaskRewardTips();
			return;
		}

	}

	bool CanPopTask()
	{
		return SpecialGuideModel.CanStartGuide();
	}
}
