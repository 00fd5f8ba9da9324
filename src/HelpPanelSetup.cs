/*
 * Sets up the help panel's sprites on Awake. The four page buttons get the tab-button sprites, the
 * two line images get element 4 of that same set and the close button gets the close-button
 * sprites. The component then removes itself, so this runs once per object.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpPanelSetup : MonoBehaviour
{
    private void Awake()
    {
        Transform       myTransform         =transform;
        Sprite[]        myTabSprite         =DialogSpriteProvider.GetTabBtn();

        UiSpriteUtil.SetupButtonSprites(myTransform.Find("Page1Button"), myTabSprite, 0);
        UiSpriteUtil.SetupButtonSprites(myTransform.Find("Page2Button"), myTabSprite, 0);
        UiSpriteUtil.SetupButtonSprites(myTransform.Find("Page3Button"), myTabSprite, 0);
        UiSpriteUtil.SetupButtonSprites(myTransform.Find("Page4Button"), myTabSprite, 0);

        // The line images read element 4 of the tab sprite array, so that array needs at least
        // five entries.
        myTransform.Find("LineImageL").GetComponent<Image>().sprite
                                        =myTabSprite[4];
        myTransform.Find("LineImageR").GetComponent<Image>().sprite
                                        =myTabSprite[4];
        UiSpriteUtil.SetupButtonSprites(myTransform.Find("CloseButton"), DialogSpriteProvider.GetCloseBtn(), 0);

        Destroy(this);
    }
}
