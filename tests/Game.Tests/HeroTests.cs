/*
 * Drives the running game client through its hero, lord and dragon windows and checks what they
 * show against the data the test server serves. Each test opens a window through the shared
 * GameFixture and sends UI actions, either as broadcast action messages or as real taps through
 * UICamera.Click. It then pumps frames with PlayerLoop until a condition holds or a timeout
 * passes, and reads labels back by name. Requests the client sends are gathered per command
 * through m_game.Requests and checked key by key. Tests that change server tables or client state
 * restore them in finally blocks, closing child windows before their parents, because the fixture
 * and its server outlive every single test.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The "Game" collection makes xUnit hand every test here the same GameFixture and run them one
    /// after another, never in parallel, so each test starts from the windows and tables the
    /// previous one left behind.
    /// </summary>
    [Collection("Game")]
    public class HeroTests
    {
        /// <summary>
        /// The one client and server shared by the whole collection; set once in the constructor
        /// and never replaced.
        /// </summary>
        readonly GameFixture m_game;

        /// <summary>
        /// xUnit injects the collection's fixture for each test instance it builds.
        /// </summary>
        public HeroTests(GameFixture game)
        {
            m_game = game;
        }

        /// <summary>
        /// Text of the first label called name inside the plugin's window, found by the plugin name
        /// plus WindowManager.WINDOW_END, or null when none matches, so a wait can poll it before
        /// the window has built that label.
        /// </summary>
        static string Label(string plugin, string name)
        {
            UILabel label = Program.Labels(plugin + WindowManager.WINDOW_END).FirstOrDefault(l => l.name == name);
            return label == null ? null : label.text;
        }

        /// <summary>
        /// Texts of every label of that name, in the order Program.Labels yields them; an empty
        /// array rather than null when none match, so Assert.Equal on the result checks both
        /// content and order.
        /// </summary>
        static string[] Labels(string plugin, string name)
        {
            return Program.Labels(plugin + WindowManager.WINDOW_END).Where(l => l.name == name).Select(l => l.text).ToArray();
        }


        // buys and uses an item from a list by a tap on its row's buy button; its price asks first (PromptInfo)
        List<Dictionary<string, string>> BuyAndUse(string plugin, int item_id)
        {
            // Single throws unless exactly one "[<id>]item" row exists, so a missing or duplicated
            // row fails here instead of tapping the wrong item; GameObject.Find only sees the
            // window while it is active.
            GameObject row = GameObject.Find(plugin + WindowManager.WINDOW_END).GetComponentsInChildren<Transform>().Single(t => t.name == "[" + item_id + "]item").gameObject;
            // A real tap on the row's buy_use_btn, so the button's wiring is exercised and not
            // just its action; the price prompt must then open before anything is confirmed.
            Assert.True(UICamera.Click(row.GetComponentsInChildren<Transform>().Single(t => t.name == "buy_use_btn").gameObject));
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
            // Confirming with PromptInfo's right button is what sends item_buy_and_use; the
            // requests of that command gathered while the broadcast runs are returned for the
            // caller to check.
            return m_game.Requests("item_buy_and_use", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable()));
        }

        // its energy (40/100) recovers at the time init serves an hour ahead, which its timer counts down to
        [Fact]
        public void HeroShowsTheServedDragon()
        {
            // Name and level come straight from the served dragon data.
            Assert.NotNull(m_game.Open("Hero"));
            Assert.Equal("Ember", Label("Hero", "name_desc"));
            Assert.Equal("5", Label("Hero", "lv_desc"));
            // With energy below its maximum a countdown runs, so the first reading must not be all
            // zeros.
            string time = Label("Hero", "energy_time_desc");
            Assert.NotEqual("00:00:00", time);
            // The timer is zero-padded hh:mm:ss, so ordinal comparison orders it like time:
            // "00:59:58" sorts before "00:59:59", and any text below the first reading proves the
            // countdown moved within 5 s.
            Assert.True(PlayerLoop.RunUntil(() => string.CompareOrdinal(Label("Hero", "energy_time_desc"), time) < 0, 5f));
            m_game.Close("Hero");
        }

        [Fact]
        public void LordShowsThePlayer()
        {
            // MainCtl opens it with no parameters: on the skills, as the lord has skill points to spend (svr_buff 204); its
            // profile tab shows the player
            Assert.NotNull(m_game.Open("Lord"));
            // Lord does not open on the profile tab, so the tab is switched first and given five
            // frames to fill its labels.
            MsgManager.Broadcast(MsgHelper.Action("Lord", "action_profile_tab_btn"), new Hashtable());
            PlayerLoop.RunFrames(5);
            Assert.Equal("Aldric", Label("Lord", "name_desc"));
            // Several labels share the name desc, so the power figure, with its thousands
            // separator, only has to be among them.
            Assert.Contains("48,250", Labels("Lord", "desc"));
            m_game.Close("Lord");
        }

        [Fact]
        public void PlayerInfoShowsTheServedPlayer()
        {
            // the titles come at the end of the login (get_all_title_info): Aldric is the Duke, a positive title
            Assert.True(PlayerLoop.RunUntil(() => ManorModel.GetUserOwnTitle(UserData.GetUserId()).Count > 0, 15f));
            Assert.NotNull(m_game.Open("PlayerInfo"));
            Assert.Equal("Aldric", Label("PlayerInfo", "name_desc"));
            Assert.Equal("48,250", Label("PlayerInfo", "king_force_desc"));
            // The status line shows the positive title followed by its kingdom in parentheses.
            Assert.Equal("Duke (Kingdom of Aldmere)", Label("PlayerInfo", "name_positive_desc_status"));
            m_game.Close("PlayerInfo");
        }

        [Fact]
        public void HeroSettingContactShowsTheServedSupportAddress()
        {
            // The contact window only shows served text and sends nothing back, so this test
            // restores nothing.
            Assert.NotNull(m_game.Open("HeroSettingContact"));
            Assert.Equal("help@keep-support.example", Label("HeroSettingContact", "email_desc"));
            m_game.Close("HeroSettingContact");
        }

        [Fact]
        public void HeroChangeNameRenamesTheDragonOnTheServerAndRefusesTheSameName()
        {
            Assert.NotNull(m_game.Open("HeroChangeName"));
            // The rename box opens holding the dragon's current name.
            Assert.Equal("Ember", Label("HeroChangeName", "label"));

            // the same name: the error window, no request
            MsgManager.Broadcast(MsgHelper.Action("HeroChangeName", "action_use_btn"), new Hashtable { { "label", "Ember" } });
            // The refused rename shows as the Error window, which is closed again before the real
            // rename.
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
            m_game.Close("Error");

            // A successful rename reaches the server table, so the finally block always renames
            // back to keep the name later tests expect.
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("HeroChangeName", "action_use_btn"), new Hashtable { { "label", "Blaze" } });
                // Waits for the client's dragon brief first, then checks that the server's
                // svr_player table kept the new name too.
                Assert.True(PlayerLoop.RunUntil(() => DragonModel.GetSelfDragonBrief().m_name == "Blaze", 10f));
                Assert.Equal("Blaze", (string)m_game.Server.GetTable("svr_player")["dragon"]["name"]);
                // A successful rename closes HeroChangeName by itself.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("HeroChangeName_uiwindow"), 10f));
            }
            finally
            {
                // Reopened because the successful rename closed it; the rename back is not
                // asserted, its RunUntil result is simply ignored.
                m_game.Open("HeroChangeName");
                MsgManager.Broadcast(MsgHelper.Action("HeroChangeName", "action_use_btn"), new Hashtable { { "label", "Ember" } });
                PlayerLoop.RunUntil(() => DragonModel.GetSelfDragonBrief().m_name == "Ember", 10f);
                m_game.Close("HeroChangeName");
            }
        }

        [Fact]
        public void HeroSelectEquipOffersThePackedHelmForTheEmptyHeadAndWearsItAndTakesItOff()
        {
            // The served equipment table, kept so it can be put back after wearing and removing
            // the helm change the server's copy.
            System.Text.Json.Nodes.JsonNode equips = m_game.Server.GetTable("svr_equip");
            Assert.NotNull(m_game.Open("Hero"));
            try
            {
                // HeroCtl: an empty slot with equipment in the pack opens the choice
                MsgManager.Broadcast(MsgHelper.Action("Hero", "action__d_equipment_item"), new Hashtable { { "pos", 1 } });
                // The choice window opens on the head slot with the packed helm named in its
                // label.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HeroSelectEquip_uiwindow"), 10f));
                Assert.Equal("Ember Helm", Label("HeroSelectEquip", "equip_name_desc"));

                // The wear action on the offered helm must send exactly one put_on_equip.
                var sent = m_game.Requests("put_on_equip", () => MsgManager.Broadcast(MsgHelper.Action("HeroSelectEquip", "action_wear_btn"), new Hashtable()));
                Assert.Single(sent);
                // key0 is the equipment id 40001 and key1 the slot position 1 passed as pos.
                Assert.Equal(new[] { "40001", "1" }, new[] { sent[0]["key0"], sent[0]["key1"] });
                // Wearing closes the choice window, so the same slot can be tapped afresh.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("HeroSelectEquip_uiwindow"), 10f));
                // the head slot offered again: the helm is worn there, and the choice is to take it off
                MsgManager.Broadcast(MsgHelper.Action("Hero", "action__d_equipment_item"), new Hashtable { { "pos", 1 } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HeroSelectEquip_uiwindow"), 10f));
                // Five frames let the reopened list lay out its rows before they are searched.
                PlayerLoop.RunFrames(5);
                Transform select = GameObject.Find("HeroSelectEquip_uiwindow").transform;
                Transform row = select.GetComponentsInChildren<Transform>().Single(t => t.name == "[40001]equip_item");
                // Inactive parts are included in the search so a hidden wear_status is still found
                // and fails the activeInHierarchy check, instead of making First throw.
                Assert.True(row.GetComponentsInChildren<Transform>(true).First(t => t.name == "wear_status").gameObject.activeInHierarchy);
                Assert.True(select.GetComponentsInChildren<Transform>(true).First(t => t.name == "equip_put_off_tab_status").gameObject.activeInHierarchy);
                // taking it off: the server keeps it off
                var off = m_game.Requests("put_off_equip", () => MsgManager.Broadcast(MsgHelper.Action("HeroSelectEquip", "action_unload_btn"), new Hashtable()));
                // Assert.Single both requires exactly one put_off_equip and returns it, so its
                // key0 can be checked against the helm's id.
                Assert.Equal("40001", Assert.Single(off)["key0"]);
                // After the removal the server's row for 40001 reads status 0.
                Assert.Equal(0, (int)m_game.Server.GetTable("svr_equip")["40001"]["status"]);
            }
            finally
            {
                // Children are closed before Hero, then the equipment table is put back however
                // far the try block got.
                m_game.Close("HeroSelectEquip");
                m_game.Close("Hero");
                m_game.PutBack("svr_equip", equips);
            }
        }

        [Fact]
        public void PlayerAddExpShowsTheLordsLevelProgressAndBuysAnExpItem()
        {
            Assert.NotNull(m_game.Open("Lord"));
            try
            {
                // Lord's add exp button opens PlayerAddExp on the lord's level progress.
                MsgManager.Broadcast(MsgHelper.Action("Lord", "action_add_exp_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PlayerAddExp_uiwindow"), 10f));
                // level 12 begins at 7,200 exp and level 13 at 8,450: 7,800 exp is 600 of 1,250
                Assert.Equal("600/1,250", Label("PlayerAddExp", "count_desc"));
                Assert.Equal("Lord's Tome", Label("PlayerAddExp", "item_name"));
                // need_lb shows 100 for the listed exp item.
                Assert.Equal("100", Label("PlayerAddExp", "need_lb"));

                // Item 4001 is the listed exp item; BuyAndUse taps its row and confirms the price
                // prompt.
                var sent = BuyAndUse("PlayerAddExp", 4001);
                Assert.Single(sent);
                // key0 names the item and key2 carries 100, the same figure need_lb showed.
                Assert.Equal(new[] { "4001", "100" }, new[] { sent[0]["key0"], sent[0]["key2"] });
            }
            finally
            {
                // PromptInfo is closed as well in case a failure left the price prompt up.
                m_game.Close("PromptInfo");
                m_game.Close("PlayerAddExp");
                m_game.Close("Lord");
            }
        }

        // the dragon's add exp button opens DragonAddExp on the dragon's level progress; its exp item is bought and used
        [Fact]
        public void DragonAddExpShowsTheDragonsProgressAndBuysAnExpItem()
        {
            Assert.NotNull(m_game.Open("Hero"));
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Hero", "action_add_exp_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("DragonAddExp_uiwindow"), 10f));
                // 20 of the 150 needed for the dragon's next level.
                Assert.Equal("20/150", Label("DragonAddExp", "count_desc"));
                var sent = BuyAndUse("DragonAddExp", 5001);
                Assert.Single(sent);
                // key0 is item 5001 and key2 carries 30.
                Assert.Equal(new[] { "5001", "30" }, new[] { sent[0]["key0"], sent[0]["key2"] });
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("DragonAddExp");
                m_game.Close("Hero");
            }
        }

        [Fact]
        public void HeroAddEnergyShowsTheDragonsEnergyAndBuysAnEnergyItem()
        {
            // as MapMonsterCtl opens it from a monster
            Assert.NotNull(m_game.Open("HeroAddEnergy", new Hashtable { { "position_id", 0 } }));
            try
            {
                // Energy reads current over maximum, 40 of 100.
                Assert.Equal("40/100", Label("HeroAddEnergy", "energy_lb"));
                Assert.Equal("Dragon Feast", Label("HeroAddEnergy", "item_name"));
                var sent = BuyAndUse("HeroAddEnergy", 4002);
                Assert.Single(sent);
                // Only the item id is checked for the energy purchase.
                Assert.Equal("4002", sent[0]["key0"]);
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("HeroAddEnergy");
            }
        }

        [Fact]
        public void PlayerAvatarChangeListsTheServedIconRangeAndChangesTheAvatar()
        {
            // Lord holds the player icon button that ChangeAvatar taps.
            Assert.NotNull(m_game.Open("Lord"));
            try
            {
                // ChangeAvatar returns the key0 of each player_avatar_change sent, so a lone "4"
                // means exactly one change, to icon 4.
                Assert.Equal(new[] { "4" }, ChangeAvatar("[4][4]player_avatar_change_list_item"));
                // The server's player table holds the new icon as a JSON number, read back as a
                // long.
                Assert.Equal(4L, (long)m_game.Server.GetTable("svr_player")["avatar"]);
                // The client's player detail catches up once the answer arrives.
                Assert.True(PlayerLoop.RunUntil(() => PlayerModel.GetSelfPlayerDetail().m_player_icon_id == 4, 10f));
            }
            finally
            {
                // Changes back to icon 1 through the same window path, reopening the icon list
                // from Lord.
                ChangeAvatar("[1][1]player_avatar_change_list_item");
                m_game.Close("PlayerAvatarChange");
                m_game.Close("Lord");
            }
        }

        // opens the icon list from the Lord's icon, taps an icon's row ("[<index>][<icon id>]player_avatar_change_list_item",
        // shown selected then) and uses the change item
        string[] ChangeAvatar(string icon)
        {
            // The list is opened fresh from Lord's icon button on every call and given five frames
            // to build its rows.
            MsgManager.Broadcast(MsgHelper.Action("Lord", "action_player_icon_btn"), new Hashtable());
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PlayerAvatarChange_uiwindow"), 10f));
            PlayerLoop.RunFrames(5);
            // the served range of player icons: 0 to 5; the player's icon is shown selected
            Transform[] rows = GameObject.Find("PlayerAvatarChange_uiwindow").GetComponentsInChildren<Transform>().Where(t => t.name.EndsWith("]player_avatar_change_list_item")).ToArray();
            // Six rows, one for each icon id 0 through 5.
            Assert.Equal(6, rows.Length);
            int using_id = PlayerModel.GetSelfPlayerDetail().m_player_icon_id;
            // Exactly one row may show selected_tab, and its name must be built from the current
            // icon id twice, the way the row names are formed.
            Assert.Equal(new[] { Util.AddParam(using_id) + Util.AddParam(using_id) + "player_avatar_change_list_item" }, rows.Where(t => t.Find("selected_tab").gameObject.activeInHierarchy).Select(t => t.name));
            // The requested row must exist exactly once; tapping it moves the selection there.
            Transform row = rows.Single(t => t.name == icon);
            Assert.True(UICamera.Click(row.gameObject));
            PlayerLoop.RunFrames(5);
            Assert.True(row.Find("selected_tab").gameObject.activeInHierarchy);
            // The use button sends the change; the key0 of every player_avatar_change gathered
            // during it is returned.
            return m_game.Requests("player_avatar_change", () => MsgManager.Broadcast(MsgHelper.Action("PlayerAvatarChange", "action_use_btn"), new Hashtable())).Select(r => r["key0"]).ToArray();
        }

        [Fact]
        public void HeroResetSkillShowsThePriceOfTheLordsResetItemAndBuysIt()
        {
            Assert.NotNull(m_game.Open("Lord"));
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Lord", "action_reset_skill_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HeroResetSkill_uiwindow"), 10f));
                // gem_lb shows the reset item's price, 200.
                Assert.Equal("200", Label("HeroResetSkill", "gem_lb"));

                MsgManager.Broadcast(MsgHelper.Action("HeroResetSkill", "action_buy_use_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                // Confirming the price prompt is what sends lord_skill_reset.
                var sent = m_game.Requests("lord_skill_reset", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable()));
                Assert.Single(sent);
                // key1 repeats the 200 shown in gem_lb; key0 and key2 carry 1 and 350.
                Assert.Equal(new[] { "1", "200", "350" }, new[] { sent[0]["key0"], sent[0]["key1"], sent[0]["key2"] });
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("HeroResetSkill");
                m_game.Close("Lord");
            }
        }

        [Fact]
        public void HeroSkillAddShowsTheServedLordSkillAndSendsItsUpgrade()
        {
            // Upgrading a skill changes the served lord skills, so the table is kept for the
            // finally block.
            System.Text.Json.Nodes.JsonNode skills = m_game.Server.GetTable("svr_lord_skill");
            Assert.NotNull(m_game.Open("Lord"));
            try
            {
                // the skill tree's slot of show position 0 ("[<show position>]tech_item") shows the served skill; a tap opens it
                MsgManager.Broadcast(MsgHelper.Action("Lord", "action_skill_tab_btn"), new Hashtable());
                // The skill tab fills its tree after the switch; waiting for any name first avoids
                // reading an empty tree.
                Assert.True(PlayerLoop.RunUntil(() => Labels("Lord", "tech_name_desc").Length > 0, 10f));
                Assert.Equal(new[] { "Iron Will" }, Labels("Lord", "tech_name_desc"));
                // Level 0 of 5: the skill is still unlearned.
                Assert.Equal(new[] { "0/5" }, Labels("Lord", "tech_level_desc"));
                // A real tap on the slot at show position 0.
                Assert.True(UICamera.Click(GameObject.Find("Lord_uiwindow").GetComponentsInChildren<Transform>().Single(t => t.name == "[0]tech_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HeroSkillAdd_uiwindow"), 10f));
                Assert.Equal("Iron Will", Label("HeroSkillAdd", "right_title"));
                Assert.Equal("0/5", Label("HeroSkillAdd", "progress_bar"));
                // the served lord skill points (svr_buff 204) above those spent: the add button shows
                Assert.Equal("3", Label("HeroSkillAdd", "point_desc"));
                // The have_status part under skill_normal_btn_status_root is the add button's
                // state when points are available.
                Assert.True(GameObject.Find("HeroSkillAdd_uiwindow").GetComponentsInChildren<Transform>().Any(t => t.name == "have_status" && t.parent.name == "skill_normal_btn_status_root"));

                var sent = m_game.Requests("lord_skill_upgrade_new", () => MsgManager.Broadcast(MsgHelper.Action("HeroSkillAdd", "action_add_skill_btn"), new Hashtable()));
                Assert.Single(sent);
                // The upgrade goes out as a single colon-joined key0 string.
                Assert.Equal("4001:1", sent[0]["key0"]);
            }
            finally
            {
                m_game.Close("HeroSkillAdd");
                m_game.Close("Lord");
                m_game.PutBack("svr_lord_skill", skills);
            }
        }

        [Fact]
        public void HeroBuffSumsEachBuffOfTheDragonsSkillsAtTheirServedLevelsByCategory()
        {
            Assert.NotNull(m_game.Open("Hero"));
            try
            {
                // Hero's buff info button opens HeroBuff over Hero.
                MsgManager.Broadcast(MsgHelper.Action("Hero", "action_hero_buff_info_btn"), new Hashtable());
                // Waits for the category titles before reading any row.
                Assert.True(PlayerLoop.RunUntil(() => Labels("HeroBuff", "title_desc").Length > 0, 10f));
                Assert.Equal("Ember Lv.5", Label("HeroBuff", "hero_name_lb"));
                // Troop Attack: Fire Breath at level 2 (10%) and Claw at level 1 (2.5%), a battle buff;
                // Food Output: only the unlearned Harvest Wind gives it (0), a production buff
                Assert.Equal(new[] { "Battle", "Production" }, Labels("HeroBuff", "title_desc"));
                Assert.Equal(new[] { "Troop Attack", "Food Output" }, Labels("HeroBuff", "name_desc"));
                // Battle sums 10% and 2.5% to +12.5%; the production row, given only by an
                // unlearned skill, shows a bare 0 with no sign or percent.
                Assert.Equal(new[] { "+12.5%", "0" }, Labels("HeroBuff", "value_desc"));

                // HeroBuff's change button leads to the rename window.
                MsgManager.Broadcast(MsgHelper.Action("HeroBuff", "action_change_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HeroChangeName_uiwindow"), 10f));
            }
            finally
            {
                m_game.Close("HeroChangeName");
                m_game.Close("HeroBuff");
                m_game.Close("Hero");
            }
        }

        [Fact]
        public void HeroUpgradeShowsTheNextLevelAndItsServedRewards()
        {
            // as PopTipsHelper opens it when the lord levels up (the model's level is still 12)
            Assert.NotNull(m_game.Open("HeroUpgrade"));
            // rate_desc shows the level being reached, 13, one above the model's 12.
            Assert.Equal("13", Label("HeroUpgrade", "rate_desc"));
            // Two reward rows are laid out for that level.
            Assert.Equal(2, GameObject.Find("HeroUpgrade_uiwindow").GetComponentsInChildren<Transform>().Count(t => t.name.EndsWith("]heroupgrade_list_item")));
            m_game.Close("HeroUpgrade");
        }

        [Fact]
        public void AgeEffectShowsThePlayersServedAgeAndClosesItselfWhenLoaded()
        {
            // as FreeMapView opens it when the age changes
            Assert.NotNull(m_game.Open("AgeEffect"));
            // The age label names the player's served age.
            Assert.Equal("Age of Villages", Label("AgeEffect", "age_desc"));
            // nothing to download for age 0: it closes itself after three seconds
            Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("AgeEffect_uiwindow"), 15f));
        }

        // Hero's equipment slots: a tap on the empty head slot ([1]equipment_item) opens HeroSelectEquip on the packed Ember
        // Helm's row; a tap on the row selects it, and the wear button puts it on the head
        [Fact]
        public void HerosHeadSlotOpensHeroSelectEquipWhoseRowAndWearButtonPutOnTheHelm()
        {
            // Wearing the helm changes the served equipment, so the table is kept to put back.
            System.Text.Json.Nodes.JsonNode equips = m_game.Server.GetTable("svr_equip");
            // Open returns the window object, whose own slot is tapped below rather than reached
            // by a broadcast.
            GameObject hero = m_game.Open("Hero");
            try
            {
                // A real tap on the head slot [1]equipment_item.
                Assert.True(UICamera.Click(hero.GetComponentsInChildren<Transform>().First(t => t.name == "[1]equipment_item")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HeroSelectEquip_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                GameObject select = GameObject.Find("HeroSelectEquip_uiwindow");
                Transform row = select.GetComponentsInChildren<Transform>().Single(t => t.name == "[40001]equip_item");
                // The name label is read from inside the [40001] row itself, tying the helm's name
                // to that row.
                Assert.Equal("Ember Helm", row.GetComponentsInChildren<UILabel>().Single(l => l.name == "equip_name_desc").text);
                // Tapping the row selects it; five frames let the wear button follow the
                // selection.
                Assert.True(UICamera.Click(row));
                PlayerLoop.RunFrames(5);
                Transform wear = select.GetComponentsInChildren<Transform>().First(t => t.name == "wear_btn");
                // Single demands exactly one put_on_equip from the real tap on wear_btn.
                var sent = m_game.Requests("put_on_equip", () => Assert.True(UICamera.Click(wear))).Single();
                Assert.Equal(new[] { "40001", "1" }, new[] { sent["key0"], sent["key1"] });
            }
            finally
            {
                m_game.Close("HeroSelectEquip");
                m_game.Close("Hero");
                m_game.PutBack("svr_equip", equips);
            }
        }

        // Hero's empty body slot, with no plate in the pack: the prompt's Forge Equipment opens the equipment-making guide
        // (147), which leaves the dragon scene Hero stands in for the city, its tap area over the forge, and opens it
        [Fact]
        public void HerosForgeEquipmentOnAnEmptySlotGuidesToTheForge()
        {
            // Switching to the dragon scene brings Hero up with it, so this test reaches Hero by
            // that route instead of Open.
            MdUtil.SwitchToDargonScene();
            // Both must hold, the window open and the scene switched, with up to 20 s for the
            // scene load.
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Hero_uiwindow") && SceneManager.GetCurScene() == "DragonScene", 20f));
            GameObject hero = GameObject.Find("Hero_uiwindow");
            try
            {
                // [2] is the empty body slot; with nothing packed for it, the tap asks in
                // PromptInfo instead of opening a choice.
                Assert.True(UICamera.Click(hero.GetComponentsInChildren<Transform>().First(t => t.name == "[2]equipment_item")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                // The right button is Forge Equipment.
                MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable());
                // The guide's hint text shows once the guide has run, within 20 s.
                Assert.True(PlayerLoop.RunUntil(() => Label("QuestGuide", "new_hand_desc") == "Tap the Forge to forge equipment.", 20f));
                // By then the client has left the dragon scene for the city map.
                Assert.Equal("FreeMap", SceneManager.GetCurScene());
                // The guide's tap area is searched among inactive parts as well, since it may not
                // be shown yet.
                GameObject fake = GameObject.Find("QuestGuide_uiwindow").GetComponentsInChildren<Transform>(true).First(t => t.name == "fake_click_button").gameObject;
                // A collider of zero size would take no tap, so both activity and a sized
                // BoxCollider are awaited before clicking.
                Assert.True(PlayerLoop.RunUntil(() => fake.activeInHierarchy && fake.GetComponent<BoxCollider>().size != Vector3.zero, 10f));
                Assert.True(UICamera.Click(fake));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BuildingBlockPop_uiwindow"), 10f));
                // Forty frames let the building pop lay out its function labels.
                PlayerLoop.RunFrames(40);
                Assert.Contains("Forge", Labels("BuildingBlockPop", "function_status"));
            }
            finally
            {
                m_game.Close("BuildingBlockPop");
                m_game.Close("QuestGuide");
                m_game.Close("PromptInfo");
                // Back to the main scene only when the test stopped while still in the dragon
                // scene.
                if (SceneManager.GetCurScene() == "DragonScene")
                {
                    MdUtil.SwitchToMainScene();
                }
            }
            // Outside the finally block, so reached only when the body passed; waits up to 30 s
            // for the main view before the next test runs.
            Assert.True(m_game.WaitForMain(30f));
        }

        // Hero's settings button opens PlayerInfo on the lord; its bonus tab lists the bonuses the profile shows
        // (game_buff_func_info a9), under their category's title (a10)
        [Fact]
        public void PlayerInfosBonusTabListsTheLordsBonuses()
        {
            Assert.NotNull(m_game.Open("Hero"));
            try
            {
                // Hero's settings button opens PlayerInfo.
                MsgManager.Broadcast(MsgHelper.Action("Hero", "action_setting_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PlayerInfo_uiwindow"), 10f));
                // The bonus tab is switched to and given five frames to list its rows.
                MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_buff_detail_tab_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
                // Bonus names and values are checked by membership, since every row repeats the
                // same label names.
                Assert.Contains("Food Protected", Labels("PlayerInfo", "name_desc"));
                Assert.Contains("6,000", Labels("PlayerInfo", "data_desc"));
            }
            finally
            {
                m_game.Close("PlayerInfo");
                m_game.Close("Hero");
            }
        }

        // Hero's skill-point button is the Hero window's way to the dragon's skill tree (HeroCtl.action_skill_point_btn; the
        // Hero window's own skill-tree page is never opened): a tap opens DragonSkill on the served dragon skills
        [Fact]
        public void HerosSkillPointButtonOpensTheDragonsSkillTree()
        {
            // Opened with an empty parameter table.
            GameObject hero = m_game.Open("Hero", new Hashtable());
            try
            {
                // A real tap on skill_point_btn.
                Assert.True(UICamera.Click(hero.GetComponentsInChildren<Transform>().First(t => t.name == "skill_point_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("DragonSkill_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // Only active labels count, since hidden rows of the tree share the tech_name_desc
                // name.
                Assert.Equal(new[] { "Fierce Roar", "War Cry", "Harvest Wings" },
                    Program.Labels("DragonSkill_uiwindow").Where(l => l.name == "tech_name_desc" && l.gameObject.activeInHierarchy).Select(l => l.text));
            }
            finally
            {
                m_game.Close("DragonSkill");
                m_game.Close("Hero");
            }
        }
    }
}
