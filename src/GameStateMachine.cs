/*
 * Runs one round of a Unity digging game as a set of `State` objects: title screen, digging, level
 * up, pause, three tutorial steps, waiting for revive, death and super mode boot. `Start` hooks UI
 * and tutorial events to handlers that mostly just call `SwitchState`, initializes the
 * underground, digger, billing and video helpers, then enters the start state. Each frame,
 * `Update` polls video readiness, records Escape as a pause request, updates effects and then runs
 * the current state. In the dig state a frame runs the heat and lava checks, then collision
 * resolution against nearby ground rigids, the digger update, camera sync and culling. The lava,
 * damage and collision passes all share one `collisionData` list, and each pass clears the
 * previous results before adding its own.
 */
namespace Digger
{
    using DalmeBex;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    // state
    public class GameStateMachine : MonoStateMachine
    {
        /// <summary>
        /// Upper bound on resolve passes per frame in `UpdatePhysics`. With zero, no resolving is
        /// done, so any overlap from the first pass makes the digger fall back to its last frame
        /// transform.
        /// </summary>
        [SerializeField]
        private int _physicsIteration;

        // tutorial
        [SerializeField]
        private Tutorial _tutorial;

        /// <summary>
        /// A video revive is offered only while `_reviveCount` is below this value. With the
        /// default of 1, only the first revive of a round offers it.
        /// </summary>
        [SerializeField]
        private int _videoFreeReviveMax = 1;

        /// <summary>
        /// Diamonds granted for each video that plays to the end.
        /// </summary>
        [SerializeField]
        private int _freeDiamandPerVideo = 5;

        /// <summary>
        /// Daily cap on free-diamond videos. The buttons stay enabled while today's count is below
        /// it; for example, with a cap of 10 a count of 10 disables them.
        /// </summary>
        [SerializeField]
        private int _freeDiamandPerDay = 10;

        // underground
        private Underground _underground;

        // digger
        private Digger _digger;

        // camera
        private CameraSync _cameraSync;

        private float _collisionDetectDistance;

        // quabeno video ready check time
        private float _videoCheckNextTimer;

        // level up status
        private bool _levelUp;

        // distance
        private float _distance;

        // pause
        private bool _isPauseRequired;

        // revive count
        private int _reviveCount;

        // super mode boot
        private bool _superModeBootOver;

        /// <summary>
        /// Counts super mode boots paid with gold. It is passed to `GetSuperModePrice`, so the
        /// shown and charged price follows the number of paid boots.
        /// </summary>
        private int _superModeBootDuringCDCount;

        /// <summary>
        /// Captured when the boot state begins, so `OnCurrencyShopClosed` charges the same amount
        /// that was shown.
        /// </summary>
        private int _superModePrice;

        /// <summary>
        /// These `State` instances serve as identities passed to `SwitchState`; handlers below move
        /// between them.
        /// </summary>
        private State dig = new State();

        private State waitforrevive = new State();

        private State levelup = new State();

        private State die = new State();

        private State start = new State();

        private State pause = new State();

        private State firstTutorial = new State();

        private State secondTutorial = new State();

        private State fourthTutorial = new State();

        private State bootsupermode = new State();

        /// <summary>
        /// Shared result buffer for collision passes. Each pass destroys and clears the old entries
        /// before filling it, so callers must read it before the next pass runs.
        /// </summary>
        private List<RigidCollisionData> collisionData = new List<RigidCollisionData>();

        // temp data
        private Vector3 _goldFactorLevelPosition = Vector3.zero;

        /// <summary>
        /// `Start` calls `Init` on the underground and digger, so both must be assigned before
        /// Unity calls `Start`.
        /// </summary>
        public Underground Underground
        {
            set
            {
                this._underground = value;
            }
        }

        public Digger Digger
        {
            get
            {
                return this._digger;
            }

            set
            {
                this._digger = value;
            }
        }

        /// <summary>
        /// Until this is assigned, dig frames return right after the pause check.
        /// </summary>
        public CameraSync CameraSync
        {
            set
            {
                this._cameraSync = value;
            }
        }

        public float CollisionDetectDistance
        {
            set
            {
                this._collisionDetectDistance = value;
            }
        }

        private void Start()
        {
            // The two keywords are toggled as a pair so that only the OFF variant is active.
            Shader.DisableKeyword("MASK_CONTROL_ON");
            Shader.EnableKeyword("MASK_CONTROL_OFF");


            Localization.SetLocale(Localization.GetSystemLanguage());
            // First-launch data and leaderboard setup happen before any handler or state reads
            // `GameData`.
            if (Game.Instance.IsFirstLaunch())
            {
                Game.Instance.GameData.FirstLaunchInit();
                UIController.Instance.InitLeaderboardData();
            }

            UIController.Instance._reviveEvent.AddListener(this.OnRevive);
            UIController.Instance._reviveCancelEvent.AddListener(this.OnReviveCancel);
            UIController.Instance._startToPlayEvent.AddListener(this.OnStartToPlay);
            UIController.Instance._replayEvent.AddListener(this.OnReplay);
            UIController.Instance._backToTitleEvent.AddListener(this.OnBackToTitle);
            UIController.Instance._pauseEvent.AddListener(this.OnPause);
            UIController.Instance._continueEvent.AddListener(this.OnContinue);
            UIController.Instance._onUpgraded.AddListener(this.OnUpgraded);
            UIController.Instance.SetFreeDiamandButtonListener(this.PlayFreeDiamandVideo);
            // Super mode requests are ignored while the digger is dead, so they cannot pull the
            // game out of the revive or death screens.
            UIController.Instance._onSuperMode.AddListener(() =>
            {
                if (!_digger.Dead())
                {
                    this.SwitchState(this.bootsupermode);
                }
            });

            // Runs before the tutorial listeners are attached and before the first `SwitchState`
            // below.
            InitStates();

            _tutorial.Init(_digger);
            _tutorial.Set1stTutorialListener(On1stTutorial);
            _tutorial.Set1stTutorialOverListener(On1stTutorialOver);
            _tutorial.Set2ndTutorialListener(On2ndTutorial);
            _tutorial.Set2ndTutorialOverListener(On2ndTutorialOver);
            _tutorial.Set4thTutorialListener(On4thTutorial);

            // start
            _underground.Init();
            _digger.Init();

            BillingAndroidDelegator.CreateInstance(gameObject);

            QuabeNoDelegator.Instance.Init();
            // A positive timer means a check is scheduled; -1 means a check is in flight. This
            // small value makes the first check fire on the first frame after 0.01 seconds.
            _videoCheckNextTimer = 0.01f;

            SwitchState(start);
        }

        private void OnDestroy()
        {
            QuabeNoDelegator.Instance.Uninit();
        }

        /// <summary>
        /// On success nothing is rescheduled, so polling stops. On failure the next check is set 3
        /// seconds ahead; for example, a result at Time.time 10 triggers another check after 13.
        /// </summary>
        private void CB_OnCheckVideoFinished(bool isLoadAndCached)
        {
            if (isLoadAndCached)
            {
                UIController.Instance.OnVideoLoaded();
            }
            else
            {
                this._videoCheckNextTimer = Time.time + 3.0f;
            }
        }

        public void UpdateFreeDiamandButtons()
        {
            UIController.Instance.SetFreeDiamandButtonStatus(Game.Instance.GameData.GetFreeDiamandToday() < this._freeDiamandPerDay);
        }

        /// <summary>
        /// Rolls the stored day forward first so the cap check uses the current day's record. The
        /// reward, the save and the button refresh happen only when the video reports it finished.
        /// </summary>
        public void PlayFreeDiamandVideo()
        {
            UpdateFreeDimandDay();
            if (Game.Instance.GameData.GetFreeDiamandToday() < this._freeDiamandPerDay)
            {
                QuabeNoDelegator.Instance.OpenVideo(delegate (bool finished)
                {
                    if (finished)
                    {
                        Game.Instance.GameData.AddFreeDiamandToday();
                        Game.Instance.GameData.RechargeDiamond(this._freeDiamandPerVideo);
                        Game.Instance.Save();
                        UpdateFreeDiamandButtons();
                        UIController.Instance.RefreshResourceInfo();
                    }
                });
            }
        }

        private static void UpdateFreeDimandDay()
        {
            // Day index counted in whole days from a fixed epoch in local time, so it moves at
            // midnight.
            TimeSpan tseStart = DateTime.Now.Subtract(DateTime.Parse("2015-1-1"));
            // Whole days are floored; for example, 3.9 elapsed days gives day 3.
            int currentDay = (int)Math.Floor(tseStart.TotalDays);

            // The stored day only moves forward and is saved only when it changes, so a clock set
            // back leaves it as it is.
            if (Game.Instance.GameData.GetFreeDiamandLastDay() < currentDay)
            {
                Game.Instance.GameData.ChangeFreeDiamandLastDay(currentDay);
                Game.Instance.Save();
            }
        }

        private void On1stTutorial()
        {
            this.SwitchState(this.firstTutorial);
        }

        private void On1stTutorialOver()
        {
            this.SwitchState(this.dig);
        }

        private void On2ndTutorial()
        {
            this.SwitchState(this.secondTutorial);
        }

        private void On2ndTutorialOver()
        {
            this.SwitchState(this.dig);
        }

        private void On4thTutorial()
        {
            this.SwitchState(this.fourthTutorial);
        }

        private void Update()
        {
            if (_videoCheckNextTimer > 0 && _videoCheckNextTimer < Time.time)
            {
                // Set to -1 before the call so the check is not issued again every frame while the
                // callback is pending.
                _videoCheckNextTimer = -1;
                QuabeNoDelegator.Instance.CheckVideoReady(CB_OnCheckVideoFinished);
            }

            // The flag is consumed by the dig state during `UpdateState`, or by the fallback below
            // if it is still set afterwards.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                _isPauseRequired = true;
            }

            FXPool.Instance.UpdateFX();
            UpdateState();

            if (_isPauseRequired)
            {
                // Reached when the current state did not clear the request. The call is made with
                // no callback, and the flag is cleared so it does not carry into the next frame.
                BillingAndroidDelegator.GetInstance().ExistWithUI(null);
                _isPauseRequired = false;
            }
        }

        /// <summary>
        /// Callback given to `ExistWithUI` from the dig state; it returns play to digging.
        /// </summary>
        private void CB_OnExitCanceled()
        {
            this.SwitchState(this.dig);
        }

        private void State_StartBegin()
        {
            // The day is rolled forward before the button status is computed, so the title screen
            // reflects today's count.
            UpdateFreeDimandDay();
            UpdateFreeDiamandButtons();
            UIController.Instance.ShowStart();
            // The HUD values are zeroed for the title screen.
            UIController.Instance.SetDistance(0);
            UIController.Instance.UpdateLavaRadar(0);
            UIController.Instance.SetSuperModeCD(0);
            Audio.Instance.PlayBGMMainMenu();

            if (Game.Instance.RewardItemUIManager.CheckDailyRewardDate())
            {
                UIController.Instance.ShowDailyRewardUI(true);
                Game.Instance.RewardItemUIManager.FillData();
            }
        }

        private void State_StartEnd()
        {
            UIController.Instance.HideStart();
            Audio.Instance.StopBGMMainMenu();
        }

        private void OnStartToPlay()
        {
            // Each round starts with full revive pricing and options.
            _reviveCount = 0;
            Lava.Instance.Init(_digger);
            Audio.Instance.PlayBGMInGame();
            _tutorial.OnStartToPlay();
            this.SwitchState(this.dig);
        }

        private void State_DigBegin()
        {
            UIController.Instance.ShowHUD();
        }

        /// <summary>
        /// Each frame either handles a pause request or steps the simulation, in a fixed order:
        /// tutorial, heat, lava, physics, digger, gold factor, camera, culling and UI.
        /// </summary>
        private void State_DigUpdate()
        {
            if (_isPauseRequired)
            {
                // If this returns true, the flag is cleared and the state switches to pause. If it
                // returns false, the flag stays set, so `Update` makes a second `ExistWithUI` call
                // with no callback. In both cases the simulation is skipped this frame.
                if (BillingAndroidDelegator.GetInstance().ExistWithUI(CB_OnExitCanceled))
                {
                    _isPauseRequired = false;
                    OnPause();
                }
                return;
            }

            if (this._digger == null || this._underground == null || this._cameraSync == null)
            {
                return;
            }

            this._tutorial.OnUpdate();

            // Overheating and lava contact both lead to the revive prompt. The early return skips
            // physics for that frame.
            if (this._digger.UpdateHeat())
            {
                this.SwitchState(this.waitforrevive);
                return;
            }

            if (this.UpdateLava())
            {
                this.SwitchState(this.waitforrevive);
                return;
            }

            // The search size is the digger size plus 3 on each axis; for example, 2x4 becomes
            // 5x7.
            List<Rigid> groundRigidList = _underground.GetRigidList(_digger.GetCenter(), _digger.GetSize() + new Vector2(3, 3), _digger.transform);
            UpdatePhysics(groundRigidList);

            _digger.GameUpdate(_underground);

            // The returned position is kept and passed back on the next frame; `Reset` sets it
            // back to zero.
            _goldFactorLevelPosition = Game.Instance.UpdateGoldFactorLevel(_digger.transform.position, _goldFactorLevelPosition);

            // The camera syncs after the digger has moved, so culling uses this frame's view.
            _cameraSync.Sync();
            _underground.FrustumCull(_cameraSync.GetCamera());
            UIController.Instance.OnUpdate();
        }

        private void State_LevelupBegin()
        {
            // Cleared on entry so the first update below runs `OnLevelUp` and the third tutorial
            // once per entry into this state.
            this._levelUp = false;
            UIController.Instance.EnableSuperMode(false);
        }

        private void State_LevelupUpdate()
        {
            if (!this._levelUp)
            {
                this._levelUp = true;
                this._digger.OnLevelUp();
                this._tutorial.Start3rdTutorial();
            }
        }

        private void State_LevelupEnd()
        {
            // The super mode button is re-enabled only when the digger is not already in super
            // mode.
            UIController.Instance.EnableSuperMode(!this._digger.SuperMode());
            UIController.Instance.HideSlotButtons();
            UIController.Instance.HideGearList();
            this._tutorial.Stop3rdTutorial();
        }

        private void State_PauseBegin()
        {
            UIController.Instance.ShowPauseMenu();
        }

        private void State_PauseEnd()
        {
            UIController.Instance.HidePauseMenu();
        }

        private void State_WaitForReviveBegin()
        {
            // The digger dies on entry. The third argument is true for the first two revives of a
            // round (count 0 or 1), and the fourth enables the video option.
            this._digger.Die();
            UIController.Instance.ShowReviveMenu(Game.Instance.GetRevivePriceGold(_reviveCount), Game.Instance.GetRevivePriceDiamond(_reviveCount), _reviveCount < 2, _reviveCount < _videoFreeReviveMax);
        }

        private void State_WaitForReviveUpdate()
        {
            UIController.Instance.UpdateReviveMenu();
        }

        private void State_WaitForReviveEnd()
        {
            UIController.Instance.HideReviveMenu();
        }

        /// <summary>
        /// payment selects the currency: 0 diamonds, 1 gold, 2 rewarded video; any other value is
        /// ignored.
        /// </summary>
        private void OnRevive(int payment)
        {
            bool isPay = false;
            switch (payment)
            {
                case 0:
                    // The price is read from the current count before `Revive` increments it. A
                    // failed payment opens the shop and leaves the game waiting for a revive.
                    isPay = Game.Instance.GameData.ConsumeDiamond(Game.Instance.GetRevivePriceDiamond(_reviveCount));
                    if (isPay)
                    {
                        Revive();
                    }
                    else
                    {
                        UIController.Instance.OpenCurrencyShop();
                    }
                    break;
                case 1:
                    isPay = Game.Instance.GameData.ConsumeGold(Game.Instance.GetRevivePriceGold(_reviveCount));
                    if (isPay)
                    {
                        Revive();
                    }
                    else
                    {
                        UIController.Instance.OpenCurrencyShop();
                    }
                    break;
                case 2:
                    // Only a finished video revives; otherwise the state stays unchanged.
                    QuabeNoDelegator.Instance.OpenVideo(delegate (bool finished)
                    {
                        if (finished)
                        {
                            Revive();
                        }
                    });
                    break;
                default:
                    break;
            }
        }

        private void OnVideoRevive()
        {
            Revive();
        }

        private void Revive()
        {
            // The increment happens before the state switch, so the next revive prompt gets the
            // new count. For example, after two revives the third argument becomes false.
            this._reviveCount++;
            this._digger.Revive();
            Lava.Instance.OnRevive(_digger);
            this.SwitchState(this.dig);
        }

        private void OnReviveCancel()
        {
            this.SwitchState(this.die);
        }

        private void State_DieBegin()
        {
            // The stored best is passed to the menu along with `UpdateHighestScore`'s return value
            // and this round's `_distance` from the last physics step.
            float bestDistance = UIController.Instance.UpdateHighestScore(Game.Instance.GameData._bestDistance);
            UIController.Instance.ShowDeadMenu(Game.Instance.GameData.GetOneTurnGold(), Game.Instance.GameData.GetOneTurnDiamond(), Game.Instance.GameData._bestDistance, _distance, bestDistance);
        }

        private void State_DieEnd()
        {
            UIController.Instance.HideDeadMenu();
            UIController.Instance.HideHUD();
        }

        private void State_BootSuperModeBegin()
        {
            this._superModeBootOver = false;
            // The shop-close listener exists only while this state is active;
            // `State_BootSuperModeEnd` removes it.
            UIController.Instance.AddCurrencyShopCloseListener(OnCurrencyShopClosed);
            this._superModePrice = Game.Instance.GetSuperModePrice(_superModeBootDuringCDCount);
            UIController.Instance.SetSuperModePrice(this._superModePrice);
            // When the cooldown check passes, the boot is free and the paid count is unchanged.
            // Otherwise gold is charged; if that fails, the shop opens and `_superModeBootOver`
            // stays false, so the state waits for the shop to close.
            if (this._digger.SuperModeCoolDown())
            {
                this._digger.EnableSuperMode();
                this._superModeBootOver = true;
            }
            else
            {
                bool isPay = Game.Instance.GameData.ConsumeGold(this._superModePrice);
                if (isPay)
                {
                    this._superModeBootDuringCDCount++;
                    this._superModeBootOver = true;
                    this._digger.EnableSuperMode();
                    Game.Instance.Save();
                }
                else
                {
                    UIController.Instance.OpenCurrencyShop();
                }
            }
        }

        private void OnCurrencyShopClosed()
        {
            // The charge is retried at the captured price. The boot is then marked over whether or
            // not it succeeded, so the state returns to dig even if gold is still short.
            bool isPay = Game.Instance.GameData.ConsumeGold(_superModePrice);
            if (isPay)
            {
                this._superModeBootDuringCDCount++;
                this._digger.EnableSuperMode();
                Game.Instance.Save();
            }
            this._superModeBootOver = true;
        }

        private void State_BootSuperModeUpdate()
        {
            if (this._superModeBootOver)
            {
                this.SwitchState(this.dig);
            }
        }

        private void State_BootSuperModeEnd()
        {
            UIController.Instance.RemoveCurrencyShopCloseListener(OnCurrencyShopClosed);
            // Shows the price for the next boot using the updated count.
            UIController.Instance.SetSuperModePrice(Game.Instance.GetSuperModePrice(_superModeBootDuringCDCount));
        }

        private void OnBackToTitle()
        {
            // Reset runs before the title state shows, so the round's world and data are cleared
            // first.
            Reset();
            UIController.Instance.HideHUD();
            this.SwitchState(this.start);
        }

        private void OnReplay()
        {
            // The revive count is cleared here and in `OnStartToPlay` because `Reset` leaves it
            // alone.
            _reviveCount = 0;
            Reset();
            // `Reset` stops the in-game music, so it must be restarted after `Reset`; replay goes
            // straight to dig without the title screen.
            Audio.Instance.PlayBGMInGame();
            this.SwitchState(this.dig);
        }

        private void OnPause()
        {
            this.SwitchState(this.pause);
        }

        private void OnUpgraded()
        {
            // Only the digger is reset; the underground and game data are left as they are.
            this._digger.Reset();
        }

        private void OnContinue()
        {
            // `_levelUp` is still true when pause was opened from the level-up state after its
            // first update, so play returns there instead of to digging.
            if (this._levelUp)
            {
                this.SwitchState(this.levelup);
            }
            else
            {
                this.SwitchState(this.dig);
            }
        }

        private void Reset()
        {
            _goldFactorLevelPosition = Vector3.zero;
            _levelUp = false;
            _digger.Reset();
            _underground.Reset();
            _cameraSync.Reset();
            // The data reset is saved immediately. Lava is re-initialized after the digger reset
            // so it tracks the reset digger.
            Game.Instance.GameData.Reset(false);
            Game.Instance.Save();
            Lava.Instance.Init(_digger);
            Audio.Instance.StopBGMInGame();
            UIController.Instance.HideLavaNearTip();
            UIController.Instance.HideOverHeatTip();
            UIController.Instance.HideOverWeightTip();
            UIController.Instance.ResetBuffMarker();
        }

        private bool UpdateLava()
        {
            List<Rigid> rigidList = new List<Rigid>();
            // The lava moves first, and its single rigid is then tested as the ground list against
            // the digger's rigids. Any hit counts as death, and the hits stay in `collisionData`
            // until the next pass.
            Lava.Instance.UpdateMovement(_digger);
            rigidList.Add(Lava.Instance.GetRigid());
            UpdateCollision(rigidList);
            return collisionData.Count > 0;
        }

        private void UpdateCollision(List<Rigid> groundRigidList)
        {
            // Each ground and digger pair is checked, and the axis-aligned test runs only when
            // their world positions are less than 3 units apart, so a distance of exactly 3.0 is
            // skipped. Only results with `_collided` set are kept.
            List<Rigid> diggerRigidList = _digger.GetRigidList();
            ClearCollisionData();

            for (int i = 0; i < groundRigidList.Count; i++)
            {
                Rigid groundRigid = groundRigidList[i];
                for (int j = 0; j < diggerRigidList.Count; j++)
                {
                    Rigid diggerRigid = diggerRigidList[j];
                    if (Vector2.Distance(diggerRigid.GetWorldPosition(), groundRigid.GetWorldPosition()) < 3.0f)
                    {
                        RigidCollisionData rigidForceData = Rigid.AxisAlignDetect(diggerRigid, groundRigid);
                        if (rigidForceData._collided)
                        {
                            collisionData.Add(rigidForceData);
                        }
                    }
                }
            }
        }

        private void ClearCollisionData()
        {
            // Each entry is passed to `RigidCollisionData.Destroy` before the list is emptied.
            for (int i = 0; i < collisionData.Count; i++)
            {
                RigidCollisionData data = collisionData[i];
                RigidCollisionData.Destroy(data);
            }
            collisionData.Clear();
        }

        private void UpdateDamageCollision(List<Rigid> groundRigidList)
        {
            // Same pair scan as `UpdateCollision`, but it uses the digger's damage rigids instead
            // of its collision rigids.
            List<Rigid> diggerRigidList = _digger.GetDamageRigidList();
            ClearCollisionData();

            for (int i = 0; i < groundRigidList.Count; i++)
            {
                Rigid groundRigid = groundRigidList[i];
                for (int j = 0; j < diggerRigidList.Count; j++)
                {
                    Rigid diggerRigid = diggerRigidList[j];
                    if (Vector2.Distance(diggerRigid.GetWorldPosition(), groundRigid.GetWorldPosition()) < 3.0f)
                    {
                        RigidCollisionData rigidForceData = Rigid.AxisAlignDetect(diggerRigid, groundRigid);
                        if (rigidForceData._collided)
                        {
                            collisionData.Add(rigidForceData);
                        }
                    }
                }
            }
        }

        private void UpdatePhysics(List<Rigid> groundRigidList)
        {
            // The movement result doubles as the distance for both game data and the HUD,
            // truncated to an int for display.
            _distance = _digger.UpdateMovement();
            Game.Instance.GameData.SetDistance(_distance);
            UIController.Instance.SetDistance((int)_distance);

            // calc damage
            UpdateDamageCollision(groundRigidList);
            _digger.HandleDamage(collisionData);

            UpdateCollision(groundRigidList);
            _digger.SetCollisionData(collisionData);

            // Resolve and re-detect until no overlaps remain or the iteration limit is reached.
            // For example, with `_physicsIteration` at 3 and overlaps after the third resolve, the
            // loop ends and the digger is reverted below.
            for (int i = 0; i < _physicsIteration; i++)
            {
                _digger.HandleCollision(collisionData);

                UpdateCollision(groundRigidList);
                if (collisionData.Count == 0)
                {
                    break;
                }
            }

            if (collisionData.Count > 0)
            {
                // Overlaps that remain after every allowed pass are handled by restoring the
                // previous frame's transform.
                _digger.ApplyLastFrameTransform();
            }
        }

        public void OnLevelUp()
        {
            // The level-up music starts before the switch.
            Audio.Instance.PlayBGMLevelUp();
            this.SwitchState(this.levelup);
        }

        public void OnLevelUpOver()
        {
            // Cleared so that a later `OnContinue` resumes digging rather than level up.
            this._levelUp = false;
            this.SwitchState(this.dig);
        }
    }
}
