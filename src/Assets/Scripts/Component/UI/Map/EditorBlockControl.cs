/*
 * Shows a map cell's coordinates on its label by parsing the cell object's name as an integer id,
 * converting it with FreeMapCreate.IdToCoord and writing "x , y".
 */
using UnityEngine;

public class EditorBlockControl : FreeCellControl
{
	private Transform m_trans;
	
	public override void SetMapBlock ()
	{
		if(null == m_trans)
		{
			m_trans = transform;
		}
		if(!m_trans.gameObject.activeSelf)
		{
			Util.SetActive(m_trans, true);
		}
		UILabel lable = Util.GetOneWidget<UILabel>(m_trans);
		if(null!=lable)
		{
			Coord coord = FreeMapCreate.IdToCoord(int.Parse(m_trans.name));
			lable.text = coord.m_x + " , " + coord.m_y ;
		}
	}
}
