/*
 * Holds a reward; the click handler opens the reward dialog for elements carrying it.
 */
using UnityEngine;


public class RewardForm : MonoBehaviour {
    public Reward m_reward;
}
