/*
 * Drives the daily-reward panel. On Start it wires every child RewardItemUI, inactive ones
 * included, to ReceiveReward, and wires the video button to a rewarded-video request.
 * PrepareDailyRewardData marks slots before the saved day index as received, the slot at that
 * index as claimable and later slots as upcoming. A claim credits gold or diamonds, doubled if a
 * finished video set the flag. It then advances the day index modulo 7, records today's day
 * number, saves and closes the panel. CheckDailyRewardDate decides whether the panel may open and
 * resets a broken streak.
 */
using UnityEngine;
using System;
using UnityEngine.UI;


namespace Digger
{
    public class RewardItemUIManager : MonoBehaviour {
        [SerializeField]
        Sprite[] m_itemIconMap;
        [SerializeField]
        UnityEngine.UI.Button _viewVideoDoubleRewardBtn;

        /// <summary>
        /// Time.time of the last claim in this session; starting at float.MinValue makes the
        /// 23.5-hour gap check pass before any claim.
        /// </summary>
        float m_timeSinceLastGetReward = float.MinValue;
        /// <summary>
        /// Set by a finished video and consumed by the next claim.
        /// </summary>
        private bool _isDoubleReward;

        void Start()
        {
            // Passing true includes inactive slots, so hidden slots also get the claim listener.
            RewardItemUI[] itemUIs = gameObject.GetComponentsInChildren<RewardItemUI>(true);
            int len = itemUIs.Length;
            for (int i = 0; i < len; ++i)
            {
                itemUIs[i].SetButtonListener(ReceiveReward);
            }

            _isDoubleReward = false;
            _viewVideoDoubleRewardBtn.onClick.AddListener(CB_OnViewVideo);
        }

        public void SetVideoButtonVisiable(bool enable)
        {
            _viewVideoDoubleRewardBtn.gameObject.SetActive(enable);
        }

        void CB_OnViewVideo()
        {
            MonoSingleton<QuabeNoDelegator>.Instance.OpenVideo(CB_OnVideoFinished);
        }

        void CB_OnVideoFinished(bool needReward)
        {
            // A video that ends without a reward clears any earlier doubling.
            _isDoubleReward = needReward;
            if (_isDoubleReward)
            {
                RewardItemUI[] itemUIs = gameObject.GetComponentsInChildren<RewardItemUI>(true);
                int len = itemUIs.Length;
                for (int i = 0; i < len; ++i)
                {
                    itemUIs[i].DoubleReward();
                }

                // After a successful view the button is hidden, so the player cannot request a
                // second video for the same panel.
                SetVideoButtonVisiable(false);
            }
        }

        public void FillData()
        {            
            PrepareDailyRewardData();
        }

        public void SetData(RewardItemUI itemUI, RewardItemTimeType type, int index)
        {
            // The item type's integer value indexes m_itemIconMap, so the map must follow the
            // order of ItemType.
            int itemType = (int)itemUI.GetRewardItemType();            
            itemUI.SetIcon(m_itemIconMap[itemType]);

            switch (type)
            {
                case RewardItemTimeType.Old:
                    {
                        itemUI.SetText(Localization.GetText("BUTTON_RECEIVED"));
                        itemUI.SetButton(false);
                    }
                    break;
                case RewardItemTimeType.Current:
                    {
                        itemUI.SetText(Localization.GetText("BUTTON_RECEIVE"));
                        itemUI.SetButton(true);
                    }
                    break;
                case RewardItemTimeType.New:
                    {
                        // Upcoming slots show a per-day label; index is zero-based, so slot 0 uses
                        // key REWARD_DAY_1 and slot 6 uses REWARD_DAY_7.
                        string content = Localization.GetText(string.Format("REWARD_DAY_{0}",index+1));
                        itemUI.SetText(content);
                        itemUI.SetButton(false);
                    }
                    break;
                default:
                    break;
            }
        }

        void ReceiveReward(RewardItemData data)
        {
            // The flag is read and then cleared before granting, so one video doubles exactly one
            // claim.
            int rewardMultiplier = _isDoubleReward ? 2 : 1;
            _isDoubleReward = false;

            switch (data.itemType)
            {
                case ItemType.Gold:
                    MonoSingleton<Game>.Instance.GameData.RechargeGold(data.amount*rewardMultiplier);
                    break;
                case ItemType.Diamond:
                    MonoSingleton<Game>.Instance.GameData.RechargeDiamond(data.amount* rewardMultiplier);
                    break;
                default:
                    break;
            }

            // Runs before Save so the advanced index and the new day number are persisted together
            // with the credited currency.
            UpdateDailyRewardDate();

            MonoSingleton<Game>.Instance.Save();
            MonoSingleton<UIController>.Instance.RefreshResourceInfo();
            MonoSingleton<UIController>.Instance.ShowDailyRewardUI(false);
        }

        void PrepareDailyRewardData()
        {
            RewardItemUI[] itemUIs = gameObject.GetComponentsInChildren<RewardItemUI>(true);

            // Example: with a saved index of 2, slots 0 and 1 show as received, slot 2 as
            // claimable and slots 3 onward as upcoming.
            int index = MonoSingleton<Game>.Instance.GameData.GetDailyRewardDayIndex();
            int len = itemUIs.Length;
            for (int i = 0; i < len; ++i)
            {
                if(i < index)
                    SetData(itemUIs[i], RewardItemTimeType.Old, i);
                else if(i > index)
                    SetData(itemUIs[i], RewardItemTimeType.New, i);
                else
                    SetData(itemUIs[i], RewardItemTimeType.Current, i);
            }
        }

        public void UpdateDailyRewardDate()
        {
            // The day number counts whole days from a fixed local date, so it moves at midnight.
            TimeSpan ts = DateTime.Now.Subtract(DateTime.Parse("2015-1-1"));
            Int32 today = (Int32)Math.Floor(ts.TotalDays);
            MonoSingleton<Game>.Instance.GameData.ChangeDailyRewardLastDay(today);

            int index = MonoSingleton<Game>.Instance.GameData.GetDailyRewardDayIndex();
            // The index wraps after seven days: index 6 becomes 7, and 7 % 7 gives 0.
            index += 1;
            index = index%7;
            MonoSingleton<Game>.Instance.GameData.ChangeDailyRewardDayIndex(index);

            // Recording Time.time makes CheckDailyRewardDate refuse to open the panel again in
            // this session until 23.5 hours of play time have passed.
            m_timeSinceLastGetReward = Time.time;
        }

        public bool CheckDailyRewardDate()
        {
            float timeDelta = Time.time - m_timeSinceLastGetReward;
            // 23.5 * 3600 = 84600 seconds must pass since the last claim in this session before
            // the calendar check runs.
            float maxTimeSinceLastGetReward = 23.5f * 3600;
            if (timeDelta < maxTimeSinceLastGetReward)
                return false;

            //current day
            TimeSpan ts = DateTime.Now.Subtract(DateTime.Parse("2015-1-1"));
            Int32 today = (Int32)Math.Floor(ts.TotalDays);
            Int32 lastCheckDay = MonoSingleton<Game>.Instance.GameData.GetDailyRewardLastDay();
            // Example: with a last day of 100 and today 102, the delta is 2, so the index resets
            // to 0, the last day becomes 101, and the method returns true.
            Int32 dayDelta = today - lastCheckDay;
            // Returns true only when the day number has moved forward; a missed day (delta greater
            // than 1) restarts the streak at day 0, as if its last claim was yesterday.
            if (dayDelta > 0)
            {
                if (dayDelta > 1)
                {
                    MonoSingleton<Game>.Instance.GameData.ChangeDailyRewardDayIndex(0);
                    MonoSingleton<Game>.Instance.GameData.ChangeDailyRewardLastDay(today - 1);
                }
                return true;
            }
            return false;
        }
    }
}
