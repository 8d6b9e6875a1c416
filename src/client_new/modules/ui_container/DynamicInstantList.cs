//-----------------------------------------
//            动态列表的驱动
// 挂在InstantianObjList的根节点上，每帧刷新动态列表
//-----------------------------------------

using UnityEngine;

public class DynamicInstantList : MonoBehaviour
{
	public InstantianObjList m_cur_dynamic = null;

	void LateUpdate()
	{
		// Runs after every Update of the frame; does nothing until m_cur_dynamic is set.
		if (m_cur_dynamic != null)
		{
			m_cur_dynamic.OnUpdate();
		}
	}
}
