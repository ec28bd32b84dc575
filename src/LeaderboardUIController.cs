/*
 * Keeps simulated leaderboard figures. Player totals and the player's rank percentage are derived
 * from random ranges, score ranges and the whole days elapsed since m_startDate. FirstLaunchInit
 * seeds the totals. UpdatePlayerRankByScore records a new best and its percentage.
 * StartShowLeaderboard first applies growth and rank decay for the days missed, then fills in the
 * texts. Each path stores the last processed day count in GameData so that days are not counted
 * twice, and saves after changing anything. PrepareNotification schedules daily local
 * notifications quoting a predicted rank drop, and CancelNotification removes them by the same
 * ids.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Digger
{
    /// <summary>
    /// Settings for one board. Each Vector2 is read as (min, max), and scoreRange is the half-open
    /// band [min, max) of best scores the board covers.
    /// </summary>
    [System.Serializable]
    public class RankSetting
    {
        /// <summary>
        /// Range the first-launch player total is drawn from; the draw is rounded up.
        /// </summary>
        public Vector2 initPlayerAmountRange;
        /// <summary>
        /// Range for daily growth of the total. A single draw is multiplied by all the days being
        /// caught up, not drawn again for each day.
        /// </summary>
        public Vector2 growthPlayerAmountRange;
        public Vector2 scoreRange;
        public Text amountText;
        public Text rankText;
    }

    /// <summary>
    /// Daily reminder schedule: repeatNum notifications on consecutive days at
    /// notifyHour:notifyMinute, using ids 1 through repeatNum.
    /// </summary>
    [System.Serializable]
    public class NotificationSetting
    {
        public int repeatNum = 3;
        public int notifyHour = 12;
        public int notifyMinute = 1;
    }

    public class LeaderboardUIController : MonoBehaviour
    {
        [SerializeField]
        private NotificationSetting m_notificationSetting;

        [SerializeField]
        private Button m_button;

        [SerializeField]
        private RankSetting[] m_leaderboards = new RankSetting[(int)LeaderboardType.Count];

        /// <summary>
        /// Parsed with DateTime.Parse on every use, and day counts are measured from it in local
        /// time.
        /// </summary>
        [SerializeField]
        private string m_startDate = "2016-3-1";

        /// <summary>
        /// Maps a score's position within its board's range (0 to 1) to the fraction of players
        /// beaten.
        /// </summary>
        [SerializeField]
        private AnimationCurve m_rankCurve;

        /// <summary>
        /// Relative spread of each day's rank drop; 0.2 lets it vary from 80% to 120% of its base
        /// value.
        /// </summary>
        [SerializeField]
        private float m_rankChangeRange = 0.2f;

        [SerializeField]
        private Text m_highestScore;

        /// <summary>
        /// Time.time of the last update that applied days. Starting at float.MinValue lets the
        /// first UpdateRankByTime call pass its throttle.
        /// </summary>
        private float m_timeSinceLastGetUpdate;

        void Awake()
        {
            m_timeSinceLastGetUpdate = float.MinValue;
        }

        void Start()
        {
            m_button.onClick.AddListener(OnClickReturn);
        }

        public void PrepareNotification()
        {
            int hour = DateTime.Now.Hour;
            int minute = DateTime.Now.Minute;

            int day = DateTime.Now.Day;
            bool nextDay = false;
            // If the notify minute has already come today, the first notification moves to
            // tomorrow.
            if (hour > m_notificationSetting.notifyHour 
                || (hour == m_notificationSetting.notifyHour && minute >= m_notificationSetting.notifyMinute))
            {
                nextDay = true;
            }

            int year = DateTime.Now.Year;
            int month = DateTime.Now.Month;
            int sec = DateTime.Now.Second;

            hour = m_notificationSetting.notifyHour;
            minute = m_notificationSetting.notifyMinute;
            // The seconds are taken from the current time, so the first delay is a whole number of
            // minutes. At 13:00:30 with 12:01, the target is 12:01:30 the next day, 82860 seconds
            // away.
            DateTime notificationTime = new DateTime(year, month, day, hour, minute, sec);
            if (nextDay)
            {
                // AddDays lets month and year ends roll over, which adding one to the day field
                // would not.
                notificationTime = notificationTime.AddDays(1);
            }

            int delaySeconds = Convert.ToInt32(notificationTime.Subtract(DateTime.Now).TotalSeconds);


            int rankDown = 0;
            int finalRank = 0;
            for (int i = 0; i < m_notificationSetting.repeatNum; i++)
            {
                // Each notification gets its own one-day drop from the current stored percentage.
                // The percentage is not changed here, so the quoted drops do not add up across
                // days. When the drop is 0, as it is for a rank of 0, the number is left blank.
                ComputeDropRank(1, out rankDown, out finalRank);
                string rankDownText = rankDown > 0 ? String.Format("{0}", rankDown) : string.Empty;
                string formattedNotification = String.Format(Localization.GetText("NOTIFICATION_MSG"), rankDownText);
                LocalNotification.SendNotification(i + 1, delaySeconds, formattedNotification, Localization.GetText("NOTIFICATION_TITLE"));
                // Each later notification comes one day (86400 seconds) after the previous one.
                delaySeconds += 86400;
            }
        }

        public void FirstLaunchInit()
        {
            // Before the start date the day count is negative, and nothing is seeded or saved.
            TimeSpan ts = DateTime.Now.Subtract(DateTime.Parse(m_startDate));
            // Whole days, so counts move forward at midnight.
            int dayCount = (int)Math.Floor(ts.TotalDays);
            if (dayCount >= 0)
            {
                for (int i = 0; i < m_leaderboards.Length; i++)
                {
                    // Totals are overwritten, not added to, so calling this again reseeds every
                    // board.
                    float baseValue = UnityEngine.Random.Range(m_leaderboards[i].initPlayerAmountRange[0], m_leaderboards[i].initPlayerAmountRange[1]);
                    int initialUsers = Mathf.CeilToInt(baseValue);
                    Game.Instance.GameData.SetLeaderboardTotalUser(i, initialUsers);
                }

                if (dayCount > 0)
                {
                    for (int i = 0; i < m_leaderboards.Length; i++)
                    {
                        float baseValue = UnityEngine.Random.Range(m_leaderboards[i].growthPlayerAmountRange[0], m_leaderboards[i].growthPlayerAmountRange[1]);
                        int dailyGrowth = Mathf.CeilToInt(baseValue);

                        // Example: a growth draw of 37 over 10 days adds 370 players.
                        int addedUsers = dailyGrowth * dayCount;
                        int userCount = Game.Instance.GameData.GetLeaderboardTotalUser(i);
                        Game.Instance.GameData.SetLeaderboardTotalUser(i, userCount + addedUsers);
                    }
                }
                // Recording today's day count stops UpdateRankByTime from adding the same days
                // again.
                Game.Instance.GameData.SetLastLeaderboardCheckDay(dayCount);
                Game.Instance.Save();
            }
        }

        public void CancelNotification()
        {
            for (int i = 0; i < m_notificationSetting.repeatNum; i++)
            {
                LocalNotification.CancelNotification(i + 1);
            }
        }

        private void OnClickReturn()
        {
            UIController.Instance.ShowLeaderboardUI(false);
        }

        public void StartShowLeaderboard()
        {
            UpdateRankByTime();
            int highestScore = Game.Instance.GameData.GetHighestScore();
            PrepareRankUI(highestScore);
        }

        public float UpdatePlayerRankByScore(int newScore, bool forceUpdate = false)
        {
            int highestScore = Game.Instance.GameData.GetHighestScore();
            float playerRankUp = 0f;

            // Only a new best counts, and only if it falls in some board's [min, max). Any other
            // score changes nothing and returns 0.
            if (newScore > highestScore)
            {
                for (int i = 0; i < m_leaderboards.Length; i++)
                {
                    if (newScore >= m_leaderboards[i].scoreRange[0] && newScore < m_leaderboards[i].scoreRange[1])
                    {
                        int newRank = ComputeRankPercentage(newScore, (int)m_leaderboards[i].scoreRange[0], (int)m_leaderboards[i].scoreRange[1]);
                        // The return value is the change in percentage points. It is negative when
                        // the new score enters a higher board near its bottom.
                        playerRankUp = newRank - Game.Instance.GameData.GetPlayerRankPercentage();

                        Game.Instance.GameData.SetPlayerRankPercentage(newRank);
                        Game.Instance.GameData.SetHighestScore(newScore);

                        TimeSpan ts = DateTime.Now.Subtract(DateTime.Parse(m_startDate));
                        int dayCount = (int)Math.Floor(ts.TotalDays);
                        // The check day is reset as well, so decay for the days before this score
                        // is not applied later.
                        Game.Instance.GameData.SetLastLeaderboardCheckDay(dayCount);
                        Game.Instance.Save();
                        break;
                    }
                }
            }

            return playerRankUp;
        }

        private void PrepareRankUI(int score)
        {
            m_highestScore.text = String.Format(Localization.GetText("HIGHEST_SCORE_FIELD"), score);
            // Names are filled in by index for three boards.
            string[] rankNames = new string[(int)LeaderboardType.Count];
            rankNames[0] = Localization.GetText("LEADERBOARD_JUNIOR");
            rankNames[1] = Localization.GetText("LEADERBOARD_SENIOR");
            rankNames[2] = Localization.GetText("LEADERBOARD_MASTER");
            for (int i = 0; i < m_leaderboards.Length; i++)
            {
                int totalUsers = Game.Instance.GameData.GetLeaderboardTotalUser(i);
                string formatAmountString = Localization.GetText("LEADERBOARD_TOTAL_AMOUNT");
                m_leaderboards[i].amountText.text = String.Format(formatAmountString, totalUsers);
                // Each board shows one of three texts: complete at or above its max, the points
                // still needed below its min, and the stored percentage in between. With range
                // (1000, 5000) and score 800, 200 more points are needed.
                if (score >= m_leaderboards[i].scoreRange[1])
                {
                    m_leaderboards[i].rankText.text = Localization.GetText("LEADERBOARD_COMPLETE");
                }
                else if (score < m_leaderboards[i].scoreRange[0])
                {
                    int needMoreScore = (int)m_leaderboards[i].scoreRange[0] - score;
                    string formatNextRankString = Localization.GetText("LEADERBOARD_SCORE_TO_UPGRADE");
                   
                    m_leaderboards[i].rankText.text = String.Format(formatNextRankString, needMoreScore, rankNames[i]);
                }
                else
                {
                    int rankPercentage = Game.Instance.GameData.GetPlayerRankPercentage();
                    string formatRankString = Localization.GetText("LEADERBOARD_BEAT_OTHERS");
                    m_leaderboards[i].rankText.text = String.Format(formatRankString, rankPercentage);
                }
            }
        }

        private int ComputeRankPercentage(int score, int minScore, int maxScore)
        {
            // InverseLerp clamps to 0..1. With (1000, 5000) and 3000 it gives 0.5, and if the
            // curve returns 0.624 there, the result floors to 62.
            float normalizedScore = Mathf.InverseLerp(minScore, maxScore, score);
            float curvedScore = m_rankCurve.Evaluate(normalizedScore);
            return Mathf.FloorToInt(curvedScore * 100);
        }

        private bool UpdateRankByTime()
        {
            float timeElapsed = Time.time - m_timeSinceLastGetUpdate;
            // Throttle on game time: nothing is recomputed within 84600 seconds of the last
            // applied update. The timer resets only when days were actually applied.
            if (timeElapsed < 84600)
            {
                return false;
            }

            TimeSpan ts = DateTime.Now.Subtract(DateTime.Parse(m_startDate));
            int dayCount = (int)Math.Floor(ts.TotalDays);
            // The start date itself and earlier dates add nothing.
            if (dayCount > 0)
            {
                int lastDayCount = Game.Instance.GameData.GetLastLeaderboardCheckDay();
                // Days since the last recorded check, which may have been set by FirstLaunchInit,
                // by a new best score or by an earlier run of this method.
                int dayDiff = dayCount - lastDayCount;
                if (dayDiff > 0)
                {
                    for (int i = 0; i < m_leaderboards.Length; i++)
                    {
                        float baseValue = UnityEngine.Random.Range(m_leaderboards[i].growthPlayerAmountRange[0], m_leaderboards[i].growthPlayerAmountRange[1]);
                        int dailyGrowth = Mathf.CeilToInt(baseValue);

                        int addedUsers = dailyGrowth * dayDiff;
                        int userCount = Game.Instance.GameData.GetLeaderboardTotalUser(i);
                        Game.Instance.GameData.SetLeaderboardTotalUser(i, userCount + addedUsers);
                    }

                    int dropRank;
                    int finalRank;

                    // The stored percentage is replaced only when it was above zero.
                    if (ComputeDropRank(dayDiff, out dropRank, out finalRank))
                    {
                        Game.Instance.GameData.SetPlayerRankPercentage(finalRank);
                    }

                    Game.Instance.GameData.SetLastLeaderboardCheckDay(dayCount);
                    Game.Instance.Save();

                    m_timeSinceLastGetUpdate = Time.time;
                    return true;
                }
            }

            return false;
        }

        private bool ComputeDropRank(int dayInterval, out int dropRank, out int finalRank)
        {
            // Stored as whole percent, so 60 becomes 0.6.
            float currentPercent = Game.Instance.GameData.GetPlayerRankPercentage() / 100f;
            if (currentPercent > 0)
            {
                dropRank = 0;
                for (int i = 0; i < dayInterval; i++)
                {
                    // The base drop is largest mid-range and zero at 0 or 100, and p stays fixed
                    // for every day of the interval. Example with p = 0.6: 0.4 × 0.6 / 10 = 0.024,
                    // randomized to between 0.0192 and 0.0288.
                    float randomRank = (1f - currentPercent) * currentPercent / 10f;
                    randomRank = UnityEngine.Random.Range(randomRank * (1f - m_rankChangeRange), randomRank * (1f + m_rankChangeRange));
                    // The fraction is scaled to percentage points and rounded up, so dropRank
                    // counts whole points.
                    dropRank += Mathf.CeilToInt(randomRank * 100);
                }

                // Continuing the example, each day adds 2 or 3 points, so over two days a rank of
                // 60 ends between 54 and 56. The result is never below 0.
                finalRank = Mathf.Max(0, Mathf.RoundToInt(currentPercent * 100) - dropRank);

                return true;
            }
            else
            {
                // A rank of 0 is left unchanged and reported as no drop.
                dropRank = 0;
                finalRank = 0;
                return false;
            }
        }
    }
}
