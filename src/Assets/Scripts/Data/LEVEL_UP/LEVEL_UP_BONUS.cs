/*
 * Level-up bonus data: a titled line list, a placement enum and a level-type pair.
 */
using UnityEngine;
using System.Collections.Generic;
public struct LevelBonus
{
    public string m_title;
    public List<string> m_content_list;
}

public enum LEVELUPTYPE
{
    TOP,
    BOTTOM,
    MIDDLE,
}

public struct LevelType
{
    public int m_level;
    public int m_type;
}
