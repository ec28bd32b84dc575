using UnityEngine;

namespace Digger
{
    /// <summary>
    /// Base for a component the scene holds once; Instance finds it on first use and finds it again
    /// after the cached one has been destroyed.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Object.FindObjectOfType<T>();
                }
                return _instance;
            }
        }
    }
}
