using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Army, walls and hospital: the camps' Train window, training troops, the wall and the hospital.
    // Served: barracks (pos 28, infantry camp, lv 5), food 48,000, wood 36,000; buffs: infantry population 600,
    // infantry train speed +25%, infantry train cost -20%; siege population 100.
    [Collection("Game")]
    public class ArmyTests
    {
        readonly GameFixture m_game;

        public ArmyTests(GameFixture game)
        {
            m_game = game;
        }

        // The node at a path of names, each found among the existing descendants of the one before (no placeholder
        // children made), or null.
        static Transform Node(GameObject window, string path)
        {
            Transform t = window == null ? null : window.transform;
            foreach (string name in path.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                t = t == null ? null : Below(t, name);
            }
            return t;
        }

        static Transform Below(Transform t, string name)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                if (t.GetChild(i).name == name)
                {
                    return t.GetChild(i);
                }
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Transform found = Below(t.GetChild(i), name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        static string Text(GameObject window, string path)
        {
            // as the game's UITransform.text reads it: an input's value, else the label's text
            Transform t = Node(window, path);
            UIInput input = t == null ? null : t.GetComponents<Component>().OfType<UIInput>().FirstOrDefault();
            if (input != null)
            {
                return input.value;
            }
            UILabel label = t == null ? null : t.GetComponents<Component>().OfType<UILabel>().FirstOrDefault();
            return label == null ? null : label.text;
        }

        static Hashtable Param(params object[] kv)
        {
            Hashtable map = new Hashtable();
            for (int i = 0; i + 1 < kv.Length; i += 2)
            {
                map[kv[i]] = kv[i + 1];
            }
            return map;
        }

        // The text of the label at a path when it is shown (active in the hierarchy), else null.
        static string Shown(GameObject window, string path)
        {
            Transform t = Node(window, path);
            return t != null && t.gameObject.activeInHierarchy ? Text(window, path) : null;
        }

        // The barracks' rows, each named after its troop; the pikeman's is locked (it needs the barracks at level 10).
        // A tap on the swordsman's row opens TrainTroops on it.
        [Fact]
        public void TrainListsTheCampsTroopsWithTheirCountsAndLocks()
        {
            GameObject window = m_game.Open("Train", Param("building_pos", 28, "function_idx", 0));
            try
            {
                Assert.Equal("Barracks", Shown(window, "title_desc"));
                Transform root = Node(window, "train_list_root");
                List<string> items = Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).name).Where(n => n.Contains("]")).ToList();
                Assert.Equal(new[] { "[0]train_list_item", "[4]train_list_item" }, items);
                Assert.Equal("Swordsman", Shown(window, "[0]train_list_item/troop_name_desc"));
                Assert.Equal("120", Shown(window, "[0]train_list_item/item_own_lb"));
                Assert.True(Node(window, "[0]train_list_item/normal_status").gameObject.activeInHierarchy);
                Assert.Equal("Pikeman", Shown(window, "[4]train_list_item/troop_name_desc"));
                Assert.True(Node(window, "[4]train_list_item/lock_status").gameObject.activeInHierarchy);

                Assert.True(UICamera.Click(Node(window, "[0]train_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("TrainTroops_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("Swordsman", Shown(GameObject.Find("TrainTroops_uiwindow"), "info_root/item_name"));
            }
            finally
            {
                m_game.Close("TrainTroops");
                m_game.Close("Train");
            }
        }

        // The most troops a camp trains at once: its population, or what the scarcest resource pays for at the
        // reduced cost; the time: seconds a troop times the number, over the train speed buff.
        [Theory]
        [InlineData(0, "Swordsman", "540", "01:26:24")]   // wood 36,000 / (80 / 1.2); 12 s * 540 / 1.25
        [InlineData(3, "Ram", "100", "00:50:00")]         // siege population 100; 30 s * 100, no speed buff
        public void TrainTroopsOffersTheMostTheCampAndResourcesAllow(int troop_id, string name, string max, string time)
        {
            GameObject window = m_game.Open("TrainTroops", Param("troop_id", troop_id, "cur_status", 0));
            try
            {
                Assert.Equal(name, Text(window, "info_root/item_name"));
                Assert.Equal(max, Text(window, "item_train_slider_input/num_lb"));
                Assert.Equal(time, Text(window, "item_train_time/time_lb"));
            }
            finally
            {
                m_game.Close("TrainTroops");
            }
        }

        [Fact]
        public void TrainButtonSendsTheTrainingWithItsRealTime()
        {
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");   // the server keeps the action started
            try
            {
                m_game.Open("TrainTroops", Param("troop_id", 0, "cur_status", 0));
                var train = m_game.Requests("troop_train", () => MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_train_btn"), Param("num_lb", "300"))).Single();
                Assert.Equal("0", train["key0"]);
                Assert.Equal("300", train["key1"]);
                Assert.Equal("2880", train["key2"]);   // 12 s * 300 / 1.25
                Assert.Equal("360", train["key3"]);    // lord exp: the base 3,600 s at 10 s a point
                Assert.False(Program.IsOpen("TrainTroops_uiwindow") && GameObject.Find("TrainTroops_uiwindow").activeSelf);
            }
            finally
            {
                m_game.Close("TrainTroops");
                m_game.Server.PutTable("svr_action_list", actions);
                m_game.Reload();
            }
        }

        [Fact]
        public void TrainButtonChecksTheNumberBeforeAnyRequest()
        {
            GameObject window = m_game.Open("TrainTroops", Param("troop_id", 0, "cur_status", 0));
            try
            {
                Assert.Empty(m_game.Requests("troop_train", () => MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_train_btn"), Param("num_lb", "0")), 0.7f));
                Assert.Equal("Choose how many troops to train.", Text(GameObject.Find("Error_uiwindow"), "normal_desc"));
                m_game.Close("Error");

                // more than the food pays for (100 / 1.2 a troop): the resource window opens for food
                Assert.Empty(m_game.Requests("troop_train", () => MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_train_btn"), Param("num_lb", "600")), 0.7f));
                Assert.True(Program.IsOpen("Resource_uiwindow"));
                m_game.Close("Resource");
            }
            finally
            {
                m_game.Close("TrainTroops");
            }
        }

        // Wounded: 30 swordsmen, 12 riders; hospital capacity 2,000.
        [Fact]
        public void HospitalListsTheWoundedHighestTierAndFirstCategoryFirst()
        {
            GameObject window = m_game.Open("Hospital", Param("building_pos", 43, "function_idx", 0));
            try
            {
                Assert.Equal("Hospital", Text(window, "title_desc"));
                Assert.Equal("42/2,000", Text(window, "progress_bar/Label"));
                Transform root = Node(window, "heal_list_root");
                List<string> items = Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).name).Where(n => n.Contains("]")).ToList();
                Assert.Equal(new[] { "[0]troop_list_item", "[2]troop_list_item" }, items);
                Assert.Equal("Swordsman", Shown(window, "[0]troop_list_item/troop_name_desc"));
                Assert.Equal("30", Shown(window, "[0]troop_list_item/item_own_lb"));
                Assert.Equal("12", Shown(window, "[2]troop_list_item/item_own_lb"));

                // a tap on the swordsmen's row opens their healing
                Assert.True(UICamera.Click(Node(window, "[0]troop_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HospitalHeal_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("Swordsman", Shown(GameObject.Find("HospitalHeal_uiwindow"), "top_info/title_lb"));
            }
            finally
            {
                m_game.Close("HospitalHeal");
                m_game.Close("Hospital");
            }
        }

        // HospitalWoundedDetail's abandon takes the number chosen off that type's wounded: the Hospital it opens again
        // shows the rest.
        [Fact]
        public void AbandoningWoundedLeavesTheRestInTheHospital()
        {
            System.Text.Json.Nodes.JsonNode city = m_game.Server.GetTable("svr_city_list");
            m_game.Open("HospitalWoundedDetail", Param("troop_id", 0));
            try
            {
                m_game.Requests("hospital_troop_abandon", () => MsgManager.Broadcast(MsgHelper.Action("HospitalWoundedDetail", "action_abandon_btn"), Param("num_lb", "10")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Hospital_uiwindow") && Shown(GameObject.Find("Hospital_uiwindow"), "[0]troop_list_item/item_own_lb") == "20", 10f));
            }
            finally
            {
                m_game.Close("HospitalWoundedDetail");
                m_game.Close("Hospital");
                m_game.PutBack("svr_city_list", city);
            }
        }

        // Healing takes all the wounded the resources pay for; its time: 6 s a swordsman over the infantry speed buff.
        [Fact]
        public void HospitalHealHealsTheWoundedAtTheCampsSpeed()
        {
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");   // the server keeps the action started
            GameObject window = m_game.Open("HospitalHeal", Param("troop_id", 0));
            try
            {
                Assert.Equal("Swordsman", Text(window, "top_info/title_lb"));
                Assert.Equal("30", Text(window, "short_input/num_lb"));
                Assert.Equal("00:02:24", Text(window, "time_left/time_lb"));   // 6 s * 30 / 1.25

                Assert.Empty(m_game.Requests("troop_heal", () => MsgManager.Broadcast(MsgHelper.Action("HospitalHeal", "action_heal_btn"), Param("num_lb", "31")), 0.7f));    // more than are wounded

                var heal = m_game.Requests("troop_heal", () => MsgManager.Broadcast(MsgHelper.Action("HospitalHeal", "action_heal_btn"), Param("num_lb", "20"))).Single();
                Assert.Equal("0", heal["key0"]);
                Assert.Equal("20", heal["key1"]);
                Assert.Equal("96", heal["key2"]);                              // 6 s * 20 / 1.25
            }
            finally
            {
                m_game.Close("Resource");
                m_game.Close("HospitalHeal");
                m_game.Close("Hospital");
                m_game.Server.PutTable("svr_action_list", actions);
                m_game.Reload();
            }
        }

        // The wall: 10 rolling logs of 500 places, 6 wounded of 300. A tap on the logs' row opens CitywallTrain on them.
        [Fact]
        public void CitywallListsItsTrapsAndTheirPlaces()
        {
            GameObject window = m_game.Open("Citywall", Param("building_pos", 36, "function_idx", 0));
            try
            {
                Assert.Equal("City Wall", Shown(window, "title_desc"));
                Assert.Equal("Rolling Logs", Shown(window, "[0]heal_list_item/fort_name_desc"));
                Assert.Equal("10", Shown(window, "[0]heal_list_item/item_own_lb"));
                Assert.Equal("Boiling Oil", Shown(window, "[1]heal_list_item/fort_name_desc"));
                Assert.Equal("10/500", Shown(window, "train_progress_bar_status/desc"));

                Assert.True(UICamera.Click(Node(window, "[0]heal_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("CitywallTrain_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("Rolling Logs", Shown(GameObject.Find("CitywallTrain_uiwindow"), "item_name"));
            }
            finally
            {
                m_game.Close("CitywallTrain");
                m_game.Close("Citywall");
            }
        }

        // CitywallTrain, opened from the wall's row, lists the logs' resources (wood, stone: copies of its layout's row); a
        // tap on the stone's row opens Resource on stone.
        [Fact]
        public void CitywallTrainResourceRowOpensResourceOnATap()
        {
            GameObject window = m_game.Open("Citywall", Param("building_pos", 36, "function_idx", 0));
            try
            {
                Assert.True(UICamera.Click(Node(window, "[0]heal_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("CitywallTrain_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                GameObject wall_train = GameObject.Find("CitywallTrain_uiwindow");
                Assert.Equal("Need: 10K", Shown(wall_train, "[0]requirement_item/need_desc"));
                Assert.Equal("15K", Shown(wall_train, "[1]requirement_item/requirement_item_status/meet_status/Label"));
                Assert.Equal("Need: 6K", Shown(wall_train, "[1]requirement_item/need_desc"));

                Assert.True(UICamera.Click(Node(wall_train, "[1]requirement_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Shown(GameObject.Find("Resource_uiwindow"), "[102][10]item/title_lb") == "Stone Pack", 10f));
            }
            finally
            {
                m_game.Close("Resource");
                m_game.Close("CitywallTrain");
                m_game.Close("Citywall");
            }
        }

        // The other peoples' tabs: the barracks' savage tab lists the Barbarian (ethnicity 1), its elves tab the Elf Warrior
        // (3), the wall's savage tab the Spiked Stakes (1); a tap on a row opens its training, whose train button sends it.
        [Fact]
        public void TheSavageAndElvesTabsListTheirPeoplesTroopsAndTrainThem()
        {
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");   // the server keeps the actions started
            GameObject window = m_game.Open("Train", Param("building_pos", 28, "function_idx", 0));
            try
            {
                foreach (var (tab, id, name) in new[] { ("action_savage_tab_btn", "5", "Barbarian"), ("action_elves_tab_btn", "6", "Elf Warrior") })
                {
                    MsgManager.Broadcast(MsgHelper.Action("Train", tab), new Hashtable());
                    PlayerLoop.RunFrames(5);
                    Assert.Equal(name, Shown(window, "[" + id + "]train_list_item/troop_name_desc"));
                    Assert.True(UICamera.Click(Node(window, "[" + id + "]train_list_item").gameObject));
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("TrainTroops_uiwindow"), 10f));
                    PlayerLoop.RunFrames(5);
                    GameObject train = GameObject.Find("TrainTroops_uiwindow");
                    Assert.Equal(name, Shown(train, "info_root/item_name"));
                    Assert.Equal(id, m_game.Requests("troop_train", () => UICamera.Click(Node(train, "train_btn").gameObject)).Single()["key0"]);
                    m_game.PutBack("svr_action_list", actions);   // the troop queue free again
                }
                m_game.Close("Train");

                window = m_game.Open("Citywall", Param("building_pos", 36, "function_idx", 0, "citywall_status", 0));
                MsgManager.Broadcast(MsgHelper.Action("Citywall", "action_savage_tab_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
                Assert.Equal("Spiked Stakes", Shown(window, "[2]heal_list_item/fort_name_desc"));
                Assert.True(UICamera.Click(Node(window, "[2]heal_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("CitywallTrain_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                GameObject wall_train = GameObject.Find("CitywallTrain_uiwindow");
                Assert.Equal("Spiked Stakes", Shown(wall_train, "item_name"));
                Assert.Equal("2", m_game.Requests("fort_train", () => UICamera.Click(Node(wall_train, "train_btn").gameObject)).Single()["key0"]);
            }
            finally
            {
                m_game.Close("TrainTroops");
                m_game.Close("Train");
                m_game.Close("CitywallTrain");
                m_game.Close("Citywall");
                m_game.Server.PutTable("svr_action_list", actions);
                m_game.Reload();
            }
        }

        // The wall's repair page: the 6 wounded logs of 300 places; a tap on their row opens CitywallHeal on them. A repair
        // of one (4 s) shows on the page; the wall closed before it ends stays closed when it ends.
        [Fact]
        public void CitywallRepairPageOpensTheRepairOfAWoundedTrap()
        {
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");   // the server keeps the action started
            GameObject window = m_game.Open("Citywall", Param("building_pos", 36, "function_idx", 0, "citywall_status", 1));
            try
            {
                Assert.Equal("Rolling Logs", Shown(window, "[0]heal_list_item/fort_name_desc"));
                Assert.Equal("6", Shown(window, "[0]heal_list_item/item_own_lb"));
                Assert.Equal("6/300", Shown(window, "heal_progress_bar_status/desc"));

                Assert.True(UICamera.Click(Node(window, "[0]heal_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("CitywallHeal_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("Rolling Logs", Shown(GameObject.Find("CitywallHeal_uiwindow"), "title_lb"));

                Assert.Equal("4", m_game.Requests("dead_fort_heal", () => MsgManager.Broadcast(MsgHelper.Action("CitywallHeal", "action_heal_btn"), Param("num_lb", "1"))).Single()["key2"]);
                Assert.True(PlayerLoop.RunUntil(() => Shown(window, "training_item_tab/num_desc") == "x1", 5f));
                m_game.Close("Citywall");
                PlayerLoop.Run(6f);
                Assert.False(Program.IsOpen("Citywall_uiwindow"));
            }
            finally
            {
                m_game.Close("CitywallHeal");
                m_game.Close("Citywall");
                m_game.Server.PutTable("svr_action_list", actions);
                m_game.Reload();
            }
        }

        // Traps built at once: 200 (fewer than the 490 free places and what wood and stone pay for); time: 10 s a
        // trap over the wall build speed (+10%). A second build while the first runs pops the busy wall (building 36) with
        // the gems that speed the first up.
        [Fact]
        public void CitywallTrainBuildsTheMostTheQueueAllowsAtTheWallsSpeed()
        {
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");   // the server keeps the action started
            GameObject window = m_game.Open("CitywallTrain", Param("troop_id", 0, "cur_status", 0));
            try
            {
                Assert.Equal("Rolling Logs", Text(window, "item_name"));
                Assert.Equal("200", Text(window, "train_defense_input"));
                Assert.Equal("00:30:19", Text(window, "time_lb"));

                var train = m_game.Requests("fort_train", () => MsgManager.Broadcast(MsgHelper.Action("CitywallTrain", "action_train_btn"), Param("num_lb", "100"))).Single();
                Assert.Equal("0", train["key0"]);
                Assert.Equal("100", train["key1"]);
                Assert.Equal("910", train["key2"]);    // 10 s * 100 / 1.1
                Assert.Equal("100", train["key3"]);    // lord exp: 1,000 s at 10 s a point

                window = m_game.Open("CitywallTrain", Param("troop_id", 0, "cur_status", 0));
                MsgManager.Broadcast(MsgHelper.Action("CitywallTrain", "action_train_btn"), Param("num_lb", "100"));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("TroopTrainingPop_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("The City Wall is busy building traps.", Text(GameObject.Find("TroopTrainingPop_uiwindow"), "recommend_desc"));
                Assert.NotEqual("0", Text(GameObject.Find("TroopTrainingPop_uiwindow"), "need_lb"));    // the gems of the build's time left
            }
            finally
            {
                m_game.Close("TroopTrainingPop");
                m_game.Close("CitywallTrain");
                m_game.Close("Citywall");
                m_game.Server.PutTable("svr_action_list", actions);
                m_game.Reload();
            }
        }

        // Repair: the 6 wounded logs for 20 wood each, 4 s each over the wall build speed.
        [Fact]
        public void CitywallHealRepairsTheWoundedTraps()
        {
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");   // the server keeps the action started
            GameObject window = m_game.Open("CitywallHeal", Param("troop_id", 0, "cur_status", 0));
            try
            {
                Assert.Equal("Rolling Logs", Text(window, "title_lb"));
                Assert.Equal("6", Text(window, "short_input/num_lb"));
                Assert.Equal("00:00:22", Text(window, "time_lb"));
                Assert.Equal("Need: 120", Text(window, "[0]resource_item/need_desc"));

                Assert.Empty(m_game.Requests("dead_fort_heal", () => MsgManager.Broadcast(MsgHelper.Action("CitywallHeal", "action_heal_btn"), Param("num_lb", "0")), 0.7f));
                Assert.Equal("Choose how many troops to train.", Text(GameObject.Find("Error_uiwindow"), "normal_desc"));
                m_game.Close("Error");

                var heal = m_game.Requests("dead_fort_heal", () => MsgManager.Broadcast(MsgHelper.Action("CitywallHeal", "action_heal_btn"), Param("num_lb", "6"))).Single();
                Assert.Equal("6", heal["key1"]);
                Assert.Equal("22", heal["key2"]);
            }
            finally
            {
                m_game.Close("CitywallHeal");
                m_game.Close("Citywall");
                m_game.Server.PutTable("svr_action_list", actions);
                m_game.Reload();
            }
        }

        // Repair opened on the logs (one resource, wood), then on 4 wounded Boiling Oil: both of the oil's resources show,
        // 15 and 8 a trap.
        [Fact]
        public void CitywallHealOpenedOnAnotherTrapShowsAllItsResources()
        {
            System.Text.Json.Nodes.JsonNode city = m_game.Server.GetTable("svr_city_list");
            System.Text.Json.Nodes.JsonNode with_oil = city.DeepClone();
            with_oil[0]["fort_dead"] = System.Text.Json.Nodes.JsonNode.Parse("[6, 4]");
            m_game.PutBack("svr_city_list", with_oil);
            try
            {
                GameObject window = m_game.Open("CitywallHeal", Param("troop_id", 0, "cur_status", 0));
                Assert.Equal("Need: 120", Shown(window, "[0]resource_item/need_desc"));
                Assert.Null(Shown(window, "[1]resource_item/need_desc"));
                m_game.Close("CitywallHeal");

                window = m_game.Open("CitywallHeal", Param("troop_id", 1, "cur_status", 0));
                Assert.Equal("Boiling Oil", Text(window, "title_lb"));
                Assert.Equal("Need: 60", Shown(window, "[0]resource_item/need_desc"));
                Assert.Equal("Need: 32", Shown(window, "[1]resource_item/need_desc"));
            }
            finally
            {
                m_game.Close("CitywallHeal");
                m_game.PutBack("svr_city_list", city);
            }
        }

        // The details a troop's or trap's icon opens: what the player has of it, from the served city.
        [Theory]
        [InlineData("TroopDetail", "other_info_root/item_own_lb", "Owned: 120")]
        [InlineData("HospitalWoundedDetail", "other_info_root/item_own_lb", "Wounded: 30")]
        [InlineData("CitywallTroopDetail", "left_detail_desc/own_lb", "Owned: 10")]
        [InlineData("CitywallWoundedDetail", "other_info_root/item_own_lb", "Wounded: 6")]
        public void DetailsShowWhatThePlayerHas(string plugin, string path, string text)
        {
            GameObject window = m_game.Open(plugin, Param("troop_id", 0, "cur_status", 0));
            try
            {
                Assert.Equal(text, Text(window, path));
            }
            finally
            {
                m_game.Close(plugin);
            }
        }

        // the served march on the city (Bertram's attack, svr_p_action_list) is the watchtower's one incoming attack
        [Fact]
        public void GuardTowerShowsTheServedAttackComing()
        {
            GameObject window = m_game.Open("GuardTower", Param("building_pos", 39, "function_idx", 0));
            try
            {
                Assert.Equal("Watchtower", Text(window, "guard_tower_page/title_desc"));
                Assert.Equal("1", Text(window, "in_coming_num_desc"));
                Assert.Equal("0", Text(window, "reinforce_num_desc"));
                Assert.Single(window.GetComponentsInChildren<Transform>(), t => t.name == "[9201]incoming_attack_list_item");
            }
            finally
            {
                m_game.Close("GuardTower");
            }
        }

        // Bertram's attack on the player's city (svr_p_action_list: 100 troops, some 19 minutes away): the watchtower
        // counts it and lists it; at level 3 it tells where the march goes but not who sends it, when it arrives or
        // how many come (those show from levels 7, 5 and 11).
        [Fact]
        public void GuardTowerListsAnIncomingAttackAsFarAsItsLevelSees()
        {
            System.Text.Json.Nodes.JsonNode incoming = m_game.Server.GetTable("svr_p_action_list");
            long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            m_game.Server.PutTable("svr_p_action_list", System.Text.Json.Nodes.JsonNode.Parse(@"{ ""9201"": {
                ""basic"": [9201, 1002, 1250260, 0, 1001, 1250251, 0, " + (now - 60) + ", 1200, " + (now + 1140) + @", 12, 0, 0, 0, 0, 1, 1, 1, 0],
                ""name_info"": { ""source"": [""Bertram"", ""Bertram's Hold"", """", """"], ""target"": [""Aldric"", ""Aldric's Keep"", """", """"] },
                ""param"": { ""troop"": [100], ""troop_num"": 100, ""target_wild_type"": 7 } } }"));
            m_game.Reload();
            GameObject window = m_game.Open("GuardTower", Param("building_pos", 39, "function_idx", 0));
            try
            {
                Assert.Equal("1", Text(window, "in_coming_num_desc"));
                Transform item = Descendants(window.transform).Single(t => t.name == "[9201]incoming_attack_list_item");
                Assert.Equal("K:1 X:125 Y:251", Text(item.gameObject, "from_info/item_to_xy_desc"));   // the player's city
                Assert.Equal(new[] { "Unknown Lord", "Unknown", "Unknown", "Unknown" },
                    new[] { "source_name", "alliance_info/desc", "arrival_info/desc", "troops_info/desc" }.Select(p => Text(item.gameObject, p)));
            }
            finally
            {
                m_game.Close("GuardTower");
                if (incoming == null) incoming = new System.Text.Json.Nodes.JsonObject();
                m_game.Server.PutTable("svr_p_action_list", incoming);
                m_game.Reload();
            }
        }

        // One troop queue for all camps: 50 riders trained in the stables are kept by the server (svr_action_list, with
        // the time the request gives); Main's queue and the stables' Train show them, a rider's training offers the
        // speed-up (TroopTrainingPop, whose gems go to the server for that training), a swordsman's is refused, and the
        // training can be cancelled.
        [Fact]
        public void ATrainingCampFillsTheQueue()
        {
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");
            System.Text.Json.Nodes.JsonNode city = m_game.Server.GetTable("svr_city_list");   // the riders sped up join
            try
            {
                m_game.Open("TrainTroops", Param("troop_id", 2, "cur_status", 0));
                string id = m_game.Requests("troop_train", () => MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_train_btn"), Param("num_lb", "50"))).Single()["reqno"];
                m_game.Close("TrainTroops");
                Transform row = Node(GameObject.Find("Main_uiwindow"), "main_progress_list/[" + id + "]progress_list_item/progress/time_left_desc");
                Assert.True(row.gameObject.activeInHierarchy);
                Assert.StartsWith("00:16:", row.GetComponent<UILabel>().text);   // 20 s a rider
                GameObject train = m_game.Open("Train", Param("building_pos", 26, "function_idx", 0));
                Assert.True(Node(train, "training_item_tab").gameObject.activeSelf);
                Assert.Equal("x50", Text(train, "training_item_tab/num_desc"));
                Assert.StartsWith("00:16:", Text(train, "training_item_tab/time_desc"));
                m_game.Close("Train");

                m_game.Open("TrainTroops", Param("troop_id", 0, "cur_status", 0));
                Assert.Empty(m_game.Requests("troop_train", () => MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_train_btn"), Param("num_lb", "10")), 0.7f));
                Assert.Equal("Troops are already training.", Text(GameObject.Find("Error_uiwindow"), "normal_desc"));
                m_game.Close("Error");
                m_game.Close("TrainTroops");

                m_game.Open("TrainTroops", Param("troop_id", 2, "cur_status", 0));
                Assert.Empty(m_game.Requests("troop_train", () => MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_train_btn"), Param("num_lb", "10")), 0.7f));
                GameObject pop = GameObject.Find("TroopTrainingPop_uiwindow");
                Assert.Equal("The camp is busy training. Speed it up?", Text(pop, "recommend_desc"));
                MsgManager.Broadcast(MsgHelper.Action("TroopTrainingPop", "action_speed_up_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 5f));
                var speed_up = m_game.Requests("gem_speed_up", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable())).Single();
                Assert.Equal(id, speed_up["key0"]);
                // the server drops the training sped up, and keeps the one the pop then starts
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.GetTable("svr_action_list").AsObject().Count == actions.AsObject().Count + 1 && m_game.Server.GetTable("svr_action_list")[id] == null, 5f));
                m_game.Close("TrainTroops");

                // cancelling asks first; its confirm sends the training's action, which the server drops
                m_game.Open("Train", Param("building_pos", 26, "function_idx", 0));
                MsgManager.Broadcast(MsgHelper.Action("Train", "action_item_cancel_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
                Assert.Equal("Cancel it now?", Text(GameObject.Find("Error_uiwindow"), "recommend_desc"));
                m_game.Close("Error");
                Assert.Single(m_game.Requests("troop_cancel", () => MsgManager.Broadcast(MsgHelper.Action("Train", "action_train_cancel"), new Hashtable())));
                Assert.Equal(actions.AsObject().Count, m_game.Server.GetTable("svr_action_list").AsObject().Count);
                m_game.Close("Train");
            }
            finally
            {
                m_game.Server.PutTable("svr_action_list", actions);
                m_game.Server.PutTable("svr_city_list", city);
                m_game.Reload();
            }
        }

        // A training's end: a swordsman trained (10 s) joins the troops once his time has passed (the server drops the
        // training), and the game then asks for no login_get beyond its timer's.
        [Fact]
        public void AnEndedTrainingJoinsItsTroopsWithoutFloodingTheServer()
        {
            System.Text.Json.Nodes.JsonNode city = m_game.Server.GetTable("svr_city_list");
            int before = m_game.Server.Requests.Count;
            try
            {
                m_game.Open("TrainTroops", Param("troop_id", 0, "cur_status", 0));
                Assert.Equal("10", m_game.Requests("troop_train", () => MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_train_btn"), Param("num_lb", "1"))).Single()["key2"]);
                m_game.Close("TrainTroops");
                PlayerLoop.Run(16f);
                Assert.True(PlayerLoop.RunUntil(() => UserData.GetTroopNum(0) == 121, 15f));
                Assert.Equal("Owned: 121", Text(m_game.Open("TroopDetail", Param("troop_id", 0)), "other_info_root/item_own_lb"));
                lock (m_game.Server.Requests)
                {
                    Assert.True(m_game.Server.Requests.Skip(before).Count(r => r["command"] == "login_get") <= 1);
                }
            }
            finally
            {
                m_game.Close("TroopDetail");
                m_game.PutBack("svr_city_list", city);
            }
        }

        // The player's own march (svr_action_list: 100 troops attacking Bertram's city, some 19 minutes to go): on the
        // world map its position button in the March list opens TroopPop, the owner's page with its
        // detail, speed-up and cancel buttons; cancelling asks for the recall item, and the recall goes to the server, which
        // turns the march back.
        [Fact]
        public void AnOwnMarchsPositionOpensTroopPopOnTheWorldMap()
        {
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");
            long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            m_game.Server.PutTable("svr_action_list", System.Text.Json.Nodes.JsonNode.Parse(@"{ ""9101"": {
                ""basic"": [9101, 1001, 1250251, 0, 1002, 1250260, 0, " + (now - 60) + ", 1200, " + (now + 1140) + @", 12, 0, 0, 0, 0, 1, 1, 1, 0],
                ""name_info"": { ""source"": [""Aldric"", ""Aldric's Keep"", """", """"], ""target"": [""Bertram"", ""Bertram's Hold"", """", """"] },
                ""param"": { ""troop"": [100], ""troop_num"": 100, ""target_wild_type"": 7 } } }"));
            m_game.Reload();
            try
            {
                // from the world map's HUD: TroopPop then opens with no scene switch (from the city it waits, inactive, for
                // the switch, and the window pool (7) may destroy it when the Cloud loads)
                MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_world_map_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "WorldMap" && GameObject.Find("WorldMap_scene") != null && !Program.IsOpen("Cloud_uiwindow"), 30f));
                PlayerLoop.RunFrames(30);
                GameObject march = m_game.Open("March", new Hashtable());   // as Main's march button
                Transform item = Descendants(march.transform).First(t => t.name == "[9101][12]march_item");
                // the item's position button, three levels under it (as MarchCtl climbs back to the item)
                Transform button = item.Find("location_root/location_status/march_list_pos_btn");
                MsgManager.Broadcast(MsgHelper.Action("March", "action_march_list_pos_btn"), Param("button", button));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("TroopPop_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                GameObject pop = GameObject.Find("TroopPop_uiwindow");
                Assert.True(Node(pop, "self_page").gameObject.activeSelf);
                Assert.False(Node(pop, "other_page").gameObject.activeSelf);
                Assert.Equal(new[] { true, true, true, false }, new[] { "detail_btn", "speed_up_btn", "cancel_btn", "not_cancel_btn" }
                    .Select(b => Node(pop, "self_page/btn_root/" + b).gameObject.activeSelf));
                Assert.StartsWith("00:1", Text(pop, "self_page/progress_bar/process_val_desc"));   // some 19 minutes to go

                MsgManager.Broadcast(MsgHelper.Action("TroopPop", "action_cancel_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeUnlockEquipGride_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // the recall prompt offers the recall item (306) at its price
                List<UILabel> offer = Program.Labels("ForgeUnlockEquipGride_uiwindow");
                Assert.Equal(new[] { "Recall", "Recall Order", "100" }, new[] { "window_title_desc", "name_desc" }.Select(n => offer.First(l => l.name == n).text)
                    .Concat(offer.Where(l => l.name == "desc" && l.transform.parent.name == "gem_num").Select(l => l.text)));
                m_game.Close("ForgeUnlockEquipGride");
                // the recall item's use calls back the march's recall
                var recall = m_game.Requests("action_recall", () => MsgManager.Broadcast(MsgHelper.Action("TroopPop", "action_recall_use_gem_succ_callback"), Param("action_id", 9101L))).Single();
                Assert.Equal(new[] { "9101", "306" }, new[] { "key0", "key1" }.Select(k => recall[k]));
                // the recalled march turns back: March lists it returning
                m_game.Close("March");
                march = m_game.Open("March", new Hashtable());
                Assert.Equal(new[] { "Returning" }, march.GetComponentsInChildren<UILabel>().Where(l => l.name == "march_list_status").Select(l => l.text));
            }
            finally
            {
                m_game.Close("TroopPop");
                m_game.Close("March");
                m_game.Server.PutTable("svr_action_list", actions);
                MdUtil.SwitchToMainScene();
                PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "FreeMap" && Program.IsOpen("Main_uiwindow") && !Program.IsOpen("Cloud_uiwindow"), 20f);
                m_game.Reload();
            }
        }

        // The same march's speed-up button in the March list (four levels under its row, as MarchCtl climbs back to the
        // row), tapped, opens SpeedUp on its speed-up items; a tap on an item the player has none of buys and uses it.
        [Fact]
        public void AnOwnMarchsSpeedUpButtonOpensSpeedUpWhoseItemIsBoughtAndUsed()
        {
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");
            long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            m_game.Server.PutTable("svr_action_list", System.Text.Json.Nodes.JsonNode.Parse(@"{ ""9101"": {
                ""basic"": [9101, 1001, 1250251, 0, 1002, 1250260, 0, " + (now - 60) + ", 1200, " + (now + 1140) + @", 12, 0, 0, 0, 0, 1, 1, 1, 0],
                ""name_info"": { ""source"": [""Aldric"", ""Aldric's Keep"", """", """"], ""target"": [""Bertram"", ""Bertram's Hold"", """", """"] },
                ""param"": { ""troop"": [100], ""troop_num"": 100, ""target_wild_type"": 7 } } }"));
            m_game.Reload();
            try
            {
                GameObject march = m_game.Open("March", new Hashtable());
                Assert.True(UICamera.Click(Descendants(march.transform).Single(t => t.name == "speed_up_btn" && t.gameObject.activeInHierarchy).gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("SpeedUp_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                GameObject speed_up = GameObject.Find("SpeedUp_uiwindow");
                Assert.Equal(new[] { "Speed Up 1 Min", "Speed Up 5 Min", "Speed Up 1 Hour", "Speed Up 8 Hours" },
                    speed_up.GetComponentsInChildren<UILabel>().Where(l => l.name == "title").Select(l => l.text));
                Assert.StartsWith("00:1", speed_up.GetComponentsInChildren<UILabel>().Single(l => l.name == "progress_bar").text);   // some 19 minutes to go

                Transform row = Descendants(speed_up.transform).Single(t => t.name == Util.AddParam(2) + "speedup_list_item");
                Assert.True(UICamera.Click(Descendants(row).Single(t => t.name == "buy_and_use_item_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                var sent = m_game.Requests("item_buy_and_use", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable()));
                Assert.Equal("2", Assert.Single(sent)["key0"]);
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("SpeedUp");
                m_game.Close("March");
                m_game.Server.PutTable("svr_action_list", actions);
                m_game.Reload();
            }
        }

        // MarchSelect (an attack on Bertram's city) with Lady Maren (Lv.4) as the march's knight, as KnightSelect's pick
        // calls back: a troop row's button (two levels under the row, as MarchSelectCtl climbs back to it), tapped, opens
        // TroopDetail on that troop with her march buffs among its bonuses (game_troop's ab names 41, 62 and 42)
        [Fact]
        public void AMarchTroopRowOpensTroopDetailWithTheKnightsBonus()
        {
            try
            {
                m_game.OpenWorldMap();
                Assert.True(UICamera.Click(Descendants(GameObject.Find("WorldMap_scene").transform).First(t => t.name == "127,251").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("WorldmapTile_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_attack_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MarchSelect_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_select_knight_callback"), Param("knight_id", 1));
                PlayerLoop.RunFrames(5);
                Transform row = Descendants(GameObject.Find("MarchSelect_uiwindow").transform).First(t => t.name == "[0][0]simple_troop_list_item");
                Transform button = Descendants(row).Single(t => t.GetComponents<Component>().OfType<BoxCollider>().Any());
                Assert.Equal(row, button.parent.parent);
                Assert.True(UICamera.Click(button.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("TroopDetail_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                GameObject detail = GameObject.Find("TroopDetail_uiwindow");
                Assert.Equal(new[] { "Swordsman", "+8%", "+4%", "+4%" }, new[] { "item_name_lb", "bonus_attack_num", "bonus_defense_num", "bonus_life_num" }.Select(n => Text(detail, n)));
                Assert.False(Node(detail, "dismiss_slider").gameObject.activeInHierarchy);
                // opened again as a camp's troop opens it (TrainTroops' stats button), it offers the dismissal again
                m_game.Close("TroopDetail");
                Assert.True(Node(m_game.Open("TroopDetail", Param("troop_id", 0)), "dismiss_slider").gameObject.activeInHierarchy);
            }
            finally
            {
                m_game.Close("TroopDetail");
                m_game.BackToTheCity();
            }
        }

        // The troops of the marches a window sums up (the consulate's reinforcements, a rally), as the march's troop
        // list parses: highest tier first, then by category.
        [Fact]
        public void TotalTroopListsTheMarchesTroopsHighestTierFirst()
        {
            List<TroopSize> troops = DataUtil.ParseTroopList(new JSONObject("[20, 10, 5, 0, 3]"));
            GameObject window = m_game.Open("TotalTroop", Param("troop_brief_list", troops));
            try
            {
                List<string> names = Descendants(window.transform).Where(t => t.name == "troop_name_desc" && t.gameObject.activeInHierarchy).Select(t => Text(t.gameObject, "")).ToList();
                List<string> counts = Descendants(window.transform).Where(t => t.name == "item_own_lb" && t.gameObject.activeInHierarchy).Select(t => Text(t.gameObject, "")).ToList();
                Assert.Equal(new[] { "Pikeman", "Swordsman", "Archer", "Rider" }, names);
                Assert.Equal(new[] { "3", "20", "10", "5" }, counts);
            }
            finally
            {
                m_game.Close("TotalTroop");
            }
        }

        static IEnumerable<Transform> Descendants(Transform t)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                yield return t.GetChild(i);
                foreach (Transform d in Descendants(t.GetChild(i)))
                {
                    yield return d;
                }
            }
        }

        // TrainTroops as its prefab lays it out: a tap on a resource's row opens Resource on it, and the train button,
        // tapped, sends the number its input shows (its form's num_lb).
        [Fact]
        public void TrainTroopsRowsAndTrainButtonTakeATap()
        {
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");
            GameObject window = m_game.Open("TrainTroops", Param("troop_id", 0, "cur_status", 0));
            try
            {
                Assert.Equal("Need: 36K", Shown(window, "[1]requirement_item/need_desc"));
                Assert.True(UICamera.Click(Node(window, "[1]requirement_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Resource_uiwindow"), 10f));
                Assert.False(Program.IsOpen("RewardDialog_uiwindow"));
                m_game.Close("Resource");

                var train = m_game.Requests("troop_train", () => UICamera.Click(Node(window, "train_btn").gameObject)).Single();
                Assert.Equal("540", train["key1"]);
            }
            finally
            {
                m_game.Close("Resource");
                m_game.Close("TrainTroops");
                m_game.Server.PutTable("svr_action_list", actions);
                m_game.Reload();
            }
        }

        // HospitalHeal likewise: a tap on a resource's row opens Resource, the heal button sends the wounded its input shows.
        [Fact]
        public void HospitalHealRowsAndHealButtonTakeATap()
        {
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");
            GameObject window = m_game.Open("HospitalHeal", Param("troop_id", 0));
            try
            {
                Assert.Equal("Need: 1.2K", Shown(window, "[0]resource_item/need_desc"));
                Assert.True(UICamera.Click(Node(window, "[0]resource_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Resource_uiwindow"), 10f));
                Assert.False(Program.IsOpen("RewardDialog_uiwindow"));
                m_game.Close("Resource");

                var heal = m_game.Requests("troop_heal", () => UICamera.Click(Node(window, "heal_btn").gameObject)).Single();
                Assert.Equal("30", heal["key1"]);
            }
            finally
            {
                m_game.Close("Resource");
                m_game.Close("HospitalHeal");
                m_game.Server.PutTable("svr_action_list", actions);
                m_game.Reload();
            }
        }

        // CitywallHeal likewise: a tap on the wood's row opens Resource, the heal button sends the logs its input shows.
        [Fact]
        public void CitywallHealRowsAndHealButtonTakeATap()
        {
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");
            GameObject window = m_game.Open("CitywallHeal", Param("troop_id", 0, "cur_status", 0));
            try
            {
                Assert.Equal("Need: 120", Shown(window, "[0]resource_item/need_desc"));
                Assert.True(UICamera.Click(Node(window, "[0]resource_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Resource_uiwindow"), 10f));
                Assert.False(Program.IsOpen("RewardDialog_uiwindow"));
                m_game.Close("Resource");

                var heal = m_game.Requests("dead_fort_heal", () => UICamera.Click(Node(window, "heal_btn").gameObject)).Single();
                Assert.Equal("6", heal["key1"]);
            }
            finally
            {
                m_game.Close("Resource");
                m_game.Close("CitywallHeal");
                m_game.Server.PutTable("svr_action_list", actions);
                m_game.Reload();
            }
        }

        // A locked troop or trap (the Pikeman needs the barracks at level 10, the Boiling Oil the wall at level 8: a lacking
        // building, GetRequireCheckResult 3), opened after a trainable one's form, shows the lacking building's page and no
        // train box: its row (a copy of the list's own row) names the building and the level, and its guide button opens the
        // upgrade guide (101) on the building
        [Theory]
        [InlineData("Train", 28, "[0]train_list_item", "[4]train_list_item", "TrainTroops", "Barracks", "Lv.10")]
        [InlineData("Citywall", 36, "[0]heal_list_item", "[1]heal_list_item", "CitywallTrain", "City Wall", "Lv.8")]
        public void ALockedTroopShowsTheLackingBuildingAndItsGuide(string list, int pos, string other, string row, string plugin, string building, string level)
        {
            GameObject window = m_game.Open(list, Param("building_pos", pos, "function_idx", 0));
            try
            {
                Assert.True(UICamera.Click(Node(window, other).gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen(plugin + "_uiwindow"), 10f));
                m_game.Close(plugin);
                Assert.True(UICamera.Click(Node(window, row).gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen(plugin + "_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.False(Node(GameObject.Find(plugin + "_uiwindow"), "train_btn").gameObject.activeInHierarchy);
                Transform list_root = Node(GameObject.Find(plugin + "_uiwindow"), "rely_req_list");
                Assert.Equal("rely_requirement_item", list_root.GetChild(0).name);
                GameObject rely = Enumerable.Range(0, list_root.childCount).Select(i => list_root.GetChild(i).gameObject).Single(g => g.name.StartsWith("[31]"));
                Assert.Equal(building, Shown(rely, "type_tab_root/type_icon_status_root/desc"));
                Assert.Equal(level, Shown(rely, "need_desc"));
                Assert.True(UICamera.Click(Node(rely, "guide_tab_root/guide_status/have_guide_status_root/guide_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Shown(GameObject.Find("QuestGuide_uiwindow"), "new_hand_desc") == "Tap the building to upgrade it.", 10f));
            }
            finally
            {
                m_game.Close("QuestGuide");
                m_game.Close(plugin);
                m_game.Close(list);
            }
        }
    }
}
