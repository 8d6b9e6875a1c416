using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class KingdomTests
    {
        readonly GameFixture m_game;

        public KingdomTests(GameFixture game)
        {
            m_game = game;
        }

        // Main's rank button opens Rank, which asks the rank server for the kingdom's ranking at once.
        [Fact]
        public void RankOpensOnTheKingdomRankingAndAnErrorAnswerClosesIt()
        {
            List<string> requests = new List<string>();
            System.Action<string> log = m_game.Server.Log;
            m_game.Server.Log = s => { lock (requests) requests.Add(s); };
            try
            {
                Assert.NotNull(m_game.Open("Rank", new Hashtable()));
                Assert.True(PlayerLoop.RunUntil(() => { lock (requests) return requests.Any(r => r.StartsWith("request rank ")); }, 10f));
                PlayerLoop.RunFrames(10);
                Assert.True(Program.IsOpen("Rank_uiwindow"));
                m_game.Close("Rank");

                m_game.Server.Errors["rank"] = 1;
                m_game.Open("Rank", new Hashtable());
                PlayerLoop.RunFrames(20);
                Assert.False(Program.IsOpen("Rank_uiwindow"));
            }
            finally
            {
                m_game.Server.Errors.Remove("rank");
                m_game.Server.Log = log;
                m_game.Close("Rank");
                m_game.Close("Error");
            }
        }
    }
}
