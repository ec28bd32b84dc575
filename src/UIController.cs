/*
 * Drives the game's screen-space UI: Start hides most panels and wires buttons to public
 * UnityEvents, and game code subscribes to those events and calls the Show, Hide and Set methods
 * to update bars, counters, tips and menus. The left and right buttons report press and release
 * through EventTrigger entries rather than clicks. Two views depend on time but have no Update
 * here: UpdateReviveMenu and OnUpdate advance the revive countdown and the buff marker only when
 * an outside caller invokes them each frame. _worldCamera projects world positions to screen space
 * to place slot buttons and the buff marker. The gear list and the rank-up button swap listeners
 * on each use, so their Show and Hide calls are meant to come in pairs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Digger
{
    public class UIController : MonoSingleton<UIController>
    {
        /// <summary>
        /// Carries true when the pointer goes down and false when it goes up, as wired in
        /// BindEvent. The rotation toggle reuses it to forward its new value.
        /// </summary>
        public class ButtonMouseEvent : UnityEvent<bool>
        {

        }

        /// <summary>
        /// Carries the chosen revive payment as a code: 0 for diamond, 1 for gold, 2 for video, set
        /// by OnReviveDiamond, OnReviveGold and OnReviveVideo.
        /// </summary>
        public class ReviveEvent : UnityEvent<int>
        {

        }

        /// <summary>
        /// The public events are how the UI reports outward: game code adds listeners, and this
        /// class invokes them from its button callbacks.
        /// </summary>
        public ButtonMouseEvent _leftEvent = new ButtonMouseEvent();
        public ButtonMouseEvent _rightEvent = new ButtonMouseEvent();
        public ReviveEvent _reviveEvent = new ReviveEvent();
        /// <summary>
        /// Fired both by the revive cancel button and by UpdateReviveMenu once the countdown runs
        /// out.
        /// </summary>
        public UnityEvent _reviveCancelEvent = new UnityEvent();
        public UnityEvent _startToPlayEvent = new UnityEvent();
        public UnityEvent _replayEvent = new UnityEvent();
        public UnityEvent _backToTitleEvent = new UnityEvent();
        public UnityEvent _pauseEvent = new UnityEvent();
        public UnityEvent _continueEvent = new UnityEvent();

        public UnityEvent _onUpgraded = new UnityEvent();

        /// <summary>
        /// Also fires when ShowPauseMenu sets the toggle to a stored value that differs from its
        /// current state, because setting Toggle.isOn raises onValueChanged.
        /// </summary>
        public ButtonMouseEvent _onRotationReverseToggle = new ButtonMouseEvent();

        public UnityEvent _onSuperMode = new UnityEvent();

        [SerializeField]
        RectTransform _canvas;

        [SerializeField]
        Button _left;

        [SerializeField]
        Button _right;

        [SerializeField]
        Image _goldImage;

        [SerializeField]
        Image _heatImage;
        
        [SerializeField]
        GameObject _slotButtonPrefab;

        /// <summary>
        /// Holds the buttons created by ShowSlotButtons so that HideSlotButtons can destroy every
        /// one of them.
        /// </summary>
        List<GameObject> _slotButtons = new List<GameObject>();

        [SerializeField]
        Camera _worldCamera;


        //Gear List
        [SerializeField]
        GameObject _gearList;

        [SerializeField]
        Button _gearListButton_Driller;

        [SerializeField]
        Button _gearListButton_Watercool;

        [SerializeField]
        Button _gearListButton_Rocket;

        [SerializeField]
        Button _gearListButton_Layser;

        [SerializeField]
        GameObject _revive_menu;

        [SerializeField]
        Button _revive_button_gold;

        [SerializeField]
        Button _revive_button_diamond;

        [SerializeField]
        Text _revive_price_gold_text;

        [SerializeField]
        Text _revive_price_diamond_text;

        [SerializeField]
        Text _revive_diamond_middle_text;

        [SerializeField]
        Button _revive_diamond_middle;

        [SerializeField]
        Image _revive_timer;

        /// <summary>
        /// Length of the revive countdown in seconds; the timer fill drops from 1 to 0 over this
        /// span.
        /// </summary>
        [SerializeField]
        float _reviveDuration;

        /// <summary>
        /// Seconds elapsed since ShowReviveMenu opened the revive menu; reset there and advanced by
        /// UpdateReviveMenu.
        /// </summary>
        float _timer;

        [SerializeField]
        Text _distance_text;

        [SerializeField]
        GameObject _hud;

        [SerializeField]
        GameObject _dead;

        [SerializeField]
        GameObject _start;
        [SerializeField]
        Button _replay;

        [SerializeField]
        Button _backToTitle;

        [SerializeField]
        UICounterText _deadMenu_gold;

        [SerializeField]
        UICounterText _deadMenu_diamond;

        [SerializeField]
        UICounterText _deadMenu_distance;

        [SerializeField]
        Text _deadMenu_bestDistance;

        [SerializeField]
        GameObject _deadMenu_RankUp;

        [SerializeField]
        Button _deadMenu_RankUpButton;

        [SerializeField]
        Text _deadMenu_rankChangeText;

        /// <summary>
        /// Rank-up panel position recorded in Start, restored by AfterFlyOut after the fly-out
        /// animation has moved the panel.
        /// </summary>
        Vector3 _defaultRanUpPos;

        [SerializeField]
        Button _startToPlay;

        [SerializeField]
        Text _goldNumber;

        [SerializeField]
        Text _goldFactor;

        [SerializeField]
        Text _diamondNumber;

        [SerializeField]
        GameObject _overWeightTip;

        [SerializeField]
        GameObject _overHeatTip;

        [SerializeField]
        GameObject _lavaNearTip;

        [SerializeField]
        Button _pause;

        [SerializeField]
        Button _continue;

        [SerializeField]
        Button _retry;

        [SerializeField]
        GameObject _pauseMenu;

        [SerializeField]
        Button _backFromPause;

        /// <summary>
        /// Indexed by (int)EBuff. Code shows and hides the parent object of each Image, not the
        /// Image itself, and sets the Image's fill.
        /// </summary>
        [SerializeField]
        Image[] _buff = new Image[(int)EBuff.Count];

        [SerializeField]
        Image[] _debuff = new Image[(int)EBuff.Count];

        [SerializeField]
        CurrencyShop _currencyShop;

        [SerializeField]
        Button _reviveCancal;

        [SerializeField]
        Toggle _reverseRotation;

        [SerializeField]
        Slider _lavaRadar;

        [SerializeField]
        Button _superMode;

        [SerializeField]
        GameObject _superModeCD;

        [SerializeField]
        Text _superModeCDTimer;

        [SerializeField]
        GameObject _superModeFree;

        [SerializeField]
        Text _superModePrice;

        [SerializeField]
        RectTransform _gearSlotContainer;

        [SerializeField] private GameObject _levelUpViewPrefab;

        /// <summary>
        /// Created once by InitLevelUpView and shown exactly when the HUD is hidden.
        /// </summary>
        private GameObject _levelUpViewInst;

        [SerializeField]
        GiftUIManager _giftUIMgr;

        [SerializeField]
        GameObject _dailyRewardUI;

        [SerializeField]
        LeaderboardUIController _leaderboardUI;

        [SerializeField]
        GameObject _buffMarker;

        [SerializeField]
        Text _buffDistanceRight;

        [SerializeField]
        Text _buffDistanceLeft;

        [SerializeField]
        Button _aboutBtn;

        [SerializeField]
        Button _closeAboutBtn;

        [SerializeField]
        GameObject _aboutPanel;

        [SerializeField]
        Button _moreGameBtn;

        /// <summary>
        /// World position the buff marker points toward; it only matters while _buffMarker is
        /// active.
        /// </summary>
        Vector3 _buffPosition = Vector3.zero;

        [SerializeField]
        private Button _videoReviveBtn;

        /// <summary>
        /// All of these buttons share the same listeners and the same visibility, set through the
        /// SetFreeDiamand methods.
        /// </summary>
        [SerializeField]
        private Button[] _freeDimandBtns;

        void Start()
        {
            // Runs before anything else so that _levelUpViewInst exists for ShowHUD, HideHUD,
            // OnDataReady and RefreshResourceInfo.
            InitLevelUpView();
            // Hides each in-game panel so that game code decides what appears first; _start is
            // left as set up in the scene.
            _gearList.SetActive(false);
            _revive_menu.SetActive(false);
            _dead.SetActive(false);
            _hud.SetActive(false);
            _overHeatTip.SetActive(false);
            _overWeightTip.SetActive(false);
            _lavaNearTip.SetActive(false);
            _pauseMenu.SetActive(false);
            _dailyRewardUI.SetActive(false);
            _leaderboardUI.gameObject.SetActive(false);

            // Several buttons share a handler: replay and retry, both diamond revive buttons, and
            // back-to-title and back-from-pause. Each pair raises the same event.
            _replay.onClick.AddListener(OnReplay);
            _retry.onClick.AddListener(OnReplay);
            _videoReviveBtn.onClick.AddListener(OnReviveVideo);
            _revive_button_gold.onClick.AddListener(OnReviveGold);
            _revive_button_diamond.onClick.AddListener(OnReviveDiamond);
            _revive_diamond_middle.onClick.AddListener(OnReviveDiamond);
            _backToTitle.onClick.AddListener(OnBackToTitle);
            _backFromPause.onClick.AddListener(OnBackToTitle);
            _startToPlay.onClick.AddListener(OnStartToPlay);
            _pause.onClick.AddListener(OnPause);
            _continue.onClick.AddListener(OnContinue);
            _reviveCancal.onClick.AddListener(OnCancalRevive);
            _reverseRotation.onValueChanged.AddListener((value) =>
            {
                _onRotationReverseToggle.Invoke(value);
            });
            _superMode.onClick.AddListener(() =>
				{
					_onSuperMode.Invoke();
            });
            _aboutPanel.SetActive(false);
            _aboutBtn.onClick.AddListener(() =>
				{
					_aboutPanel.SetActive(true);
            });
            _closeAboutBtn.onClick.AddListener(() =>
				{
					_aboutPanel.SetActive(false);
            });

            // Read before any button moves, so that the more-game button can take the about
            // button's spot when the about button is inactive in the scene.
            var hasAboutButton = _aboutBtn.gameObject.activeSelf;
            
            var moreGameEnabled = BillingAndroidDelegator.HasShowMoreGame();
            _moreGameBtn.gameObject.SetActive(moreGameEnabled);
            if (moreGameEnabled)
            {
                _moreGameBtn.onClick.AddListener(() =>
                    {
                        BillingAndroidDelegator.GetInstance().ShowMoreGames();
                    });
            }

			// Only repositions the button; if more-game is also disabled, the move has no visible
			// effect.
			if (!hasAboutButton)
            {
                _moreGameBtn.transform.position = _aboutBtn.transform.position;
            }

            // Assumes both buff arrays hold an entry with a parent object for each EBuff value; a
            // shorter inspector array throws here.
            for (int i = 0; i < (int)EBuff.Count; i++)
            {
                _buff[i].transform.parent.gameObject.SetActive(false);
                _debuff[i].transform.parent.gameObject.SetActive(false);
            }
            _buffMarker.SetActive(false);

            // Left and right use pointer down and up instead of onClick, so listeners learn both
            // when a button is pressed and when it is released.
            BindEvent(_left, _leftEvent);
            BindEvent(_right, _rightEvent);

            // Start cancels the leaderboard notification, the same call OnApplicationPause makes
            // on resume.
            LocalNotification.Init();
            _leaderboardUI.CancelNotification();

            // Captured in Start, before any FlyIn animation has moved the rank-up panel.
            _defaultRanUpPos = _deadMenu_RankUp.transform.position;
        }

        /// <summary>
        /// Going to the background prepares the leaderboard notification, and returning cancels it.
        /// </summary>
        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                _leaderboardUI.PrepareNotification();
            }
            else
            {
                _leaderboardUI.CancelNotification();
            }
        }

        /// <summary>
        /// The button must already carry an EventTrigger; otherwise GetComponent returns null and
        /// the Add throws. Each call appends two entries, so binding the same button twice raises
        /// every event twice.
        /// </summary>
        private void BindEvent(Button button, UnityEvent<bool> buttonEvent)
        {
            var trigger = button.GetComponent<EventTrigger>();
            trigger.triggers.Add(CreateEventTriggerEntry(EventTriggerType.PointerDown, (e) => {
                buttonEvent.Invoke(true);
            }));
            trigger.triggers.Add(CreateEventTriggerEntry(EventTriggerType.PointerUp, (e) => {
                buttonEvent.Invoke(false);
            }));
            
        }

        /// <summary>
        /// Builds an EventTrigger entry for one event type, with the callback as its only listener.
        /// </summary>
        public static EventTrigger.Entry CreateEventTriggerEntry(EventTriggerType eType, UnityAction<BaseEventData> callback)
        {
            var entry = new EventTrigger.Entry();
            entry.eventID = eType;
            var trigggerEvent = new EventTrigger.TriggerEvent();
            trigggerEvent.AddListener(callback);
            entry.callback = trigggerEvent;

            return entry;
        }


        public void SetGold(int current, int max)
        {
            // Casts before dividing so that integer division does not truncate: 30 of 120 gives
            // 0.25, not 0. Only the top is clamped, so a current above max still shows a full bar.
            float number = (float)current / max;
            number = Mathf.Min(1, number);
            _goldImage.fillAmount = number;
        }

        public void SetHeat(float current, float max)
        {
            // Same ratio as SetGold, on floats; 90 of 60 clamps to 1.
            var number = current / max;
            number = Mathf.Min(1, number);
            _heatImage.fillAmount = number;
        }

        public void ShowSlotButtons(List<GearSlot> slots)
        {
            // Appends to _slotButtons without clearing, so each call must be matched by
            // HideSlotButtons or duplicate buttons pile up over the slots.
            for (int i = 0; i < slots.Count; ++i)
            {
                var slot = slots[i];
                var obj = Instantiate(_slotButtonPrefab);

                // The slot lives in world space. Its screen point becomes the button's position,
                // which fits the screen-overlay canvas that GetSlotUISize assumes when it passes a
                // null camera.
                Vector2 pos = _worldCamera.WorldToScreenPoint(slot.transform.position);

                var rectTransform = obj.transform as RectTransform;
                // worldPositionStays false keeps the prefab's local layout under the container;
                // position is then set explicitly.
                rectTransform.SetParent(_gearSlotContainer, false);
                rectTransform.position = pos;

                // Sizes the button to the slot's projected footprint, so it covers the slot at any
                // screen resolution.
                var size = GetSlotUISize(slot, _gearSlotContainer);
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
                var button = obj.GetComponent<Button>();

                // Clicking goes straight to the slot's method; the button stores no slot state of
                // its own.
                button.onClick.AddListener(slot.OnAddGear);

                _slotButtons.Add(obj);
            }
        }

        public void HideSlotButtons()
        {
            for (int i = 0; i < _slotButtons.Count; ++i)
            {
                var button = _slotButtons[i];

                // Destroy takes effect at the end of the frame, but the list is cleared at once,
                // so a later ShowSlotButtons starts fresh.
                Destroy(button);
            }
            _slotButtons.Clear();
        }

        public void ShowGearList(GearSlot slot)
        {
            // Listeners are removed first so that a previously shown slot's add methods do not
            // also run when a gear button is clicked.
            _gearListButton_Driller.onClick.RemoveAllListeners();
            _gearListButton_Rocket.onClick.RemoveAllListeners();
            _gearListButton_Watercool.onClick.RemoveAllListeners();
            _gearListButton_Layser.onClick.RemoveAllListeners();

            _gearList.SetActive(true);
            _gearListButton_Driller.onClick.AddListener(slot.AddDriller);
            _gearListButton_Rocket.onClick.AddListener(slot.AddRocket);
            _gearListButton_Watercool.onClick.AddListener(slot.AddWatercool);
            _gearListButton_Layser.onClick.AddListener(slot.AddLayser);

            // Each button's image is looked up again from the current gear levels on every open,
            // so upgrades made since the last open are shown.
            _gearListButton_Driller.targetGraphic.GetComponent<Image>().sprite = SpriteDatabase.Instance().GetUpgrableComponentSprite(EGearType.Driller, Game.Instance.GameData._drillerLevel);
            _gearListButton_Rocket.targetGraphic.GetComponent<Image>().sprite = SpriteDatabase.Instance().GetUpgrableComponentSprite(EGearType.Rocket, Game.Instance.GameData._rocketLevel);
            _gearListButton_Watercool.targetGraphic.GetComponent<Image>().sprite = SpriteDatabase.Instance().GetUpgrableComponentSprite(EGearType.WaterCool, Game.Instance.GameData._watercoolLevel);
            _gearListButton_Layser.targetGraphic.GetComponent<Image>().sprite = SpriteDatabase.Instance().GetUpgrableComponentSprite(EGearType.Layser, Game.Instance.GameData._layserlevel);
        }

        public void HideGearList()
        {
            // Removing the listeners on hide means a gear button clicked while the list is closed
            // adds nothing to any slot.
            _gearList.SetActive(false);
         
            _gearListButton_Driller.onClick.RemoveAllListeners();
            _gearListButton_Rocket.onClick.RemoveAllListeners();
            _gearListButton_Watercool.onClick.RemoveAllListeners();
            _gearListButton_Layser.onClick.RemoveAllListeners();
        }

        public void ShowReviveMenu(int gold, int diamond, bool allowCoinRevive, bool allowFreeRevive)
        {
            // Resetting the timer restarts the countdown that UpdateReviveMenu drives.
            _timer = 0;
            _revive_menu.SetActive(true);
            _revive_price_gold_text.text = string.Format("{0}", gold);
            _revive_price_diamond_text.text = string.Format("{0}", diamond);
            _revive_diamond_middle_text.text = string.Format("{0}", diamond);

            // When coin revive is allowed, the separate gold and diamond buttons show; otherwise
            // only the middle diamond button shows. The video button depends only on
            // allowFreeRevive.
            _revive_button_gold.gameObject.SetActive(allowCoinRevive);
            _revive_button_diamond.gameObject.SetActive(allowCoinRevive);
            _revive_diamond_middle.gameObject.SetActive(!allowCoinRevive);
            _videoReviveBtn.gameObject.SetActive(allowFreeRevive);
        }

        public void UpdateReviveMenu()
        {
            // Example: with _reviveDuration 5, after 2 seconds the fill is 1 - 2/5 = 0.6. Once
            // _timer passes the duration, the bar pins at 0 and the cancel event fires again on
            // every later call, so the caller has to stop calling after cancelling.
            _timer += Time.deltaTime;
            float fillAmount = 1 - _timer / _reviveDuration;
            if (fillAmount < 0)
            {
                _revive_timer.fillAmount = 0;
                _reviveCancelEvent.Invoke();
            }
            else
            {
                _revive_timer.fillAmount = fillAmount;
            }
        }

        public void HideReviveMenu()
        {
            _revive_menu.SetActive(false);
        }

        public void SetDistance(int distance)
        {
            // Negative distances display as 0.
            distance = Mathf.Max(0, distance);
            _distance_text.text = string.Format("{0}", distance);
        }
        
        public void ShowStart()
        {
            _start.SetActive(true);
        }

        public void HideStart()
        {
            _start.SetActive(false);
        }

        public void ShowHUD()
        {
            // The HUD and the level-up view are never shown together; each Show or Hide here flips
            // both.
            _hud.SetActive(true);
            _levelUpViewInst.SetActive(false);
        }

        public void HideHUD()
        {
            _hud.SetActive(false);
            _levelUpViewInst.SetActive(true);
            // Data is prepared again each time the view appears, so it reflects current game data.
            _levelUpViewInst.GetComponent<UpgradeViewUIController>().PrepareData();
        }

        public void ShowDeadMenu(int gold, int diamond, float bestDistance, float distance, float difference)
        {
            _dead.SetActive(true);
            // The counters animate from zero toward these targets through UICounterText; distance
            // is truncated to a whole number.
            _deadMenu_gold.SetTarget(gold);
            _deadMenu_diamond.SetTarget(diamond);
            _deadMenu_bestDistance.text = string.Format("{0}", (int)bestDistance);
            _deadMenu_distance.SetTarget((int)distance);
            // The rank-up panel appears only when this run beats the stored best and difference is
            // positive. Example: distance 320 against best 300 with difference 3 shows the
            // localized text with 3 substituted for {0}.
            if (distance > bestDistance && difference > 0)
            {
                _deadMenu_RankUp.SetActive(true);
                _deadMenu_rankChangeText.text = string.Format(Localization.GetText("END_PAGE_RANK_UP"), difference);
                _deadMenu_RankUp.GetComponent<Animator>().Play("FlyIn");
                // A listener is added on every qualifying death; AfterFlyOut or HideDeadMenu
                // clears it.
                _deadMenu_RankUpButton.onClick.AddListener(() =>
				    {
					    _deadMenu_RankUp.GetComponent<Animator>().Play("FlyOut");
					    StartCoroutine(AfterFlyOut());
				    });
            }
            else
            {
                _deadMenu_RankUp.SetActive(false);
            }
        }

        private IEnumerator AfterFlyOut()
        {
            // Gives the FlyOut clip 0.4 seconds, then returns the panel to its Start position and
            // hides it, so the next FlyIn starts from the same place.
            yield return new WaitForSeconds(0.4f);
            _deadMenu_RankUp.gameObject.transform.position = _defaultRanUpPos;
            _deadMenu_RankUp.SetActive(false);

            // Removing the listeners here balances the one ShowDeadMenu adds for each qualifying
            // death.
            _deadMenu_RankUpButton.onClick.RemoveAllListeners();
        }

        public void HideDeadMenu()
        {
            _dead.SetActive(false);
            _deadMenu_RankUp.SetActive(false);
            _deadMenu_RankUpButton.onClick.RemoveAllListeners();
        }

        public void SetGoldNumber(int number)
        {
            _goldNumber.text = string.Format("{0}", number);
        }

        public void SetDiamondNumber(int number)
        {
            _diamondNumber.text = string.Format("{0}", number);
        }

        public void SetGoldFactor(float factor)
        {
            // Two decimals: a factor of 1.5 shows as X1.50.
            _goldFactor.text = string.Format("X{0:F2}", factor);
        }

        public void ShowOverWeightTip()
        {
            _overWeightTip.SetActive(true);
        }

        public void HideOverWeightTip()
        {
            _overWeightTip.SetActive(false);
        }

        public void ShowOverHeatTip()
        {
            _overHeatTip.SetActive(true);
        }

        public void HideOverHeatTip()
        {
            _overHeatTip.SetActive(false);
        }

        public void ShowLavaNearTip()
        {
            _lavaNearTip.SetActive(true);
        }

        public void HideLavaNearTip()
        {
            _lavaNearTip.SetActive(false);
        }

        public void ShowPauseMenu()
        {
            _pauseMenu.SetActive(true);
            // Syncs the toggle with the saved setting each time the menu opens; a changed value
            // also raises _onRotationReverseToggle.
            _reverseRotation.isOn = Game.Instance.GameData.GetReverseRotation();
        }

        public void HidePauseMenu()
        {
            _pauseMenu.SetActive(false);
        }

        private void OnReviveDiamond()
        {
            _reviveEvent.Invoke(0);
        }

        private void OnReviveGold()
        {
            _reviveEvent.Invoke(1);
        }

        private void OnReviveVideo()
        {
            _reviveEvent.Invoke(2);
        }

        private void OnStartToPlay()
        {
            _startToPlayEvent.Invoke();
        }

        private void OnReplay()
        {
            _replayEvent.Invoke();
        }

        private void OnBackToTitle()
        {
            _backToTitleEvent.Invoke();
        }

        private void OnPause()
        {
            _pauseEvent.Invoke();
        }

        private void OnContinue()
        {
            _continueEvent.Invoke();
        }

        private void OnCancalRevive()
        {
            _reviveCancelEvent.Invoke();
        }

        private Vector2 GetSlotUISize(GearSlot slot, RectTransform containerTransform)
        {
            // Projects the slot's origin and the point offset by its Size into the container's
            // local space and returns the difference, which gives the slot's width and height in
            // canvas units. Example: the two points landing at local (-50, 20) and (30, 80) give a
            // size of (80, 60).
            Vector2 min = Vector2.zero;
            Vector2 max = Vector2.zero;
            var offset = (Vector3)slot.Size;

            // screen point to local point in rect transform, return point, where the origin is the center of transform.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(containerTransform, _worldCamera.WorldToScreenPoint(slot.transform.position), null, out min);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(containerTransform, _worldCamera.WorldToScreenPoint(slot.transform.position + offset), null, out max);

            return max - min;
        }

        private void InitLevelUpView()
        {
            // Parented without keeping world position, so the prefab's own RectTransform layout
            // applies under this object.
            _levelUpViewInst = Instantiate(_levelUpViewPrefab);
            _levelUpViewInst.transform.SetParent(transform, false);
        }

        public void OnDataReady()
        {
            _levelUpViewInst.GetComponent<UpgradeViewUIController>().PrepareData();
            _giftUIMgr.InitializeData();
        }

        public void OpenCurrencyShop()
        {
            _currencyShop.Open();
        }

        public void RefreshResourceInfo()
        {
            _levelUpViewInst.GetComponent<UpgradeViewUIController>().RefreshResourceInfo();
        }

        public void ShowDailyRewardUI(bool show)
        {
            if (show)
            {
                _dailyRewardUI.gameObject.SetActive(true);
            }
            else
            {
                _dailyRewardUI.gameObject.SetActive(false);
            }
        }

        public void ShowLeaderboardUI(bool show)
        {
            if (show)
            {
                _leaderboardUI.StartShowLeaderboard();
                _leaderboardUI.gameObject.SetActive(true);
            }
            else
            {
                _leaderboardUI.gameObject.SetActive(false);
            }
        }
        public float UpdateHighestScore(int newScore)
        {
            return _leaderboardUI.UpdatePlayerRankByScore(newScore, false);
        }

        public void InitLeaderboardData()
        {
            _leaderboardUI.FirstLaunchInit();
        }

        public void UpdateLavaRadar(float value)
        {
            _lavaRadar.value = value;
        }

        public void EnableSuperMode(bool enable)
        {
            // Interactable controls whether the super mode button can be pressed; the free badge
            // and the price are set separately.
            _superMode.interactable = enable;
        }

        public void EnableSuperModeFree(bool enable)
        {
            _superModeFree.gameObject.SetActive(enable);
        }

        public void SetSuperModeCD(float timer)
        {
            // Any positive time shows one decimal, so 2.36 shows 2.4; zero or less hides the
            // cooldown overlay.
            if (timer > 0)
            {
                _superModeCD.SetActive(true);
                _superModeCDTimer.text = string.Format("{0:F1}", timer);
            }
            else
            {
                _superModeCD.SetActive(false);
            }
        }

        public void SetSuperModePrice(int price)
        {
            _superModePrice.text = string.Format("{0}", price);
        }

        public void AddCurrencyShopCloseListener(UnityAction listener)
        {
            _currencyShop.AddCloseListener(listener);
        }

        public void RemoveCurrencyShopCloseListener(UnityAction listener)
        {
            _currencyShop.RemoveCloseListener(listener);
        }

        public void SetBuff(EBuff type, float fillamount, bool inverse)
        {
            // inverse picks the debuff entry of the same type. A fill of 0 or less hides that
            // entry's parent; a positive fill shows it at that level.
            Image buff = _buff[(int)type];
            if (inverse)
            {
                buff = _debuff[(int)type];
            }

            if (fillamount > 0)
            {
                buff.transform.parent.gameObject.SetActive(true);
                buff.fillAmount = fillamount;
            }
            else
            {
                buff.transform.parent.gameObject.SetActive(false);
            }
        }

        public void EnableBuffMarker(Vector3 position)
        {
            // Only arms the marker; OnUpdate positions it and hides it again.
            _buffPosition = position;
            _buffMarker.SetActive(true);
        }

        public void OnUpdate()
        {
            // Needs an outside caller every frame. While the target's screen y is below 10 pixels,
            // meaning it sits under the bottom of the view, the marker follows it horizontally
            // with a distance label. Once the target rises into view, the marker hides and stays
            // hidden until EnableBuffMarker runs again.
            if (_buffMarker.activeSelf)
            {
                Vector3 screenPos = _worldCamera.WorldToScreenPoint(_buffPosition);
                if (screenPos.y < 10)
                {
                    // Clamping x to 10 through width - 10 keeps the marker inside the screen even
                    // when the target lies off to one side.
                    screenPos.x = Mathf.Clamp(screenPos.x, 10, Screen.width - 10);
                    Vector3 pos = _buffMarker.transform.position;
                    pos.x = screenPos.x;
                    _buffMarker.transform.position = pos;


                    // Camera y minus orthographicSize is the bottom edge of the view in world
                    // units. Example: camera at y 100, size 5 and target at y 80 give 100 - 5 - 80
                    // = 15, shown as 15m.
                    int distance = (int)(_worldCamera.transform.position.y - _worldCamera.orthographicSize - _buffPosition.y);
                    // Within 90 pixels of the right edge, the right-side label gives way to the
                    // left-side one.
                    if (screenPos.x > Screen.width - 90)
                    {
                        _buffDistanceRight.gameObject.SetActive(false);
                        _buffDistanceLeft.gameObject.SetActive(true);
                    }
                    else
                    {
                        _buffDistanceRight.gameObject.SetActive(true);
                        _buffDistanceLeft.gameObject.SetActive(false);
                    }
                    // Both labels get the text; only the active one is visible.
                    _buffDistanceRight.text = string.Format("{0}m", distance);
                    _buffDistanceLeft.text = string.Format("{0}m", distance);
                }
                else
                {
                    _buffMarker.SetActive(false);
                }
            }
        }

        public void ResetBuffMarker()
        {
            _buffMarker.SetActive(false);
            // Clearing the position as well means a stale target is not reused if the marker is
            // reactivated some other way.
            _buffPosition = Vector3.zero;
        }

		public void OnVideoLoaded()
		{
            
		}

        public void SetFreeDiamandButtonListener(UnityAction callback)
        {
            // Adds the callback on every call without removing earlier ones, so two calls run the
            // callback twice per click.
            foreach(var btn in _freeDimandBtns)
            {
                btn.onClick.AddListener(callback);
            }
        }

        public void SetFreeDiamandButtonStatus(bool enable)
        {
            foreach (var btn in _freeDimandBtns)
            {
                btn.gameObject.SetActive(enable);
            }
        }

    }
}
