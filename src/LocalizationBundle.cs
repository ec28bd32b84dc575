/*
 * Parses a flat string array from the Inspector into Localization.Locales on Awake, so it has to
 * run before any GetText call that needs these strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Digger
{
    public class LocalizationBundle : MonoBehaviour
    {

        [SerializeField]
        private string[] _translations;

        // Methods

        private void Awake()
        {
            // Layout: element 0 is the language count N, the next N are SystemLanguage names, then
            // records of key, pair count P and P pairs of language index and text. E.g.
            // ["2","English","French","HELLO","2","0","Hi","1","Salut"] stores HELLO for English
            // and French, and index then moves from 3 to 9, the array end.
            int languagesCount = int.Parse(_translations[0]);
            string[] languageNames = new string[languagesCount];
            Array.Copy(_translations, 1, languageNames, 0, languagesCount);
            int index = 1 + languagesCount;
            while (index < _translations.Length)
            {
                string key = _translations[index];
                int pairCount = int.Parse(_translations[index + 1]);
                for (int i = 0; i < pairCount; i++)
                {
                    string langString = languageNames[int.Parse(_translations[index + 2 + 2 * i])];
                    string languageTranslation = _translations[index + 2 + (2 * i) + 1];
                    // A name that is not a SystemLanguage member makes Enum.Parse throw, and bad
                    // counts throw from int.Parse or indexing, ending the parse there.
                    SystemLanguage sysLanguage = (SystemLanguage) Enum.Parse(typeof(SystemLanguage), langString);
                    if (!Localization.Locales.ContainsKey(sysLanguage))
                    {
                        Localization.Locales[sysLanguage] = new Dictionary<string, string>();
                    }
                    // Empty texts are skipped, but the language table is still created, so GetText
                    // returns the UNLOCALIZED text for that key; a repeated key overwrites the
                    // earlier text.
                    if (languageTranslation.Length > 0)
                    {
                        Localization.Locales[sysLanguage][key] = languageTranslation;
                    }
                }
                index += 2 + (pairCount * 2);
            }
        }

        // Properties
        public string[] Records
        {
            get { return _translations; }
            set
            {
                _translations = value;
            }
        }

        // Unity methods

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
