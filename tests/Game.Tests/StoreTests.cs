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
