/*
 * Loads a semicolon-separated translation table from a Resources text asset once and serves
 * lookups by key from one shared instance. The first line of the table is skipped and column 0
 * holds the key. Which column is read depends on whether the system language is German. Contains
 * and GetTranslation throw until a load has completed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LanguageLoader {
    public class LanguageException : Exception {
        public LanguageException(string message) : base(message) { }
    }

    private static LanguageLoader _instance;
    public static LanguageLoader Instance { get { if (_instance == null) _instance = new LanguageLoader(); return _instance; } }

    private LanguageLoader() { }

    /// <summary>
    /// Load ignores further calls while this is true, and Reload clears it to read a file again. It
    /// is set only after the whole file was read.
    /// </summary>
    private bool loaded = false;

    private Dictionary<string, string> translations = new Dictionary<string, string>();

    public void Load(string fileName) {
        if (!loaded) {
            TextAsset file = Resources.Load<TextAsset>(fileName);
            if (file != null) {
                try {
                    String[] lines = file.text.Replace("\r", string.Empty).Split('\n');

                    // Get translation at Index depending on the system language
                    // If system language is German get column 1, otherwise column 2
                    String[] keyValue;
                    int languageIndex = 2;
                    if (Application.systemLanguage == SystemLanguage.German) {
                        languageIndex = 1;
                    }

                    // Starting at 1 skips the header row. On a non-German system, a line
                    // "TITLE;Titel;Title" maps TITLE to "Title". Blank lines give an empty key and
                    // are skipped, and a repeated key keeps its first value. A line with too few
                    // columns throws, which leaves loaded false.
                    for (int i = 1; i < lines.Length; i++) {
                        keyValue = lines[i].Split(';');
                        if (keyValue[0] != string.Empty && !translations.ContainsKey(keyValue[0])) {
                            translations.Add(keyValue[0], keyValue[languageIndex].Replace("<br>", "\n"));
                        }
                    }
                } catch (Exception e) {
                    throw new LanguageException("Unable to load language file!\n" + e.Message);
                }
            } else {
                throw new LanguageException("Unable to find language file! " + fileName);
            }
            loaded = true;
        }
    }

    public void Reload(string fileName) {
        loaded = false;
        translations.Clear();
        Load(fileName);
    }

    public bool Contains(string id) {
        if (loaded) {
            return translations.ContainsKey(id);
        }
        throw new LanguageException("Translations have not been initialized!");
    }

    public string GetTranslation(string id) {
        if (loaded) {
            // The table's lines lose their '\r' when loaded; an id taken from CRLF text may still
            // end in one, so it is stripped here as well.
            id = id.Replace("\r", string.Empty); // Fix for windows/linux.

            string translation = string.Empty;
            if (translations.TryGetValue(id, out translation)) return translation;
            else {
                throw new LanguageException("Unable to find translation for translationID (" + id + ")");
            }
        }
        throw new LanguageException("Translations have not been initialized!");
    }
}
