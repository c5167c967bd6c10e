// Stand-in for Fungus's Localization and ILocalizable: a CSV (Key, Description, Standard, then one column
// per language code) read from a TextAsset; strings looked up by id in the active language.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Fungus
{
    public interface ILocalizable
    {
        string GetStandardText();
        void SetStandardText(string standardText);
        string GetDescription();
        string GetStringId();
    }

    public class Localization : MonoBehaviour
    {
        [SerializeField] protected TextAsset localizationFile;
        [SerializeField] protected string activeLanguage = "";

        // The Localization that loaded last answers GetLocalizedString.
        static Localization current;

        // id -> language code -> text; the Standard column is stored under "".
        readonly Dictionary<string, Dictionary<string, string>> table = new Dictionary<string, Dictionary<string, string>>();
        TextAsset loadedFile;
        bool loaded;

        static Localization()
        {
            Engine.Resetting += () => current = null;
            // As Fungus does, a newly loaded scene is put in the active language.
            Engine.SceneLoaded += () => { if (current != null) current.Translate(); };
        }

        public virtual string ActiveLanguage { get { return activeLanguage; } }

        void OnEnable()
        {
            Load();
            current = this;
        }

        void OnDisable()
        {
            if (current == this) current = null;
        }

        public static string GetLocalizedString(string stringId)
        {
            if (current == null || stringId == null) return null;
            current.Load();
            return current.Lookup(stringId, current.activeLanguage);
        }

        public virtual void SetActiveLanguage(string languageCode, bool forceUpdateSceneText = false)
        {
            languageCode = languageCode ?? "";
            Load();
            if (languageCode == activeLanguage && !forceUpdateSceneText) return;
            activeLanguage = languageCode;
            Translate();
        }

        void Translate()
        {
            Load();
            foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
            {
                if (!(behaviour is ILocalizable localizable)) continue;
                string text = Lookup(localizable.GetStringId(), activeLanguage);
                if (text != null) localizable.SetStandardText(text);
            }
        }

        string Lookup(string stringId, string languageCode)
        {
            if (stringId == null || !table.TryGetValue(stringId, out var texts)) return null;
            if (!string.IsNullOrEmpty(languageCode) && texts.TryGetValue(languageCode, out string text) && text != "")
                return text;
            return texts[""];
        }

        // Reads the CSV again whenever the file changed (the host may set it after Awake).
        void Load()
        {
            if (loaded && ReferenceEquals(loadedFile, localizationFile)) return;
            loaded = true;
            loadedFile = localizationFile;
            table.Clear();
            if (localizationFile == null) return;
            List<List<string>> rows = ParseCsv(localizationFile.text);
            if (rows.Count == 0) return;
            List<string> header = rows[0];
            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                if (row.Count < 3 || row[0] == "") continue;
                var texts = new Dictionary<string, string>();
                texts[""] = row[2];
                for (int c = 3; c < row.Count && c < header.Count; c++) texts[header[c]] = row[c];
                table[row[0]] = texts;
            }
        }

        static List<List<string>> ParseCsv(string csv)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < csv.Length; i++)
            {
                char c = csv[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < csv.Length && csv[i + 1] == '"') { field.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else field.Append(c);
                    continue;
                }
                if (c == '"') { quoted = true; any = true; }
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); any = true; }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n') i++;
                    if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
                    row = new List<string>();
                    field.Clear();
                    any = false;
                }
                else { field.Append(c); any = true; }
            }
            if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
            return rows;
        }
    }
}
