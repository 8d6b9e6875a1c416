using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class WorldMapTests
    {
        readonly GameFixture m_game;

        public WorldMapTests(GameFixture game)
        {
            m_game = game;
            // start from the Main screen, after whatever an earlier test left settling (a reload, a scene switch)
            m_game.WaitForMain();
            PlayerLoop.RunFrames(30);
        }

        [Fact]
        public void TheWorldButtonShowsTheServedTilesAndATapOpensTheTile()
        {
            MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_world_map_btn"), new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "WorldMap" && GameObject.Find("WorldMap_scene") != null, 20f));
                PlayerLoop.RunFrames(30);
                // the map asks the server for the tiles around the city and keeps what it serves: the player's city on its cell
                Assert.True(PlayerLoop.RunUntil(() => MapModel.GetTile(new Coord(125, 251)).m_is_valid, 20f));
                Assert.Contains(m_game.Server.Requests.ToList(), r => r["command"] == "map_get");
                MapTileBase city = MapModel.GetTile(new Coord(125, 251));
                Assert.Equal("Aldric", city.m_owner_name);

                // a tap on the city's tile (what WorldMapCamera sends for a hit on a cell)
                GameObject cell = GameObject.Find("WorldMap_scene").GetComponentsInChildren<Transform>(true).First(t => t.name == "125,251").gameObject;
                MsgManager.Broadcast(MsgHelper.Action("WorldMap", "action_block_click"), new Hashtable { { "block", cell }, { "block_screen_pos", Vector3.zero } });
                PlayerLoop.RunFrames(20);
                // the tap reached WorldmapTile's open action for that tile (its window is loaded under the UI root)
                WorldmapTileCtl tile_ctl = GameObject.Find("UI_root").GetComponentsInChildren<WorldmapTileCtl>(true).FirstOrDefault();
                Assert.NotNull(tile_ctl);
            }
            finally
            {
                m_game.Close("WorldmapTile");
                MdUtil.SwitchToMainScene();
                PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "FreeMap" && Program.IsOpen("Main_uiwindow") && !Program.IsOpen("Cloud_uiwindow"), 20f);
                PlayerLoop.RunFrames(60);
            }
        }
    }
}
