/*
 * Shows a translated string in the sibling Text component, using that Text's initial content as
 * the translation key.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Language : MonoBehaviour {
    private Text displayedText;

    private string languageID = string.Empty;

    void OnEnable() {
        LinkTextComponent();
        // On the first enable without an identifier, whatever the Text currently shows becomes the
        // key and is replaced by its translation; later enables keep the stored key.
        if (languageID == string.Empty && displayedText.text != string.Empty) {
            SetIdentifier(displayedText.text);
        }
    }

    private void LinkTextComponent() {
        if (displayedText == null) {
            if (GetComponent<Text>() != null) {
                displayedText = GetComponent<Text>();
            } else {
                throw new Exception("Unable to find text component for! " + this);
            }
        }

    }
    public void SetIdentifier(string identifier) {
        languageID = identifier;
        Refresh();
    }

    public void Refresh() {
        LinkTextComponent();
        if (languageID != string.Empty) {
            try {
                displayedText.text = LanguageLoader.Instance.GetTranslation(languageID);
            } catch (Exception e) {
                throw new Exception("Unable to refresh translation: " + this + "\n" + e.Message);
            }
        }
    }

    /// <summary>
    /// Uses the translation as a format string, so "{0} gold" with 5 gives "5 gold". With no key or
    /// no linked Text it does nothing, whereas Refresh throws.
    /// </summary>
    public void Format(params object[] values)
    {
        if (languageID != string.Empty && displayedText != null)
        {
            displayedText.text = string.Format(LanguageLoader.Instance.GetTranslation(languageID), values);
        }
    }
}
