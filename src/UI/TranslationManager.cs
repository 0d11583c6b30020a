using System.Collections.Generic;
using UnityEngine;
using DalreLor.MyCiv;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// Holds the translation table: one column of texts per language code, looked up by key.
    /// </summary>
    public class TranslationManager : MonoBehaviour
    {
        /// <summary>
        /// Flag images, each named after its language code.
        /// </summary>
        public List<Sprite> flags = new List<Sprite>();

        /// <summary>
        /// Language codes in the order of the table's columns.
        /// </summary>
        private List<string> _languages;

        private Dictionary<string, string[]> _texts;

        /// <summary>
        /// Loads Resources "Translations/World" unless a table was already loaded, so the menu can
        /// translate in its Start.
        /// </summary>
        void Awake()
        {
            if (_texts == null)
            {
                Object file = Resources.Load("Translations/World");
                if (file != null)
                {
                    LoadFromString(file.ToString());
                }
            }
        }

        /// <summary>
        /// Replaces the table with a tab-separated one: a "key" line with the language codes, then
        /// one line per key with its text in each language.
        /// </summary>
        public void LoadFromString(string text)
        {
            _languages = new List<string>();
            _texts = new Dictionary<string, string[]>();
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string[] cells = lines[i].TrimEnd('\r').Split('\t');
                if (i == 0)
                {
                    for (int c = 1; c < cells.Length; c++)
                    {
                        _languages.Add(cells[c].Trim());
                    }
                }
                else if (cells[0].Length > 0)
                {
                    _texts[cells[0]] = cells;
                }
            }
        }

        /// <summary>
        /// Text of the key in the current language (Global.worldParam.language).
        /// </summary>
        public string GetTranslation(string key)
        {
            return GetTranslation(Global.worldParam.language, key);
        }

        /// <summary>
        /// Text of the key in the given language, or null when the key, the language or the cell is
        /// missing or empty.
        /// </summary>
        public string GetTranslation(string lang, string key)
        {
            string[] cells;
            if (_texts == null || key == null || !_texts.TryGetValue(key, out cells))
            {
                return null;
            }
            int col = _languages.IndexOf(lang) + 1;
            if (col <= 0 || col >= cells.Length || cells[col].Length == 0)
            {
                return null;
            }
            return cells[col];
        }

        /// <summary>
        /// Flag of the language; a blank sprite named after it when no image is set.
        /// </summary>
        public Sprite GetFlag(string lang)
        {
            Sprite flag = flags.Find(f => f != null && f.name == lang);
            if (flag == null)
            {
                flag = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                flag.name = lang;
                flags.Add(flag);
            }
            return flag;
        }
    }
}
