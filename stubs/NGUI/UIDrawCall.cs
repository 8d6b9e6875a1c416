// Stand-in for NGUI: UIDrawCall, a batch of widgets drawn together. Nothing is drawn here, so there are
// no draw calls: the lists stay empty.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public static BetterList<UIDrawCall> activeList = new BetterList<UIDrawCall>();
	public static BetterList<UIDrawCall> inactiveList = new BetterList<UIDrawCall>();

	public Transform cachedTransform { get { return transform; } }
}
