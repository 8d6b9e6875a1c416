/*
 * Runs the dragon trial polling coroutine on a component that DragonTrialModel adds. It waits
 * until login has finished, no guide is running and the trial data reports itself initialised.
 * After that, once per second, it compares the attack count that config allows for the current
 * status with the count the server has recorded. When the allowed count is higher, it sends an
 * attack request.
 */
using UnityEngine;
using System.Collections;

public class DragonTrialHelper : MonoBehaviour
{

    public IEnumerator CheckLocalDataSync()
    {
        while (!DataManager.LoginOver || GuideModel.IsGuideing())
        {
            yield return new WaitForSeconds(1);
        }
		while (!DragonTrialModel.CheckDragonTrialHasInit())
        {
            yield return new WaitForSeconds(2);
        }



        while (true)
        {
            DragonTrialMonster monster = DragonTrialModel.GetDragonTrialMonsterInfo();
            int cur_attack_times = 0;
            int status = DragonTrialModel.GetDragonTrialStatus();
            if (status == (int)DRAGON_STATUS.STATUS_NORMAL)
            {
                if (ConfigUtil.HasField(ConfigType.DRAGON_TRIAL_ATTACK))
                {
                    cur_attack_times = ConfigUtil.GetIntField(ConfigType.DRAGON_TRIAL_ATTACK);
                }
            }
            else if (status == (int)DRAGON_STATUS.STATUS_VIOLENT)
            {
                if (ConfigUtil.HasField(ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK))
                {
                    cur_attack_times = ConfigUtil.GetIntField(ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK);
                }
            }
            else
            {
                // For any other status the count stays 0, and the loop waits an extra second.
                yield return new WaitForSeconds(1);
            }

            // Nothing is sent unless the config count exceeds the recorded count.
            if (cur_attack_times > monster.m_cur_attack_times)
            {

                //因为点击的时候按钮消失了 为了动画完整性 再检测一次道具
                cur_attack_times = DragonTrialModel.CurrentAttackTimes(cur_attack_times);
                // Checked again after CurrentAttackTimes caps the count by the shards and free
                // attack items owned.
                if (cur_attack_times > monster.m_cur_attack_times)
                {
                    if (cur_attack_times == 10 && monster.m_cur_attack_times == 0)
                    {
                        
                    }
                    else
                    {
                        var mdnp = DragonTrialModel.RequestAttackMonster(status, cur_attack_times);
                        NetProtocol.AsyncRequest(mdnp);
                    }


                }

            }
            yield return new WaitForSeconds(1);
        }
    }

}
