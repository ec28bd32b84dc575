// Stands in for the Java class com.unity3d.player.UnityPlayer of Unity's Android player (and its activity).
namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static UnityPlayerActivity currentActivity = new UnityPlayerActivity();

        /// <summary>
        /// Like the Java side: the message reaches GameObject.SendMessage at the next frame.
        /// </summary>
        public static void UnitySendMessage(string gameObject, string method, string message)
        {
            UnityEngine.EngineHost.PostMessage(gameObject, method, message);
        }
    }

    /// <summary>
    /// The game's activity; there is one thread here, so the UI thread's work runs at once.
    /// </summary>
    public class UnityPlayerActivity
    {
        public void runOnUiThread(UnityEngine.AndroidJavaRunnable r)
        {
            r();
        }
    }
}
