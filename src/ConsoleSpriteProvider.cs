/*
 * Cuts sprites from one sheet texture in Awake and stores them in static arrays. The arrays hold
 * the console bar and window, the 48 console button sprites (12 buttons with 4 states each) and 9
 * dialog sprites. Callers read them through the static getters, which return the shared arrays, so
 * their entries stay null until Awake has run.
 */
using UnityEngine;

/*
 * コンソールおよびダイアログで使うスプライトを提供するスクリプト
 */

public class ConsoleSpriteProvider : MonoBehaviour
{
    // スプライトシートのテクスチャ
    [SerializeField] private Texture2D itsBaseTexture;

    // コンソールのスプライト 0:バー 1:ウィンドウ
    private static Sprite[] itsConsoleSprite = new Sprite[2];
    // コンソールのボタンのスプライト
    private static Sprite[] itsButtonSprites = new Sprite[12 * 4];

    // ダイアログのボタンのスプライト  [0-7:回転ボタン 8:ウィンドウ]
    private static Sprite[] itsDialogSprites = new Sprite[9];

    // スクリプトの開始時にスプライトを切り出す
    private void Awake()
    {
        // Button tiles are 48x48. Every sprite here uses 200 pixels per unit and a centered pivot.
        Rect theRect = new Rect(464f, 0f, 48f, 48f);
        Vector2 thePivot = new Vector2(0.5f, 0.5f);
        float thePixelsPerUnit = 200f;
        uint theExtrude = 0;
        SpriteMeshType theMeshType = SpriteMeshType.FullRect;
        Vector4 theBorder = new Vector4(16f, 16f, 16f, 16f);

        for (int theCountV = 0; theCountV < 12; theCountV ++)
        {
            // Buttons wrap after six columns. Buttons 0 to 5 start at y 464 and buttons 6 to 11 at
            // y 272, with their four states stacked downward.
            theRect.x = (theCountV % 6) * 48;

            for (int theCountH = 0; theCountH < 4; theCountH ++)
            {
                int theIndex = theCountV * 4 + theCountH;
                // For example, theCountV 7 and theCountH 2 give x = (7%6)*48 = 48, y = 272 - 96 =
                // 176 and index 30.
                theRect.y = ((theCountV < 6) ? 464 : 272) - (theCountH * 48);
                itsButtonSprites[theIndex] = Sprite.Create(itsBaseTexture, theRect, thePivot, thePixelsPerUnit, theExtrude, theMeshType);
                itsButtonSprites[theIndex].name = "Test_" + theIndex;
            }
        }

        theRect.x = 0f;
        theRect.y = 0f;
        theRect.width = 64f;
        theRect.height = 64f;
        // The 16-pixel border on all sides lets the 64x64 bar and window stretch as sliced images.
        // The bar is at (0,0) and the window at (64,0).
        itsConsoleSprite[0] = Sprite.Create(itsBaseTexture, theRect, thePivot, thePixelsPerUnit, theExtrude, theMeshType, theBorder);

        theRect.x = 64f;
        itsConsoleSprite[1] = Sprite.Create(itsBaseTexture, theRect, thePivot, thePixelsPerUnit, theExtrude, theMeshType, theBorder);

        theRect.width = 32f;
        theRect.height = 32f;

        for (int theCountV = 0; theCountV < 2; theCountV ++)
        {
            // The eight 32x32 dialog sprites sit in two rows at y 480 and 448, with x running from
            // 384 to 480.
            theRect.y = 480 - (theCountV * 32);

            for (int theCountH = 0; theCountH < 4; theCountH ++)
            {
                int theIndex = theCountV * 4 + theCountH;
                theRect.x = 384 + (theCountH * 32);
                itsDialogSprites[theIndex] = Sprite.Create(itsBaseTexture, theRect, thePivot, thePixelsPerUnit, theExtrude, theMeshType);
            }
        }

        theRect.x = 384f;
        theRect.y = 320f;
        theRect.width = 128f;
        theRect.height = 128f;
        // Index 8 is the 128x128 dialog window at (384,320).
        itsDialogSprites[8] = Sprite.Create(itsBaseTexture, theRect, thePivot, thePixelsPerUnit, theExtrude, theMeshType);
    }

    // コンソールのスプライトを得る
    public static Sprite[] GetConsole()
    {
        // Returns the shared array itself, so any change by a caller affects every user.
        return itsConsoleSprite;
    }

    // ボタンのスプライトを得る
    public static Sprite[] GetButtons()
    {
        return itsButtonSprites;
    }

    // ダイアログのスプライトを得る
    public static Sprite[] GetDialog()
    {
        return itsDialogSprites;
    }
}
