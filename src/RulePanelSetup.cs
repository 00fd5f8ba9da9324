/*
 * On Awake gives the close button its close-button sprites and the line image element 4 of the tab
 * sprite set, the same element the help panel uses for its lines, then removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class RulePanelSetup : MonoBehaviour
{
    private void Awake()
    {
        Transform       myTransform         =transform;

        UiSpriteUtil.SetupButtonSprites(myTransform.Find("CloseButton"), DialogSpriteProvider.GetCloseBtn(), 0);

        myTransform.Find("LineImage").GetComponent<Image>().sprite
                                        =DialogSpriteProvider.GetTabBtn()[4];

        Destroy(this);
    }
}
