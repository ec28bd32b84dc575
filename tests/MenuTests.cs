/*
 * Drives the game's menus through GamePlayer sessions and checks three things: the screen dump
 * (name: value lines), the shared GameData, and the save folder. A test either gets a new folder
 * from TestSession.NewFolder or continues with StartAgain. Calling Start again on the same folder
 * reloads whatever Game.Instance.Save or play last wrote, so persistence, daily streaks and
 * leaderboard day counts are tested by shifting stored days and restarting. Billing answers arrive
 * as a posted message delivered on the next frame, so each billed tap is followed by Frame().
 * Process-wide state (GamepayUnity.answerPaid, the TZ variable, the UI culture, Console.Out) is
 * restored in finally blocks so later tests are unaffected.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using com.belvitia.unipaysdk;
using CyroLio.Util;
using Digger;
using Digger.Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;

namespace DiggerTests
{
    public class MenuTests
    {
        /// <summary>
        /// Evaluated on each access through Game.Instance, so after a new Start it yields the
        /// freshly loaded data rather than the object from the previous session.
        /// </summary>
        static GameData Data { get { return Game.Instance.GameData; } }

        /// <summary>
        /// Scans every GearSlot for one holding a driller and returns that gear, giving the
        /// equipped driller's current stats; returns null if no slot holds one.
        /// </summary>
        static Gear EquippedDriller()
        {
            foreach (GearSlot slot in Object.FindObjectsOfType(typeof(GearSlot)))
                if (slot.Gear._type == EGearType.Driller) return slot.Gear;
            return null;
        }

        /// <summary>Dies a run: adds lasers at each level-up until the rig overheats, then cancels the revive.</summary>
        static void DieARun(GamePlayer p)
        {
            p.Run("tap startToPlay");
            // Takes at most 300 steps; each step either answers a level-up by picking a laser,
            // declines the revive, or waits a second, and the loop stops as soon as the
            // back-to-title button appears.
            for (int i = 0; i < 300 && !p.Screen().Contains("[backToTitle]"); i++)
            {
                // Group 1 keeps any #n suffix, so Tap gets the exact object name, in the same form
                // as buyOrUseBtn#1 elsewhere.
                var slot = Regex.Match(p.Screen(), @"\[(slotButton(#\d+)?)\]");
                if (slot.Success) { p.Tap(slot.Groups[1].Value); p.Tap("gearListButton_Layser"); }
                else if (p.Screen().Contains("[reviveCancal]")) p.Tap("reviveCancal");
                else p.Wait(1);
            }
            // Returns to the title so the caller can open the leaderboard from the menu.
            p.Tap("backToTitle");
        }

        /// <summary>Runs with the local clock in the afternoon: the time zone is set so that it is now 13:00 there.</summary>
        static void InTheAfternoon(Action run)
        {
            string zone = Environment.GetEnvironmentVariable("TZ");
            // The number of hours the local zone must be ahead of UTC for the local hour to be 13;
            // for example, 9 UTC gives 4 and 20 UTC gives -7.
            int offset = 13 - DateTime.UtcNow.Hour;
            try
            {
                // Etc/GMT names invert the sign, so 4 hours ahead is Etc/GMT-4; the offsets this
                // can produce run from -10 to +13, and every one of them is an existing Etc zone.
                Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
                // Without this, TimeZoneInfo.Local and therefore DateTime.Now would keep the zone
                // that was read earlier in the process.
                TimeZoneInfo.ClearCachedData();
                // Confirms the new zone is actually in effect before run relies on the local clock
                // reading afternoon.
                Assert.True(DateTime.Now.Hour >= 12);
                run();
            }
            finally
            {
                // If TZ was unset before, setting it to null removes it again; the cache is then
                // cleared so later tests see the original local zone.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void UpgradeViewBuysWithGoldAndGemsAndUsesOwnedLevels()
        {
            var p = TestSession.StartAgain(); // 100 gold from day 1
            string s = p.Screen();
            // The level-0 driller starts equipped; entry #1 shows the next level with attribute 15
            // for 100 gold.
            Assert.Contains("usedTipTxt: In use", s);
            Assert.Contains("attr0Txt#1: 15", s);
            Assert.Contains("priceTxt: 100", s);
            Assert.Contains("[buyOrUseBtn#2] (off)", s);
            // Buying level 1 spends all 100 gold and equips it; entry 0 then offers Use, and the
            // next level's price is 300.
            p.Tap("buyOrUseBtn#1");
            s = p.Screen();
            Assert.Contains("goldTxt: 0", s);
            Assert.Contains("useBtnLabel: Use", s);
            Assert.Contains("priceTxt: 300", s);
            Assert.Equal(15f, EquippedDriller()._attribute);
            // Reusing the owned level 0 costs nothing and drops the attribute back to 10, while
            // the bought max level stays at 1.
            p.Tap("buyOrUseBtn#0");
            Assert.Equal(10f, EquippedDriller()._attribute);
            Assert.Equal(1, Data._drillerMaxLevel);

            p.Tap("buyOrUseBtn#2"); // 300 gold short: the shop opens
            Assert.Contains("[button_Gold_1]", p.Screen());
            p.Tap("closeButton");
            // The same shop also opens from the resource button.
            p.Tap("buyResourceBtn");
            Assert.Contains("[button_Gold_1]", p.Screen());
            try
            {
                // A paid gold pack; answerPaid is reset even if a step fails, so other tests keep
                // billing unpaid.
                GamepayUnity.answerPaid = true;
                p.Tap("button_Gold_1");
                p.Frame();
            }
            finally { GamepayUnity.answerPaid = false; }
            p.Tap("closeButton");
            // From 0 gold the pack gives 2,000, level 2 costs 300 and leaves 1,700; two free-gem
            // videos give 10 gems, which is exactly level 3's price of 10 gems.
            p.Tap("buyOrUseBtn#2");
            p.Tap("freeDimandBtns");
            p.Tap("freeDimandBtns");
            s = p.Screen();
            Assert.Contains("goldTxt: 1,700", s);
            Assert.Contains("gemTxt: 10", s);
            Assert.Contains("priceTxt: 10", s);
            p.Tap("buyOrUseBtn#3");
            Assert.Contains("gemTxt: 0", p.Screen());
            // Level 3 bought with gems is equipped at once, raising the driller attribute to 32.
            Assert.Equal(32f, EquippedDriller()._attribute);

            // The laser tab becomes checked ([x]) and shows its own list, whose first price is
            // again 100 gold.
            p.Tap("layserCategoryBtn");
            s = p.Screen();
            Assert.Contains("[x] layserCategoryBtn", s);
            Assert.Contains("attr0Txt#4: 25", s);
            Assert.Contains("priceTxt: 100", s);
        }

        [Fact]
        public void CurrencyShopBillsThroughTheSdkAndRunsCloseListeners()
        {
            var p = TestSession.StartAgain();
            int closed = 0;
            // Counts close-listener calls; exactly one is expected from the single close below.
            UIController.Instance.AddCurrencyShopCloseListener(() => closed++);
            p.Tap("buyResourceBtn");
            string s = p.Screen();
            foreach (var line in new[] { "amountText_Gold_1: 2000", "amountText_Gold_3: 12000", "amountText_Diamond_1: 20",
                "amountText_Diamond_3: 160", "priceText_Diamond_2: ¥6", "discountLabel_Gold_2: Double on first buy" })
                Assert.Contains(line, s);
            // Unpaid by default: the SDK answers FAILED, so gold stays at the 100 from day one.
            p.Tap("button_Gold_1");
            p.Frame();
            Assert.Contains("goldTxt: 100", p.Screen());
            try
            {
                // The first paid buy of the 10-gem pack grants 20, the doubled amount the shop
                // listed for it.
                GamepayUnity.answerPaid = true;
                p.Tap("button_Diamond_1");
                p.Frame();
            }
            finally { GamepayUnity.answerPaid = false; }
            // After that buy the pack shows its plain 10 without a discount label, and GameData
            // records its first buy as used.
            s = p.Screen();
            Assert.Contains("gemTxt: 20", s);
            Assert.Contains("amountText_Diamond_1: 10", s);
            Assert.DoesNotContain("discountLabel_Diamond_1", s);
            Assert.False(Data.IsShopItemFirstBuyAvailable((int)ShopItemType.Diamond_1));
            p.Tap("closeButton");
            Assert.Equal(1, closed);
            // Closing the shop removes its buttons from the screen.
            Assert.DoesNotContain("[button_Gold_1]", p.Screen());
        }

        [Fact]
        public void GiftPanelShowsItsImageAndBillsUnpaid()
        {
            var p = TestSession.StartAgain();
            p.Tap("giftUIMgr");
            Assert.Contains("text: Gift pack: gold and gems", p.Screen());
            // The panel's image matches the current gift; the first gift uses giftImage0.
            Assert.Equal("giftImage0", GameObject.Find("giftImage").GetComponent<Image>().sprite.name);
            // Unpaid: gold stays at 100 and the first-buy gift is still the available one.
            p.Tap("buyButton");
            p.Frame();
            Assert.Contains("goldTxt: 100", p.Screen());
            Assert.Equal((int)GiftType.FirstBuy, Data.GiftAvailableIndex());
            p.Tap("closeButton");
            Assert.DoesNotContain("[buyButton]", p.Screen());
        }

        [Fact]
        public void GiftChainGrantsEachGiftInOrderCountsDownTheTimedOneAndEnds()
        {
            string folder = TestSession.NewFolder();
            var p = TestSession.Start(folder);
            // Claims the daily reward before working through the gift entry.
            p.Tap("buttonImage_day1");
            // Expected gold and gem grants for the five gifts in order; for example, the first
            // gives 10000 gold and 100 gems.
            int[,] grants = { { 10000, 100 }, { 16000, 0 }, { 0, 160 }, { 0, 20 }, { 200, 10 } };
            try
            {
                GamepayUnity.answerPaid = true;
                for (int i = 0; i < 5; i++)
                {
                    // The entry icon follows the gift index, giftIcon0 through giftIcon4, so each
                    // paid buy must move on to the next gift.
                    Assert.Equal("giftIcon" + i, p.Find("giftUIMgr").GetComponent<Image>().sprite.name);
                    // Compares differences rather than totals, so earlier grants do not affect the
                    // check.
                    int gold = Data._gold, gems = Data._diamond;
                    p.Tap("giftUIMgr");
                    p.Tap("buyButton");
                    p.Frame();
                    Assert.Equal(gold + grants[i, 0], Data._gold);
                    Assert.Equal(gems + grants[i, 1], Data._diamond);
                    // After the fourth gift the next one is on a 30-minute timer; 1.2 seconds
                    // later it shows 00:29:58 or 00:29:59, depending on where the second boundary
                    // falls.
                    if (i == 3)
                    {
                        p.Wait(1.2f);
                        Assert.Matches("countdownText: 00:29:5[89]", p.Screen());
                    }
                }
            }
            finally { GamepayUnity.answerPaid = false; }
            // Once the fifth gift is bought the entry is gone, and it stays gone after reloading
            // the save, so the end of the chain is stored.
            Assert.DoesNotContain("[giftUIMgr]", p.Screen());
            p = TestSession.Start(folder);
            Assert.DoesNotContain("[giftUIMgr]", p.Screen());
        }

        [Fact]
        public void DailyRewardClaimsAdvanceTheStreakAndAMissedDayRestartsIt()
        {
            string folder = TestSession.NewFolder();
            var p = TestSession.Start(folder);
            Assert.Contains("buttonText_day1: Receive", p.Screen());
            // The video doubles the day-one reward from 100 to 200 before it is claimed.
            p.Tap("viewVideoDoubleRewardBtn");
            Assert.Contains("iconText_day1: 200", p.Screen());
            p.Tap("buttonImage_day1");
            Assert.Contains("goldTxt: 200", p.Screen());
            Assert.DoesNotContain("[buttonImage_day1]", p.Screen());

            // Moving the stored claim day back by one makes today the next consecutive day; Save
            // is needed because the new Start reads from the file.
            Data.ChangeDailyRewardLastDay(Data.GetDailyRewardLastDay() - 1);
            Game.Instance.Save();
            p = TestSession.Start(folder);
            string s = p.Screen();
            Assert.Contains("buttonText_day1: Received", s);
            Assert.Contains("buttonText_day2: Receive", s);
            Assert.Contains("buttonText_day3: Day 3", s);
            // Day 2 adds another 200 gold, giving 400 in total, and the streak index becomes 2.
            p.Tap("buttonImage_day2");
            Assert.Contains("goldTxt: 400", p.Screen());
            Assert.Equal(2, Data.GetDailyRewardDayIndex());
            // With the local clock forced to the afternoon, a claim stored under today's day
            // number must still hide day 3.
            InTheAfternoon(() =>
            {
                Data.ChangeDailyRewardLastDay((DateTime.Today - new DateTime(2015, 1, 1)).Days); // claimed this morning
                Game.Instance.Save();
                Assert.DoesNotContain("[buttonImage_day3]", TestSession.Start(folder).Screen());
            });

            // Two days back means a day was missed: the streak restarts at day 1, and day 2 shows
            // its plain label again.
            Data.ChangeDailyRewardLastDay(Data.GetDailyRewardLastDay() - 2);
            Game.Instance.Save();
            p = TestSession.Start(folder);
            Assert.Contains("buttonText_day1: Receive", p.Screen());
            Assert.Contains("buttonText_day2: Day 2", p.Screen());
        }

        [Fact]
        public void LeaderboardSeedsRanksOnANewBestNotifiesInBackgroundAndDropsOverDays()
        {
            string folder = TestSession.NewFolder();
            var p = TestSession.Start(folder);
            // A new save seeds the board totals with at least 2000 Junior and 50 Master players.
            Assert.True(Data.GetLeaderboardTotalUser((int)LeaderboardType.Junior) >= 2000 && Data.GetLeaderboardTotalUser((int)LeaderboardType.Master) >= 50);
            p.Tap("buttonImage_day1");
            p = TestSession.Start(folder); // a later launch: no tutorial in the run
            p.Tap("leaderboardButton");
            string s = p.Screen();
            Assert.Contains("amountText_Junior: " + Data.GetLeaderboardTotalUser((int)LeaderboardType.Junior) + " players", s);
            // Before any run the player beats 0%, and Senior is 500m away.
            Assert.Contains("rankText_Junior: You beat 0% of players", s);
            Assert.Contains("rankText_Senior: 500m more to reach Senior", s);
            p.Tap("button");

            // The finished run must leave a best depth and a rank above zero.
            DieARun(p);
            int best = Data.GetHighestScore(), rank = Data.GetPlayerRankPercentage();
            Assert.True(best > 0 && rank > 0);
            p.Tap("leaderboardButton");
            s = p.Screen();
            Assert.Contains("highestScore: Best: " + best + "m", s);
            Assert.Contains("rankText_Junior: You beat " + rank + "% of players", s);
            // Master's gap is 2000 minus the best depth; for example, a best of 120m shows 1880m
            // more.
            Assert.Contains("rankText_Master: " + (2000 - best) + "m more to reach Master", s);

            Data.SetPlayerRankPercentage(50); // a day drops about 50% of 50% / 10, 2.5 points
            // Going to the background queues three local notifications, and the second reports the
            // 2.5-point drop rounded to 3; returning to the foreground clears all of them.
            p.Background();
            Assert.Equal(3, LocalNotification.Pending.Count);
            Assert.Equal("Your rank dropped 3 points. Come back and dig!", LocalNotification.Pending[1].message);
            p.Foreground();
            Assert.Empty(LocalNotification.Pending);

            int juniors = Data.GetLeaderboardTotalUser((int)LeaderboardType.Junior);
            // The last check is moved three days back, so the next start catches up three days:
            // the Junior count grows by at least 15 and the rank falls 9 points, from 50 to 41.
            Data.SetLastLeaderboardCheckDay(Data.GetLastLeaderboardCheckDay() - 3);
            Game.Instance.Save();
            p = TestSession.Start(folder);
            p.Tap("leaderboardButton");
            Assert.True(Data.GetLeaderboardTotalUser((int)LeaderboardType.Junior) >= juniors + 15);
            Assert.Equal(50 - 9, Data.GetPlayerRankPercentage());
            Assert.Contains("rankText_Junior: You beat 41% of players", p.Screen());
        }

        [Fact]
        public void FreeGemsByVideoUpToTheDailyLimit()
        {
            string folder = TestSession.NewFolder();
            // A throwaway player claims day one and saves, so the session below is a later launch.
            new GamePlayer(folder).Run("tap buttonImage_day1");
            var p = TestSession.Start(folder);
            p.Tap("startToPlay");
            // Enters a run and leaves it through the pause menu before the free-gem button is
            // used.
            p.Tap("pause");
            p.Tap("backFromPause");
            p.Tap("freeDimandBtns");
            // Each video grants 5 gems; ten videos reach 50, after which the button is hidden.
            Assert.Contains("gemTxt: 5", p.Screen());
            for (int i = 1; i < 10; i++) p.Tap("freeDimandBtns");
            Assert.Contains("gemTxt: 50", p.Screen());
            Assert.DoesNotContain("[freeDimandBtns]", p.Screen());
            // The daily count is saved: a restart on the same day still hides the button.
            p = TestSession.Start(folder);
            Assert.DoesNotContain("[freeDimandBtns]", p.Screen());
        }

        [Fact]
        public void ProgressIsSavedEncryptedAndLoadedOnTheNextStart()
        {
            string folder = TestSession.NewFolder();
            var p = TestSession.Start(folder);
            Assert.True(Game.Instance.IsFirstLaunch());
            p.Tap("buttonImage_day1");
            p.Tap("buyOrUseBtn#1");
            // The only file in the folder is the save.
            string file = Directory.GetFiles(folder)[0];
            // The file is stored encrypted, so the XML element name must not appear in its raw
            // text.
            Assert.DoesNotContain("GameData", File.ReadAllText(file));

            // The reload keeps the bought driller level, the streak and the equipped gear; day 2
            // stays hidden because its day has not come.
            p = TestSession.Start(folder);
            Assert.False(Game.Instance.IsFirstLaunch());
            Assert.Equal(1, Data._drillerLevel);
            Assert.Equal(1, Data.GetDailyRewardDayIndex());
            Assert.Contains("usedTipTxt: In use", p.Screen());
            Assert.Contains("[buyOrUseBtn#0]", p.Screen());
            Assert.DoesNotContain("[buttonImage_day2]", p.Screen());
        }

        [Fact]
        public void ASaveFromAnotherDeviceOrABrokenFileIsReplacedWithFreshData()
        {
            string folder = TestSession.NewFolder();
            var p = TestSession.Start(folder);
            p.Tap("buttonImage_day1");
            string file = Directory.GetFiles(folder)[0];
            // Uses the game manager's own key so the test can decrypt and re-encrypt the save
            // exactly as the game does.
            string key = Object.FindObjectOfType<GameDataManager>().encrypt32ByteKey;
            var xs = new XmlSaver { EnableEncrypt = true };
            string xml = xs.LoadXML(file, key);
            // Rewrites only the stored device key and keeps the rest of the file valid.
            xs.CreateXML(file, Regex.Replace(xml, "<key>[^<]*</key>", "<key>another-device</key>"), key);
            // A key from another device makes the start fall back to fresh data (zero gold, day
            // one unclaimed) and store this device's identifier.
            p = TestSession.Start(folder);
            Assert.Contains("goldTxt: 0", p.Screen());
            Assert.Contains("[buttonImage_day1]", p.Screen());
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, ((GameData)xs.DeserializeObject(xs.LoadXML(file, key), typeof(GameData))).key);

            p.Tap("buttonImage_day1");
            // An unreadable file also gives fresh data, yet IsFirstLaunch is expected to be false,
            // and the folder ends up holding a readable encrypted save again.
            File.WriteAllText(file, "not a save file");
            p = TestSession.Start(folder);
            Assert.Contains("goldTxt: 0", p.Screen());
            Assert.Contains("[buttonImage_day1]", p.Screen());
            Assert.False(Game.Instance.IsFirstLaunch());
            Assert.Contains("<GameData", xs.LoadXML(file, key));
        }

        [Fact]
        public void TextsFollowTheSystemLanguageAndLocaleChanges()
        {
            // The UI culture is restored in finally so later tests start in their usual language.
            var culture = CultureInfo.CurrentUICulture;
            try
            {
                // The texts are chosen from the UI culture when the session starts.
                CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
                var p = TestSession.Start();
                string s = p.Screen();
                Assert.Contains("title: 挖掘机", s);
                Assert.Contains("buttonText_day1: 领取", s);
                Assert.Contains("usedTipTxt: 使用中", s);
                // Switching the locale at runtime updates the shown texts within the next frame.
                Localization.SetLocale(SystemLanguage.English);
                p.Frame();
                s = p.Screen();
                Assert.Contains("title: Digger", s);
                Assert.Contains("usedTipTxt: In use", s);
                // A missing key comes back with an UNLOCALIZED marker around the key.
                Assert.Equal("UNLOCALIZED (NO_SUCH_KEY)", Localization.GetText("NO_SUCH_KEY"));
                // zh-TW picks the traditional-script title.
                CultureInfo.CurrentUICulture = new CultureInfo("zh-TW");
                Assert.Contains("title: 挖掘機", TestSession.Start().Screen());
            }
            finally { CultureInfo.CurrentUICulture = culture; }
        }

        [Fact]
        public void AboutPanelAndMoreGames()
        {
            var p = TestSession.StartAgain();
            p.Tap("aboutBtn");
            Assert.Contains("aboutPanelLabel: Digger: dig deep", p.Screen());
            p.Tap("closeAboutBtn");
            Assert.DoesNotContain("aboutPanelLabel", p.Screen());
            // Console output is captured to check that the SDK was asked for the more-games page,
            // then restored.
            var console = Console.Out;
            var written = new StringWriter();
            try
            {
                Console.SetOut(written);
                p.Tap("moreGameBtn");
            }
            finally { Console.SetOut(console); }
            Assert.Contains("[billing] more games page", written.ToString());
        }

        [Fact]
        public void FpsCounterSplashAndSpinningDecoration()
        {
            var p = TestSession.StartAgain();
            var spin = Object.FindObjectOfType<SelfRotate>().transform;
            // The angle is read before waiting; after 2 seconds the splash title is gone, the
            // counter reads 30.0, and the decoration has turned.
            float angle = spin.rotation.eulerAngles.z;
            Assert.Contains("title: Digger", p.Screen());
            p.Wait(2);
            string s = p.Screen();
            Assert.DoesNotContain("title: Digger", s);
            Assert.Contains("fps: FPS: 30.0", s);
            Assert.NotEqual(angle, spin.rotation.eulerAngles.z);
        }

        [Fact]
        public void UpgradeListPagesSnapsAndScrollsToTheEquippedLevel()
        {
            var p = TestSession.StartAgain();
            // The dump shows the list's horizontal normalized position to two decimals.
            Assert.Contains("scrollView = 0.00", p.Screen());
            // Each page step moves 0.25; waiting lets the snap settle.
            p.Tap("nextBtn");
            p.Wait(1);
            Assert.Contains("scrollView = 0.25", p.Screen());
            p.Tap("prevBtn");
            p.Wait(1);
            Assert.Contains("scrollView = 0.00", p.Screen());

            var view = p.Find("scrollView");
            // A simulated drag fires the Drag callbacks, sets the position to 0.6 and releases;
            // the list snaps to 0.50, the nearer quarter step.
            foreach (var entry in view.GetComponent<EventTrigger>().triggers)
                if (entry.eventID == EventTriggerType.Drag) entry.callback.Invoke(new BaseEventData());
            view.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0.6f;
            p.Release("scrollView");
            p.Wait(1);
            Assert.Contains("scrollView = 0.50", p.Screen());

            // After level 1 is bought, each category switch scrolls to that list's equipped entry:
            // 0.00 for engines and 0.25 for drills.
            p.Tap("buyOrUseBtn#1");
            p.Tap("engineCategoryBtn");
            p.Wait(1);
            Assert.Contains("scrollView = 0.00", p.Screen());
            p.Tap("drillCategoryBtn");
            p.Wait(1);
            Assert.Contains("scrollView = 0.25", p.Screen());
        }
    }
}
