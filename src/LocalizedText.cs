/*
 * On Start, replaces the text of one component on this object with its translation, using the
 * current text as the lookup key. It checks HyphenationJpn first, then legacy UI Text, then
 * TextMeshProUGUI, and updates only the first one found.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    private void Start()
    {
        UpdateText();
    }

    public void UpdateText()
    {
        HyphenationJpn hyphenationJpn = GetComponent<HyphenationJpn>();
        if (hyphenationJpn != null)
        {
            hyphenationJpn.Text = Localization.Text(hyphenationJpn.Text);
            return;
        }
        Text text = GetComponent<Text>();
        if (text != null)
        {
            text.text = Localization.Text(text.text);
            return;
        }
        TextMeshProUGUI textMeshGUI = GetComponent<TextMeshProUGUI>();
        if (textMeshGUI != null)
        {
            textMeshGUI.text = Localization.Text(textMeshGUI.text);
            return;
        }
    }
}
