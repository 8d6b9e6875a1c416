/*
 * Kingdom data: a single-or-spread layout enum, a KVK history entry pairing a brief with its
 * result list, and a reward entry.
 */
using UnityEngine; 
using System.Collections.Generic;

public enum KINDOMS_STATUS
{
    SINGLE,//单列
    KINDOMS//分布
}

public struct KVKHistoryDetail
{
    public ThemeBasicEventBrief m_history_brief;
    public List<KindomResult> m_result;
}

public struct KindomReward
{
    public int m_wild_id;
    public string m_icon_name;
}
