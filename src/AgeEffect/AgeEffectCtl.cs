/*
 * Opens the age-change window with its close sound off and, once the base close finishes, sets
 * CityModel.AgeChangeOver before rendering.
 */
using System.Collections;

public class AgeEffectCtl : WindowBaseCtl
{
	public AgeEffectCtl()
	{

	}

	private IEnumerator action_init(Hashtable hash_param)
	{
		yield return base.StartCoroutine(base.action_init(hash_param));
		yield break;
	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		// Hashtable.Add throws if the caller already supplied "close_sound".
		hash_param.Add("close_sound", false);
		yield return base.StartCoroutine(base.action_open(hash_param));
		this.RenderView(hash_param);
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return base.StartCoroutine(base.action_close(hash_param));
		CityModel.AgeChangeOver = true;
		this.RenderView(hash_param);
		yield break;
	}
}
