using UnityEngine;
using UnityEngine.UI;

public class UiSliderSwitcher : MonoBehaviour
{
    private Slider itsSlider;

    // Looked up on first use, since callers may switch a slider whose object has not woken yet.
    public void SetInteractable(bool theValue)
    {
        if (!itsSlider)
        {
            itsSlider = GetComponent<Slider>();
        }
        itsSlider.interactable = theValue;
    }
}
