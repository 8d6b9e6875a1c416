/*
 * Opens the main scene's queued tip windows by broadcasting an action_open message to each
 * window's plugin along with a Hashtable of parameters. Each pop method first reads the front
 * entry of a PopTipsCtl queue or flag and sends it. It then removes or resets that entry, so the
 * next call shows the next tip. The read must come before the removal, or the window would get the
 * following item. CanPopTask gates task popups on a config flag and MdUtil.CanPopWindow together.
 */
using UnityEngine;
using System.Collections;

public class PopTipsHelper : MonoBehaviour
{

    private bool CanPopTask()
    {
        // Both conditions must hold, and a false config flag skips the window check entirely.
        return ConfigUtil.GetBoolField(ConfigType.MAIN_SCENE_TASK) && MdUtil.CanPopWindow();
    }

    private void PopDragonUnlockTips()
    {
        Hashtable hash_remind = new Hashtable();
        hash_remind.Add("is_unlock", true);
        MsgManager.Broadcast(
            MsgHelper.Action("DragonPop", "action_open"), hash_remind);

        // The flag is reset after broadcasting, so the unlock tip is not raised again on the next
        // pass.
        PopTipsCtl.ResetShowDragonUnlockTipsData();
    }

    private void PopHeroUpgradeTips()
    {
        MsgManager.Broadcast(
            MsgHelper.Action("HeroUpgrade", "action_open"), null);
    }

    private void PopEventRewardTips()
    {
        EventRewardTipDetail detail = PopTipsCtl.GetTopEventRewardTips();

        Hashtable param = new Hashtable();
        param.Add("tip_detail", detail);
        MsgManager.Broadcast(MsgHelper.Action("EventRewardTip", "action_open"), param);

        PopTipsCtl.RemoveTopEventRewardTips();
    }

    private void PopCaslteRewardTips()
    {
        // Task type 1 selects the castle reward queue, while PopTaskRewardTips passes 0 for
        // ordinary task rewards. Both share this read-then-remove helper.
        Hashtable param = GetTopTaskInfo(1);

        MsgManager.Broadcast(
            MsgHelper.Action("CastleReward", "action_open"), param);
    }

    private void PopTaskRewardTips()
    {
        Hashtable param = GetTopTaskInfo(0);

        MsgManager.Broadcast(
            MsgHelper.Action("TaskEncourage", "action_open"), param);
    }

    private Hashtable GetTopTaskInfo(int task_type)
    {
        TaskDetail detail = PopTipsCtl.GetTopTaskDetail(task_type);

        Hashtable param = new Hashtable();
        param.Add("task_detail", detail);
        param.Add("need_delay", PopTipsCtl.IsFirstTaskReward());

        PopTipsCtl.RemoveTopTaskDetail(task_type);

        return param;
    }

    private void PopNewhandAllianceQuitTips()
    {
        Hashtable hash_remind = new Hashtable();
        MsgManager.Broadcast(
            MsgHelper.Action("AllianceNewhandQuitTip", "action_open"), hash_remind);

        PopTipsCtl.ResetShowNewhandQuitTipsData();
    }

    private void PopBountyGoalRewardTips()
    {
        Hashtable param = new Hashtable();
        // page_state 0 marks a goal reward for the shared BountyReward window, and
        // PopBountyRewardTips sends 1 for a bounty reward. is_last is read before the removal
        // below.
        param.Add("page_state", 0);
        param.Add("goal_brief", PopTipsCtl.GetTopBountyGoalBrief());
        param.Add("is_last", PopTipsCtl.IsLastBountyGoalBriefTips());
        MsgManager.Broadcast(MsgHelper.Action("BountyReward", "action_open"), param);

        PopTipsCtl.RemoveTopBountyGoalBrief();
    }

    private void PopBountyRewardTips()
    {
        Hashtable param = new Hashtable();
        param.Add("page_state", 1);
        param.Add("bounty_brief", PopTipsCtl.GetTopBountyBrief());
        MsgManager.Broadcast(MsgHelper.Action("BountyReward", "action_open"), param);

        PopTipsCtl.RemoveTopBountyBrief();
    }
}
