//-----------------------------------------
//            动态预制体加载中
// 挂在父节点上，把预制体实例加到父节点下并回调(调用者随即从对象池取用)，然后移除自己
//-----------------------------------------

using UnityEngine;

public class DynamicLoadPrefab : MonoBehaviour
{
	public string m_path;
	public Callback<GameObject> m_call_back;

	public void Load()
	{
		GameObject obj = ResourceManager.LoadInstantiate(m_path);
		if (obj != null)
		{
			Transform trans = obj.transform;
			trans.parent = transform;
			trans.localPosition = Vector3.zero;
			trans.localScale = Vector3.one;
			Util.SetLayer(obj, gameObject.layer);
		}
		// The callback is taken and cleared before Destroy(this), so it runs only once; Destroy is
		// deferred, so the call below still happens.
		Callback<GameObject> call_back = m_call_back;
		m_call_back = null;
		Destroy(this);
		// If loading failed, no callback fires.
		if (call_back != null && obj != null)
		{
			call_back(obj);
		}
	}
}
