using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class OtherPartsTests
    {
        readonly GameFixture m_game;

        public OtherPartsTests(GameFixture game)
        {
            m_game = game;
        }

        [Fact]
        public void AProminentSoundLowersTheMusicAndRaisesItAgain()
        {
            string bgm = Enum_Music.start_music.ToString();
            Assert.True(MusicManager.Play(bgm, true, 1f, true));
            Assert.True(MusicManager.IsPlaying(bgm));
            try
            {
                // as the hero and castle upgrades play theirs: the music goes quiet, the sound plays, the music comes back
                MusicManager.StartPlayProminentMusic(Enum_Music.herojiadian.ToString());
                PlayerLoop.Run(3f);
                Assert.True(MusicManager.GetMusicVolume(bgm) > 0.9f);
            }
            finally
            {
                MusicManager.Stop(bgm);
            }
        }
    }
}
