using System.Collections;
using System.Linq;
using GamePlayer;
using Prime31;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class StoreTests
    {
        readonly GameFixture m_game;

        public StoreTests(GameFixture game)
        {
            m_game = game;
            // a Play store that sells three of the served packages (op_client_conf: 10, 50 and 100 gems on sale)
            GoogleIAB.TestOnlySetStore(new GoogleSkuInfo("10gems9", "$0.99"), new GoogleSkuInfo("50gems9", "$4.99"),
                new GoogleSkuInfo("100gems9", "$9.99"), new GoogleSkuInfo("240gems9", "$19.99"));
        }

        static string Label(string plugin, string name)
        {
            UILabel label = Program.Labels(plugin + WindowManager.WINDOW_END).FirstOrDefault(l => l.name == name);
            return label == null ? null : label.text;
        }

        // as the Main window's gem button opens it (window_base_view)
        Transform OpenIap()
        {
            GameObject go = m_game.Open("Iap", new Hashtable());
            Assert.NotNull(go);
            return go.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name.EndsWith("iap_item"));
        }

        [Fact]
        public void IapShowsTheServedPackagesAtTheStorePrice()
        {
            Transform item = OpenIap();
            Assert.NotNull(item);
            // the cheapest package on sale comes first, priced as the store answers
            Assert.Equal("10gems9#iap_item", item.name);
            Assert.Equal("$0.99", Label("Iap", "buy_btn_desc"));
            m_game.Close("Iap");
        }

        [Fact]
        public void APurchaseTheStoreAnswersUnpaidSendsNothingToTheServer()
        {
            Transform item = OpenIap();
            RuntimePlatform platform = Application.platform;
            Application.platform = RuntimePlatform.Android;
            try
            {
                int before;
                lock (m_game.Server.Requests) before = m_game.Server.Requests.Count;
                Transform button = item.Find("iap_buy_btn");
                MsgManager.Broadcast(MsgHelper.Action("Iap", "action_iap_buy_btn"), new Hashtable { { "button", button } });
                Assert.True(PlayerLoop.RunUntil(() => IapPurchase.GetLastErrorCode() == 10110, 5f));
                PlayerLoop.RunFrames(10);
                lock (m_game.Server.Requests)
                    Assert.DoesNotContain(m_game.Server.Requests.Skip(before), r => r["command"].Contains("recharge") || r["command"].Contains("purchase"));
                Assert.False(Program.IsOpen("IapPurchaseSuccess_uiwindow"));
                Assert.True(Program.IsOpen("Iap_uiwindow"));
            }
            finally
            {
                Application.platform = platform;
                m_game.Close("Iap");
            }
        }

        [Fact]
        public void APaidPurchaseIsCheckedByTheServerBeforeItCounts()
        {
            Transform item = OpenIap();
            RuntimePlatform platform = Application.platform;
            Application.platform = RuntimePlatform.Android;
            GoogleIAB.TestOnlySetPaid(true);
            try
            {
                int before;
                lock (m_game.Server.Requests) before = m_game.Server.Requests.Count;
                MsgManager.Broadcast(MsgHelper.Action("Iap", "action_iap_buy_btn"), new Hashtable { { "button", item.Find("iap_buy_btn") } });
                Assert.True(PlayerLoop.RunUntil(() => IapPurchase.GetLastErrorCode() == 0, 10f), "code " + IapPurchase.GetLastErrorCode());
                lock (m_game.Server.Requests)
                    Assert.Contains(m_game.Server.Requests.Skip(before), r => r["command"] == "gem_recharge");
            }
            finally
            {
                GoogleIAB.TestOnlySetPaid(false);
                Application.platform = platform;
                m_game.Close("Iap");
            }
        }

        // The promotion the server serves for a while (op_iap_promote, as the game asks it with getdata iap_promote):
        // one themed package of 2,500 gems (the store's 240-gem product) with 250 gems, two 1-hour speed-ups and five
        // food packs on top.
        internal const string c_promote = @"{ ""promote"": { ""promote_theme"": { ""instant_id"": 2001, ""starttime"": 1700000000,
            ""endtime"": 2000000000, ""ui_useful"": [], ""project_list"": [ { ""project_id"": 2002, ""ui_style"": ""default"",
            ""gems"": 2500, ""flag"": 0, ""starttime"": 1700000000, ""endtime"": 2000000000,
            ""localization"": { ""1"": { ""name"": ""Lord's Chest"", ""desc"": ""Gems, speed-ups and food."" } },
            ""bonus"": [ [1, 0, 250, 0, 1], [0, 3, 2, 0, 50], [0, 6, 5, 0, 20] ] } ] } } }";

        // Serves the promotion (or none) and asks for it as the game's refresh does, until the game holds it.
        void ServePromote(bool on)
        {
            m_game.Server.PutTable("op_iap_promote", System.Text.Json.Nodes.JsonNode.Parse(on ? c_promote : @"{ ""promote"": {} }"));
            NetProtocol.AsyncRequest(IapPromoteModel.RequestIapPromote());
            Assert.True(PlayerLoop.RunUntil(() => IapPromoteModel.HasIapPromote() == on, 10f));
        }

        static string[] BonusNames(string plugin, string label)
        {
            return Program.Labels(plugin + WindowManager.WINDOW_END).Where(l => l.name == label).Select(l => l.text).ToArray();
        }

        // The Iap list's promotion entry, its "more" button: IapMoreInformation shows the package's price and bonus; a
        // purchase the store answers unpaid sends nothing to the server and leaves the window open.
        [Fact]
        public void IapMoreInformationShowsThePromotionAndAnUnpaidPurchaseSendsNothing()
        {
            ServePromote(true);
            RuntimePlatform platform = Application.platform;
            try
            {
                OpenMoreInformation();
                Assert.Equal("$19.99", Label("IapMoreInformation", "buy_btn_desc"));
                Assert.Equal(new[] { "Gems", "Speed Up 1 Hour", "Food Pack" }, BonusNames("IapMoreInformation", "iap_onsale_name_lb"));

                Application.platform = RuntimePlatform.Android;
                int before;
                lock (m_game.Server.Requests) before = m_game.Server.Requests.Count;
                MsgManager.Broadcast(MsgHelper.Action("IapMoreInformation", "action_buy_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => IapPurchase.GetLastErrorCode() == 10110, 5f));
                PlayerLoop.RunFrames(10);
                lock (m_game.Server.Requests)
                    Assert.DoesNotContain(m_game.Server.Requests.Skip(before), r => r["command"].Contains("recharge"));
                Assert.True(Program.IsOpen("IapMoreInformation_uiwindow"));
                Assert.False(Program.IsOpen("IapPurchaseSuccess_uiwindow"));
            }
            finally
            {
                Application.platform = platform;
                m_game.Close("IapMoreInformation");
                m_game.Close("Iap");
                ServePromote(false);
            }
        }

        // A paid purchase of the promotion goes to the server stand-in's check; once it answers, IapPurchaseSuccess
        // shows what the package brought.
        [Fact]
        public void APaidPromotionOpensIapPurchaseSuccessWithItsBonus()
        {
            ServePromote(true);
            RuntimePlatform platform = Application.platform;
            try
            {
                OpenMoreInformation();
                Application.platform = RuntimePlatform.Android;
                GoogleIAB.TestOnlySetPaid(true);
                int before;
                lock (m_game.Server.Requests) before = m_game.Server.Requests.Count;
                MsgManager.Broadcast(MsgHelper.Action("IapMoreInformation", "action_buy_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("IapPurchaseSuccess_uiwindow"), 10f), "code " + IapPurchase.GetLastErrorCode());
                PlayerLoop.RunFrames(5);
                lock (m_game.Server.Requests)
                    Assert.Contains(m_game.Server.Requests.Skip(before), r => r["command"] == "gem_recharge");
                Assert.False(Program.IsOpen("IapMoreInformation_uiwindow"));
                Assert.Equal(new[] { "Gems", "Speed Up 1 Hour", "Food Pack" }, BonusNames("IapPurchaseSuccess", "iap_onsale_name_desc"));
            }
            finally
            {
                GoogleIAB.TestOnlySetPaid(false);
                Application.platform = platform;
                m_game.Close("IapPurchaseSuccess");
                m_game.Close("IapMoreInformation");
                m_game.Close("Iap");
                ServePromote(false);
            }
        }

        // The Iap list's entry of the served promotion (named after its instance and project), its "more" button.
        void OpenMoreInformation()
        {
            OpenIap();
            Transform promote = GameObject.Find("Iap_uiwindow").GetComponentsInChildren<Transform>(true)
                .First(t => t.name.StartsWith("2001#2002#") && t.name.EndsWith("theme_item"));
            MsgManager.Broadcast(MsgHelper.Action("Iap", "action_more_btn"), new Hashtable { { "button", promote.Find("default_more_btn") } });
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("IapMoreInformation_uiwindow"), 10f));
            PlayerLoop.RunFrames(5);
        }

        // The VIP page's activate and add-point buttons list the served items of their functions (47: an activation,
        // 10024: VIP points) with their names and prices.
        [Fact]
        public void VipsActivateAndAddPointPagesListTheirItems()
        {
            m_game.Open("VIP", new Hashtable());
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("VIP", "action_main_page_active_vip_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Label("VIP", "active_item_title") == "VIP Activation (1 Day)", 10f));
                Assert.Contains("300", Program.Labels("VIP_uiwindow").Where(l => l.name == "gems_cost_lb" && l.gameObject.activeInHierarchy).Select(l => l.text));
                MsgManager.Broadcast(MsgHelper.Action("VIP", "action_main_page_add_vip_point_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Label("VIP", "point_item_title") == "VIP Points x500", 10f));
                Assert.Contains("100", Program.Labels("VIP_uiwindow").Where(l => l.name == "gems_cost_lb" && l.gameObject.activeInHierarchy).Select(l => l.text));
            }
            finally
            {
                m_game.Close("VIP");
            }
        }

        // At the last level of the VIP stage (level 3), the VIP page's unlock button offers the level's unlock item
        // (game_vip_new): the player has none, so it costs its price in gems; buying and using it asks the server.
        [Fact]
        public void UnlockVipStagePopOffersTheLevelsUnlockItemAtItsPrice()
        {
            m_game.Open("VIP", new Hashtable());
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("VIP", "action_main_page_unlock_vip_stage_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("UnlockVipStagePop_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("VIP Stage Key", Label("UnlockVipStagePop", "name_desc"));
                Assert.Equal("1000", Label("UnlockVipStagePop", "gems_cost_lb"));
                Assert.Null(Label("UnlockVipStagePop", "own_num_lb"));   // the player has none
                int before;
                lock (m_game.Server.Requests) before = m_game.Server.Requests.Count;
                MsgManager.Broadcast(MsgHelper.Action("UnlockVipStagePop", "action_buy_and_use_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("UnlockVipStagePop_uiwindow"), 10f));
                lock (m_game.Server.Requests)
                    Assert.Contains(m_game.Server.Requests.Skip(before), r => r["command"] == "unlock_vip_stage" && r["key0"] == "2001" && r["key1"] == "1000");
            }
            finally
            {
                m_game.Close("UnlockVipStagePop");
                m_game.Close("VIP");
            }
        }

        // as the quest page's VIP entry opens it
        [Fact]
        public void VipShowsTheServedVipLevel()
        {
            Assert.NotNull(m_game.Open("VIP", new Hashtable()));
            // svr_player: vip_level 3; game_vip_new serves six levels
            Assert.Equal("VIP Level 3", Label("VIP", "main_page_title"));
            m_game.Close("VIP");
        }
    }
}
