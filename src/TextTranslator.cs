/*
 * Fills the sibling Text component with the localized string for a configured key. In auto mode it
 * sets the text at Start and subscribes to locale changes, so the text follows them. When auto
 * mode is off, callers set the text through SetText.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Digger
{
    [RequireComponent(typeof(Text))]
    public class TextTranslator : MonoBehaviour {
        [SerializeField]
        string _localeKey = "UNDEFINED";
        [SerializeField]
        bool _autoMode = true;

        void Start()
        {
            if(_autoMode)
            {
                AutoUpdateText();
                Localization.OnLocaleChanged.AddListener(AutoUpdateText);
            }
        }

        void OnDestroy()
        {
            if(_autoMode)
            {
                // Mirrors the subscription made in Start; a destroyed component left on this
                // static event would still be invoked.
                Localization.OnLocaleChanged.RemoveListener(AutoUpdateText);
            }
        }

        public void SetText(string content)
        {
            GetComponent<Text>().text = content;
        }

        void AutoUpdateText()
        {            
            SetText(Localization.GetText(_localeKey));
        }
    }
}
