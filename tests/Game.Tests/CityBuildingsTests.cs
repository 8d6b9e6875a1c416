using System.Collections;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The city's buildings (svr_city_list: castle 5, farm 3, lumber mill 3, quarry 2, mine 2, camp 4) and the windows a tap on them opens.
    [Collection("Game")]
    public class CityBuildingsTests
    {
        readonly GameFixture m_game;

        public CityBuildingsTests(GameFixture game)
        {
            m_game = game;
        }

        static UILabel LabelAt(string path)
        {
            GameObject go = GameObject.Find(path);
            return go == null ? null : go.GetComponents<UILabel>().FirstOrDefault();
        }

        static string Text(string path)
        {
            UILabel label = LabelAt(path);
            return label == null ? null : label.text;
        }

        static bool Active(string path)
        {
            GameObject go = GameObject.Find(path);
            return go != null && go.activeSelf;
        }

        static string[] LabelTexts(string window, string name)
        {
            return Program.Labels(window).Where(l => l.name == name).Select(l => l.text).ToArray();
        }

        // a list item, named "<type>#<id>#..." by the view
        static Transform Item(Transform list, string prefix)
        {
            for (int i = 0; i < list.childCount; i++)
            {
                if (list.GetChild(i).name.StartsWith(prefix) && list.GetChild(i).gameObject.activeSelf)
                {
                    return list.GetChild(i);
                }
            }
            return null;
        }

        // the upgrade button of the building block opens BuildingDetail with the building's position
        static Hashtable AtPos(int pos)
        {
            Hashtable param = new Hashtable();
            param.Add("building_pos", pos);
            return param;
        }

        [Fact]
        public void BuildingDetailShowsTheNextLevelsCostsAndTime()
        {
            m_game.Open("BuildingDetail", AtPos(2));
            try
            {
                Assert.Equal("Farm", Text("BuildingDetail_uiwindow/full_screen_window_frame/window_title_desc"));
                Assert.True(Active("BuildingDetail_uiwindow/can_upgrade_status_root"));
                // farm 3 -> 4: 240 s, food and wood 100 x 4 x 4, castle 4
                Assert.Equal("00:04:00", Text("BuildingDetail_uiwindow/can_upgrade_status_root/upgrade_btn/time_info"));
                Transform list = GameObject.Find("BuildingDetail_uiwindow/require_info_root/require_list_root").transform;
                Transform food = Item(list, "3#1#");
                Assert.Equal("/1,600", food.Find("need_desc").GetComponents<UILabel>()[0].text);
                Assert.Equal("48,000", food.Find("own_tab_root/meeted_status_root/desc").GetComponents<UILabel>()[0].text);
                Assert.NotNull(Item(list, "7#1#"));
            }
            finally
            {
                m_game.Close("BuildingDetail");
            }
        }

        [Fact]
        public void UpgradeStatusFollowsResourcesAndPrerequisites()
        {
            // castle 5 -> 6 needs 10,800 iron, 9,000 owned: resources lack, gems can pay them
            BuildingDetail castle = BuildingModel.GetBuildingDetailByPos(1);
            Assert.Equal(5, castle.m_build_status);
            Requirement iron = castle.m_requirement.First(r => r.m_type == 3 && r.m_id == 4);
            Assert.False(iron.m_meeted);
            // the resources are paid at game_basic[18] (50) a gem: (18,000 + 14,400 + 7,200 + 10,800) / 50
            Assert.Equal(1008, castle.m_building_gem_cost);
            // a camp at 5 would need castle 6: a prerequisite no gem buys
            Assert.Equal(7, BuildingModel.GetBuildingDetail(6, 5, 6).m_build_status);
            // the farm's next level is met: it can upgrade, its removal takes half its build time
            BuildingDetail farm = BuildingModel.GetBuildingDetailByPos(2);
            Assert.Equal(0, farm.m_build_status);
            Assert.Equal(120, farm.m_remove_time);
        }

        [Fact]
        public void CastleUpgradeWithTooFewGemsOpensTheGemStore()
        {
            int store_asked = 0;
            Callback<Hashtable> on_store = h => store_asked++;
            MsgManager.AddListener(MsgHelper.Action("Iap", "action_open"), on_store);
            m_game.Open("BuildingDetail", AtPos(1));
            try
            {
                Assert.True(Active("BuildingDetail_uiwindow/lack_resource_status_root"));
                MsgManager.Broadcast(MsgHelper.Action("BuildingDetail", "action_instant_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                // 1,008 gems asked, 350 owned: err 20009, which the game answers with the gem store; nothing is sent
                Assert.Equal(1, store_asked);
                Assert.True(Program.IsOpen("BuildingDetail_uiwindow"));
            }
            finally
            {
                MsgManager.RemoveListener(MsgHelper.Action("Iap", "action_open"), on_store);
                m_game.Close("Iap");
                m_game.Close("BuildingDetail");
            }
        }

        [Fact]
        public void FarmUpgradeIsSentToTheServer()
        {
            System.Collections.Concurrent.ConcurrentQueue<string> log = new System.Collections.Concurrent.ConcurrentQueue<string>();
            System.Action<string> old = m_game.Server.Log;
            m_game.Server.Log = s => log.Enqueue(s);
            try
            {
                m_game.Open("BuildingDetail", AtPos(2));
                MsgManager.Broadcast(MsgHelper.Action("BuildingDetail", "action_upgrade_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => log.Any(s => s.StartsWith("request building_upgrade")), 10f));
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("BuildingDetail_uiwindow"), 5f));
            }
            finally
            {
                m_game.Server.Log = old;
                m_game.Close("BuildingDetail");
            }
        }

        [Fact]
        public void ResourceBuildShowsTheFarmsProductionAndTheCitysTotals()
        {
            Hashtable param = AtPos(2);
            param.Add("function_idx", 1);
            m_game.Open("ResourceBuild", param);
            try
            {
                Assert.Equal("Farm", Text("ResourceBuild_uiwindow/title_desc"));
                Assert.Equal("3", Text("ResourceBuild_uiwindow/level_desc"));
                // farm 3's own production (buff 87 of level 3), the city's food [production, upkeep, capacity]
                Assert.Equal("300/h", Text("ResourceBuild_uiwindow/self_pro_lb"));
                Assert.Equal("1,200/h", Text("ResourceBuild_uiwindow/total_pro_lb"));
                Assert.Equal("240/h", Text("ResourceBuild_uiwindow/upkeep_lb"));
                Assert.Equal("100,000", Text("ResourceBuild_uiwindow/total_cap_lb"));
            }
            finally
            {
                m_game.Close("ResourceBuild");
            }
        }

        [Fact]
        public void CastleShowsItsLevelAndTroops()
        {
            Hashtable param = AtPos(1);
            param.Add("function_idx", 1);
            m_game.Open("Castle", param);
            try
            {
                Assert.Contains("Castle", LabelTexts("Castle_uiwindow", "title_desc"));
                Assert.Contains("5", LabelTexts("Castle_uiwindow", "level_desc"));
                Assert.Contains("240", LabelTexts("Castle_uiwindow", "total_troop_desc"));
            }
            finally
            {
                m_game.Close("Castle");
            }
        }

        [Fact]
        public void CreateBuildingListsTheBuildableBuildings()
        {
            m_game.Open("CreateBuilding", AtPos(20));
            try
            {
                string[] names = LabelTexts("CreateBuilding_uiwindow", "building_name_desc");
                Assert.Equal(new[] { "Farm", "Lumber Mill", "Quarry", "Mine" }, names);
                Assert.Contains("350", LabelTexts("CreateBuilding_uiwindow", "gems_num_desc"));
            }
            finally
            {
                m_game.Close("CreateBuilding");
            }
        }

        [Fact]
        public void DestroyShowsTheRemovalTime()
        {
            Hashtable param = AtPos(2);
            param.Add("destroy_callback", MsgHelper.Action("BuildingDetail", "action_remove_callback"));
            m_game.Open("Destroy", param);
            try
            {
                Assert.Equal("00:02:00", Text("Destroy_uiwindow/time_left_lb"));
            }
            finally
            {
                m_game.Close("Destroy");
            }
        }
    }
}
