// The scene's LocalizationBundle records: English, Simplified and Traditional Chinese for every key
// the game reads (Localization.GetText, REWARD_DAY_n) and for the scene's TextTranslator labels.
using System.Collections.Generic;

namespace Digger.Player
{
    /// <summary>
    /// Holds one translation table and reads it two ways: English returns a single key's English
    /// text, and Bundle flattens every row into one string sequence.
    /// </summary>
    public static class Texts
    {
        /// <summary>
        /// Each row is key, English, Simplified Chinese, Traditional Chinese; Bundle tags these
        /// columns as language indices 0, 1 and 2 in that order, so reordering columns changes
        /// which language a text is filed under. Each translation keeps the same {0} and {1}
        /// placeholders as its English text.
        /// </summary>
        public static readonly string[,] Table =
        {
            // read by the game's code
            { "HIGHEST_SCORE_FIELD", "Best: {0}m", "最高：{0}米", "最高：{0}米" },
            { "END_PAGE_RANK_UP", "Rank up {0}%!", "排名上升{0}%！", "排名上升{0}%！" },
            { "BUTTON_RECEIVE", "Receive", "领取", "領取" },
            { "BUTTON_RECEIVED", "Received", "已领取", "已領取" },
            { "REWARD_DAY_1", "Day 1", "第1天", "第1天" },
            { "REWARD_DAY_2", "Day 2", "第2天", "第2天" },
            { "REWARD_DAY_3", "Day 3", "第3天", "第3天" },
            { "REWARD_DAY_4", "Day 4", "第4天", "第4天" },
            { "REWARD_DAY_5", "Day 5", "第5天", "第5天" },
            { "REWARD_DAY_6", "Day 6", "第6天", "第6天" },
            { "REWARD_DAY_7", "Day 7", "第7天", "第7天" },
            { "LEADERBOARD_JUNIOR", "Junior", "初级", "初級" },
            { "LEADERBOARD_SENIOR", "Senior", "高级", "高級" },
            { "LEADERBOARD_MASTER", "Master", "大师", "大師" },
            { "LEADERBOARD_TOTAL_AMOUNT", "{0} players", "{0}名玩家", "{0}名玩家" },
            { "LEADERBOARD_COMPLETE", "Completed", "已完成", "已完成" },
            { "LEADERBOARD_SCORE_TO_UPGRADE", "{0}m more to reach {1}", "再挖{0}米进入{1}", "再挖{0}米進入{1}" },
            { "LEADERBOARD_BEAT_OTHERS", "You beat {0}% of players", "你击败了{0}%的玩家", "你擊敗了{0}%的玩家" },
            { "NOTIFICATION_TITLE", "Digger", "挖掘机", "挖掘機" },
            { "NOTIFICATION_MSG", "Your rank dropped {0} points. Come back and dig!", "你的排名下降了{0}点，快回来继续挖吧！", "你的排名下降了{0}點，快回來繼續挖吧！" },
            // the scene's labels
            { "GAME_TITLE", "Digger", "挖掘机", "挖掘機" },
            { "SUPER_MODE_FREE", "Free", "免费", "免費" },
            { "TIP_OVERWEIGHT", "Too heavy! Add a rocket.", "太重了！加装火箭。", "太重了！加裝火箭。" },
            { "TIP_OVERHEAT", "Overheating! Add a water cooler.", "过热了！加装水冷。", "過熱了！加裝水冷。" },
            { "TIP_LAVA_NEAR", "The lava is close!", "岩浆靠近了！", "岩漿靠近了！" },
            { "REVIVE_TITLE", "Revive?", "复活？", "復活？" },
            { "GAME_OVER", "Game over", "游戏结束", "遊戲結束" },
            { "PAUSE_TITLE", "Paused", "暂停", "暫停" },
            { "ABOUT_TEXT", "Digger: dig deep and stay ahead of the lava.", "挖掘机：一路向下，别让岩浆追上。", "挖掘機：一路向下，別讓岩漿追上。" },
            { "SHOP_TITLE", "Shop", "商店", "商店" },
            { "SHOP_FIRST_BUY", "Double on first buy", "首充双倍", "首儲雙倍" },
            { "DAILY_REWARD_TITLE", "Daily reward", "每日奖励", "每日獎勵" },
            { "LEADERBOARD_TITLE", "Leaderboard", "排行榜", "排行榜" },
            { "GIFT_DESC", "Gift pack: gold and gems", "礼包：金币和钻石", "禮包：金幣和鑽石" },
            { "BUTTON_USE", "Use", "使用", "使用" },
            { "BUTTON_IN_USE", "In use", "使用中", "使用中" },
            { "TUTORIAL_CONTROL", "Hold left or right to steer.", "按住左键或右键转向。", "按住左鍵或右鍵轉向。" },
            { "TUTORIAL_HEAT", "Digging heats the rig. Too hot and it blows up.", "挖掘会让机器发热，过热就会爆炸。", "挖掘會讓機器發熱，過熱就會爆炸。" },
            { "TUTORIAL_COIN", "Dig up coins to fill the gold bar and level up.", "挖到金币填满金币条就能升级。", "挖到金幣填滿金幣條就能升級。" },
            { "TUTORIAL_LEVELUP", "Level up! Pick a slot for new gear.", "升级了！选一个位置加装零件。", "升級了！選一個位置加裝零件。" },
            { "TUTORIAL_ADDGEAR", "Pick the gear to add.", "选择要加装的零件。", "選擇要加裝的零件。" },
            { "TUTORIAL_PAUSE", "Tap pause to take a break.", "点击暂停休息一下。", "點擊暫停休息一下。" },
            { "TUTORIAL_PAUSEBACK", "Tap continue to dig on.", "点击继续接着挖。", "點擊繼續接著挖。" },
        };

        /// <summary>
        /// Scans the rows in order and compares column 0 with ordinal string equality, so the first
        /// matching row wins if a key ever appears twice.
        /// </summary>
        public static string English(string key)
        {
            for (int i = 0; i < Table.GetLength(0); i++) if (Table[i, 0] == key) return Table[i, 1];
            // A key with no row comes back unchanged, e.g. English("MISSING") returns "MISSING"; a
            // null key matches no row and returns null.
            return key;
        }

        /// <summary>The records in LocalizationBundle's layout: language count and names, then key, pair count, (language, text) pairs.</summary>
        public static string[] Bundle()
        {
            // The first string is the language count written as text, followed by the language
            // names in the same order as the table's columns 1 to 3.
            var r = new List<string> { "3", "English", "ChineseSimplified", "ChineseTraditional" };
            // Each row adds eight strings, so the result holds 4 + 8 × rows strings; for example
            // BUTTON_USE adds "BUTTON_USE", "3", "0", "Use", "1", "使用", "2", "使用".
            for (int i = 0; i < Table.GetLength(0); i++)
                r.AddRange(new[] { Table[i, 0], "3", "0", Table[i, 1], "1", Table[i, 2], "2", Table[i, 3] });
            // A new array is built on every call, so changing its entries leaves Table as it was.
            return r.ToArray();
        }
    }
}
