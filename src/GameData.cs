/*
 * Holds the player's saved progress plus the running totals of the current run. The public fields
 * hold levels, currencies, daily-reward, leaderboard and shop state. The private fields count gold
 * and diamonds earned this run and the multipliers applied to gold. Run gold accumulates
 * separately and reaches _gold only when Reset banks it, while diamonds go into both the run total
 * and _diamond at once. Methods that change per-run values push them to UIController straight
 * away.
 */
using UnityEngine;

namespace Digger
{
    [System.Serializable]
    public class GameData
    {
        public string key;
        public int _drillerLevel;
        public int _drillerMaxLevel;
        public int _rocketLevel;
        public int _rocketMaxLevel;
        public int _watercoolLevel;
        public int _watercoolMaxLevel;
        public int _layserlevel;
        public int _layserMaxlevel;
        public int _gold;
        public int _diamond;
        public int _bestDistance;
        public int _dailyRewardDayIndex;
        public int _dailyRewardLastDay;
        public int _freeDiamandDay;
        public int _freeDiamandToday;
        public int _playerHighestScore;
        public int _lastLeaderboardCheckDay;
        public int _playerRankPercentage;
        public int _giftAvailableIndex;
        public bool _reverseRotation;
        /// <summary>
        /// Sized by the Count members of the enums, so each is indexed by an enum value cast to
        /// int; any other index throws.
        /// </summary>
        public int[] _totalUserLeaderboard = new int[(int)LeaderboardType.Count];
        public bool[] _shopItemFirstBuyAvailableArray = new bool[(int)ShopItemType.Count];

        /// <summary>
        /// A float, so fractional gold from multipliers adds up across pickups; readers see it
        /// truncated.
        /// </summary>
        float _oneTurnGold;
        float _goldFactor;
        float _extraGoldFactor;
        int _oneTurnDiamond;

        /// <summary>
        /// Sets every first-buy flag to true; the array's elements otherwise start false.
        /// </summary>
        public void FirstLaunchInit()
        {
            for(int i=0;i < _shopItemFirstBuyAvailableArray.Length;i++)
            {
                _shopItemFirstBuyAvailableArray[i] = true;
            }
        }

        public int GetOneTurnGold()
        {
            return (int)_oneTurnGold;
        }

        public int GetOneTurnDiamond()
        {
            return _oneTurnDiamond;
        }

        public void AddGold(int number)
        {
            // Each pickup is multiplied by the summed factors: 10 gold at a factor of 1.1 plus 0.5
            // extra adds 16. Until SetGoldFactor runs, _goldFactor is 0, so without an extra
            // factor pickups add nothing.
            _oneTurnGold += number * (_goldFactor+_extraGoldFactor);
            UIController.Instance.SetGoldNumber((int)_oneTurnGold);
            
        }

        public void AddDiamond(int number)
        {
            _oneTurnDiamond += number;
            // Unlike gold, diamonds are credited to the saved balance immediately; the display
            // shows only this run's count.
            _diamond += number;
            UIController.Instance.SetDiamondNumber(_oneTurnDiamond);
        }

        public void SetGoldFactor(float factor)
        {
            // Stored with 1 added, so a depth factor of 0.1 means gold is multiplied by 1.1; the
            // display shows the total with the extra factor.
            _goldFactor = factor + 1f;
             UIController.Instance.SetGoldFactor(_goldFactor+_extraGoldFactor);
        }

        public float GetGoldFactor()
        {
            return _goldFactor;
        }

        public void SetDistance(float distance)
        {
            int newDistacne = (int)distance;
            // Only a farther distance, after truncation, replaces the record.
            if (newDistacne > _bestDistance)
            {
                _bestDistance = newDistacne;
            }
        }

        public void Reset(bool resetAll = false)
        {
            // Banks the run's gold before clearing it, so the order of these lines matters;
            // _goldFactor is left as it is.
            _gold += (int)_oneTurnGold;

            _oneTurnDiamond = 0;
            _oneTurnGold = 0;
            _extraGoldFactor = 0;
            UIController.Instance.SetGoldNumber(0);
            UIController.Instance.SetDiamondNumber(0);
            // The full reset also restarts the daily reward day index and last day.
            if (resetAll)
            {
                _dailyRewardDayIndex = 0;
                _dailyRewardLastDay = 0;
            }
        }

        public bool ConsumeGold(int price)
        {
            // Fails without changing the balance when it is short; a price equal to the balance
            // leaves 0.
            if (price > _gold)
            {
                return false;
            }
            _gold -= price;
            return true;
        }

        public bool ConsumeDiamond(int price)
        {
            if (price > _diamond)
            {
                return false;
            }
            _diamond -= price;
            return true;
        }

        public void RechargeGold(int amount)
        {
            _gold += amount;
        }

        public void RechargeDiamond(int amount)
        {
            _diamond += amount;
        }

        public void ChangeDailyRewardDayIndex(int index)
        {
            _dailyRewardDayIndex = index;
        }

        public int GetDailyRewardDayIndex()
        {
            return _dailyRewardDayIndex;
        }

        public void ChangeDailyRewardLastDay(int day)
        {
            _dailyRewardLastDay = day;
        }

        public void ChangeFreeDiamandLastDay(int day)
        {
            _freeDiamandDay = day;
            // Moving to a new day also restarts today's free-diamond count.
            _freeDiamandToday = 0;
        }

        public int GetFreeDiamandLastDay()
        {
            return _freeDiamandDay;
        }

        public void AddFreeDiamandToday()
        {
            _freeDiamandToday++;
        }

        public int GetFreeDiamandToday()
        {
           return  _freeDiamandToday;
        }

        public int GetDailyRewardLastDay()
        {
            return _dailyRewardLastDay;
        }

        public void SetHighestScore(int newScore)
        {
            _playerHighestScore = newScore;
        }

        public int GetHighestScore()
        {
            return _playerHighestScore;
        }

        public int GetLastLeaderboardCheckDay()
        {
            return _lastLeaderboardCheckDay;
        }

        public void SetLastLeaderboardCheckDay(int day)
        {
            _lastLeaderboardCheckDay = day;
        }

        public int GetPlayerRankPercentage()
        {
            return _playerRankPercentage;
        }

        public void SetPlayerRankPercentage(int rank)
        {
            _playerRankPercentage = rank;
        }

        public void SetLeaderboardTotalUser(int leaderboardIndex,int amount)
        {
            _totalUserLeaderboard[leaderboardIndex] = amount;
        }

        public int GetLeaderboardTotalUser(int leaderboardIndex)
        {
            return _totalUserLeaderboard[leaderboardIndex];
        }

        public void MarkShopItemFirstBuyIndex(int index)
        {
            _shopItemFirstBuyAvailableArray[index] = false;
        }

        public bool IsShopItemFirstBuyAvailable(int index)
        {
            return _shopItemFirstBuyAvailableArray[index];
        }

        public int GiftAvailableIndex()
        {
            return _giftAvailableIndex;
        }

        public void SetGiftAvailableIndex(int index)
        {
            _giftAvailableIndex = index;
        }

        public void SetReverseRotation(bool value)
        {
            _reverseRotation = value;
        }

        public bool GetReverseRotation()
        {
            return _reverseRotation;
        }

        public void SetExtraGoldFactor(float factor)
        {
            // Replaces any earlier extra factor rather than adding to it; Reset sets it back to 0.
            _extraGoldFactor = factor;
            UIController.Instance.SetGoldFactor(_extraGoldFactor+_goldFactor);
        }
    }
}
