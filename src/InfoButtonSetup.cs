/*
 * Gives this object's button the info-button sprites on Awake, then removes this component.
 */
using UnityEngine;

public class InfoButtonSetup : MonoBehaviour
{
    private void Awake()
    {
        UiSpriteUtil.SetupButtonSprites(transform, DialogSpriteProvider.GetInfoBtn(), 0);

        Destroy(this);
    }
}
