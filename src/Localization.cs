/*
 * Keeps every language's string table in a static map that LocalizationBundle fills, and resolves
 * keys for the current language, which starts as simplified Chinese. SetLocale switches the
 * language and fires OnLocaleChanged so listeners can refresh their text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Events;

namespace Digger
{
    public class Localization
    {
        [DllImport("__Internal")]
        private static extern string GetCurrentLanguage();

        public static Dictionary <SystemLanguage, Dictionary<string, string>> Locales = new Dictionary<SystemLanguage, Dictionary<string, string>>();
        public static UnityEvent OnLocaleChanged = new UnityEvent();
        private static SystemLanguage _curLang = SystemLanguage.ChineseSimplified;

        public static void SetLocale(SystemLanguage lang)
        {
            _curLang = lang;
            OnLocaleChanged.Invoke();
        }

        /// <summary>
        /// The key is uppercased before lookup, so table keys must be stored in upper case; a
        /// missing language or key gives "UNLOCALIZED (key)" with the key as passed, never null.
        /// </summary>
        public static string GetText(string key)
        {
            string keyToUpper = key.ToUpper();
            Dictionary<string, string> localeData = Locales.ContainsKey(_curLang) ? Locales[_curLang] : null;
            if (localeData == null)
            {
                return string.Format("UNLOCALIZED ({0})", key);
            }
            if (localeData.ContainsKey(keyToUpper))
            {
                return localeData[keyToUpper];
            }
            return string.Format("UNLOCALIZED ({0})", key);
        }

        public static bool IsCurrentLocale(SystemLanguage lang)
        {
            return lang.Equals(_curLang);
        }

        /// <summary>
        /// Generic Chinese maps to simplified, both Chinese variants pass through, and every other
        /// system language falls back to English.
        /// </summary>
        public static SystemLanguage GetSystemLanguage()
        {
            SystemLanguage lang = Application.systemLanguage;
            if (lang == SystemLanguage.Chinese)
            {
                return SystemLanguage.ChineseSimplified;
            }
            if (lang != SystemLanguage.ChineseSimplified && lang != SystemLanguage.ChineseTraditional)
            {
                return SystemLanguage.English;
            }
            return lang;
        }
    }
}
