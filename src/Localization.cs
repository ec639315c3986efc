/*
 * Lazily created singleton that holds translation tables per group and looks strings up by group
 * and key. Load reads one JSON object of string pairs per group from Resources under the saved
 * language. It then raises onUpdateLocalization so listeners can refresh their text. Translate
 * returns only the fallback until Load has run.
 */
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json;

namespace Privatro.Brivinia
{
    public class Localization
    {
        private static Localization m_instance;

        private Dictionary<string, Dictionary<string, string>> m_data;
        /// <summary>
        /// Group names. Each one is both the lookup group and the resource file name.
        /// </summary>
        private string[] m_files = new string[] {
            "Options",
            "Interface",
            "Messages",
            "Dialogues",
            "Cowboys",
            "Quests"
        };

        public static Localization Use
        {
            get
            {
                if (m_instance == null) m_instance = new Localization();

                return m_instance;
            }
            private set
            {
                m_instance = value;
            }
        }

        public string Translate(string group, string key)
        {
            try
            {
                // A missing group or key, a null key, or tables not yet loaded all throw here and
                // fall back to "Missing".
                return m_data[group][key];
            }
            catch
            {
                return "Missing";
            }
        }

        public void Load()
        {
            // Replaces all tables, so switching language drops the strings of the previous one.
            m_data = new Dictionary<string, Dictionary<string, string>>();

            foreach (string file in m_files)
            {
                try
                {
                    // A missing resource or bad JSON skips only that group, whose lookups then
                    // return "Missing".
                    m_data.Add(file, JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>($"Translations/{Options.Use.saveData.currentLanguage}/{file}").text));
                }
                catch { continue; }
            }

            if (this.onUpdateLocalization != null) onUpdateLocalization();
        }

        public delegate void UpdateLocalizationHandler();
        public event UpdateLocalizationHandler onUpdateLocalization;
    }
}
