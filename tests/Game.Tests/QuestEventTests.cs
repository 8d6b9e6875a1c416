using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class QuestEventTests
    {
        readonly GameFixture m_game;

        public QuestEventTests(GameFixture game)
        {
            m_game = game;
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

        // MainMetro's quest button opens Quest; the empire tab shows the served quests that can be claimed
        [Fact]
        public void QuestOpensOnTheEmpireTabWithQuestsToClaim()
        {
            GameObject window = m_game.Open("Quest");
            try
            {
                Assert.NotNull(window);
                Assert.True(Child(window, "empire_have_collect_status").activeSelf);
                Assert.False(Child(window, "empire_no_collect_status").activeSelf);
                Assert.False(Child(window, "no_empire_quest_status").activeSelf);
            }
            finally
            {
                m_game.Close("Quest");
            }
        }

        // a quest to claim is offered only once its prequel is claimed (102 waits for 101), in recommend order
        [Fact]
        public void QuestsToClaimWaitForTheirPrequelAndFollowTheRecommendOrder()
        {
            List<string> names = QuestModel.GetQuestList().m_finish_list.Select(q => q.m_name).ToList();
            Assert.Equal(new[] { "Lumber Mill level 2", "Build a Farm" }, names);
        }
    }
}
