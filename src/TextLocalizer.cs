/*
 * On each enable, applies the localization manager's font to the sibling Text and fills it with
 * the string for key, in upper case when capitalize is set.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextLocalizer : MonoBehaviour
{
    /// <summary>
    /// Keeps values serialized under the older field name.
    /// </summary>
    [FormerlySerializedAs("localizationId")]
    public LocalizationKey key;
    public bool capitalize;

    private Text m_Text;

    private void OnEnable()
    {
        if (m_Text == null)
        {
            m_Text = GetComponent<Text>();
        }

        LocalizationManager _LocalizationManager = LocalizationManager.Instance;
        _LocalizationManager.UpdateTextFont(m_Text);

        string iString = _LocalizationManager.GetLocalizedString(key);

        // An empty or missing lookup leaves the Text's existing content.
        if (!string.IsNullOrEmpty(iString))
        {
            m_Text.text = capitalize ? iString.ToUpper() : iString;
        }
    }
}
