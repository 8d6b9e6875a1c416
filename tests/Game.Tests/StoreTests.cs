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
        }

        static string Label(string plugin, string name)
        {
            UILabel label = Program.Labels(plugin + WindowManager.WINDOW_END).FirstOrDefault(l => l.name == name);
            return label == null ? null : label.text;
        }

        // Main's gem button opens Iap; the store answers the game's query for its packages at its prices
        Transform OpenIap()
        {
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_gems_info_root"), new Hashtable());
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Iap_uiwindow"), 10f));
            PlayerLoop.RunFrames(5);
            return GameObject.Find("Iap_uiwindow").GetComponentsInChildren<Transform>(true).First(t => t.name.StartsWith("[2001][2002]") && t.gameObject.activeInHierarchy);
        }

        static Transform Package(string product)
        {
            return GameObject.Find("Iap_uiwindow").GetComponentsInChildren<Transform>(true).First(t => t.name == "[" + product + "]iap_item" && t.gameObject.activeInHierarchy);
        }

        static int Sent(GameFixture game)
        {
            lock (game.Server.Requests) return game.Server.Requests.Count;
        }

        // The served packages (op_client_conf: 10, 50 and 100 gems on sale) at the store's prices, after the served
        // promotion (op_iap_promote: 2,500 gems, the store's 240-gem product, with six bonuses, five shown)
        [Fact]
        public void IapShowsTheServedPackagesAndPromotionAtTheStorePrice()
        {
            Transform promote = OpenIap();
            try
            {
                Assert.StartsWith("[2001][2002]", promote.name);
                Assert.Equal("$19.99", promote.Find("promote_buy_btn/buy_btn_desc").GetComponent<UILabel>().text);
                Assert.Equal(new[] { "Gems", "Speed Up 1 Hour", "Food Pack", "Speed Up 8 Hours", "Research Speed Up 30 Min" },
                    promote.GetComponentsInChildren<UILabel>().Where(l => l.name == "iap_onsale_name_lb").Select(l => l.text).ToArray());
                Transform[] items = GameObject.Find("Iap_uiwindow").GetComponentsInChildren<Transform>(true).Where(t => t.name.EndsWith("]iap_item")).ToArray();
                Assert.Equal(new[] { "[10gems9]iap_item", "[50gems9]iap_item", "[100gems9]iap_item" }, items.Select(t => t.name).ToArray());
                Assert.Equal("$0.99", items[0].Find("iap_buy_btn/iap_gem_info/buy_btn_desc").GetComponent<UILabel>().text);
            }
            finally
            {
                m_game.Close("Iap");
            }
        }

        // A tap on a package's buy button: the store answers unpaid (the user cancelled), nothing reaches the server
        // and Iap stays as it was
        [Fact]
        public void APurchaseTheStoreAnswersUnpaidSendsNothingToTheServer()
        {
            OpenIap();
            try
            {
                int before = Sent(m_game);
                Assert.True(UICamera.Click(Package("50gems9").Find("iap_buy_btn")));
                Assert.True(PlayerLoop.RunUntil(() => IapPurchase.GetLastErrorCode() == 10110, 5f));
                PlayerLoop.RunFrames(10);
                lock (m_game.Server.Requests)
                    Assert.DoesNotContain(m_game.Server.Requests.Skip(before), r => r["command"].Contains("recharge") || r["command"].Contains("purchase"));
                Assert.False(Program.IsOpen("IapPurchaseSuccess_uiwindow"));
                Assert.True(Program.IsOpen("Iap_uiwindow"));
            }
            finally
            {
                m_game.Close("Iap");
            }
        }

        [Fact]
        public void APaidPurchaseIsCheckedByTheServerBeforeItCounts()
        {
            OpenIap();
            GoogleIAB.TestOnlySetPaid(true);
            try
            {
                int before = Sent(m_game);
                Assert.True(UICamera.Click(Package("10gems9").Find("iap_buy_btn")));
                Assert.True(PlayerLoop.RunUntil(() => IapPurchase.GetLastErrorCode() == 0, 10f), "code " + IapPurchase.GetLastErrorCode());
                lock (m_game.Server.Requests)
                    Assert.Contains(m_game.Server.Requests.Skip(before), r => r["command"] == "gem_recharge");
            }
            finally
            {
                GoogleIAB.TestOnlySetPaid(false);
                m_game.Close("Iap");
            }
        }

        static string[] BonusNames(string plugin, string label)
        {
            return Program.Labels(plugin + WindowManager.WINDOW_END).Where(l => l.name == label).Select(l => l.text).ToArray();
        }

        // The promotion's "more" button (it has more bonuses than its row shows): IapMoreInformation shows the package's
        // price and all its bonuses; a purchase the store answers unpaid sends nothing and leaves the window open.
        [Fact]
        public void IapMoreInformationShowsThePromotionAndAnUnpaidPurchaseSendsNothing()
        {
            try
            {
                OpenMoreInformation();
                Assert.Equal("$19.99", Label("IapMoreInformation", "buy_btn_desc"));
                Assert.Equal(new[] { "Gems", "Speed Up 1 Hour", "Food Pack", "Speed Up 8 Hours", "Research Speed Up 30 Min", "City Rename Card" },
                    BonusNames("IapMoreInformation", "iap_onsale_name_lb"));

                int before = Sent(m_game);
                Assert.True(UICamera.Click(GameObject.Find("IapMoreInformation_uiwindow/buy_btn")));
                Assert.True(PlayerLoop.RunUntil(() => IapPurchase.GetLastErrorCode() == 10110, 5f));
                PlayerLoop.RunFrames(10);
                lock (m_game.Server.Requests)
                    Assert.DoesNotContain(m_game.Server.Requests.Skip(before), r => r["command"].Contains("recharge"));
                Assert.True(Program.IsOpen("IapMoreInformation_uiwindow"));
                Assert.False(Program.IsOpen("IapPurchaseSuccess_uiwindow"));
            }
            finally
            {
                m_game.Close("IapMoreInformation");
                m_game.Close("Iap");
            }
        }

        // A paid purchase of the promotion goes to the server stand-in's check; once it answers, IapPurchaseSuccess
        // shows what the package brought.
        [Fact]
        public void APaidPromotionOpensIapPurchaseSuccessWithItsBonus()
        {
            try
            {
                OpenMoreInformation();
                GoogleIAB.TestOnlySetPaid(true);
                int before = Sent(m_game);
                Assert.True(UICamera.Click(GameObject.Find("IapMoreInformation_uiwindow/buy_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("IapPurchaseSuccess_uiwindow"), 10f), "code " + IapPurchase.GetLastErrorCode());
                PlayerLoop.RunFrames(5);
                lock (m_game.Server.Requests)
                    Assert.Contains(m_game.Server.Requests.Skip(before), r => r["command"] == "gem_recharge");
                Assert.False(Program.IsOpen("IapMoreInformation_uiwindow"));
                Assert.Contains("City Rename Card", BonusNames("IapPurchaseSuccess", "iap_onsale_name_desc"));
            }
            finally
            {
                GoogleIAB.TestOnlySetPaid(false);
                m_game.Close("IapPurchaseSuccess");
                m_game.Close("IapMoreInformation");
                m_game.Close("Iap");
            }
        }

        // IapPromote, a Lua plugin whose window is IapPromotedefault_uiwindow, opened as GameStart's CheckPopIapWindow
        // opens it: its buy button goes to the store, which answers unpaid (nothing counts, the window stays), and its
        // close button closes it.
        [Fact]
        public void IapPromotesBuyIsAnsweredUnpaidAndItsCloseClosesIt()
        {
            MsgManager.Broadcast(MsgHelper.Action("IapPromote", "action_open"));
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("IapPromotedefault_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("Buy for $19.99", Label("IapPromotedefault", "buy_btn_desc"));
                var log = m_game.Requests("operate_log", () => UICamera.Click(GameObject.Find("IapPromotedefault_uiwindow/buy_btn")));
                Assert.Contains(log, r => r["key0"].Contains("purchaseFailedCallBack"));
                Assert.DoesNotContain(log, r => r["key0"].Contains("PURCHASE_SUCCESS"));
                Assert.True(Program.IsOpen("IapPromotedefault_uiwindow"));

                Assert.True(UICamera.Click(GameObject.Find("IapPromotedefault_uiwindow/close_btn")));
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("IapPromotedefault_uiwindow"), 5f));
            }
            finally
            {
                m_game.Close("IapPromote");
            }
        }

        // The served promotion's row in Iap, its "more" button.
        void OpenMoreInformation()
        {
            Transform more = OpenIap().Find("default_more_btn/more_btn");
            Assert.True(UICamera.Click(more));
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("IapMoreInformation_uiwindow"), 10f));
            PlayerLoop.RunFrames(5);
        }

        // The VIP page's activate and add-point buttons list the served items of their functions (47: an activation,
        // 10024: VIP points) with their names and prices, in copies of each list's own row.
        [Fact]
        public void VipsActivateAndAddPointPagesListTheirItems()
        {
            m_game.Open("VIP", new Hashtable());
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("VIP", "action_main_page_active_vip_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Label("VIP", "active_item_title") == "VIP Activation (1 Day)", 10f));
                Assert.Contains("300", Program.Labels("VIP_uiwindow").Where(l => l.name == "gems_cost_lb" && l.gameObject.activeInHierarchy).Select(l => l.text));
                Assert.Equal("[9001]active_item_nomal_list_item", Program.Labels("VIP_uiwindow").First(l => l.name == "active_item_title").transform.parent.name);
                MsgManager.Broadcast(MsgHelper.Action("VIP", "action_main_page_add_vip_point_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Label("VIP", "point_item_title") == "VIP Points x500", 10f));
                Assert.Contains("100", Program.Labels("VIP_uiwindow").Where(l => l.name == "gems_cost_lb" && l.gameObject.activeInHierarchy).Select(l => l.text));
                Assert.Equal("[9011]point_item_nomal_list_item", Program.Labels("VIP_uiwindow").First(l => l.name == "point_item_title").transform.parent.name);
            }
            finally
            {
                m_game.Close("VIP");
            }
        }

        // At the last level of the VIP stage (level 10), the VIP page's unlock button offers the level's unlock item
        // (game_vip_new): the player has none, so it costs its price in gems; buying and using it asks the server.
        [Fact]
        public void UnlockVipStagePopOffersTheLevelsUnlockItemAtItsPrice()
        {
            System.Text.Json.Nodes.JsonNode player = m_game.Server.GetTable("svr_player");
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
                m_game.PutBack("svr_player", player);
            }
        }

        // as the quest page's VIP entry opens it
        [Fact]
        public void VipShowsTheServedVipLevel()
        {
            Assert.NotNull(m_game.Open("VIP", new Hashtable()));
            // svr_player: vip_level 10; game_vip_new serves four stages of ten levels
            Assert.Equal("VIP Level 10", Label("VIP", "main_page_title"));
            m_game.Close("VIP");
        }

        static Transform Shown(GameObject window, string name)
        {
            return window.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == name && t.gameObject.activeInHierarchy);
        }

        static string ShownText(GameObject window, string name)
        {
            Transform t = Shown(window, name);
            return t == null ? null : t.GetComponent<UILabel>().text;
        }

        // as the quest page's VIP entry opens it: the served player is at VIP level 10, the last of stage I (a level's stage
        // is its game_vip_new a[1], counted from 1); a tap on the level 10 icon opens its detail page in place of the main page
        [Fact]
        public void VipsLevelIconOpensItsDetailPageInPlaceOfTheMainPage()
        {
            GameObject vip = m_game.Open("VIP", new Hashtable());
            try
            {
                Assert.Equal("Stage I", ShownText(vip, "cur_vip_stage_desc"));
                Assert.Equal("Logged in 3 days in a row", ShownText(vip, "continous_days_desc"));   // svr_daily_login
                Assert.True(UICamera.Click(Shown(vip, "[10]select_btn")));
                Assert.True(PlayerLoop.RunUntil(() => ShownText(vip, "detail_cur_level_lb") == "VIP 10", 5f));
                // level 10's bonuses (game_vip_new's b)
                Assert.Equal(new[] { "Construction Speed +20%", "Research Speed +12%" }, vip.GetComponentsInChildren<Transform>()
                    .Where(t => t.name.EndsWith("]item") && t.Find("buff_bonus_desc") != null)
                    .Select(t => t.Find("detail_list_item_desc").GetComponent<UILabel>().text + " " + t.Find("buff_bonus_desc").GetComponent<UILabel>().text));
                Assert.Null(Shown(vip, "main_page_title"));
                Assert.Equal("Not active", ShownText(vip, "detail_vip_not_active_lb"));
            }
            finally
            {
                m_game.Close("VIP");
            }
        }

        // The activate page's row: its buy button (under the row's tab root) buys and uses the row's item once confirmed
        [Fact]
        public void VipsActivationRowBuysAndUsesItsItem()
        {
            GameObject vip = m_game.Open("VIP", new Hashtable());
            try
            {
                Assert.True(UICamera.Click(Shown(vip, "main_page_active_vip_btn")));
                Assert.True(PlayerLoop.RunUntil(() => ShownText(vip, "active_item_title") == "VIP Activation (1 Day)", 5f));
                Assert.Null(Shown(vip, "main_page_title"));
                Assert.True(UICamera.Click(Shown(vip, "active_item_buy_use_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 5f));
                var buy = m_game.Requests("item_buy_and_use", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable())).Single();
                Assert.Equal("9001", buy["key0"]);
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("VIP");
            }
        }

        // A player of stage II (game_vip_new: ten levels a stage, as VIPCtl counts a level icon's level from its stage):
        // VIP level 14 on its main page, and a tap on the stage's fourth level icon opens level 14's detail page
        [Fact]
        public void VipsSecondStageCountsItsLevelsFromEleven()
        {
            OpenVipAs(2, 14, 18500, vip =>
            {
                Assert.Equal("Stage II", ShownText(vip, "cur_vip_stage_desc"));
                Assert.Equal("VIP Level 14", ShownText(vip, "main_page_title"));
                Assert.True(UICamera.Click(Shown(vip, "[4]select_btn")));
                Assert.True(PlayerLoop.RunUntil(() => ShownText(vip, "detail_cur_level_lb") == "VIP 14", 5f));
            });
        }

        // A player of stage III (VIP level 21): the main page names the stage and the next one in Roman numerals
        [Fact]
        public void VipsThirdStageNamesTheFourthAsNext()
        {
            OpenVipAs(3, 21, 60000, vip =>
            {
                Assert.Equal("Stage III", ShownText(vip, "cur_vip_stage_desc"));
                Assert.Equal("Stage IV", ShownText(vip, "next_vip_stage_desc"));
            });
        }

        // VIP opened for the served player at another stage, level and points; the served player comes back after
        void OpenVipAs(int stage, int level, long point, System.Action<GameObject> check)
        {
            System.Text.Json.Nodes.JsonNode served = m_game.Server.GetTable("svr_player");
            System.Text.Json.Nodes.JsonNode player = served.DeepClone();
            player["vip_stage"] = stage;
            player["vip_level"] = level;
            player["vip_point"] = point;
            m_game.Server.PutTable("svr_player", player);
            m_game.Reload();
            try
            {
                check(m_game.Open("VIP", new Hashtable()));
            }
            finally
            {
                m_game.Close("VIP");
                m_game.Server.PutTable("svr_player", served);
                m_game.Reload();
            }
        }
    }
}
