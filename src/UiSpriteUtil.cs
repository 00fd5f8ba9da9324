using UnityEngine;
using UnityEngine.UI;

public class UiSpriteUtil
{
    /// <summary>
    /// Four sprites from theIndex on: normal for the Image, then highlighted, pressed and disabled
    /// for the Button's sprite swap.
    /// </summary>
    public static void SetupButtonSprites(Transform theButton, Sprite[] theSprites, int theIndex)
    // ボタンのスプライトを4状態まとめて設定
    {
        theButton.GetComponent<Image>().sprite = theSprites[theIndex];

        Button theSelectable = theButton.GetComponent<Button>();
        SpriteState theState = theSelectable.spriteState;
        theState.highlightedSprite = theSprites[theIndex + 1];
        theState.pressedSprite = theSprites[theIndex + 2];
        theState.disabledSprite = theSprites[theIndex + 3];
        theSelectable.spriteState = theState;
    }
}
