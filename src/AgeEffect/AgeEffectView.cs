/*
 * Shows the age-change window: it labels the player's current age and, for age 3, downloads the
 * missing "FreeMap" scene assets while a progress bar tracks them. SetWarningPage starts those
 * downloads, starts ShowLoadProgress and then polls until every queued asset is downloaded.
 * ShowLoadProgress sets m_has_finish when the bar reaches 100 percent, or at once when the total
 * is zero. UpdateWarningPage starts only after the downloads finish, and it broadcasts the close
 * action once the window has been open over 3 seconds and the bar has finished. Closing broadcasts
 * two follow-up actions and cancels every pending invoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AgeEffectView : WindowBaseView
{
	public AgeEffectView()
	{

	}

	private static string[] needAddWidgetObj = new string[]
	{
		"warning_page",
		"age_root"
	};

	private UIPlayTween m_play_tween;

	/// <summary>
	/// realtimeSinceStartup when SetWarningPage began, used for the 3-second minimum.
	/// </summary>
	private float m_open_time;

	/// <summary>
	/// Bytes queued and bytes finished, summed from AssetInfo.m_size; their ratio drives the bar.
	/// </summary>
	private long m_load_total_size;

	private long m_load_cur_size;

	/// <summary>
	/// Set by ShowLoadProgress; UpdateWarningPage waits for it before closing.
	/// </summary>
	private bool m_has_finish;

	private TabGroup m_age_effect_tab_group = new TabGroup();

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);

		this.m_ui_container.Prepare(AgeEffectView.needAddWidgetObj);
		this.m_play_tween = base.m_trans.GetComponent<UIPlayTween>();
		this.m_play_tween.tweenTarget = base.m_trans.gameObject;

		this.m_age_effect_tab_group.AddTab(this.m_ui_container["warning_page"].transform);
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(base.m_trans, true);
		this.m_ui_container[base.m_trans].active = true;
		this.m_play_tween.Play(true);
		IconCtrl.LoadIcon(this.m_ui_container["age_root"]["bg_left"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 29), false);
		int page_state = 0;
		if (page_state == 0)
		{
			yield return base.StartCoroutine(this.SetWarningPage(hash_param));
		}
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		BoxCollider max_box_collider = UiUtil.SetClickable(base.transform, false);
		if (max_box_collider != null)
		{
			max_box_collider.enabled = true;
		}
		if (this.m_play_tween != null)
		{
			this.m_play_tween.Play(false);
		}
		else
		{
			this.m_ui_container[base.m_trans].active = false;
		}
		MsgManager.Broadcast(MsgHelper.Action("system", "action_age_change_end"), new Hashtable());
		MsgManager.Broadcast(MsgHelper.Action("OnClick", "action_waiting_task_over"), new Hashtable());
		base.CancelInvoke();
		yield break;
	}

	private IEnumerator SetWarningPage(Hashtable hash_param)
	{
		base.CancelInvoke("UpdateWarningPage");
		List<AssetInfo> need_download_list = new List<AssetInfo>();
		this.m_open_time = Time.realtimeSinceStartup;
		this.m_age_effect_tab_group.SetTab("warning_page");
		int age = PlayerModel.Age();
		DocmBaseData.Age age2 = default(DocmBaseData.Age);
		if (DocmData.TryAgeById(age, ref age2))
		{
			this.m_ui_container["age_root"]["age_desc"].text = age2.name;
		}
		// Assets without an AssetInfo are only logged, so they never hold up the wait loop below.
		if (age == 3)
		{
			foreach (KeyValuePair<string, List<string>> kv in PreAssetDownLoadModel.GetSceneResource("FreeMap"))
			{
				for (int i = 0; i < kv.Value.Count; i++)
				{
					if (!AssetUpdateManager.IsAssetDownloaded(kv.Key, kv.Value[i], false))
					{
						AssetInfo assetInfo = AssetUpdateManager.GetAssetInfo(kv.Key, kv.Value[i]);
						if (assetInfo != null)
						{
							need_download_list.Add(assetInfo);
						}
						else
						{
							UnityEngine.Debug.LogError("PreAssetDownload Error:" + kv.Key + ", " + kv.Value[i]);
						}
					}
				}
			}
			foreach (AssetInfo ai in need_download_list)
			{
				this.m_load_total_size += ai.m_size;
				AssetUpdateManager.TryDownLoadAsset(ai, Tsm.StatisEnum.download_reason_e.module11_pre_asset);
			}
		}
		this.m_ui_container["load_progress_root"].active = false;
		// The progress coroutine runs alongside the polling loop below; with a zero total it
		// finishes at once.
		base.StartCoroutine(this.ShowLoadProgress());
		while (need_download_list.Count > 0)
		{
			// Walking backwards lets RemoveAt drop finished entries without skipping the next one;
			// the list is checked again every 0.2 seconds.
			for (int j = need_download_list.Count - 1; j >= 0; j--)
			{
				AssetInfo pa = need_download_list[j];
				if (AssetUpdateManager.IsAssetDownloaded(pa.m_pkg_name, pa.m_asset_name, false))
				{
					this.m_load_cur_size += pa.m_size;
					need_download_list.RemoveAt(j);
				}
			}
			yield return new WaitForSeconds(0.2f);
		}
		base.InvokeRepeating("UpdateWarningPage", 1f, 1f);
		yield break;
	}

	private void UpdateWarningPage()
	{
		if (!this.m_ui_container["warning_page"].active)
		{
			base.CancelInvoke("UpdateWarningPage");
			return;
		}
		// Both conditions must hold, so even a quick download keeps the window up for at least 3
		// seconds after it opened.
		if (Time.realtimeSinceStartup - this.m_open_time > 3f && this.m_has_finish)
		{
			MsgManager.Broadcast(MsgHelper.Action("AgeEffect", "action_close"), new Hashtable());
			base.CancelInvoke("UpdateWarningPage");
		}
	}

	private IEnumerator ShowLoadProgress()
	{
		this.m_has_finish = false;
		if (this.m_load_total_size > 0L)
		{
			this.m_ui_container["load_progress_root"].active = true;
			this.m_ui_container["load_progress_root"].sliderValue = 0f;
			this.m_ui_container["load_progress_root"].text = "0%";
			while (!this.m_has_finish)
			{
				// The bar moves 40 percent of the way toward the real fraction each frame and is
				// rounded up to a whole percent. For example, with the bar at 0.20 and half the
				// bytes loaded, 0.20 + 0.4 × 0.30 = 0.32, shown as 32. Rounding up lets the bar
				// reach exactly 100 once everything is loaded.
				int num = Mathf.CeilToInt(100f * Mathf.Lerp(this.m_ui_container["load_progress_root"].sliderValue, 1f * (float)this.m_load_cur_size / (float)this.m_load_total_size, 0.4f));
				this.m_ui_container["load_progress_root"].sliderValue = (float)num / 100f;
				string extra_info = string.Empty;
				// Non-release builds add the loaded and total sizes in MB after the percentage.
				if (!Const.IS_RELEASE)
				{
					string text = extra_info;
					extra_info = string.Concat(new string[]
					{
						text,
						"     ",
						((float)this.m_load_cur_size / 1024f / 1024f).ToString("f2"),
						"MB/",
						((float)this.m_load_total_size / 1024f / 1024f).ToString("f2"),
						"MB"
					});
				}
				this.m_ui_container["load_progress_root"].text = DocmData.GetEscLabel(138, num.ToString()) + extra_info;
				// At 100 the bar stays visible for 0.1 seconds before it hides and the load is
				// marked finished.
				if (num == 100)
				{
					yield return new WaitForSeconds(0.1f);
					this.m_ui_container["load_progress_root"].active = false;
					this.m_has_finish = true;
				}
				else
				{
					yield return new WaitForEndOfFrame();
				}
			}
		}
		else
		{
			this.m_has_finish = true;
		}
		yield break;
	}
}
