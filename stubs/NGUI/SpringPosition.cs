// Stand-in for NGUI: SpringPosition, which eases its object to a target position frame by frame (in its
// Update, run by the engine's player loop) and runs onFinished on arrival.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public static SpringPosition current;

	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace = false;
	public bool ignoreTimeScale = false;
	public OnFinished onFinished;

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		Vector3 pos = worldSpace ? transform.position : transform.localPosition;
		pos = NGUIMath.SpringLerp(pos, target, strength, delta);
		// Arrival is a fixed squared distance of 0.01 here, whereas NGUI compares against a
		// threshold taken at the start of the move, a thousandth of the squared distance to the
		// target.
		if ((pos - target).sqrMagnitude < 0.01f)
		{
			pos = target;
			SetPosition(pos);
			enabled = false;
			NotifyFinished();
		}
		else SetPosition(pos);
	}

	void SetPosition(Vector3 pos)
	{
		if (worldSpace) transform.position = pos;
		else transform.localPosition = pos;
	}

	void NotifyFinished()
	{
		current = this;
		if (onFinished != null) onFinished();
		current = null;
	}

	static SpringPosition GetOrAdd(GameObject go)
	{
		SpringPosition[] sps = go.GetComponents<SpringPosition>();
		return sps.Length > 0 ? sps[0] : go.AddComponent<SpringPosition>();
	}

	/// Start easing the object to pos (local position) with the given strength.
	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = GetOrAdd(go);
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		if (!sp.enabled) sp.enabled = true;
		return sp;
	}

	/// The game's addition: put the object at pos (world or local) at once and stop any spring on it.
	public static SpringPosition BeginImmediately(GameObject go, Vector3 pos, bool worldSpace)
	{
		SpringPosition sp = GetOrAdd(go);
		sp.target = pos;
		sp.worldSpace = worldSpace;
		sp.onFinished = null;
		sp.SetPosition(pos);
		sp.enabled = false;
		return sp;
	}
}
