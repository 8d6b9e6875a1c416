using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Army, walls and hospital: the camps' Train window, training troops, the wall and the hospital.
    // Served: barracks (pos 41, infantry camp, lv 5), food 48,000, wood 36,000; buffs: infantry population 600,
    // infantry train speed +25%, infantry train cost -20%; siege population 100.
    [Collection("Game")]
    public class ArmyTests
    {
        readonly GameFixture m_game;

        public ArmyTests(GameFixture game)
        {
            m_game = game;
        }

        // The node at a path of existing children (no placeholder children made), or null.
        static Transform Node(GameObject window, string path)
        {
            Transform t = window == null ? null : window.transform;
            foreach (string name in path.Split('/'))
            {
                if (t == null)
                {
                    return null;
                }
                Transform next = null;
                for (int i = 0; i < t.childCount && next == null; i++)
                {
                    if (t.GetChild(i).name == name)
                    {
                        next = t.GetChild(i);
                    }
                }
                t = next;
            }
            return t;
        }

        static string Text(GameObject window, string path)
        {
            Transform t = Node(window, path);
            UILabel label = t == null ? null : t.GetComponents<Component>().OfType<UILabel>().FirstOrDefault();
            return label == null ? null : label.text;
        }

        // Runs an action as its button does and collects the requests the server gets meanwhile.
        List<KeyValuePair<string, Dictionary<string, string>>> Requests(System.Action act, float seconds = 2f)
        {
            ConcurrentQueue<KeyValuePair<string, Dictionary<string, string>>> got = new ConcurrentQueue<KeyValuePair<string, Dictionary<string, string>>>();
            System.Action<string, Dictionary<string, string>> hook = (cmd, param) => got.Enqueue(new KeyValuePair<string, Dictionary<string, string>>(cmd, param));
            m_game.Server.Requested += hook;
            try
            {
                act();
                PlayerLoop.Run(seconds);
            }
            finally
            {
                m_game.Server.Requested -= hook;
            }
            return got.ToList();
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

        [Fact]
        public void TrainListsTheCampsTroopsWithTheirCountsAndLocks()
        {
            GameObject window = m_game.Open("Train", Param("building_pos", 41, "function_idx", 0));
            try
            {
                Assert.Equal("Barracks", Text(window, "title_desc"));
                Transform root = Node(window, "train_list_root");
                List<string> items = Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).name).Where(n => n.Contains("#")).ToList();
                Assert.Equal(new[] { "0#train_list_item(Clone)", "4#train_list_item(Clone)" }, items);
                Assert.Equal("Swordsman", Text(window, "train_list_root/0#train_list_item(Clone)/troop_list_item/troop_name_desc"));
                Assert.Equal("120", Text(window, "train_list_root/0#train_list_item(Clone)/troop_list_item/item_own_lb"));
                Assert.NotNull(Node(window, "train_list_root/0#train_list_item(Clone)/normal_status"));
                // the pikeman needs the barracks at level 10
                Assert.Equal("Pikeman", Text(window, "train_list_root/4#train_list_item(Clone)/troop_list_item/troop_name_desc"));
                Assert.NotNull(Node(window, "train_list_root/4#train_list_item(Clone)/lock_status"));
            }
            finally
            {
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
            m_game.Open("TrainTroops", Param("troop_id", 0, "cur_status", 0));
            var requests = Requests(() => MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_train_btn"), Param("num_lb", "300")));
            var train = requests.Single(r => r.Key == "troop_train").Value;
            Assert.Equal("0", train["key0"]);
            Assert.Equal("300", train["key1"]);
            Assert.Equal("2880", train["key2"]);   // 12 s * 300 / 1.25
            Assert.Equal("360", train["key3"]);    // lord exp: the base 3,600 s at 10 s a point
            Assert.False(Program.IsOpen("TrainTroops_uiwindow") && GameObject.Find("TrainTroops_uiwindow").activeSelf);
            m_game.Close("TrainTroops");
        }

        [Fact]
        public void TrainButtonChecksTheNumberBeforeAnyRequest()
        {
            GameObject window = m_game.Open("TrainTroops", Param("troop_id", 0, "cur_status", 0));
            try
            {
                var requests = Requests(() => MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_train_btn"), Param("num_lb", "0")));
                Assert.DoesNotContain(requests, r => r.Key == "troop_train");
                Assert.Equal("Choose how many troops to train.", Text(GameObject.Find("Error_uiwindow"), "normal_desc"));
                m_game.Close("Error");

                // more than the food pays for (100 / 1.2 a troop): the resource window opens for food
                requests = Requests(() => MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_train_btn"), Param("num_lb", "600")));
                Assert.DoesNotContain(requests, r => r.Key == "troop_train");
                Assert.True(Program.IsOpen("Resource_uiwindow"));
                m_game.Close("Resource");
            }
            finally
            {
                m_game.Close("TrainTroops");
            }
        }
    }
}
