/*
 * Gives the child close button its close-button sprites on Awake, then removes this component.
 */
using UnityEngine;

public class PrefsPanelSetup : MonoBehaviour
{
    private void Awake()
    {
        UiSpriteUtil.SetupButtonSprites(transform.Find("CloseButton"), DialogSpriteProvider.GetCloseBtn(), 0);

        Destroy(this);
    }
}
