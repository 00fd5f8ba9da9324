/*
 * Cuts the dialog UI sprites from one sheet texture in Awake into static arrays: close-button
 * states, tab states, info-button states and two dropdown arrows. Callers such as
 * DropdownArrowSetup read them through static getters, so this Awake must run before theirs.
 */
using UnityEngine;

/*
 * ダイアログで使うスプライトを提供するスクリプト
 */

public class DialogSpriteProvider : MonoBehaviour
{
    // スプライトシートのテクスチャ
    [SerializeField] private Texture2D itsBaseTexture;

    /// <summary>
    /// Holds the four close-button tiles, each 64x64 along y 192.
    /// </summary>
    private static Sprite[] itsCloseBtnSprite = new Sprite[4];
    /// <summary>
    /// Holds four sliced 64x64 tab tiles along y 128, plus a fifth at (0,64).
    /// </summary>
    private static Sprite[] itsTabBtnSprite = new Sprite[5];
    /// <summary>
    /// Holds four 32x32 info tiles.
    /// </summary>
    private static Sprite[] itsInfoBtnSprite = new Sprite[4];
    /// <summary>
    /// Holds the dropdown arrow and the item checkmark.
    /// </summary>
    private static Sprite[] itsArrowSprite = new Sprite[2];

    // スクリプトの開始時にスプライトを切り出す
    private void Awake()
    {
        Rect theRect = new Rect(0f, 192f, 64f, 64f);
        Vector2 thePivot = new Vector2(0.5f, 0.5f);
        float thePixelsPerUnit = 200f;
        uint theExtrude = 0;
        SpriteMeshType theMeshType = SpriteMeshType.FullRect;
        Vector4 theBorder = new Vector4(16f, 16f, 16f, 16f);

        for (int theCount = 0; theCount < 4; theCount ++)
        {
            theRect.x = theCount * 64;
            itsCloseBtnSprite[theCount] = Sprite.Create(itsBaseTexture, theRect, thePivot, thePixelsPerUnit, theExtrude, theMeshType);
        }

        theRect.x = 0f;
        theRect.y = 128f;

        for (int theCount = 0; theCount < 4; theCount ++)
        {
            theRect.x = theCount * 64;
            // Tabs carry the 16-pixel border so they can stretch as sliced images. Close buttons
            // have no border.
            itsTabBtnSprite[theCount] = Sprite.Create(itsBaseTexture, theRect, thePivot, thePixelsPerUnit, theExtrude, theMeshType, theBorder);
        }

        theRect.x = 0f;
        theRect.y = 64f;
        itsTabBtnSprite[4] = Sprite.Create(itsBaseTexture, theRect, thePivot, thePixelsPerUnit, theExtrude, theMeshType, theBorder);

        theRect.x = 16f;
        theRect.y = 16f;
        theRect.width = 32f;
        theRect.height = 32f;

        for (int theCount = 0; theCount < 4; theCount ++)
        {
            // Each 32x32 info tile sits 16 pixels inside its 64-pixel cell: x is 16, 80, 144 or
            // 208 at y 16.
            theRect.x = 16 + (theCount * 64);
            itsInfoBtnSprite[theCount] = Sprite.Create(itsBaseTexture, theRect, thePivot, thePixelsPerUnit, theExtrude, theMeshType);
        }

        theRect.x = 86f;
        theRect.y = 86f;
        theRect.width = 20f;
        theRect.height = 20f;
        // Both arrows are 20x20 at y 86, at x 86 and x 150.
        itsArrowSprite[0] = Sprite.Create(itsBaseTexture, theRect, thePivot, thePixelsPerUnit, theExtrude, theMeshType);

        theRect.x = 150f;
        itsArrowSprite[1] = Sprite.Create(itsBaseTexture, theRect, thePivot, thePixelsPerUnit, theExtrude, theMeshType);
    }

    // 閉じるボタンのスプライトを得る
    public static Sprite[] GetCloseBtn()
    {
        return itsCloseBtnSprite;
    }

    // タブのスプライトを得る
    public static Sprite[] GetTabBtn()
    {
        return itsTabBtnSprite;
    }

    // 各ゲームの説明のスプライトを得る
    public static Sprite[] GetInfoBtn()
    {
        return itsInfoBtnSprite;
    }

    // ドロップダウンの矢印のスプライトを得る
    public static Sprite[] GetArrow()
    {
        return itsArrowSprite;
    }
}
