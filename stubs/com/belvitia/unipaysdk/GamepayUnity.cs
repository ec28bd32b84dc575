// Stands in for the Java class com.belvitia.unipaysdk.GamepayUnity, the billing SDK: no money moves here.
using System;
using com.unity3d.player;

namespace com.belvitia.unipaysdk
{
    /// <summary>
    /// Answers through UnityPlayer.UnitySendMessage with an EBillingResult name: every payment
    /// "FAILED" (unpaid) unless a test has set answerPaid, then "SUCCESS"; the exit dialog is
    /// dismissed at once ("CANCELLED"). Prints one line for each payment, dialog or page asked for.
    /// </summary>
    public class GamepayUnity
    {
        /// <summary>
        /// Only tests set this; the game never does.
        /// </summary>
        public static bool answerPaid = false;

        public static void initializeApp(object activity)
        {
        }

        public static void payOffLine(object activity, string code, string gameObject, string method)
        {
            Console.Out.WriteLine("[billing] pay {0} -> {1}", code, answerPaid ? "paid" : "unpaid");
            UnityPlayer.UnitySendMessage(gameObject, method, answerPaid ? "SUCCESS" : "FAILED");
        }

        public static void viewMoreGames(object activity)
        {
            Console.Out.WriteLine("[billing] more games page");
        }

        public static bool hasMoreGames()
        {
            return true;
        }

        public static bool hasExitUI()
        {
            return true;
        }

        public static void exitWithUI(object activity, string gameObject, string method)
        {
            Console.Out.WriteLine("[billing] exit dialog -> dismissed");
            UnityPlayer.UnitySendMessage(gameObject, method, "CANCELLED");
        }
    }
}
