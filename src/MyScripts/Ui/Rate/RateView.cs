/*
 * Shows the rating prompt. view_init links the tween to the window object and prepares the gem and
 * center elements. view_open sizes the gem texture from reward_count, loads the center icon and
 * tweens the window in.
 */
using System.Collections;

public class RateView : WindowBaseView
{
	private UIPlayTween play_tween;
	public override void view_init(Hashtable map)
	{
		this.play_tween = this.m_trans.GetComponent<UIPlayTween>();
		this.play_tween.tweenTarget = this.m_trans.gameObject;
		this.m_ui_container.Prepare(new string[]
		{
			"gem_icon",
			"center_root"
		});
	}

	public override void view_uninit(Hashtable map)
	{
		base.view_uninit(map);
	}

	public override IEnumerator view_open(Hashtable map)
	{
		// Without reward_count the coroutine ends before activation, so the window stays hidden.
		if (map.ContainsKey("reward_count"))
		{
			int count = (int)map["reward_count"];
			UiUtil.SetGemTexture(this.m_ui_container["gem_icon"].transform, count);
			this.m_ui_container["gem_icon"].MakePixelPerfect();
		}
		else
		{
			yield break;
		}
		IconCtrl.LoadIcon(this.m_ui_container["center_root"]["gem_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 43), false);
		this.m_ui_container[this.m_trans].active = true;
		this.play_tween.Play(true);
		yield return false;
	}

	public override IEnumerator view_close(Hashtable map)
	{
		if (this.play_tween != null)
		{
			this.play_tween.Play(false);
		}
		else
		{
			this.m_ui_container[this.m_trans].active = false;
		}
		yield return false;
	}
}
