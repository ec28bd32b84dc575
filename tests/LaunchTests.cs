/*
 * Starts a session in a new empty folder and checks the first screen: the title with its start
 * button, the gift entry, the day-one reward, zero gold, the first-launch flag, the menu music
 * playing, and exactly one file written to the folder.
 */
using Digger;
using Xunit;
using Assert = Xunit.Assert;

namespace DiggerTests
{
    public class LaunchTests
    {
        [Fact]
        public void FirstLaunchShowsTitleWithSaveMenusAndDailyReward()
        {
            string folder = TestSession.NewFolder();
            var player = TestSession.Start(folder);
            string screen = player.Screen();
            Assert.Contains("[startToPlay]", screen);
            Assert.Contains("[giftUIMgr]", screen);
            Assert.Contains("goldTxt: 0", screen);
            Assert.Contains("[buttonImage_day1]", screen);
            Assert.True(Game.Instance.IsFirstLaunch());
            Assert.Contains("highestScoreTxt", screen);
            Assert.True(UnityEngine.GameObject.Find("bgm_mainmenu").GetComponent<UnityEngine.AudioSource>().isPlaying);
            Assert.Single(System.IO.Directory.GetFiles(folder));
        }
    }
}
