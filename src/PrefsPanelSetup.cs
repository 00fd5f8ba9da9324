using UnityEngine;

public class PrefsPanelSetup : MonoBehaviour
{
    private void Awake()
    {
        Transform       myTransform         =transform;
        // These results are discarded; the calls are kept only for their effect.
        DialogSpriteProvider.GetInfoBtn();
        DialogSpriteProvider.GetArrow();

        UiSpriteUtil.SetupButtonS(myTransform.Find("CloseButton"), DialogSpriteProvider.GetCloseBtn(), 0);

        Destroy(this);
    }
}
