/*
 * Fills a UI Text on the same object with a prefix, the translation of a key and a suffix, once at
 * Start; UpdateText can be called again after the language changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    [SerializeField]
    private string _prefix = string.Empty;
    [SerializeField]
    private string _key = string.Empty;
    [SerializeField]
    private string _suffix = string.Empty;

    private Text _text = null;

	void Start()
    {
        _text = GetComponent<Text>();
        UpdateText();
    }

    public void UpdateText()
    {
        // Needs both a Text component and a non-empty key; otherwise it only logs a warning and
        // leaves the text unchanged.
        if (_text != null && !string.IsNullOrEmpty(_key))
        {
            string translation = _prefix;
            translation += InternationalizationManager.GetString(_key);
            translation += _suffix;
            _text.text = translation;
        }
        else
        {
            Debug.LogWarning("LocalizedText UpdateText() could not set text key=" + _key + " to " + _text);
        }
    }
}
