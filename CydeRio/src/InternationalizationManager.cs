/*
 * Loads a tab-separated translation table from a serialized text asset into a static dictionary
 * keyed by language and key. It also picks the language to use from a saved preference, the system
 * language, or English. Awake passes the asset text to Import, which fills the dictionary and the
 * list of header languages once per process. Language caches its choice and checks it against that
 * list, so Import must run before Language is first read, or every language falls back to English.
 * GetString joins Language and a key through CreateKey to look up text.
 */
using System.Collections.Generic;
using UnityEngine;

public class InternationalizationManager : MonoBehaviour
{
    [SerializeField]
    private TextAsset i18n;
    
    /// <summary>
    /// Awake runs before Start on objects loaded together, so LocalizedText components that read in
    /// Start find the table already filled.
    /// </summary>
    public void Awake()
    {
        Import(i18n.text);
    }
    
    /// Language code of the system language (mostly ISO-639-1, http://en.wikipedia.org/wiki/ISO_639-1_language_matrix), "en" if unsupported.
    ///  "zh-Hans" Simplified Chinese, "zh-Hant" Traditional Chinese
    public static string GetSystemLanguage()
    {
        // Chinese and ChineseSimplified share the simplified code, and any system language not
        // listed here becomes "en".
        switch( Application.systemLanguage )
        {
        case SystemLanguage.French:
            return "fr";
        case SystemLanguage.Italian:
            return "it";
        case SystemLanguage.German:
            return "de";
        case SystemLanguage.Spanish:
            return "es";
        case SystemLanguage.Dutch:
            return "nl";
        case SystemLanguage.Swedish:
            return "sv";
        case SystemLanguage.Danish:
            return "da";
        case SystemLanguage.Norwegian:
            return "no";
        case SystemLanguage.Finnish:
            return "fi";
        case SystemLanguage.Czech:
            return "cs";
        case SystemLanguage.Greek:
            return "gr";
        case SystemLanguage.Portuguese:
            return "pt";
        case SystemLanguage.Russian:
            return "ru";
        case SystemLanguage.Japanese:
            return "ja";
        case SystemLanguage.Korean:
            return "ko";
        case SystemLanguage.ChineseSimplified:
        case SystemLanguage.Chinese:
            return "zh-Hans";
        case SystemLanguage.ChineseTraditional:
            return "zh-Hant";
        default:
            return "en";
        }
    }
    
    /// <summary>
    /// Holds the language codes read from the header row by Import; Language treats any code
    /// outside this list as unavailable.
    /// </summary>
    private static List<string> _languages = new List<string>();
    
    /// <summary>
    /// Cached result of Language; null means it must be resolved again, which the setter forces.
    /// </summary>
    private static string _language;

    public static Dictionary<string, string> Translations {
        get { return _translations; }
    }

    private static string SavedLanguage {
        // With no stored preference this returns null, which Language treats like an empty value.
        get { return PlayerPrefs.GetString("InternationalizationManager_SavedLanguage", null); }
        set { PlayerPrefs.SetString("InternationalizationManager_SavedLanguage", value); }
    }

    public static string Language
    {
        get
        {
            // Example: with no stored value, a Traditional Chinese system and a header with en and
            // zh-Hans, the code zh-Hant is not in the list, so it becomes zh-Hans.
            if (_language == null)
            {
                _language = SavedLanguage;

                if (string.IsNullOrEmpty(_language))
                {
                    _language = GetSystemLanguage();
                }

                if (_languages.Contains(_language) == false)
                {
                    // HACK: There is no Traditioal Chinese localization. Therefore we just fallback on Simplified Chinese.
                    if (_language.Equals("zh-Hant") && _languages.Contains("zh-Hans"))
                    {
                        _language = "zh-Hans";
                    }
                    else
                    {
                        _language = "en";
                    }
                }
            }

            return _language;
        }
        set {
            // Any code is stored, but clearing the cache makes the next read check it against the
            // imported languages, so an unknown code resolves to en or zh-Hans.
            SavedLanguage = value;
            _language = null;
        }
    }

    private static Dictionary<string, string> _translations = null;

    public static void Import(string text)
    {
        // Because the dictionary is created before the line-count check, a text with fewer than
        // two lines still blocks every later import.
        if (_translations != null)
        {
            return;
        }

        _translations = new Dictionary<string, string>();

        const char newLine = '\n';
        // Splitting only on \n leaves a trailing \r on each line of a CRLF file; the header check
        // and the Trim calls below deal with it.
        string[] lines = text.Split(newLine);
        int numLines = lines.Length;

        if (numLines < 2)
        {
            Debug.Log("InternationalizationManager Import: Error less then 2 Lines");
            return;
        }
        
        // Column 1 holds the key and each column from 3 onward holds one language; columns 0 and 2
        // are not read.
        int keyColumn = 1;
        int firstTranslationColumn = 3;

        const char c_splitter = '\t'; // tab-separated

        string[] headerCells = lines[0].Split(c_splitter);
        // A header cell that is empty or only the \r left by a CRLF ending is not added as a
        // language.
        for (int i = firstTranslationColumn; i < headerCells.Length; i++)
        {
            var language = headerCells[i];
            if (string.IsNullOrEmpty(language) == false && "\r".Equals(language) == false)
            {
                language = language.Trim();
                _languages.Add(language);
            }
        }
        
        // Every row, header included, is read, and each non-empty cell in a language column
        // becomes one entry.
        for (int j = 0; j < lines.Length; j++)
        {
            string line = lines[j];
            string[] cells = line.Split(c_splitter);

            for (int i = firstTranslationColumn; i < cells.Length; i++)
            {
                // The loop body only runs for rows with at least four cells, so cells[1] exists;
                // an empty key skips every column of the row.
                string key = cells[keyColumn];
                
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                string language = headerCells[i].Trim();
                string translation = cells[i].Trim();
                
                if (string.IsNullOrEmpty(translation) == false)
                {
                    // Remove double quotes from beginning and end.
                    // This is what Excel does when wrapping the strings with a comma inside with "".
                    const string t_doubleQuotes = "\"";
                    // Example: ""Hi, you"" loses two quote characters on each side and becomes Hi,
                    // you; a single surrounding pair is handled next.
                    if (translation.StartsWith(t_doubleQuotes + t_doubleQuotes) && 
                        translation.EndsWith(t_doubleQuotes + t_doubleQuotes))
                    {
                        translation = translation.Substring(2, translation.Length - 4);
                    }
                    else if (translation.StartsWith(t_doubleQuotes) && translation.EndsWith(t_doubleQuotes))
                    {
                        translation = translation.Substring(1, translation.Length - 2);
                    }
                    // In worst case the text contained double double quotes.
                    // These shouldn't be there so replace "" with just ".
                    translation = translation.Replace("\"\"", "\"");
                    
                    // Turns the two characters backslash and n written in the sheet into a real
                    // line break, and any \r left over into a line break as well.
                    translation = translation.Replace(@"\n", "\n");
                    translation = translation.Replace("\r", "\n");
                    translation = translation.Replace("…", "...");

                    string translationKey = CreateKey(language, key);
                    // Add throws if the same language and key pair occurs twice.
                    _translations.Add(translationKey, translation);
                }
            }
        }
    }

    public static string CreateKey(string language, string key)
    {
        // Example: language "de" and key "title" give "de###title".
        return language + "###" + key;
    }

    public static string GetString(string key)
    {
        // Reading Language here resolves and caches it on first use.
        string translationKey = CreateKey(Language, key);
        if ((_translations != null) && _translations.ContainsKey(translationKey))
        {
            return _translations[translationKey];
        }

        Debug.LogWarning("InternationalizationManager GetString could not found key=" + translationKey + " in translations=" + _translations);
        // A missing entry yields the joined key wrapped in ###, such as ###en###title###, so the
        // gap shows in the UI.
        return "###" + translationKey + "###";
    }
}
