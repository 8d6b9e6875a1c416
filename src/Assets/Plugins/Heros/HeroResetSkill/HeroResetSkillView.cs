/*
 * Draws the skill reset window: view_init prepares the widgets and registers a have-item panel and
 * a no-item panel in a tab group. view_open shows the have-item panel with the owned count when
 * m_own is above 0, and otherwise the no-item panel with the current gem price. view_close plays
 * the tween backwards, or deactivates the window when there is no tween.
 */
using System.Collections;
using UnityEngine;

public class HeroResetSkillView : WindowBaseView
{
	private static string[] needAddWidgetObj;

	private UIPlayTween play_tween;

	private Item m_item;

	private TabGroup m_btn_tab = new TabGroup();

	public override void view_init(Hashtable map)
	{
		this.play_tween = this.m_trans.GetComponent<UIPlayTween>();
		this.m_ui_container.Prepare(HeroResetSkillView.needAddWidgetObj);
		this.m_btn_tab.AddTab(this.m_ui_container["HeroResetSkill_have_item"].transform);
		this.m_btn_tab.AddTab(this.m_ui_container["HeroResetSkill_no_item"].transform);
	}

	public override IEnumerator view_open(Hashtable map)
	{
		Util.SetActive(this.m_trans, true);
		this.play_tween.Play(true);
		this.m_item = (Item)map["item"];
		if (this.m_item.m_own > 0)
		{
			this.m_btn_tab.SetTab(this.m_ui_container["HeroResetSkill_have_item"].transform);
			// "n0" adds digit grouping and no decimals, so 1234 shows as "1,234" in a culture that
			// groups with commas.
			this.m_ui_container["own_num"].text = DocmData.GetEscLabel(38, this.m_item.m_own.ToString("n0"));
			DataUtil.SetBtnInnerInfo(this.m_ui_container["item_info"].transform);
		}
		else
		{
			this.m_btn_tab.SetTab(this.m_ui_container["HeroResetSkill_no_item"].transform);
			this.m_ui_container["gem_lb"].text = ItemModel.GetItemNowPrice(this.m_item.m_id).ToString("n0");
			DataUtil.SetBtnInnerInfo(this.m_ui_container["gem_root"].transform);
		}
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		if (this.play_tween != null)
		{
			this.play_tween.Play(false);
		}
		else
		{
			// This fallback runs when view_init found no UIPlayTween on the window.
			this.m_ui_container[this.m_trans].active = false;
		}
		yield break;
	}

	static HeroResetSkillView()
	{
		HeroResetSkillView.needAddWidgetObj = new string[]
		{
			"gem_root",
			"gem_lb",
			"item_info",
			"own_num",
			"HeroResetSkill_have_item",
			"HeroResetSkill_no_item"
		};
	}
}
