/*
 * Hides its own game object once its accumulated frame time reaches the configured duration in
 * seconds.
 */
using UnityEngine;

namespace Digger
{
    public class Title : MonoBehaviour {

        [SerializeField]
        float _duration;
        float _timer;

        void Update ()
        {
            _timer += Time.deltaTime;
            if(_timer >= _duration)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
