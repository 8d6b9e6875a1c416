/*
 * Rally data for one city: alliance nickname, optional dragon and knight, troop list with force
 * and count, and the player's id, name and kid.
 */
using UnityEngine;
using System.Collections.Generic;

public struct ParamRallyCityInfo
{
	public string m_alnick;
	public bool m_has_dragon;
	public DragonBrief m_dragon;
	public List<TroopSize> m_troop_list;
	public int m_troop_force;
	public int m_troop_num;
	public int m_uid;
	public string m_name;
	/// <summary>
	/// KnightBrief is a struct, so m_knight is never null; only m_has_knight tells a set knight
	/// from a zeroed one.
	/// </summary>
	public bool m_has_knight;
	public KnightBrief m_knight;
	public int m_kid;
}
