/*
 * Component that hosts network coroutines so they can all be stopped together.
 */
using UnityEngine;

public class NetProtocolHelper : MonoBehaviour
{
	public void Stop()
	{
		base.StopAllCoroutines();
	}
}
