/*
 * Base cell behaviour whose Init and SetMapBlock do nothing unless overridden.
 */
using UnityEngine;

public class FreeCellControl : MonoBehaviour
{
	public virtual void Init ()
	{
	}
	
	public virtual void SetMapBlock ()
	{
	}
}
