using UnityEngine;
using UnityEngine.UI;

public class UiButtonSwitcher : MonoBehaviour
{
    private Button itsButton;

    // Looked up on first use, since callers may switch a button whose object has not woken yet.
    public void SetInteractable(bool theValue)
    {
        if (!itsButton)
        {
            itsButton = GetComponent<Button>();
        }
        itsButton.interactable = theValue;
    }
}
