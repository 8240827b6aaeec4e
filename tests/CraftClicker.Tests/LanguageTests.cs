/*
 * Tests LanguageLoader and the Language component on a Text. The table is read from a
 * semicolon-separated resource, with one column chosen by Application.systemLanguage at load time,
 * and Text keys are replaced by their translations. Malformed rows, duplicate keys, missing keys
 * and missing files are checked too. The loader and the system language are global, so every test
 * restores the language in finally and reloads the shipped table. A temporary CSV written under
 * Resources/Language in the output folder is always deleted there.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CraftClicker.Tests
{
    [Collection("Game")]
    public class LanguageTests
    {
        /// <summary>
        /// The resource path of the shipped table, given without a file extension.
        /// </summary>
        const string Shipped = "Language/Translation";

        [Fact]
        public void TextShowsItsKeyInGermanAndInTheOtherLanguage()
        {
            SystemLanguage system = Application.systemLanguage;
            try
            {
                // German is set before Reload, because the column is picked when the table loads.
                Application.systemLanguage = SystemLanguage.German;
                LanguageLoader.Instance.Reload(Shipped);
                GameObject label = new GameObject("Label");
                Text text = label.AddComponent<Text>();
                text.text = "popup_Quit";
                // Adding Language to an object whose Text holds a key replaces that key with its
                // translation.
                Language language = label.AddComponent<Language>();
                Assert.Equal("Möchtest du das Spiel beenden?", text.text);

                // the language is read when the table loads: a change shows after Reload
                Application.systemLanguage = SystemLanguage.French;
                // Refresh alone still shows German, because the column was fixed at the last
                // Reload.
                language.Refresh();
                Assert.Equal("Möchtest du das Spiel beenden?", text.text);
                LanguageLoader.Instance.Reload(Shipped);
                language.Refresh();
                // Any language other than German reads the other column, so French shows the
                // English text.
                Assert.Equal("Do you want to quit the game?", text.text);
            }
            finally
            {
                Application.systemLanguage = system;
                LanguageLoader.Instance.Reload(Shipped);
            }
        }

        [Fact]
        public void TableSkipsHeaderKeepsFirstOfDuplicatesAndBreaksLinesAtBr()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Language", "LanguageTests.csv");
            // The rows are a header, a key "first" given twice, and a row with an empty key. The
            // expected table skips the header and the empty key and keeps the first "first". Each
            // "<br>" becomes a newline.
            File.WriteAllText(file, "header;x;x\nfirst;one<br>two;one<br>two\nfirst;c;three\n;d;four\n");
            try
            {
                LanguageLoader.Instance.Reload("Language/LanguageTests");
                Assert.False(LanguageLoader.Instance.Contains("header"));
                Assert.False(LanguageLoader.Instance.Contains(""));
                Assert.Equal("one\ntwo", LanguageLoader.Instance.GetTranslation("first"));
                // A trailing carriage return on a looked-up key is ignored.
                Assert.Equal("one\ntwo", LanguageLoader.Instance.GetTranslation("first\r"));
            }
            finally
            {
                File.Delete(file);
                LanguageLoader.Instance.Reload(Shipped);
            }
        }

        [Fact]
        public void MissingKeyFileOrColumnThrows()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Language", "LanguageTests.csv");
            try
            {
                var missing = Assert.Throws<LanguageLoader.LanguageException>(() => LanguageLoader.Instance.GetTranslation("no_such_key"));
                Assert.Equal("Unable to find translation for translationID (no_such_key)", missing.Message);
                Language label = new GameObject("Label").AddComponent<Text>().gameObject.AddComponent<Language>();
                // An unknown key from SetIdentifier must fail with a message that starts "Unable
                // to refresh translation". Only the message is checked, not the exception type.
                Assert.StartsWith("Unable to refresh translation", Assert.ThrowsAny<Exception>(() => label.SetIdentifier("no_such_key")).Message);

                Assert.StartsWith("Unable to find language file!", Assert.Throws<LanguageLoader.LanguageException>(() => LanguageLoader.Instance.Reload("Language/NoSuchFile")).Message);
                // a row without its translations
                File.WriteAllText(file, "key;German;Other\nshort\n");
                // A row with fewer fields than the header fails the whole load.
                Assert.StartsWith("Unable to load language file!", Assert.Throws<LanguageLoader.LanguageException>(() => LanguageLoader.Instance.Reload("Language/LanguageTests")).Message);
                // After the failed load, the table counts as not initialized, so even Contains
                // throws.
                Assert.Equal("Translations have not been initialized!", Assert.Throws<LanguageLoader.LanguageException>(() => LanguageLoader.Instance.Contains("short")).Message);
            }
            finally
            {
                File.Delete(file);
                LanguageLoader.Instance.Reload(Shipped);
            }
        }
    }
}
