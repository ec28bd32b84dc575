/*
 * Counts a Text label up from zero to a target over _duration seconds after each SetTarget call,
 * then holds the target. A _duration of zero shows the target at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Digger
{
    public class UICounterText : MonoBehaviour
    {
        [SerializeField]
        float _duration;

        Text _text;

        int _target = 0;

        float _timer = 0f;

        void Start()
        {
            _text = GetComponent<Text>();
        }

        public void SetTarget(int target)
        {
            _target = target;
            _timer = 0;
        }

        void Update()
        {
            _timer += Time.deltaTime;
            if (_timer >= _duration)
            {
                _text.text = string.Format("{0}", _target);
            }
            else
            {
                // Example: halfway through with target 200, it shows 100.
                int count = (int)((_timer / _duration) * _target);
                _text.text = string.Format("{0}", count);
            }
        }

    }

}
