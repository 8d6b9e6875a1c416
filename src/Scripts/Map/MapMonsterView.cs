/*
 * Drives the popup for a monster tile on the world map. view_init caches widget handles once, and
 * view_open or view_refresh then rebuilds the page through SetMonsterPage from a hash carrying the
 * tile and its position id. SetMonsterPage fills the shared monster info, then either hides the
 * self-server section for tiles on another server or runs SetSelfSvrInfoRoot, which chooses one of
 * five hero attack tabs from dragon, research, alliance and energy state. Several one-second
 * InvokeRepeating tickers keep countdowns live. When a snapshot stored in the fields no longer
 * matches the models, or a timer expires, a ticker stops itself and broadcasts a MapMonster
 * refresh or close action.
 */
using System;
using System.Collections;
using UnityEngine;

public class MapMonsterView : WindowBaseView
{
    private enum ATTACK_MONSTER_STATUS
    {
        INVALID = -1,
        NEED_RESEARCH,
        NOT_ATTACK,
        NO_ALLIANCE,
        ENERGY_NOT_ENOUGH,
        ONCE_ATTACK,
        MUTI_ATTACK,
    }

    /// <summary>
    /// Number of reward slots built in view_init and filled by FillEquipRewardData; slots past the
    /// reward count are hidden up to this number.
    /// </summary>
    private static int reward_show_count = 4;

    private static int tribe_reward_count = 5;

    private TabGroup m_map_monster_tab_group = new TabGroup();

    private TabGroup m_hero_attack_tab_group = new TabGroup();

    private UIPlayTween m_play_tween;

    /// <summary>
    /// Tile currently shown; it is replaced on every SetMonsterPage and read by all the tickers.
    /// </summary>
    private MapTileBase m_map_tile;

    /// <summary>
    /// Position id taken from the open hash and sent back in every refresh broadcast.
    /// </summary>
    private int m_position_id;

    /// <summary>
    /// Layout position of monster_page recorded in view_init; each rebuild offsets from this base,
    /// so repeated rebuilds do not add up their shifts.
    /// </summary>
    private Vector3 m_monster_page_local_pos;

    /// <summary>
    /// March found against this tile in SetSelfSvrInfoRoot, read by RefreshMarchStatus; view_open
    /// resets it to default.
    /// </summary>
    private ActionDetail m_cur_action;

    /// <summary>
    /// Number of attacks the current energy allows, capped by buff 125; UpdateDragonEnergy compares
    /// it each second to decide whether to rebuild.
    /// </summary>
    private int m_last_attack_times;

    /// <summary>
    /// Snapshots of dragon status, alliance membership, dragon unlock and research state taken
    /// during the build; UpdateMonsterPage rebuilds when a live value differs from its snapshot.
    /// </summary>
    private int m_hero_status;

    private bool m_alli_status;

    private bool m_hero_unlock_status;

    private bool m_is_research_status;

    private System.Collections.Generic.List<Transform> m_monster_reward_trans_list = new System.Collections.Generic.List<Transform>();

    private static string[] needAddWidgetObj = new string[]
    {
        "monster_page",
        "height_root",
        "hero_energy_progress_bar",
        "monster_hp_progress_bar",
        "monster_info",
        "hero_info"
    };

    /// <summary>
    /// Runs once. It prepares the named widgets, links the tween to the root object and builds the
    /// reward-slot and attack-tab lookups that later builds depend on.
    /// </summary>
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        this.m_ui_container.Prepare(MapMonsterView.needAddWidgetObj);
        this.m_play_tween = base.m_trans.GetComponent<UIPlayTween>();
        this.m_play_tween.tweenTarget = base.m_trans.gameObject;
        this.m_map_monster_tab_group.AddTab(this.m_ui_container["monster_page"].transform);
        // Collects one slot transform per shown reward, looked up by a name made from
        // Util.AddParam(i) and "reward_item"; FillEquipRewardData indexes this list by position.
        for (int i = 0; i < MapMonsterView.reward_show_count; i++)
        {
            this.m_monster_reward_trans_list.Add(this.m_ui_container["monster_page"]["rewards_info"][Util.AddParam(i) + "reward_item"].transform);
        }
        // The order of these five tabs is not used for lookup, because SetTab is always called
        // with a transform.
        this.m_hero_attack_tab_group.AddTab(this.m_ui_container["hero_no_alliance_status"].transform);
        this.m_hero_attack_tab_group.AddTab(this.m_ui_container["hero_need_research_status"].transform);
        this.m_hero_attack_tab_group.AddTab(this.m_ui_container["hero_not_attack_status"].transform);
        this.m_hero_attack_tab_group.AddTab(this.m_ui_container["hero_can_attack_status"].transform);
        this.m_hero_attack_tab_group.AddTab(this.m_ui_container["hero_is_attacking_status"].transform);
        this.m_monster_page_local_pos = this.m_ui_container["monster_page"].transform.localPosition;
    }

    /// <summary>
    /// Makes the root clickable and visible, plays the open tween, loads the two panel backgrounds,
    /// clears any earlier march and builds the page. The hash must carry "map_tile_base" and
    /// "position_id", because SetMonsterPage casts both.
    /// </summary>
    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(base.m_trans, true);
        this.m_ui_container[base.m_trans].active = true;
        this.m_play_tween.Play(true);
        IconCtrl.LoadIcon(this.m_ui_container["monster_info"]["bg_left"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 35), false);
        IconCtrl.LoadIcon(this.m_ui_container["hero_info"]["bg_left"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 36), false);
        this.m_cur_action = default(ActionDetail);
        int page_state = 0;
        switch (page_state)
        {
            case 0:
            {
                this.SetMonsterPage(hash_param);
                break;
            }
        }
        yield break;
    }

    /// <summary>
    /// With a tween, the reverse play handles hiding; without one, the root is hidden at once.
    /// </summary>
    public override IEnumerator view_close(Hashtable hash_param)
    {
        if (this.m_play_tween != null)
        {
            this.m_play_tween.Play(false);
        }
        else
        {
            this.m_ui_container[base.m_trans].active = false;
        }
        yield break;
    }

    /// <summary>
    /// Rebuilds the page from a new hash the same way view_open does, without replaying the tween
    /// or reloading the background icons.
    /// </summary>
    private void view_refresh(Hashtable hash_param)
    {
        int page_state = 0;
        switch (page_state)
        {
            case 0:
            {
                this.SetMonsterPage(hash_param);
                break;
            }
        }
    }

    /// <summary>
    /// Central rebuild. All four tickers are cancelled first, so a rebuild never leaves a tick from
    /// an earlier tile running next to the new ones.
    /// </summary>
    private void SetMonsterPage(Hashtable hash_param)
    {
        base.CancelInvoke("UpdateDragonEnergy");
        base.CancelInvoke("UpdateAttackBuff");
        base.CancelInvoke("UpdateMonsterPage");
        base.CancelInvoke("UpdateAlliAttackBuff");
        this.m_map_monster_tab_group.SetTab("monster_page");
        // A missing key throws here: a failed cast for the tile, or an unboxing error on a null
        // position id.
        this.m_map_tile = (MapTileBase)hash_param["map_tile_base"];
        this.m_position_id = (int)hash_param["position_id"];
        this.SetBookMark();
        this.SetBaseInfoRoot();
        // Tiles on another server get only the base info; the hero section and its tickers are
        // built only for tiles on the player's own server.
        if (UserData.GetServerId() != this.m_map_tile.m_server_id)
        {
            this.SetOtherSvrInfoRoot();
        }
        else
        {
            this.SetSelfSvrInfoRoot();
        }
        this.m_ui_container["monster_page"]["pop_window_frame"]["bg_root"]["bg"].icon = DataUtil.GetIconName(1001, 32);
        // Both backgrounds are first set to a fixed 10-unit height; the bounds of height_root,
        // measured after the content is filled, then give the final height.
        this.m_ui_container["monster_page"]["pop_window_frame"]["bg_root"]["bg"].tex_size = new Vector2(624f, 10f);
        this.m_ui_container["monster_page"]["pop_window_frame"]["bg_root"]["big_bg"].tex_size = new Vector2(644f, 10f);
        // Example: content bounds 400 high with center y at -50 give bg 424 and big_bg 434 high.
        // The page moves up 50 from its recorded base, and black_bg moves down by the same amount
        // plus the base y, so it stays in place on screen.
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.m_ui_container["height_root"].transform);
        this.m_ui_container["monster_page"]["pop_window_frame"]["bg_root"]["bg"].tex_size = new Vector2(624f, bounds.size.y + 24f);
        this.m_ui_container["monster_page"]["pop_window_frame"]["bg_root"]["big_bg"].tex_size = new Vector2(644f, bounds.size.y + 34f);
        this.m_ui_container["monster_page"].transform.localPosition = new Vector3(this.m_monster_page_local_pos.x, this.m_monster_page_local_pos.y - bounds.center.y, this.m_monster_page_local_pos.z);
        this.m_ui_container["monster_page"]["black_bg"].transform.localPosition = new Vector3(0f, bounds.center.y - this.m_monster_page_local_pos.y, 0f);
        base.CancelInvoke("UpdateMonsterPage");
        // UpdateMonsterPage starts after the layout is done and watches for expiry and state
        // changes once a second.
        base.InvokeRepeating("UpdateMonsterPage", 1f, 1f);
    }

    /// <summary>
    /// Fills the location, name, icon, HP bar and rewards. Tiles with server type 9 get the elite
    /// HP bar and a challenger line; every other type gets the normal bar.
    /// </summary>
    private void SetBaseInfoRoot()
    {
        MapModel.UpdateTileNameDesc(ref this.m_map_tile);
        this.m_ui_container["monster_page"]["monster_info"]["monster_location_desc"].text = DocmData.GetEscLabel(86, this.m_map_tile.m_server_id.ToString() + "&" + this.m_map_tile.m_tile_coord.m_x.ToString() + "&" + this.m_map_tile.m_tile_coord.m_y.ToString());
        int monster_cur_hp = this.m_map_tile.m_monster_cur_hp;
        int monster_total_hp = this.m_map_tile.m_monster_total_hp;
        // The percentage text is guarded against a zero total and reads 0 then. Example: 750 of
        // 1000 HP gives 75 here, shown as "75.00", and a slider value of 0.75.
        float num = (monster_total_hp != 0) ? (monster_cur_hp * 100f / monster_total_hp) : 0f;
        this.m_ui_container["monster_page"]["monster_info"]["monster_icon"].icon = DataUtil.GetIconName(ICON_TYPE.MAP_MONSTER_ICON, this.m_map_tile.m_tile_type);
        this.m_ui_container["monster_page"]["monster_info"]["monster_name_desc"].text = DocmData.GetEscLabel(35001, this.m_map_tile.m_tile_name + "&" + this.m_map_tile.m_tile_level.ToString());
        if (this.m_map_tile.m_server_type == 9)
        {
            this.m_ui_container["monster_page"]["monster_info"]["challenger_name_desc"].active = true;
            string p = null;
            // The alliance nick name is put in parentheses in front of the owner name only when it
            // is present.
            if (string.IsNullOrEmpty(this.m_map_tile.m_alliance_nick_name))
            {
                p = this.m_map_tile.m_owner_name;
            }
            else
            {
                p = "(" + this.m_map_tile.m_alliance_nick_name + ")" + this.m_map_tile.m_owner_name;
            }
            this.m_ui_container["monster_page"]["monster_info"]["challenger_name_desc"].text = DocmData.GetEscLabel(64047, p);
            this.m_ui_container["monster_page"]["monster_info"]["monster_hp_progress_bar"].active = false;
            this.m_ui_container["monster_page"]["monster_info"]["elite_monster_hp_progress_bar"].active = true;
            this.m_ui_container["monster_page"]["monster_info"]["elite_monster_hp_progress_bar"].sliderValue = (float)monster_cur_hp * 1f / (float)monster_total_hp;
            this.m_ui_container["monster_page"]["monster_info"]["elite_monster_hp_progress_bar"]["elite_monster_hp_value_desc"].text = DocmData.GetEscLabel(69, num.ToString("0.00"));
        }
        else
        {
            this.m_ui_container["monster_page"]["monster_info"]["elite_monster_hp_progress_bar"].active = false;
            this.m_ui_container["monster_page"]["monster_info"]["monster_hp_progress_bar"].active = true;
            this.m_ui_container["monster_page"]["monster_info"]["monster_hp_progress_bar"].sliderValue = (float)monster_cur_hp * 1f / (float)monster_total_hp;
            this.m_ui_container["monster_page"]["monster_info"]["monster_hp_progress_bar"]["monster_hp_value_desc"].text = DocmData.GetEscLabel(69, num.ToString("0.00"));
            this.m_ui_container["monster_page"]["monster_info"]["challenger_name_desc"].active = false;
        }
        this.FillEquipRewardData(ref this.m_monster_reward_trans_list, this.m_map_tile.m_wild_base.m_reward_list, MapMonsterView.reward_show_count, (int)this.m_map_tile.m_server_type);
    }

    private void SetOtherSvrInfoRoot()
    {
        this.m_ui_container["monster_page"]["self_svr_info_root"].active = false;
    }

    /// <summary>
    /// Builds the hero section for a tile on the player's own server. The order of checks decides
    /// which attack tab shows: an active march on this tile, then research, then dragon status,
    /// then alliance, then energy.
    /// </summary>
    private void SetSelfSvrInfoRoot()
    {
        this.m_ui_container["monster_page"]["other_svr_info_root"].active = false;
        this.m_hero_status = DragonModel.GetSelfDragonStatus();
        this.m_hero_unlock_status = DragonModel.IsSelfDragonUnlock();
        // A locked dragon leaves only the lock state visible and skips all the tabs and the energy
        // ticker.
        if (!this.m_hero_unlock_status)
        {
            this.m_ui_container["monster_page"]["hero_unlock_status"].active = false;
            return;
        }
        this.m_ui_container["monster_page"]["hero_lock_status"].active = false;
        this.SetComboInfoRoot();
        DragonBrief selfDragonBrief = DragonModel.GetSelfDragonBrief();
        this.m_ui_container["monster_page"]["hero_info"]["hero_icon"].icon = selfDragonBrief.m_icon_name;
        this.m_ui_container["monster_page"]["hero_info"]["hero_name_desc"].text = selfDragonBrief.m_name;
        this.m_ui_container["monster_page"]["hero_info"]["hero_lv_desc"].text = DocmData.GetEscLabel(14, selfDragonBrief.m_level.ToString());
        this.m_ui_container["monster_page"]["hero_energy_progress_bar"]["hero_energy_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 77);
        int heroMaxEnergy = UserData.GetHeroMaxEnergy();
        int heroEnergy = UserData.GetHeroEnergy();
        // Energy is clamped to the maximum for display; for example 1200 of max 1000 becomes 1000
        // and a full bar.
        heroEnergy = ((heroEnergy <= heroMaxEnergy) ? heroEnergy : heroMaxEnergy);
        float progress = (float)heroEnergy * 1f / (float)heroMaxEnergy;
        // Recovery time never goes negative: a recovery time already passed gives 0.
        long recover_time = (UserData.GetEnergyRecoveryTime() >= TimerManager.GameTime()) ? (UserData.GetEnergyRecoveryTime() - TimerManager.GameTime()) : 0L;
        this.SetHeroEnergy(heroEnergy, heroMaxEnergy, progress, recover_time);
        // True while energy is below max; it decides whether the add-energy controls show.
        bool flag = heroEnergy < heroMaxEnergy;
        this.m_is_research_status = this.IsResearch();
        this.m_alli_status = AllianceModel.HasJoin();
        if (!this.m_is_research_status)
        {
            this.m_hero_attack_tab_group.SetTab(this.m_ui_container["hero_need_research_status"].transform);
        }
        else
        {
            // Only while the tile reports action status 0 is the action list searched for a march
            // whose target is this tile.
            if (this.m_map_tile.m_action_status == 0)
            {
                System.Collections.Generic.List<ActionDetail> actionDetailListByStatus = ActionModel.GetActionDetailListByStatus(22, 0);
                foreach (ActionDetail current in actionDetailListByStatus)
                {
                    if (current.m_target_city_id == this.m_map_tile.m_tile_id)
                    {
                        this.m_cur_action = current;
                        this.m_hero_attack_tab_group.SetTab(this.m_ui_container["hero_is_attacking_status"].transform);
                        // Example: a 600-second march with 150 seconds left shows a bar at 1 -
                        // 150/600 = 0.75.
                        long num = current.m_time_end - TimerManager.GameTime();
                        this.m_ui_container["hero_is_attacking_status"]["progress_bar"]["hero_desc"].text = DocmData.GetEscLabel(25024, Util.SecToDHMS(num));
                        this.m_ui_container["hero_is_attacking_status"]["progress_bar"].sliderValue = 1f - (float)num / (float)current.m_time_cost;
                        base.CancelInvoke("RefreshMarchStatus");
                        base.InvokeRepeating("RefreshMarchStatus", 1f, 1f);
                        // Returning here also skips the energy-button and UpdateDragonEnergy setup
                        // at the end of this method.
                        return;
                    }
                }
            }
            if (this.m_hero_status != 0)
            {
                this.m_hero_attack_tab_group.SetTab(this.m_ui_container["hero_not_attack_status"].transform);
                string text = string.Empty;
                // Status 1 and 2 each have their own label, and 3 to 5 share one; any other
                // nonzero status leaves the text empty.
                switch (this.m_hero_status)
                {
                    case 1:
                        text = DocmData.GetLabel(33124);
                        break;
                    case 2:
                        text = DocmData.GetLabel(33126);
                        break;
                    case 3:
                    case 4:
                    case 5:
                        text = DocmData.GetLabel(33125);
                        break;
                }
                this.m_ui_container["hero_not_attack_status"]["hero_not_attack_desc"].text = text;
            }
            else if (!this.m_alli_status)
            {
                this.m_hero_attack_tab_group.SetTab(this.m_ui_container["hero_no_alliance_status"].transform);
            }
            else
            {
                // From here on, the sub-tab shown depends on how many attacks the energy allows.
                this.m_hero_attack_tab_group.SetTab(this.m_ui_container["monster_page"]["hero_can_attack_status"].transform);
                UITransform uITransform = this.m_ui_container["monster_page"]["hero_can_attack_status"];
                int hero_energy_cost = this.m_map_tile.m_hero_energy_cost;
                // Example: 250 energy at a cost of 100 gives 2. Buff 125 caps this, with a floor
                // of 1: a buff of 0 or 1 caps it at 1, and a buff of 3 leaves it at 2.
                this.m_last_attack_times = heroEnergy / hero_energy_cost;
                int totalBuff = BuffModel.GetTotalBuff(125, true);
                int b = totalBuff;
                if (b <= 1)
                {
                    b = 1;
                }
                this.m_last_attack_times = Mathf.Min(this.m_last_attack_times, b);
                // Zero attacks shows the not-enough-energy state; with 50 energy and a cost of 100
                // this branch is taken.
                if (this.m_last_attack_times <= 0)
                {
                    uITransform["energy_not_enough_status"].SetTab();
                    uITransform["energy_not_enough_status"]["once_energy_cost_desc"].text = Util.LongValueToCommaString((long)hero_energy_cost);
                    uITransform["energy_not_enough_status"]["once_arrive_time_desc"].text = Util.SecToDHMS((long)MapModel.GetTileArriveTime(this.m_map_tile.m_tile_coord));
                    uITransform["energy_not_enough_status"]["once_energy_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 77);
                    uITransform["energy_not_enough_status"]["can_add_energy_status"].active = flag;
                    uITransform["energy_not_enough_status"]["cannot_add_energy_status"].active = !flag;
                }
                else if (this.m_last_attack_times <= 1 && totalBuff <= 0)
                {
                    uITransform["once_attack_status"].SetTab();
                    uITransform["once_attack_status"]["once_energy_cost_desc"].text = Util.LongValueToCommaString((long)hero_energy_cost);
                    uITransform["once_attack_status"]["once_arrive_time_desc"].text = Util.SecToDHMS((long)MapModel.GetTileArriveTime(this.m_map_tile.m_tile_coord));
                    uITransform["once_attack_status"]["once_energy_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 77);
                    uITransform["once_attack_status"]["can_add_energy_status"].active = flag;
                    uITransform["once_attack_status"]["cannot_add_energy_status"].active = !flag;
                }
                else if (this.m_last_attack_times >= 2 || (this.m_last_attack_times <= 1 && totalBuff > 0))
                {
                    uITransform["multi_attack_status"].SetTab();
                    uITransform["multi_attack_status"]["once_energy_cost_desc"].text = Util.LongValueToCommaString((long)hero_energy_cost);
                    uITransform["multi_attack_status"]["once_arrive_time_desc"].text = Util.SecToDHMS((long)MapModel.GetTileArriveTime(this.m_map_tile.m_tile_coord));
                    uITransform["multi_attack_status"]["once_energy_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 77);
                    uITransform["multi_attack_status"]["multi_energy_cost_desc"].text = Util.LongValueToCommaString((long)this.m_last_attack_times * (long)hero_energy_cost);
                    uITransform["multi_attack_status"]["multi_arrive_time_desc"].text = Util.SecToDHMS((long)MapModel.GetTileArriveTime(this.m_map_tile.m_tile_coord));
                    uITransform["multi_attack_status"]["multi_energy_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 77);
                }
            }
        }
        // Only dragon status 0 or 1 keeps the add-energy button and the energy ticker; any other
        // status hides the button and stops the ticker.
        if (this.m_hero_status != 0 && this.m_hero_status != 1)
        {
            this.m_ui_container["hero_energy_add_btn"].active = false;
            base.CancelInvoke("UpdateDragonEnergy");
        }
        else
        {
            // The energy ticker runs only while energy is still recovering or below max.
            if (recover_time > 0L || heroEnergy < heroMaxEnergy)
            {
                base.CancelInvoke("UpdateDragonEnergy");
                base.InvokeRepeating("UpdateDragonEnergy", 1f, 1f);
            }
            this.m_ui_container["hero_energy_add_btn"].active = flag;
        }
    }

    /// <summary>
    /// Once-a-second tick for the march shown in the attacking tab. It stops when no march is
    /// stored or the view is hidden, and it broadcasts the close action when the march status
    /// changes or its end time has passed.
    /// </summary>
    private void RefreshMarchStatus()
    {
        if (this.m_cur_action.m_action_id == 0L || !this.m_ui_container[base.m_trans].active)
        {
            base.CancelInvoke("RefreshMarchStatus");
        }
        if (this.m_cur_action.m_action_status != 0 || this.m_cur_action.m_time_end < TimerManager.GameTime())
        {
            MsgManager.Broadcast(MsgHelper.Action("MapMonster", "action_close"), null);
            base.CancelInvoke("RefreshMarchStatus");
        }
        // The countdown and bar use the same formula as the first fill in SetSelfSvrInfoRoot.
        long num = this.m_cur_action.m_time_end - TimerManager.GameTime();
        this.m_ui_container["hero_is_attacking_status"]["progress_bar"]["hero_desc"].text = DocmData.GetEscLabel(25024, Util.SecToDHMS(num));
        this.m_ui_container["hero_is_attacking_status"]["progress_bar"].sliderValue = 1f - (float)num / (float)this.m_cur_action.m_time_cost;
    }

    /// <summary>
    /// Shows alliance combo and hero combo info. The effective hero combo is the tile combo level
    /// capped by buff 125; for example combo level 4 with a buff of 3 gives 3.
    /// </summary>
    private void SetComboInfoRoot()
    {
        int totalBuff = BuffModel.GetTotalBuff(125, true);
        int num = Mathf.Min((int)this.m_map_tile.m_combo_level, totalBuff);
        // True when the tile has neither an alliance combo count nor an effective hero combo; then
        // only the multi-attack part of the combo section is hidden.
        bool flag = this.m_map_tile.m_alli_combo_num <= 0 && num <= 0;
        long num2 = this.m_map_tile.m_alli_combo_end_time - TimerManager.GameTime();
        // The combo details need an alliance and either a running alliance combo or a positive
        // hero combo.
        if (!flag && AllianceModel.HasJoin() && (num2 > 0L || num > 0))
        {
            this.m_ui_container["monster_page"]["combo_info"]["first_attack_status"].active = false;
            this.m_ui_container["monster_page"]["combo_info"]["alliance_attack_bonus_desc"].text = DocmData.GetEscLabel(69, this.m_map_tile.m_alli_combo_buff.ToString());
            // A running alliance combo shows its countdown and starts UpdateAlliAttackBuff;
            // otherwise the bonus row is hidden and a 0% placeholder is shown.
            if (num2 > 0L)
            {
                this.m_ui_container["monster_page"]["combo_info"]["alliance_combo_time_desc"].text = Util.SecToDHMS(num2);
                this.m_ui_container["monster_page"]["combo_info"]["no_alliance_combo_status"].active = false;
                base.CancelInvoke("UpdateAlliAttackBuff");
                base.InvokeRepeating("UpdateAlliAttackBuff", 1f, 1f);
            }
            else
            {
                this.m_ui_container["monster_page"]["combo_info"]["alliance_attack_bonus"].active = false;
                this.m_ui_container["monster_page"]["combo_info"]["no_alliance_combo_status"]["combo_buff_title_lb"].text = DocmData.GetLabel(33156);
                this.m_ui_container["monster_page"]["combo_info"]["no_alliance_combo_status"]["combo_alliance_buff_desc"].text = "0%";
            }
            if (num > 0)
            {
                this.m_ui_container["have_combo_status"].SetTab();
                float heroComboEffect = HeroSkillModel.GetHeroComboEffect((int)num);
                this.m_ui_container["monster_page"]["combo_info"]["combo_buff_desc"].text = DocmData.GetEscLabel(69, heroComboEffect.ToString());
                this.m_ui_container["monster_page"]["combo_info"]["have_combo_status"]["combo_buff_title_lb"].text = DocmData.GetEscLabel(33204, MapModel.GetIndexStr((int)num) + "&" + totalBuff);
                // The hero combo countdown ticks only while time is left; an expired combo falls
                // back to the no-combo tab.
                long num3 = this.m_map_tile.m_combo_end_time - TimerManager.GameTime();
                this.m_ui_container["monster_page"]["combo_info"]["combo_time_left_desc"].text = Util.SecToDHMS(num3);
                if (num3 > 0L)
                {
                    base.CancelInvoke("UpdateAttackBuff");
                    base.InvokeRepeating("UpdateAttackBuff", 1f, 1f);
                }
                else
                {
                    this.m_ui_container["no_combo_status"].SetTab();
                }
            }
            else
            {
                this.m_ui_container["no_combo_status"].SetTab();
            }
        }
        else
        {
            this.m_ui_container["monster_page"]["combo_info"]["muti_attack_status"].active = false;
        }
    }

    /// <summary>
    /// Lets a bookmark change update only the bookmark icon, without rebuilding the whole page.
    /// </summary>
    private void view_refresh_bookmark(Hashtable map)
    {
        this.SetBookMark();
    }

    /// <summary>
    /// Both bookmark icons are hidden first, so tiles that return early or have a server type other
    /// than 3 or 9 show neither.
    /// </summary>
    private void SetBookMark()
    {
        BookmarkBrief bookmark = BookmarkModel.GetBookmark(this.m_map_tile.m_server_id, this.m_map_tile.m_tile_id);
        this.m_ui_container["monster_page"]["book_mark_btn"]["marked_icon"].active = false;
        this.m_ui_container["monster_page"]["book_mark_btn"]["not_mark"].active = false;
        if (this.m_map_tile.m_belong_type == 0 && this.m_map_tile.m_server_type == 1)
        {
            return;
        }
        uint server_type = (uint)this.m_map_tile.m_server_type;
        switch (server_type)
        {
            case 3u:
            case 9u:
                // A bookmark type of 0 counts as not bookmarked and shows the empty marker.
                if (bookmark.m_type != 0)
                {
                    this.m_ui_container["monster_page"]["book_mark_btn"]["marked_icon"].active = true;
                    this.m_ui_container["monster_page"]["book_mark_btn"]["not_mark"].active = false;
                    this.m_ui_container["monster_page"]["book_mark_btn"]["marked_icon"].icon = bookmark.m_icon_name;
                    this.m_ui_container["monster_page"]["book_mark_btn"]["marked_icon"].limit_tex_size = 66f;
                }
                else
                {
                    this.m_ui_container["monster_page"]["book_mark_btn"]["marked_icon"].active = false;
                    this.m_ui_container["monster_page"]["book_mark_btn"]["not_mark"].active = true;
                }
                break;
        }
    }

    /// <summary>
    /// Counts down the hero combo. At zero it stops, refreshes the tile in MapModel, broadcasts a
    /// map request and then broadcasts the refresh action with the stored position id.
    /// </summary>
    private void UpdateAttackBuff()
    {
        if (!this.m_ui_container[base.m_trans].active)
        {
            base.CancelInvoke("UpdateAttackBuff");
            return;
        }
        long num = this.m_map_tile.m_combo_end_time - TimerManager.GameTime();
        // Unlike the other countdowns, the remaining seconds are cast to int before formatting.
        this.m_ui_container["monster_page"]["combo_info"]["combo_time_left_desc"].text = Util.SecToDHMS((int)num);
        if (num <= 0L)
        {
            base.CancelInvoke("UpdateAttackBuff");
            MapModel.Fresh(this.m_map_tile.m_tile_id);
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
            Hashtable hashtable = new Hashtable();
            hashtable.Add("position_id", this.m_position_id);
            MsgManager.Broadcast(MsgHelper.Action("MapMonster", "action_refresh"), hashtable);
        }
    }

    /// <summary>
    /// Same flow as UpdateAttackBuff, but for the alliance combo end time and its label.
    /// </summary>
    private void UpdateAlliAttackBuff()
    {
        if (!this.m_ui_container[base.m_trans].active)
        {
            base.CancelInvoke("UpdateAlliAttackBuff");
            return;
        }
        long num = this.m_map_tile.m_alli_combo_end_time - TimerManager.GameTime();
        this.m_ui_container["monster_page"]["combo_info"]["alliance_combo_time_desc"].text = Util.SecToDHMS(num);
        if (num <= 0L)
        {
            base.CancelInvoke("UpdateAlliAttackBuff");
            MapModel.Fresh(this.m_map_tile.m_tile_id);
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
            Hashtable hashtable = new Hashtable();
            hashtable.Add("position_id", this.m_position_id);
            MsgManager.Broadcast(MsgHelper.Action("MapMonster", "action_refresh"), hashtable);
        }
    }

    /// <summary>
    /// Draws the energy text, bar and recovery countdown. When energy is full and nothing is
    /// recovering, the text moves to the bar center and the countdown hides; otherwise the text
    /// sits at the left with the countdown shown.
    /// </summary>
    private void SetHeroEnergy(int cur_energy, int max_energy, float progress, long recover_time)
    {
        Transform trans = this.m_ui_container["monster_page"]["hero_energy_progress_bar"].transform;
        this.m_ui_container[trans]["hero_energy_desc"].text = DocmData.GetEscLabel(8, Util.LongValueToCommaString((long)cur_energy) + "&" + Util.LongValueToCommaString((long)max_energy));
        this.m_ui_container[trans].sliderValue = progress;
        this.m_ui_container[trans]["hero_energy_recover_time_desc"].text = Util.SecToDHMS(recover_time);
        if (recover_time <= 0L && cur_energy >= max_energy)
        {
            this.m_ui_container[trans]["hero_energy_desc"].transform.localPosition = this.m_ui_container[trans]["energy_bar_center"].transform.localPosition;
            this.m_ui_container[trans]["hero_energy_recover_time_desc"].active = false;
        }
        else
        {
            this.m_ui_container[trans]["hero_energy_desc"].transform.localPosition = this.m_ui_container[trans]["energy_bar_left"].transform.localPosition;
            this.m_ui_container[trans]["hero_energy_recover_time_desc"].active = true;
        }
        // This sets the add button from energy alone; SetSelfSvrInfoRoot sets it again afterwards
        // from dragon status.
        this.m_ui_container["hero_energy_add_btn"].active = (cur_energy < max_energy);
    }

    /// <summary>
    /// Keeps the energy bar live each second while monster_page is visible, using the same clamp,
    /// attack count and buff floor as SetSelfSvrInfoRoot.
    /// </summary>
    private void UpdateDragonEnergy()
    {
        if (!this.m_ui_container["monster_page"].active)
        {
            base.CancelInvoke("UpdateDragonEnergy");
            return;
        }
        int num = UserData.GetHeroEnergy();
        int heroMaxEnergy = UserData.GetHeroMaxEnergy();
        num = ((num <= heroMaxEnergy) ? num : heroMaxEnergy);
        float progress = (float)num * 1f / (float)heroMaxEnergy;
        int hero_energy_cost = this.m_map_tile.m_hero_energy_cost;
        int a = num / hero_energy_cost;
        int totalBuff = BuffModel.GetTotalBuff(125, true);
        if (totalBuff <= 1)
        {
            totalBuff = 1;
        }
        a = Mathf.Min(a, totalBuff);
        long recover_time = (UserData.GetEnergyRecoveryTime() >= TimerManager.GameTime()) ? (UserData.GetEnergyRecoveryTime() - TimerManager.GameTime()) : 0L;
        this.SetHeroEnergy(num, heroMaxEnergy, progress, recover_time);
        // It asks for a rebuild once recovery has finished, or, for dragon status 0, when the
        // attack count has changed, so that the attack tab picked earlier is not left out of date.
        if ((this.m_hero_status == 0 && a != this.m_last_attack_times) || recover_time <= 0L)
        {
            base.CancelInvoke("UpdateDragonEnergy");
            Hashtable hashtable = new Hashtable();
            hashtable.Add("position_id", this.m_position_id);
            MsgManager.Broadcast(MsgHelper.Action("MapMonster", "action_refresh"), hashtable);
        }
    }

    /// <summary>
    /// Fills reward slots in list order up to the smaller of the reward count and show_count, then
    /// hides the remaining slots up to reward_show_count. Example: 2 rewards fill slots 0 and 1 and
    /// hide slots 2 and 3.
    /// </summary>
    private void FillEquipRewardData(ref System.Collections.Generic.List<Transform> list_trans, System.Collections.Generic.List<Reward> reward_list, int show_count, int tile_type = 12)
    {
        int count = reward_list.Count;
        int num = 0;
        while (num < Mathf.Min(count, show_count))
        {
            Reward reward = reward_list[num];
            Transform transform = list_trans[num];
            this.m_ui_container[transform].active = true;
            // Type 1 rewards go through RewardUtil.SetReward; every other type is handed to the
            // icon's reward property.
            if (reward.m_type == 1)
            {
                RewardUtil.SetReward(this.m_ui_container[transform]["reward_item_icon"].transform, reward, true, true, false);
            }
            else
            {
                this.m_ui_container[transform]["reward_item_icon"].reward = reward;
            }
            // For these reward types the level info in the slot is hidden.
            if (reward.m_type == 24 || reward.m_type == 35 || reward.m_type == 25 || reward.m_type == 33 || reward.m_type == 32)
            {
                this.m_ui_container[transform]["level_info"].active = false;
            }
            num++;
        }
        while (num < MapMonsterView.reward_show_count)
        {
            Transform transform2 = list_trans[num];
            this.m_ui_container[transform2].active = false;
            num++;
        }
    }

    /// <summary>
    /// Main watchdog, running once a second. An expired tile closes the view and asks for fresh map
    /// data; on the player's own server, any change from the snapshots stored at build time stops
    /// the watchdog and broadcasts a refresh.
    /// </summary>
    private void UpdateMonsterPage()
    {
        if (!this.m_ui_container["monster_page"].active)
        {
            base.CancelInvoke("UpdateMonsterPage");
            return;
        }
        if (this.m_map_tile.m_tile_end_time - TimerManager.GameTime() <= 0L)
        {
            base.CancelInvoke("UpdateMonsterPage");
            MsgManager.Broadcast(MsgHelper.Action("MapMonster", "action_close"), new Hashtable());
            MapModel.Fresh(this.m_map_tile.m_tile_id);
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
        }
        else if (UserData.GetServerId() == this.m_map_tile.m_server_id)
        {
            bool flag = DragonModel.IsSelfDragonUnlock();
            if (flag != this.m_hero_unlock_status)
            {
                base.CancelInvoke("UpdateMonsterPage");
                Hashtable hashtable = new Hashtable();
                hashtable.Add("position_id", this.m_position_id);
                MsgManager.Broadcast(MsgHelper.Action("MapMonster", "action_refresh"), hashtable);
            }
            else if (flag)
            {
                bool flag2 = this.IsResearch();
                bool flag3 = AllianceModel.HasJoin();
                int num = DragonModel.GetSelfDragonStatus();
                if (flag2 != this.m_is_research_status || flag3 != this.m_alli_status || num != this.m_hero_status)
                {
                    base.CancelInvoke("UpdateMonsterPage");
                    Hashtable hashtable2 = new Hashtable();
                    hashtable2.Add("position_id", this.m_position_id);
                    MsgManager.Broadcast(MsgHelper.Action("MapMonster", "action_refresh"), hashtable2);
                }
                else
                {
                    int hero_energy_def_cost = this.m_map_tile.m_hero_energy_def_cost;
                    int totalBuff = BuffModel.GetTotalBuff(127, true);
                    // Recomputes the energy cost as the default cost divided by 1 + buff × 0.0001
                    // and truncates it; for example 100 with buff 2500 gives 100 / 1.25 = 80. A
                    // result that differs from the tile's cost also triggers a refresh.
                    int num2 = (int)((float)hero_energy_def_cost / (1f + (float)totalBuff * 0.0001f));
                    if (num2 != this.m_map_tile.m_hero_energy_cost)
                    {
                        base.CancelInvoke("UpdateMonsterPage");
                        Hashtable hashtable3 = new Hashtable();
                        hashtable3.Add("position_id", this.m_position_id);
                        MsgManager.Broadcast(MsgHelper.Action("MapMonster", "action_refresh"), hashtable3);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks up the research that this tile level depends on, at index level − 1 of the tile's
    /// list. Level 3 with a list of five uses index 2. A level beyond the list leaves the id at −1,
    /// and the method then returns false; otherwise it returns true when that research has a level
    /// above 0.
    /// </summary>
    private bool IsResearch()
    {
        int resId = -1;
        if ((int)this.m_map_tile.m_tile_level <= this.m_map_tile.m_depend_research_id_list.Count)
        {
            resId = this.m_map_tile.m_depend_research_id_list[(int)(this.m_map_tile.m_tile_level - 1)];
        }
        int num = (resId != -1) ? ResearchModel.GetLevel(resId) : 0;
        return num > 0;
    }
}
