/*
 * End-to-end tests that play runs of the game through a GamePlayer. Each test starts a session
 * from TestSession, taps, holds, releases and presses named controls, and advances time with Wait
 * or Frame. It then checks the text that Screen returns, or fields of live game objects that are
 * read by name through SceneBuilder.Get. The private helpers read that screen text and step time
 * in fixed slices. While they wait, they answer any level-up offer with a water cooler on the
 * first slot, so a run keeps going until the awaited state shows.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Digger;
using Digger.Player;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace DiggerTests
{
    /// <summary>Playing a run, each test driven through the player's taps, holds, keys and waits.</summary>
    public class PlayTests
    {
        /// <summary>
        /// Plain substring test over the whole screen text, so a bracketed name such as
        /// "[slotButton#0]" matches only where the screen prints that control in brackets.
        /// </summary>
        static bool Shows(GamePlayer p, string text) { return p.Screen().Contains(text); }

        static int Number(GamePlayer p, string name)
        {
            // The pattern is anchored to a line start in multiline mode, takes the name and ": ",
            // skips any non-digits and captures the first digit run, so "distance_text: 3" gives
            // 3. If the label is missing, the captured value is empty and int.Parse throws, which
            // fails the test. The name goes into the pattern unescaped.
            return int.Parse(Regex.Match(p.Screen(), "^" + name + @": \D*(\d+)", RegexOptions.Multiline).Groups[1].Value);
        }

        /// <summary>Waits for the text, taking any level-up on the way (a water cooler on the first slot) unless it waits for one.</summary>
        static void WaitFor(GamePlayer p, string text, bool takeLevelUps = true)
        {
            Until(p, () => Shows(p, text), takeLevelUps);
        }

        static void Until(GamePlayer p, System.Func<bool> done, bool takeLevelUps = true)
        {
            // The condition is checked before each 0.25 s step, so no time passes when it already
            // holds. After 90 simulated seconds (360 steps) the assert fails and prints the
            // screen.
            for (float t = 0; !done(); t += 0.25f)
            {
                Assert.True(t < 90, "never done:\n" + p.Screen());
                // A level-up is answered by tapping the first slot and then the water cooler, the
                // same choice that Dig and the buff steering loop make.
                if (takeLevelUps && Shows(p, "[slotButton#0]")) { p.Tap("slotButton#0"); p.Tap("gearListButton_Watercool"); }
                p.Wait(0.25f);
            }
        }

        /// <summary>Digs on, taking any level-up with a water cooler on the first slot offered.</summary>
        static void Dig(GamePlayer p, float seconds)
        {
            // Time advances in 0.5 s steps, so the length rounds up to a multiple of half a
            // second: 2.5 gives five waits and 1 gives two. Zero or a negative value waits not at
            // all.
            for (float t = 0; t < seconds; t += 0.5f)
            {
                p.Wait(0.5f);
                if (Shows(p, "[slotButton#0]")) { p.Tap("slotButton#0"); p.Tap("gearListButton_Watercool"); }
            }
        }

        /// <summary>Levels up and puts gear beside the rocket, where it rests on ground the driller never digs: the rig stalls.</summary>
        static void StallUntilDeath(GamePlayer p)
        {
            // Level-ups are not answered here, so no offer is filled on slot 0 while the wait is
            // for a second slot to be offered.
            WaitFor(p, "[slotButton#1]", false);
            p.Tap("slotButton#1");
            p.Tap("gearListButton_Watercool");
            WaitFor(p, "revive_menuLabel");
        }

        /// <summary>
        /// Casts whatever SceneBuilder.Get returns for the named field, so asking for the wrong T
        /// fails with an InvalidCastException.
        /// </summary>
        static T Get<T>(object o, string field) { return (T)SceneBuilder.Get(o, field); }

        /// <summary>
        /// eulerAngles.z lies in [0, 360). It is mapped to (-180, 180] so that left and right tilts
        /// differ by sign: 340 becomes -20, and 20 stays 20.
        /// </summary>
        static float Tilt(Digger.Digger d) { float z = d.transform.rotation.eulerAngles.z; return z > 180 ? z - 360 : z; }

        /// <summary>
        /// Checks the HUD at the start of a run, that the camera tracks the digger, that the
        /// reverse toggle flips the steering, and that generated clusters lie no higher than the
        /// camera once the digger is deep.
        /// </summary>
        [Fact]
        public void DigARun()
        {
            var p = TestSession.StartAgain();
            p.Tap("startToPlay");
            var digger = Game.Instance.Digger;
            var camera = Object.FindObjectOfType<CameraSync>().GetCamera().transform;
            Until(p, () => Number(p, "distance_text") >= 3);
            Assert.Matches("goldNumber: \\d+", p.Screen());
            Assert.Contains("goldFactor: X1.00", p.Screen());
            Assert.Contains("diamondNumber: 0", p.Screen());
            // xUnit's precision overload compares the two heights to three decimal places.
            Assert.Equal(digger.transform.position.y, camera.position.y, 3);

            // Holding left with the default setting tilts the rig past -20 degrees. After
            // reverseRotation is toggled in the pause menu, the same hold must tilt it past +20.
            p.Hold("left");
            Until(p, () => Tilt(digger) < -20);
            p.Release("left");
            p.Tap("pause");
            p.Tap("reverseRotation");
            p.Tap("continue");
            p.Hold("left");
            Until(p, () => Tilt(digger) > 20);
            p.Release("left");

            Until(p, () => digger.transform.position.y < -22);
            Assert.Equal(digger.transform.position.x, camera.position.x, 3);
            // The 8 by 8 box around the digger must hold a ground piece below -22, so ground is
            // still there at that depth.
            var rigids = Object.FindObjectOfType<Underground>().GetRigidList(digger.GetCenter(), new Vector2(8, 8), digger.transform);
            Assert.Contains(rigids, r => r.GetWorldPosition().y < -22);
            // Each strategy's private "_instances" list is read and flattened into a single list
            // of clusters.
            var strategies = Get<System.Collections.Generic.List<UndergroundGenerateStrategy>>(Object.FindObjectOfType<Underground>(), "_strategies");
            var clusters = strategies.SelectMany(s => Get<System.Collections.IList>(s, "_instances").Cast<UndergroundGenerateInstance>()).ToList();
            Assert.NotEmpty(clusters);
            // A cluster's top edge is its centre y plus half its height. It must be at or below
            // the camera's y.
            Assert.All(clusters, c => Assert.True(c._position.y + c._size.y / 2 <= camera.position.y));
        }

        /// <summary>
        /// Each pass waits for an offer, adds one gear, checks the rig's stats for that gear, and
        /// retries, so each gear sits on a fresh rig. The laser is left mounted at the end for the
        /// beam checks.
        /// </summary>
        [Fact]
        public void LevelUpAddsEachGear()
        {
            var p = TestSession.StartAgain();
            p.Tap("startToPlay");
            var digger = Game.Instance.Digger;
            foreach (var gear in new[] { "Watercool", "Driller", "Rocket", "Layser" })
            {
                WaitFor(p, "[slotButton#0]", false);
                Assert.Contains("goldImage 100%", p.Screen());
                Assert.Contains("[superMode] (off)", p.Screen());
                // Every gear except the laser goes on slot 0, and the laser goes on slot 1.
                int slot = gear == "Layser" ? 1 : 0;
                p.Tap("slotButton#" + slot);
                Assert.Contains("[gearListButton_Layser]", p.Screen());
                p.Tap("gearListButton_" + gear);
                Assert.DoesNotContain("slotButton", p.Screen());
                Assert.Contains("goldImage 0%", p.Screen());
                float weight = Get<float>(digger, "_weight"), power = Get<float>(digger, "_power");
                float heat = Get<float>(digger, "_heatPerSec"), cool = Get<float>(digger, "_waterCool");
                switch (gear)
                {
                    // Expected weight, power, heat per second and cooling after each gear. Only
                    // the water cooler brings cooling, and the rocket halves weight and doubles
                    // power against the others.
                    case "Watercool": Assert.Equal((2f, 3f, 2f, 2f), (weight, power, heat, cool)); break;
                    case "Driller": Assert.Equal((2f, 3f, 3f, 0f), (weight, power, heat, cool)); break;
                    case "Rocket": Assert.Equal((1f, 6f, 3f, 0f), (weight, power, heat, cool)); break;
                    case "Layser": Assert.Equal((2f, 3f, 3.5f, 0f), (weight, power, heat, cool)); break;
                }
                // The overheat tip shows exactly when heat exceeds cooling. With the water cooler,
                // 2 against 2 shows no tip. With the driller, 3 against 0 shows it.
                Assert.Equal(heat > cool, Shows(p, "overHeatTipLabel"));
                Assert.False(Shows(p, "overWeightTipLabel"));
                float y = digger.transform.position.y;
                p.Wait(1.5f);
                // Within 1.5 s the rig must sink for every gear but the laser, whose pass skips
                // the descent check.
                Assert.True(digger.transform.position.y < y || gear == "Layser");
                // The loop leaves without a retry after the laser, so that gear is still mounted
                // on the digger searched below.
                if (gear == "Layser") break;
                p.Tap("pause");
                p.Tap("retry");
            }

            var laserSlot = digger.GetComponentsInChildren<GearSlot>().First(s => s.Gear._type == EGearType.Layser);
            var line = laserSlot.Visual.GetComponent<LayserVisual>().GetLineRenderer();
            var underground = Object.FindObjectOfType<Underground>();
            var aimed = new System.Collections.Generic.HashSet<Ground>();
            var ends = new System.Collections.Generic.HashSet<Vector3>();
            // Over 60 frames, the ground that a ray along the laser's direction and radius would
            // hit is recorded, together with the beam's far end point, index 1 of the line
            // renderer.
            for (int i = 0; i < 60; i++)
            {
                var hit = underground.RayCast(laserSlot.Gear._rigid.GetWorldPosition(), ((LayserUpdator)laserSlot.Gear._updator).GetDirection(), Game.Instance.LayserRadius).ground;
                if (hit != null) aimed.Add(hit);
                ends.Add(line.GetPosition(1));
                p.Frame();
            }
            // More than ten distinct end points means the beam moved across frames.
            Assert.True(ends.Count > 10);
            // At least one piece the laser aimed at must have its visual switched off by the end.
            Assert.Contains(aimed, g => !g.Visual.activeSelf);
        }

        [Fact]
        public void BuffBlockShowsItsIconForFiveSeconds()
        {
            var p = TestSession.StartAgain();
            p.Tap("startToPlay");
            var digger = Game.Instance.Digger;
            var ui = UIController.Instance;
            string held = null;
            // The UI's marked buff position is the steering goal.
            Vector3 goal = Get<Vector3>(ui, "_buffPosition");
            // steer toward the marked buff block as a player would, until an icon shows
            for (float t = 0; !Regex.IsMatch(p.Screen(), "^(de)?buff_", RegexOptions.Multiline); t += 0.1f)
            {
                Assert.True(t < 90, p.Screen());
                if (Shows(p, "[slotButton#0]")) { p.Tap("slotButton#0"); p.Tap("gearListButton_Watercool"); }
                if (Shows(p, "[videoReviveBtn]")) p.Tap("videoReviveBtn");
                // Once the digger is more than 3 units below the goal, it has passed it, and the
                // goal is read again.
                if (digger.transform.position.y < goal.y - 3) goal = Get<Vector3>(ui, "_buffPosition");
                // The wanted tilt is 30 degrees per unit of horizontal offset, clamped to ±45. A
                // goal 1 unit to the right gives 30, and one 2 units away gives 45.
                float target = Mathf.Clamp((goal.x - digger.transform.position.x) * 30, -45, 45);
                // The 5 degree dead band around the target holds no key, so the steering does not
                // flip on every step. At tilt 0 with a target of 30, "right" is held.
                string side = Tilt(digger) < target - 5 ? "right" : Tilt(digger) > target + 5 ? "left" : null;
                // Keys change only when the wanted side changes, and the old key is released
                // before the new one is held.
                if (side != held) { if (held != null) p.Release(held); if (side != null) p.Hold(side); held = side; }
                p.Wait(0.1f);
            }
            // Captures the icon's name, with or without the "de" prefix, so the later checks
            // follow that one icon.
            string icon = Regex.Match(p.Screen(), "^((de)?buff_\\w+) (\\d+)%", RegexOptions.Multiline).Groups[1].Value;
            Dig(p, 2.5f);
            // After five half-second waits, the icon's fill must be 30–79%, which fits a countdown
            // about halfway through five seconds.
            Assert.Matches(icon + " [3-7]\\d%", p.Screen());
            Dig(p, 3);
            // At 5.5 s the icon must be gone.
            Assert.DoesNotContain(icon, p.Screen());
        }

        [Fact]
        public void SuperModeFreeThenPaidThenThroughTheShop()
        {
            var p = TestSession.StartAgain();
            var data = Game.Instance.GameData;
            var digger = Game.Instance.Digger;
            p.Tap("startToPlay");
            Dig(p, 1);
            // The first use in a run is free. Gold stays at 100 and the button shows "(off)" while
            // super mode runs.
            Assert.Contains("superModeFreeLabel: Free", p.Screen());
            p.Tap("superMode");
            Assert.True(digger.SuperMode());
            Assert.Contains("[superMode] (off)", p.Screen());
            Assert.Equal(100, data._gold);
            // Once the cooldown timer shows, super mode has ended. The button is listed without
            // "(off)" and the free label is gone.
            WaitFor(p, "superModeCDTimer");
            Assert.False(digger.SuperMode());
            Assert.Contains("[superMode]\n", p.Screen());
            Assert.DoesNotContain("superModeFreeLabel", p.Screen());

            // The second use costs 50, taking gold from 100 to 50. When the button is ready again,
            // the price has risen to 100.
            p.Tap("superMode");
            Assert.True(digger.SuperMode());
            Assert.Equal(50, data._gold);
            WaitFor(p, "[superMode]\n");
            Assert.Contains("superModePrice: 100", p.Screen());
            // With 50 gold against a price of 100, the tap brings up a screen with a close button.
            // Closing it leaves super mode off and the price unchanged.
            p.Tap("superMode");
            p.Tap("closeButton");
            Assert.False(digger.SuperMode());
            Assert.Contains("superModePrice: 100", p.Screen());
            p.Tap("superMode");
            Assert.Contains("[closeButton]", p.Screen());
            // Recharging 60 brings gold to 110. Closing the screen then starts super mode and
            // charges 100, leaving 10.
            data.RechargeGold(60);
            p.Tap("closeButton");
            Assert.True(digger.SuperMode());
            Assert.Equal(10, data._gold);
            Assert.DoesNotContain("currencyShopLabel", p.Screen());
        }

        [Fact]
        public void LavaDeathAndRevivesByVideoGoldAndGems()
        {
            var p = TestSession.StartAgain();
            var data = Game.Instance.GameData;
            p.Tap("startToPlay");
            // The lava radar reads 0.3 at the start of a run.
            Assert.Contains("lavaRadar = 0.3", p.Screen());
            StallUntilDeath(p);
            string screen = p.Screen();
            // On the first death, a revive costs 100 gold or 5 gems, and a video revive is
            // offered.
            Assert.Contains("revive_price_gold_text: 100", screen);
            Assert.Contains("revive_price_diamond_text: 5", screen);
            Assert.Contains("[videoReviveBtn]", screen);
            p.Wait(1);
            // One second into the revive menu, its timer reads 70–89%.
            Assert.Matches("revive_timer [78]\\d%", p.Screen());
            // A video revive closes the menu and empties the radar.
            p.Tap("videoReviveBtn");
            Assert.DoesNotContain("revive_menuLabel", p.Screen());
            Assert.Contains("lavaRadar = 0.00", p.Screen());

            // On the second death, the gold price is 200 and the video revive is no longer
            // offered.
            WaitFor(p, "revive_menuLabel");
            Assert.Contains("revive_price_gold_text: 200", p.Screen());
            Assert.DoesNotContain("[videoReviveBtn]", p.Screen());
            // Tapping gold without enough of it brings up a screen with a close button.
            p.Tap("revive_button_gold");
            Assert.Contains("[closeButton]", p.Screen());
            p.Tap("closeButton");
            // The session starts with no gems, so ending on 0 after a recharge of 10 means the
            // second gem price is 10.
            data.RechargeDiamond(10);
            p.Tap("revive_button_diamond");
            Assert.Equal(0, data._diamond);
            Assert.DoesNotContain("revive_menuLabel", p.Screen());

            WaitFor(p, "revive_menuLabel");
            // On the third death, the gem price is 20 and the gold revive is no longer offered.
            Assert.Contains("revive_diamond_middle_text: 20", p.Screen());
            Assert.DoesNotContain("[revive_button_gold]", p.Screen());
            p.Tap("reviveCancal");
            Assert.Contains("deadLabel: Game over", p.Screen());
            // Replaying resets the prices to 100 and offers the video revive again.
            p.Tap("replay");
            StallUntilDeath(p);
            Assert.Contains("revive_price_gold_text: 100", p.Screen());
            Assert.Contains("[videoReviveBtn]", p.Screen());
        }

        [Fact]
        public void DeadMenuCountsUpThenReplayAndBackToTitleBankTheGold()
        {
            // A first launch in a named folder, with the daily panel tapped, followed by a
            // relaunch. This matches StartAgain but keeps the folder so it can be relaunched at
            // the end.
            string folder = TestSession.NewFolder();
            var p = TestSession.Start(folder);
            p.Tap("buttonImage_day1");
            p = TestSession.Start(folder);
            p.Tap("startToPlay");
            StallUntilDeath(p);
            p.Tap("reviveCancal");
            // The gold earned in this run.
            int gold = Game.Instance.GameData.GetOneTurnGold();
            int distance = Number(p, "distance_text");
            Assert.True(gold > 0);
            // The dead menu counts the gold up: below the total after 0.5 s, and equal to it after
            // 1.1 s.
            p.Wait(0.5f);
            Assert.True(Number(p, "deadMenu_gold") < gold);
            p.Wait(0.6f);
            Assert.Equal(gold, Number(p, "deadMenu_gold"));
            Assert.Equal(distance, Number(p, "deadMenu_distance"));
            // This is the folder's first run, so its distance is also the best distance.
            Assert.Equal(distance, Number(p, "deadMenu_bestDistance"));
            Assert.Matches("deadMenu_rankChangeText: Rank up \\d+%", p.Screen());

            p.Tap("replay");
            Assert.Contains("distance_text: 0", p.Screen());
            // Replaying banks the run's gold on top of the starting 100.
            Assert.Equal(100 + gold, Game.Instance.GameData._gold);
            p.Wait(2);
            Assert.True(Number(p, "distance_text") > 0);
            StallUntilDeath(p);
            p.Tap("reviveCancal");
            int secondGold = Game.Instance.GameData.GetOneTurnGold();
            // Cancelling the second revive does not bank the gold yet. Going back to the title
            // banks it, and a relaunch shows the saved total.
            Assert.Equal(100 + gold, Game.Instance.GameData._gold);
            p.Tap("backToTitle");
            Assert.Contains("[startToPlay]", p.Screen());
            Assert.Contains("goldTxt: " + (100 + gold + secondGold), p.Screen());
            p = TestSession.Start(folder);
            Assert.Contains("goldTxt: " + (100 + gold + secondGold), p.Screen());
        }

        [Fact]
        public void PauseByButtonOrEscapeAndTheSavedReverseToggle()
        {
            string folder = TestSession.NewFolder();
            var p = TestSession.Start(folder);
            p.Tap("buttonImage_day1");
            p = TestSession.Start(folder);
            // Console output is captured to count the exit-dialog lines, and it is restored in
            // finally so that a failing assert does not leave it redirected.
            var output = new System.IO.StringWriter();
            var console = System.Console.Out;
            System.Console.SetOut(output);
            try
            {
                // Escape on the title screen leaves the title in place.
                p.Key("Escape");
                Assert.Contains("[startToPlay]", p.Screen());
                p.Tap("startToPlay");
                Dig(p, 2);
                // Escape during a run shows the pause menu, which is gone 0.1 s later.
                p.Key("Escape");
                Assert.Contains("pauseMenuLabel: Paused", p.Screen());
                p.Wait(0.1f);
                Assert.DoesNotContain("pauseMenuLabel", p.Screen());
            }
            finally { System.Console.SetOut(console); }
            // The captured output must hold exactly two "exit dialog -> dismissed" lines.
            Assert.Equal(2, Regex.Matches(output.ToString(), "exit dialog -> dismissed").Count);

            // While paused, the reverse toggle is unchecked and the distance stays put for a
            // second.
            p.Tap("pause");
            Assert.Contains("[ ] reverseRotation", p.Screen());
            int distance = Number(p, "distance_text");
            p.Wait(1);
            Assert.Equal(distance, Number(p, "distance_text"));
            // Toggling reverse and continuing lets the run go on.
            p.Tap("reverseRotation");
            p.Tap("continue");
            p.Wait(1);
            Assert.True(Number(p, "distance_text") > distance);
            p.Tap("pause");
            p.Tap("backFromPause");
            Assert.Contains("[startToPlay]", p.Screen());
            Assert.DoesNotContain("distance_text", p.Screen());

            // After a relaunch in the same folder, holding left tilts the rig positive, the
            // reverse of DigARun, and the toggle shows as checked.
            p = TestSession.Start(folder);
            p.Tap("startToPlay");
            p.Hold("left");
            p.Wait(0.5f);
            Assert.True(Tilt(Game.Instance.Digger) > 0);
            p.Release("left");
            p.Tap("pause");
            Assert.Contains("[x] reverseRotation", p.Screen());
        }

        [Fact]
        public void TutorialStepsOnAFirstLaunchOnly()
        {
            // A fresh folder, so this is a first launch with the tutorial.
            var p = TestSession.Start();
            p.Tap("buttonImage_day1");
            p.Tap("startToPlay");
            WaitFor(p, "controlTutorialLabel");
            // A single hold and release of left dismisses the control tutorial.
            p.Hold("left");
            p.Release("left");
            Assert.DoesNotContain("controlTutorialLabel", p.Screen());
            WaitFor(p, "heatTutorialLabel");
            p.Tap("closeHeatTutorial");
            // The coin tutorial follows the heat tutorial, and no gold is collected while it is
            // open.
            Assert.Contains("coinTutorialLabel", p.Screen());
            p.Wait(2);
            Assert.Contains("goldNumber: 0", p.Screen());
            p.Tap("closeCoinTutorial");
            // Level-ups are not auto-taken here, because tapping the slot is itself a tutorial
            // step.
            Until(p, () =>
            {
                if (Shows(p, "[videoReviveBtn]")) p.Tap("videoReviveBtn"); // the coinless ground of the first steps may overheat the rig
                return Shows(p, "levelupTutorialLabel");
            }, false);
            p.Tap("slotButton#0");
            Assert.Contains("addgearTutorialLabel", p.Screen());
            p.Tap("gearListButton_Watercool");
            Assert.DoesNotContain("addgearTutorialLabel", p.Screen());
            WaitFor(p, "pauseTutorialLabel");
            p.Tap("pause");
            Assert.Contains("pausebackTutorialLabel", p.Screen());
            p.Tap("continue");
            Dig(p, 8);
            Assert.DoesNotContain("Tutorial", p.Screen());

            // On a second launch, no tutorial appears and gold is collected.
            p = TestSession.StartAgain();
            p.Tap("startToPlay");
            Dig(p, 8);
            Assert.DoesNotContain("Tutorial", p.Screen());
            Assert.True(Number(p, "goldNumber") > 0);
        }

        [Fact]
        public void SoundCues()
        {
            var p = TestSession.StartAgain();
            // Reads an AudioSource field of the audio singleton by name.
            System.Func<string, AudioSource> source = f => Get<AudioSource>(Audio.Instance, f);
            Assert.True(source("_bgm_mainmenu").isPlaying);
            p.Tap("startToPlay");
            Assert.False(source("_bgm_mainmenu").isPlaying);
            Assert.True(source("_bgm_ingame").isPlaying);
            // A substring match, so any gold count starting with 1 also satisfies the wait.
            WaitFor(p, "goldNumber: 1");
            Assert.True(source("_bgm_getGold").isPlaying);
            WaitFor(p, "[slotButton#0]", false);
            Assert.True(source("_bgm_levelup").isPlaying);
            StallUntilDeath(p);
            // The explosion cue is a list of sources, and any one of them playing is enough.
            Assert.Contains(Get<System.Collections.Generic.List<AudioSource>>(Audio.Instance, "_bgm_explode"), s => s.isPlaying);
            // The gem revive tapped with no gems brings up a screen with button_Gold_1. Tapping
            // that button plays the buy cue.
            p.Tap("revive_button_diamond");
            p.Tap("button_Gold_1");
            Assert.True(source("_bgm_currencyShop_buy").isPlaying);
            p.Tap("closeButton");
            p.Tap("reviveCancal");
            p.Tap("replay");
            Assert.True(source("_bgm_ingame").isPlaying);
            p.Tap("pause");
            p.Tap("backFromPause");
            Assert.False(source("_bgm_ingame").isPlaying);
            Assert.True(source("_bgm_mainmenu").isPlaying);
        }

        // ---- rules a run rests on ----

        [Fact]
        public void LevelUpLeftByBackToTitleOrRetryIsNotResumedOnTheNextRun()
        {
            // For both ways of leaving a run with a level-up offer open, the next run shows no
            // slot buttons and an enabled super mode button.
            var p = TestSession.StartAgain();
            p.Tap("startToPlay");
            foreach (var leave in new[] { "backFromPause", "retry" })
            {
                WaitFor(p, "[slotButton#0]", false);
                p.Tap("pause");
                p.Tap(leave);
                // Going back from pause leads to the title, so the run is started again. A retry
                // restarts it directly.
                if (leave == "backFromPause") p.Tap("startToPlay");
                p.Tap("pause");
                p.Tap("continue");
                Assert.DoesNotContain("slotButton", p.Screen());
                Assert.Contains("[superMode]\n", p.Screen());
            }
        }

        [Fact]
        public void OverheatOpensTheReviveMenuAndItsCountdownEndsTheRun()
        {
            var p = TestSession.StartAgain();
            p.Tap("startToPlay");
            // a lava death on the way is revived once by video
            for (float t = 0; !Shows(p, "revive_menuLabel") || !Shows(p, "heatImage 100%"); t += 0.5f)
            {
                Assert.True(t < 90, p.Screen());
                if (Shows(p, "[slotButton#0]")) { p.Tap("slotButton#0"); p.Tap("gearListButton_Layser"); }
                if (Shows(p, "[videoReviveBtn]")) p.Tap("videoReviveBtn");
                p.Wait(0.5f);
            }
            // Readings of 10–20% after 4 s and 70–89% after 1 s in the lava test both fit a
            // countdown near five seconds. Another 1.1 s ends the run.
            p.Wait(4);
            Assert.Matches("revive_timer (1\\d|20)%", p.Screen());
            p.Wait(1.1f);
            Assert.DoesNotContain("revive_menuLabel", p.Screen());
            Assert.Contains("deadLabel: Game over", p.Screen());
        }
    }
}
