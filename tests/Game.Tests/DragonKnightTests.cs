using System.Collections;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class DragonKnightTests
    {
        readonly GameFixture m_game;

        public DragonKnightTests(GameFixture game)
        {
            m_game = game;
        }

        // MarchSelect's call button opens KnightCall: it lists the served knights that hold a post (status 2: Lady Maren, the
        // Alchemist), not those out (1); its call button calls the checked one back from its post (knight_assign, post 0)
        [Fact]
        public void KnightCallListsTheAssignedKnights()
        {
            Hashtable param = new Hashtable();
            param.Add("call_knight_callback", MsgHelper.Action("MarchSelect", "action_call_knight_callback"));
            System.Text.Json.Nodes.JsonNode knights = m_game.Server.GetTable("svr_knight_list");
            GameObject window = m_game.Open("KnightCall", param);
            try
            {
                Assert.NotNull(window);
                string[] names = Program.Labels("KnightCall_uiwindow").Where(l => l.name == "item_name_desc").Select(l => l.text).ToArray();
                Assert.Equal(new[] { "Lady Maren" }, names);
                Assert.Equal(new[] { "Post: Alchemist" }, Label("KnightCall_uiwindow", "item_position_desc"));
                var call = m_game.Requests("knight_assign", () => Assert.True(UICamera.Click(Child(window, "call_btn")))).Single();
                Assert.Equal("1", call["key0"]);
                Assert.Equal("0", call["key1"]);
            }
            finally
            {
                m_game.Close("KnightCall");
                m_game.Server.PutTable("svr_knight_list", knights);
                m_game.Reload();
            }
        }

        // a knight's level comes from its total exp and the exp table, capped at the max level (game_basic 1);
        // the exp shown is the part earned in the level, the next level costs the step to the next row
        [Fact]
        public void KnightLevelAndExpFollowTheExpTableUpToTheMaxLevel()
        {
            KnightDetail aldwin = KnightModel.GetKnightDetail(0);
            Assert.Equal("Sir Aldwin", aldwin.m_name);
            Assert.Equal(2, aldwin.m_level);
            Assert.Equal(50, aldwin.m_cur_exp);
            Assert.Equal(300, aldwin.m_level_up_exp);
            Assert.Equal(300, aldwin.m_salary);
            Assert.True(aldwin.m_can_level_up);
            Assert.Equal(10, KnightModel.KnightExpToLevel(999999));
            Assert.Equal(0, KnightModel.KnightExpToLevel(99));
            Assert.Equal(1, KnightModel.KnightExpToLevel(100));
        }
        // EventCtl's enter button opens DragonTrial: the monster's animations are in the served asset list, so it leaves its
        // loading (its refresh time a day away); a tap on the monster attacks it (its life falls, the shards it cost come
        // off the count, the fourth kills it), and leaving the window sends the attacks (trial_attack)
        [Fact]
        public void DragonTrialAttacksTheMonsterAndSendsTheAttacks()
        {
            System.Text.Json.Nodes.JsonNode trial = m_game.Server.GetTable("svr_trial");
            // from a fresh login: after the Forge tests the open action is not answered (cause not found)
            m_game.Reload();
            GameObject window = m_game.Open("DragonTrial", null, 30f);
            try
            {
                Assert.NotNull(window);
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("DragonTrial_uiwindow").Any(l => l.name == "desc" && l.text == "100%"), 10f));
                Assert.Matches(@"^(1d )?\d\d:\d\d:\d\d$", Program.Labels("DragonTrial_uiwindow").Single(l => l.name == "refresh_time_desc").text);
                var attack = m_game.Requests("trial_attack", () =>
                {
                    MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_trial_bg"), new Hashtable());
                    Assert.True(PlayerLoop.RunUntil(() => Program.Labels("DragonTrial_uiwindow").Any(l => l.name == "desc" && l.text == "75%"), 5f));
                    // the shards left still show beside the attack's cost
                    Assert.Contains(Program.Labels("DragonTrial_uiwindow"), l => l.name == "dragonshard_own_desc" && l.text == "8" && l.gameObject.activeInHierarchy);
                    // three more kill it: its dead animation (its Animator) brings its life to 0%
                    foreach (string life in new[] { "50%", "25%", "0%" })
                    {
                        MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_trial_bg"), new Hashtable());
                        Assert.True(PlayerLoop.RunUntil(() => Program.Labels("DragonTrial_uiwindow").Any(l => l.name == "desc" && l.text == life), 5f));
                    }
                    MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_back_btn"), new Hashtable());
                }).First();
                Assert.Equal("0", attack["key0"]);
                Assert.Equal("1", attack["key1"]);
            }
            finally
            {
                m_game.Close("DragonTrial");
                m_game.Server.PutTable("svr_trial", trial);
                ConfigUtil.ModifyField(ConfigType.DRAGON_TRIAL_ATTACK, new JSONObject(0));
                m_game.Requests("all_event_get", () => NetProtocol.AsyncRequest(EventModel.RequestAllEventInfo()));
            }
        }

        // GetViolentModel as DragonTrial's rage button opens it for a player without the rage item (835): its pop shows its
        // background, the gem button in place of the use button (a tab of their own), and the gem button opens Iap
        [Fact]
        public void GetViolentModelShowsItsPopAndItsGemButtonOpensIap()
        {
            System.Text.Json.Nodes.JsonNode bag = m_game.Server.GetTable("svr_bag");
            System.Text.Json.Nodes.JsonNode without = bag.DeepClone();
            without["item_list"].AsObject().Remove("835");
            m_game.PutBack("svr_bag", without);
            GameObject window = m_game.Open("GetViolentModel", new Hashtable());
            try
            {
                Transform bg = window.GetComponentsInChildren<Transform>(true).Single(t => t.name == "bg");
                Assert.True(bg.gameObject.activeInHierarchy);
                Assert.NotNull(bg.GetComponent<UITexture>());
                GameObject gem = window.GetComponentsInChildren<Transform>().Single(t => t.name == "go_gem_btn").gameObject;
                Assert.True(UICamera.Click(gem));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Iap_uiwindow") && !Program.IsOpen("GetViolentModel_uiwindow"), 10f));
            }
            finally
            {
                m_game.Close("Iap");
                m_game.Close("GetViolentModel");
                m_game.PutBack("svr_bag", bag);
            }
        }

        // DragonUpgrade's skill button opens DragonSkill: its tree shows the served dragon skills (game_dragon_show_skill) with
        // their points, its monster tab the monster skills (game_dragon_show_skill_monster)
        [Fact]
        public void DragonSkillShowsTheDragonAndMonsterSkillTrees()
        {
            GameObject window = m_game.Open("DragonSkill");
            try
            {
                Assert.NotNull(window);
                Assert.Equal(new[] { "Fierce Roar", "War Cry", "Harvest Wings" },
                    Program.Labels("DragonSkill_uiwindow").Where(l => l.name == "tech_name_desc").Select(l => l.text));
                Assert.Equal(new[] { "2/3", "1/3", "0/3" },
                    Program.Labels("DragonSkill_uiwindow").Where(l => l.name == "tech_level_desc").Select(l => l.text));
                MsgManager.Broadcast(MsgHelper.Action("DragonSkill", "action_monster_skill_tab_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
                Assert.Equal(new[] { "Hunter's Fang", "Forager" },
                    Program.Labels("DragonSkill_uiwindow").Where(l => l.name == "tech_name_desc").Select(l => l.text));
            }
            finally
            {
                m_game.Close("DragonSkill");
            }
        }

            // the dragon building's pop opens DragonPop: the served player has its dragon, so it shows the unlocked page
        [Fact]
        public void DragonPopShowsTheUnlockedDragon()
        {
            GameObject window = m_game.Open("DragonPop");
            try
            {
                Assert.NotNull(window);
                Assert.True(DragonModel.IsSelfDragonUnlock());
                Assert.True(Child(window, "unlock_dragon_status").activeSelf);
                Assert.Null(Child(window, "can_unlock_dragon_status"));
            }
            finally
            {
                m_game.Close("DragonPop");
            }
        }

        // a player without the dragon on a server that has it: DragonPop lists the unlock's resources (game_dragon a9: food,
        // wood, stone, iron), each row with its own resource's icon
        [Fact]
        public void DragonPopShowsEachUnlockResourceWithItsIcon()
        {
            System.Text.Json.Nodes.JsonNode served = m_game.Server.GetTable("svr_player");
            System.Text.Json.Nodes.JsonNode player = served.DeepClone();
            player["has_dragon"] = 0;
            player["svr_has_dragon"] = 1;
            m_game.Server.PutTable("svr_player", player);
            m_game.Reload();
            try
            {
                GameObject window = m_game.Open("DragonPop");
                Assert.True(Child(window, "can_unlock_dragon_status").activeSelf);
                Assert.Equal(new[] { "3-1", "3-2", "3-3", "3-4" }, Enumerable.Range(0, 4)
                    .Select(i => Child(window, "[" + i + "]requirement_item").transform.Find("item_icon_sp").GetComponent<UITexture>().mainTexture.name));
            }
            finally
            {
                m_game.Close("DragonPop");
                m_game.Server.PutTable("svr_player", served);
                m_game.Reload();
            }
        }

        // the served dragon lair (building 62, position 62): a tap opens its pop (Dragon, Skills) and its dragon button switches
        // the scene: SceneManager's current scene is DragonScene, its view stands in the scene with the dragon and its
        // camera, and Main is closed; Hero's back button switches back to the main scene and reopens Main, and the closed
        // scene takes no later update (the cloud's close, a player update) as if it were open
        [Fact]
        public void TheDragonLairOpensTheDragonSceneAndTheMainSceneComesBack()
        {
            System.Collections.Generic.List<string> thrown = new System.Collections.Generic.List<string>();
            Application.LogCallback on_log = (text, stack, type) => { if (type == LogType.Exception) lock (thrown) thrown.Add(text + stack); };
            try
            {
                Assert.True(UICamera.Click(GameObject.Find("FreeMap_scene/map_obj_root/[62]place/scale_root/block_mesh_collider")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BuildingBlockPop_uiwindow"), 10f));
                PlayerLoop.RunFrames(40);
                string[] buttons = Program.Labels("BuildingBlockPop_uiwindow").Where(l => l.name == "function_status").Select(l => l.text).ToArray();
                Assert.Contains("Dragon", buttons);
                Assert.Contains("Skills", buttons);
                MsgManager.Broadcast(MsgHelper.Action("BuildingBlockPop", "action_building_function_1_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectsOfType<DragonSceneView>().Length > 0, 20f));
                PlayerLoop.RunFrames(10);
                Assert.Equal("DragonScene", SceneManager.GetCurScene());
                Assert.False(Program.IsOpen("Main_uiwindow"));
                // the view has put the dragon model in the scene (layer 12) and its DragonSceneCamera sees the scene
                // (layer 11) and the dragon
                DragonSceneView view = Object.FindObjectsOfType<DragonSceneView>()[0];
                GameObject dragon = Child(view.gameObject, "DragonModel");
                Assert.Equal(12, dragon.layer);
                DragonSceneCamera camera = view.GetComponentsInChildren<DragonSceneCamera>(true).Single();
                Assert.Equal((1 << 11) | (1 << 12), camera.GetComponent<Camera>().cullingMask);
                Application.logMessageReceived += on_log;
                MsgManager.Broadcast(MsgHelper.Action("Hero", "action_back_btn"), new Hashtable());
                Assert.True(m_game.WaitForMain(30f));
                Assert.Equal("FreeMap", SceneManager.GetCurScene());
                MsgManager.Broadcast("data:action_svr_player_update", new Hashtable());
                PlayerLoop.RunFrames(10);
                lock (thrown) Assert.Empty(thrown);
            }
            finally
            {
                Application.logMessageReceived -= on_log;
                if (SceneManager.GetCurScene() == "DragonScene")
                {
                    MdUtil.SwitchToMainScene();
                }
            }
            Assert.True(m_game.WaitForMain(30f));
        }

        // Hero's add-exp button opens DragonAddExp: the dragon's level and its exp in the level from the dragon exp
        // table (max level from the buffs), the served exp items; buying one, once confirmed, sends item_buy_and_use
        [Fact]
        public void DragonAddExpShowsTheDragonsExpAndBuysAnExpItem()
        {
            Assert.NotNull(m_game.Open("Hero"));
            MsgManager.Broadcast(MsgHelper.Action("Hero", "action_add_exp_btn"), new Hashtable());
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("DragonAddExp_uiwindow"), 10f));
            PlayerLoop.RunFrames(5);
            try
            {
                DragonDetail dragon = DragonModel.GetSelfDragonDetail();
                Assert.Equal(10, dragon.m_top_level);
                Assert.Equal(20, dragon.m_cur_level_exp);
                Assert.Equal(150, dragon.m_next_level_exp);
                string[] labels = Program.Labels("DragonAddExp_uiwindow").Select(l => l.text).ToArray();
                Assert.Contains("20/150", labels);
                Assert.Contains("Dragon Treat", labels);
                GameObject item = Object.FindObjectsOfType<Transform>().First(t => t.name.StartsWith(Util.AddParam(5001))).gameObject;
                // the button stands two levels under its list item, as the Ctl reads it (button.parent.parent.parent)
                Transform button = item.transform.Find("buy_item_status/btn_root/buy_use_btn");
                int before = m_game.Server.Requests.Count;
                Hashtable param = new Hashtable();
                param.Add("button", button);
                MsgManager.Broadcast(MsgHelper.Action("DragonAddExp", "action_buy_use_btn"), param);
                // the price is not under the served remind threshold (game_basic 82): PromptInfo asks first
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow") && GameObject.Find("PromptInfo_uiwindow").activeSelf, 10f));
                MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.Requests.Skip(before).Any(r => r["command"] == "item_buy_and_use"), 10f));
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("DragonAddExp");
                m_game.Close("Hero");
            }
        }

        // PopTipsCtl pops DragonUpgrade when the dragon can level up: the next level and the level's served rewards
        // (game_dragon_level_up 5: gems first); its OK button collects them (dragon_level_up with the current level)
        [Fact]
        public void DragonUpgradeShowsTheNextLevelsRewardsAndCollectsThem()
        {
            GameObject window = m_game.Open("DragonUpgrade", new Hashtable());
            try
            {
                Assert.NotNull(window);
                Assert.Equal("Your dragon reached level 6!", Child(window, "title_desc").GetComponent<UILabel>().text);
                Assert.Equal(new[] { 1, 3 }, DragonModel.GetLevelUpReward().Select(r => r.m_type));
                int before = m_game.Server.Requests.Count;
                Hashtable click = new Hashtable();
                click.Add("button", window.transform);
                MsgManager.Broadcast(MsgHelper.Action("DragonUpgrade", "action_ok_btn"), click);
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.Requests.Skip(before).Any(r => r["command"] == "dragon_level_up" && r["key0"] == "5"), 10f));
            }
            finally
            {
                m_game.Close("DragonUpgrade");
            }
        }

        // A tap on the knight hall (position 33) opens its pop; its Knights button opens KnightHall on the knights, most
        // exp first, the assigned one at its post; the Posts tab shows the served posts in place of the knights, the
        // knight's salary and the post's buff at the knight's level (1% a level: Lv.4 gives +4%), and stays on the posts
        // across the chat's polls and the minute's login_get (their answers don't carry the knights)
        [Fact]
        public void KnightHallFromItsBuildingShowsTheKnightsAndTheirPosts()
        {
            Assert.True(UICamera.Click(GameObject.Find("FreeMap_scene/map_obj_root/[33]place/scale_root/block_mesh_collider")));
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BuildingBlockPop_uiwindow"), 10f));
                PlayerLoop.RunFrames(40);
                MsgManager.Broadcast(MsgHelper.Action("BuildingBlockPop", "action_building_function_1_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("KnightHall_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                Assert.Equal("Knight Hall", Label("KnightHall_uiwindow", "title_desc").Single());
                Assert.Equal("Knights (4)", Label("KnightHall_uiwindow", "tab_selected_bg").Single());
                Transform heroes = GameObject.Find("KnightHall_uiwindow/general_position_root_tab_group/general_tab/hero_list_panel/hero_list_root").transform;
                string[] names = Enumerable.Range(0, heroes.childCount).Select(i => heroes.GetChild(i)).Where(t => t.gameObject.activeSelf)
                    .Select(t => t.Find("item_name").GetComponent<UILabel>().text).ToArray();
                Assert.Equal(new[] { "Lady Maren", "Sir Aldwin", "Sir Edric", "Sir Corwin" }, names);
                Assert.Equal("Alchemist", Label("KnightHall_uiwindow", "positioned_lb").Single());

                MsgManager.Broadcast(MsgHelper.Action("KnightHall", "action_position_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                Assert.Empty(Label("KnightHall_uiwindow", "item_name"));
                Assert.Equal(new[] { "Foreman", "Marshal" }, Label("KnightHall_uiwindow", "name_desc"));
                Assert.Equal("Alchemist", Label("KnightHall_uiwindow", "pos_name_desc").Single());
                Assert.Equal("Lv.4 Lady Maren", Label("KnightHall_uiwindow", "knight_name_lv_desc").Single());
                Assert.Equal("Salary: 500", Label("KnightHall_uiwindow", "salary_name_desc").Single());
                Assert.Equal("Research Speed", Label("KnightHall_uiwindow", "buff_name_desc").Single());
                Assert.Equal("+4%", Label("KnightHall_uiwindow", "buff_num_desc").Single());

                Assert.NotEmpty(m_game.Requests("chat", () => { }, 15f));
                Assert.NotEmpty(m_game.Requests("login_get", () => NetProtocol.AsyncRequest(new MdNetParam(Const.s_server_url, "login_get", 0, true))));
                Assert.Empty(Label("KnightHall_uiwindow", "item_name"));
                Assert.Equal(new[] { "Foreman", "Marshal" }, Label("KnightHall_uiwindow", "name_desc"));
            }
            finally
            {
                m_game.Close("KnightHall");
                m_game.Close("BuildingBlockPop");
            }
        }

        // A knight's row in KnightHall opens KnightDetail: its name and level show (its upgrade status beside the page,
        // not over it), and its upgrade button opens KnightExp on the knight
        [Fact]
        public void KnightDetailShowsTheKnightAndItsUpgradeButtonOpensKnightExp()
        {
            Hashtable param = new Hashtable();
            param.Add("knight_id", 0);
            GameObject window = m_game.Open("KnightDetail", param);
            try
            {
                Assert.Equal(new[] { "Sir Aldwin" }, Label("KnightDetail_uiwindow", "knight_name"));
                Assert.Equal(new[] { "Lv.2" }, Label("KnightDetail_uiwindow", "knight_level"));
                Assert.True(UICamera.Click(Child(window, "knight_upgrade_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("KnightExp_uiwindow"), 10f));
            }
            finally
            {
                m_game.Close("KnightExp");
                m_game.Close("KnightDetail");
            }
        }

        // KnightDetail of a free knight (Sir Edric), opened after the posted one's (Lady Maren, the Alchemist), shows no post
        [Fact]
        public void AFreeKnightsDetailOpenedAfterAPostedOnesShowsNoPost()
        {
            try
            {
                m_game.Open("KnightDetail", new Hashtable { { "knight_id", 1 } });
                Assert.Equal(new[] { "Alchemist" }, Label("KnightDetail_uiwindow", "positioned_desc"));
                m_game.Close("KnightDetail");
                m_game.Open("KnightDetail", new Hashtable { { "knight_id", 3 } });
                Assert.Equal(new[] { "Sir Edric" }, Label("KnightDetail_uiwindow", "knight_name"));
                Assert.Empty(Label("KnightDetail_uiwindow", "positioned_desc"));
            }
            finally
            {
                m_game.Close("KnightDetail");
            }
        }

        // Lady Maren's detail, opened as KnightHall's row opens it, lists her march buffs: game_knight's b at her level
        // (Lv.4), troop attack 2% a level, defense and health 1%, named by doc_buff_info
        [Fact]
        public void KnightDetailListsTheKnightsMarchBuffsAtItsLevel()
        {
            Hashtable param = new Hashtable();
            param.Add("knight_id", 1);
            param.Add("upgrade_callback", MsgHelper.Action("KnightHall", "action_knight_upgrade_callback"));
            m_game.Open("KnightDetail", param);
            try
            {
                Assert.Equal(new[] { "Troop Attack", "Troop Defense", "Troop Health" }, Label("KnightDetail_uiwindow", "buff_name_desc"));
                Assert.Equal(new[] { "+8%", "+4%", "+4%" }, Label("KnightDetail_uiwindow", "buff_num_desc"));
            }
            finally
            {
                m_game.Close("KnightDetail");
            }
        }

        // A free post's assign button in KnightHall opens KnightAssign: the unassigned knight's row shows; a tap on its
        // check box and on the assign button sends knight_assign with the knight and the post (Foreman, 1); KnightHall
        // then shows the knight at the post
        [Fact]
        public void KnightAssignListsTheFreeKnightsAndAssignsTheCheckedOne()
        {
            System.Text.Json.Nodes.JsonNode knights = m_game.Server.GetTable("svr_knight_list");
            GameObject hall = m_game.Open("KnightHall", new Hashtable());
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("KnightHall", "action_position_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                Assert.True(UICamera.Click(Child(hall, "[1]position_item").transform.Find("normal_item/no_pos_icon").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("KnightAssign_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                GameObject window = GameObject.Find("KnightAssign_uiwindow");
                Assert.Equal(new[] { "Sir Edric" }, Label("KnightAssign_uiwindow", "item_name_desc"));
                Assert.True(UICamera.Click(Child(window, "[3]items_list_item").transform.Find("item_check_box_btn").gameObject));
                var assign = m_game.Requests("knight_assign", () => Assert.True(UICamera.Click(Child(window, "assign_btn")))).Single();
                Assert.Equal("3", assign["key0"]);
                Assert.Equal("1", assign["key1"]);
                Assert.True(PlayerLoop.RunUntil(() => Label("KnightHall_uiwindow", "knight_name_lv_desc").Contains("Lv.1 Sir Edric"), 10f));
            }
            finally
            {
                m_game.Close("KnightAssign");
                m_game.Close("KnightHall");
                m_game.Server.PutTable("svr_knight_list", knights);
                m_game.Reload();
            }
        }

        // the texts of a window's active labels of that name
        static string[] Label(string window, string name)
        {
            return Program.Labels(window).Where(l => l.name == name && l.gameObject.activeInHierarchy).Select(l => l.text).ToArray();
        }

        static GameObject Child(GameObject root, string name)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                if (t.name == name)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        // KnightDetail's upgrade button opens KnightExp on Sir Aldwin: the served knight exp items show as rows (the
        // Knight Tome owned, the Great Knight Tome for sale), and a tap on the Knight Tome's use button uses it on him
        [Fact]
        public void KnightExpListsTheExpItemsAndItsUseButtonUsesOneOnTheKnight()
        {
            System.Text.Json.Nodes.JsonNode bag = m_game.Server.GetTable("svr_bag");   // the tome used leaves the bag
            Hashtable param = new Hashtable();
            param.Add("knight_id", 0);
            GameObject detail = m_game.Open("KnightDetail", param);
            try
            {
                Assert.True(UICamera.Click(Child(detail, "knight_upgrade_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("KnightExp_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                Assert.Equal(new[] { "Knight Tome", "Great Knight Tome" }, Label("KnightExp_uiwindow", "exp_item_name_desc"));
                Assert.Equal(new[] { "100" }, Label("KnightExp_uiwindow", "price_desc"));
                GameObject use = Child(Child(GameObject.Find("KnightExp_uiwindow"), "[1101]item"), "use_btn");
                Assert.True(use.activeInHierarchy);
                var sent = m_game.Requests("item_use", () => Assert.True(UICamera.Click(use)));
                Assert.Equal("1101", Assert.Single(sent)["key0"]);
                Assert.Equal("0", sent[0]["key1"]);
            }
            finally
            {
                m_game.Close("KnightExp");
                m_game.Close("KnightDetail");
                m_game.PutBack("svr_bag", bag);
            }
        }

        // DragonSkill as DragonUpgrade opens it: Harvest Wings needs 3 points in War Cry (1 learned) and 1 in Fierce Roar (2),
        // so it shows locked and a tap on it opens HeroSkillAdd with the one requirement not met; the tab buttons switch
        // the trees and the reset and help buttons open their windows
        [Fact]
        public void DragonSkillShowsALockedSkillsMissingRequirementAndItsButtonsTakeATap()
        {
            GameObject window = m_game.Open("DragonSkill", new Hashtable());
            try
            {
                Assert.NotNull(window);
                Assert.True(Child(Child(window, "[2]tech_item"), "lock_status").activeInHierarchy);
                Assert.False(Child(Child(window, "[1]tech_item"), "lock_status").activeInHierarchy);
                Assert.True(UICamera.Click(Child(window, "[2]tech_item")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HeroSkillAdd_uiwindow"), 10f));
                Assert.Equal(new[] { "Harvest Wings" }, Label("HeroSkillAdd_uiwindow", "right_title"));
                Assert.Equal(new[] { "Needs 2 points in War Cry" }, Label("HeroSkillAdd_uiwindow", "not_have_lb"));
                m_game.Close("HeroSkillAdd");

                Assert.True(UICamera.Click(Child(window, "monster_skill_tab_btn")));
                PlayerLoop.RunFrames(5);
                Assert.Equal(new[] { "Hunter's Fang", "Forager" }, Label("DragonSkill_uiwindow", "tech_name_desc"));
                Assert.True(UICamera.Click(Child(window, "skill_tab_btn")));
                PlayerLoop.RunFrames(5);
                Assert.Equal(new[] { "Fierce Roar", "War Cry", "Harvest Wings" }, Label("DragonSkill_uiwindow", "tech_name_desc"));

                Assert.True(UICamera.Click(Child(Child(window, "hero_skill_tree_scroll_view"), "reset_skill_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HeroResetSkill_uiwindow"), 10f));
                m_game.Close("HeroResetSkill");
                Assert.True(UICamera.Click(Child(window, "help_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HelpInfo_uiwindow"), 10f));
                Assert.Equal(new[] { "Dragon Skills" }, Label("HelpInfo_uiwindow", "title"));
            }
            finally
            {
                m_game.Close("HelpInfo");
                m_game.Close("HeroResetSkill");
                m_game.Close("HeroSkillAdd");
                m_game.Close("DragonSkill");
            }
        }

        // DragonShardBuy as the Dragon Trial opens it: the shard item's buy button (two levels under its row,
        // DragonShardBuyCtl reads the item from the row's name), tapped and confirmed, buys and uses the shards.
        [Fact]
        public void DragonShardBuyButtonTappedBuysTheShards()
        {
            GameObject window = m_game.Open("DragonShardBuy", new Hashtable { { "callback", MsgHelper.Action("DragonTrial", "action_get_dragonshard_btn_callback") } });
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => window.GetComponentsInChildren<Transform>().Any(t => t.name == "buy_use_btn"), 10f));
                Transform buy = window.GetComponentsInChildren<Transform>().Single(t => t.name == "buy_use_btn");
                Assert.Equal("[8301]item", buy.parent.parent.name);
                // the price asks first (PromptInfo), then the purchase goes out
                Assert.True(UICamera.Click(buy.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                var sent = m_game.Requests("item_buy_and_use", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable())).Single();
                Assert.Equal("8301", sent["key0"]);
                Assert.Equal("50", sent["key2"]);
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("DragonShardBuy");
            }
        }

        // KnightSelect as MarchSelect's knight button opens it: a tap on Sir Edric's check box chooses him, and the
        // add-exp button on his exp bar (three levels under his row, KnightSelectCtl reads the knight from the row's
        // name) opens KnightExp.
        [Fact]
        public void KnightSelectRowsTakeTheirTaps()
        {
            GameObject window = m_game.Open("KnightSelect", new Hashtable { { "select_knight_id", 0 }, { "select_knight_callback", MsgHelper.Action("MarchSelect", "action_select_knight_callback") } });
            try
            {
                Transform edric = window.GetComponentsInChildren<Transform>().Single(t => t.name == "[3]items_list_item");
                Assert.True(UICamera.Click(edric.Find("item_check_box_btn").gameObject));
                PlayerLoop.RunFrames(5);
                Assert.True(edric.Find("item_check_box_btn/item_check_box_selected_sp").gameObject.activeInHierarchy);
                Assert.True(UICamera.Click(edric.GetComponentsInChildren<Transform>().Single(t => t.name == "add_exp_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("KnightExp_uiwindow"), 10f));
                Assert.False(Program.IsOpen("RewardDialog_uiwindow"));
            }
            finally
            {
                m_game.Close("KnightExp");
                m_game.Close("KnightSelect");
            }
        }

        // DragonTrial's rage button, the rage not yet open, opens GetViolentModel, whose use (the bag's rage item, 835) sends
        // trial_rage_mode: it opens the rage and starts it (an attack costs the rage mode's 5 shards). Its normal button:
        // trial_normal_mode is kept and comes with its answer, so the trial is back in normal mode (the normal 2 shards
        // again), and the next rage tap starts the rage mode itself
        [Fact]
        public void DragonTrialsNormalModeIsKeptAfterTheRageMode()
        {
            System.Text.Json.Nodes.JsonNode trial = m_game.Server.GetTable("svr_trial");
            m_game.Reload();
            GameObject window = m_game.Open("DragonTrial", null, 30f);
            System.Func<string, bool> cost = n => Program.Labels("DragonTrial_uiwindow").Any(l => l.name == "attack_cost_desc" && l.text == n && l.gameObject.activeInHierarchy);
            try
            {
                Assert.NotNull(window);
                Assert.True(PlayerLoop.RunUntil(() => cost("2"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_violent_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("GetViolentModel_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Hashtable use = new Hashtable { { "button", GameObject.Find("GetViolentModel_uiwindow").transform.Find("btn_root/go_to_use_btn") } };
                Assert.Single(m_game.Requests("trial_rage_mode", () => MsgManager.Broadcast(MsgHelper.Action("GetViolentModel", "action_go_to_use_btn"), use)));
                Assert.True(PlayerLoop.RunUntil(() => cost("5") && !Program.IsOpen("GetViolentModel_uiwindow"), 10f));
                Assert.Single(m_game.Requests("trial_normal_mode", () => MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_normal_btn"), new Hashtable())));
                Assert.True(PlayerLoop.RunUntil(() => cost("2"), 10f));
                Assert.Equal(0, DragonTrialModel.GetDragonTrialBaseInfo().m_cur_status);
                Assert.Single(m_game.Requests("trial_rage_mode", () => MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_violent_btn"), new Hashtable())));
                Assert.True(PlayerLoop.RunUntil(() => cost("5"), 10f));
                Assert.False(Program.IsOpen("GetViolentModel_uiwindow"));
            }
            finally
            {
                m_game.Close("GetViolentModel");
                m_game.Close("DragonTrial");
                m_game.PutBack("svr_trial", trial, "all_event_get");
            }
        }
    }
}
