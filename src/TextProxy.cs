using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stands for the Text on this object, so callers set a label without knowing its component.
/// </summary>
public class TextProxy : MonoBehaviour
{
    private Text itsText;

    public string text
    {
        set { RefText().text = value; }
    }

    private Text RefText()
    {
        if (!itsText)
        {
            itsText = GetComponent<Text>();
        }
        return itsText;
    }
}
