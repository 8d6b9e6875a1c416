using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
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
    

        [Fact]
        public void GoingToTheBackgroundAndBackReportsToTheUdpHost()
        {
            // the reports go to Const.s_udp_host:s_udp_port, which the tests point at this machine
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, Const.s_udp_port)))
            {
                GameObject game_start = GameObject.Find("GameStart");
                game_start.SendMessage("OnApplicationPause", true);
                PlayerLoop.RunFrames(2);
                game_start.SendMessage("OnApplicationPause", false);
                string report = null;
                PlayerLoop.RunUntil(() =>
                {
                    while (listener.Available > 0)
                    {
                        IPEndPoint from = null;
                        string msg = Encoding.UTF8.GetString(listener.Receive(ref from));
                        if (msg.StartsWith("game_return:"))
                        {
                            report = msg;
                        }
                    }
                    return report != null;
                }, 10f);
                Assert.NotNull(report);
                Assert.Contains("|uid=" + UserData.GetUserId() + "|", report);
                Assert.Contains("|did=" + Util.GetDeviceId() + "|", report);
            }
            Assert.True(m_game.WaitForMain());
        }

        [Fact]
        public void TheLoginWritesTheServedAssetsAndAMissingOneIsFetchedAgain()
        {
            string file = AssetUpdateManager.GetAssetFullName("base", "main.lua");
            byte[] served = File.ReadAllBytes(Path.Combine(m_game.Server.DataDir, "packages", "base", "main.lua"));
            Assert.Equal(served, File.ReadAllBytes(file));
            File.Delete(file);
            Assert.False(AssetUpdateManager.IsAssetDownloaded("base", "main.lua", true));
            Assert.True(PlayerLoop.RunUntil(() => AssetUpdateManager.IsAssetDownloaded("base", "main.lua"), 30f));
            Assert.Equal(served, File.ReadAllBytes(file));
        }

        [Fact]
        public void TheLoadedGameSendsItsPushTokenToTheServer()
        {
            // at load_over NotificationCtl registers for pushes and hands the registration id to the server
            Assert.True(PlayerLoop.RunUntil(() => NotificationCtl.Token != string.Empty, 30f));
            lock (m_game.Server.Requests)
            {
                Assert.Contains(m_game.Server.Requests, r => r["command"] == "apns_token" && r["key0"] == NotificationCtl.Token);
            }
        }
    }
}
