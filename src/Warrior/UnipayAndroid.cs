/*
 * Lazily created singleton that forwards payment, more-games and exit requests to a Java SDK class
 * through Unity's Android bridge. Calls that open UI fetch the current activity from UnityPlayer
 * and post the Java call to Android's UI thread, so they return before the work runs. Results for
 * billing and exit come back as Unity messages to the object and method the caller names. The two
 * Has queries call straight through and return the Java boolean.
 */
using UnityEngine;
namespace Warrior
{
    public class UnipayAndroid
    {
        static UnipayAndroid _instance = null;
        /// <summary>
        /// The Java class is looked up once, when the instance is created, and every call reuses
        /// it.
        /// </summary>
        AndroidJavaClass klass = new AndroidJavaClass ("com.belvitia.unipaysdk.GamepayUnity");
        public UnipayAndroid ()
        {

        }

        public static UnipayAndroid Instance
        {
            get
            {
                // Created on first access; every later access returns the same instance.
                if (_instance == null) {
                    _instance = new UnipayAndroid ();
                }
                return _instance;
            }
        }

        public void InitializeApp ()
        {
            AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
            AndroidJavaObject curActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
            // Java UI work has to run on the activity's UI thread rather than Unity's thread, so
            // the call is posted as a runnable.
            curActivity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
                klass.CallStatic ("initializeApp", curActivity);
            }));
        }

        public void DoBilling (string code, string gameObject, string runtimeScriptMethod)
        {
            AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
            AndroidJavaObject curActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
            curActivity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
                // gameObject and runtimeScriptMethod name the Unity object and method that receive
                // the billing result.
                klass.CallStatic ("payOffLine", curActivity, code, gameObject, runtimeScriptMethod);
            }));
        }

        public void ShowMoreGames ()
        {
            AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
            AndroidJavaObject curActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
            curActivity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
                klass.CallStatic ("viewMoreGames", curActivity);
            }));
        }

        /// <summary>
        /// Asked directly rather than on the UI thread, because the caller needs the answer now.
        /// </summary>
        public bool HasMoreGames ()
        {
            return klass.CallStatic<bool> ("hasMoreGames");
        }

        public bool HasExitUI ()
        {
            return klass.CallStatic<bool> ("hasExitUI");
        }

        /// <summary>
        /// Like DoBilling, the player's choice in the exit dialog comes back later as a Unity
        /// message to the named object and method.
        /// </summary>
        public void ExitWithUI (string gameObject, string runtimeScriptMethod)
        {
            AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
            AndroidJavaObject curActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
            curActivity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
                klass.CallStatic ("exitWithUI", curActivity, gameObject, runtimeScriptMethod);
            }));
        }
    }
}
