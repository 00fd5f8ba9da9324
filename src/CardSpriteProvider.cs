///-----------------------------------------------------------------
///   Class:          CardSpriteProvider
///   Description:    カードスプライト読み込みクラス
///   Ver.No:         Unity2021.1.16f1
///-----------------------------------------------------------------

using UnityEngine;

/// <summary>
/// Cuts one card sheet texture into face, guide, back, holder, highlight, shadow and mark sprites,
/// and rebuilds them all when the chosen sheet changes. The getters hand out whatever the latest
/// MakeSprites call produced.
/// </summary>
public class CardSpriteProvider : MonoBehaviour
{
    /// <summary>
    /// Selectable sheets. Every sheet must share one pixel layout, because MakeSprites cuts each of
    /// them with the same fixed rectangles.
    /// </summary>
    [SerializeField] private Texture2D[] itsCardTextures;

    private Sprite[][] itsSuits;        // カード表面：配列[x][y], x=4色, y=13数値
    private Sprite[][] itsGuide;        // カード表面ガイド：各色"Aの上からKまで
    private Sprite itsBack;             // カード裏面
    private Sprite itsHolderN;          // ホルダー
    private Sprite itsHolderR;          // ホルダー赤枠
    private Sprite itsHighlight;          // ハイライト
    private Sprite itsShadow;           // 影
    /// <summary>
    /// Both mark arrays hold 12 entries, filled by indexes 0 to 11 in MakeSprites and read by
    /// GetMarkN and GetMarkR.
    /// </summary>
    private Sprite[] itsMarkN;          // 数値マーク
    private Sprite[] itsMarkR;          // 数値マーク赤枠

    /// <summary>
    /// Index of the sheet in use, read from PlayerPrefs in Awake and changed afterward only through
    /// SetTextureIndex.
    /// </summary>
    private int itsTextureIndex;
    private const string itsPrefsKey = "UserPrefs_CardTextureIndex";

    //-----------------------------------------------------------------------

    private void Awake()
    {
        // The arrays are allocated once here and MakeSprites refills the same slots, so Awake must
        // run before any getter or SetTextureIndex is used.
        itsSuits = new Sprite[4][]; // 4色
        itsSuits[0] = new Sprite[13];
        itsSuits[1] = new Sprite[13];
        itsSuits[2] = new Sprite[13];
        itsSuits[3] = new Sprite[13];

        itsGuide = new Sprite[4][]; // 4色
        itsGuide[0] = new Sprite[13];
        itsGuide[1] = new Sprite[13];
        itsGuide[2] = new Sprite[13];
        itsGuide[3] = new Sprite[13];

        itsMarkN = new Sprite[12];
        itsMarkR = new Sprite[12];

        // Falls back to sheet 0 when no preference has been saved.
        itsTextureIndex = PlayerPrefs.GetInt(itsPrefsKey, 0);
        MakeSprites(itsCardTextures[itsTextureIndex]);
    }

    //----------------------------------------------------------------------
    // テクスチャーからスプライトを分解して保持する。
    // SPRITE FROM TEXTUREで Create()でスプライトを作成。Offset=(0.5,0.5), PPU=200
    private void MakeSprites(Texture2D theBaseTexture)
    {
        Rect rct;
        int iy, x, y;
        Vector2 ofst = new Vector2(0.5f, 0.5f);
        // A 20-pixel border on each side, given only to the highlight and shadow sprites so their
        // edges keep their size when drawn sliced.
        Vector4 bdoff = new Vector4(20f, 20f, 20f, 20f);

        for (x = 0; x < 4; x++)         // 4色×13個
        {
            for (y = 0; y < 13; y++)
            {
                // Faces step 128 px right per number and 168 px down per suit, starting at y 860
                // with a 2 px left inset. For suit 1, number 2 the rect starts at (258, 692).
                rct = new Rect(((y * 128) + 2), (860 - (x * 168)), 118f, 162f);
                itsSuits[x][y] = Sprite.Create(theBaseTexture, rct, ofst, 200f, 0, SpriteMeshType.FullRect);
                // Guide strips use the same columns but a 64 px row pitch from y 290, so suit 3
                // starts at y 98.
                rct = new Rect(((y * 128) + 2), (290 - (x * 64)), 124f, 60f);
                itsGuide[x][y] = Sprite.Create(theBaseTexture, rct, ofst, 200f, 0, SpriteMeshType.FullRect);
            }
        }

        rct = new Rect(1666, 356, 118f, 162f);      // カード裏面
        itsBack = Sprite.Create(theBaseTexture, rct, ofst, 200f, 0, SpriteMeshType.FullRect);

        rct = new Rect(1794f, 860f, 118f, 162f);    // ホルダー赤枠
        itsHolderR = Sprite.Create(theBaseTexture, rct, ofst, 200f, 0, SpriteMeshType.FullRect);

        rct = new Rect(1794f, 692, 118f, 162f);     // ホルダー
        itsHolderN = Sprite.Create(theBaseTexture, rct, ofst, 200f, 0, SpriteMeshType.FullRect);

        rct = new Rect(1794f, 524, 118f, 162f);      // ハイライト
        itsHighlight = Sprite.Create(theBaseTexture, rct, ofst, 200f, 0, SpriteMeshType.FullRect, bdoff);

        rct = new Rect(1794f, 356f, 118f, 162f);      // 影
        itsShadow = Sprite.Create(theBaseTexture, rct, ofst, 200f, 0, SpriteMeshType.FullRect, bdoff);

        for (iy = 0; iy < 12; iy++)
        {
            // Marks run down a column from y 972 in 56 px steps, so index 11 lands at y 356.
            rct = new Rect(1922f, (972 - (iy * 56)), 50f, 50f);     // 赤枠 
            itsMarkR[iy] = Sprite.Create(theBaseTexture, rct, ofst, 200f, 0, SpriteMeshType.FullRect);

            rct = new Rect(1986f, (972 - (iy * 56)), 50f, 50f);     // 黒・無効
            itsMarkN[iy] = Sprite.Create(theBaseTexture, rct, ofst, 200f, 0, SpriteMeshType.FullRect);
        }
    }

    //--------------------------------------------------------------------
    public void SetTextureIndex(int theValue)
    {
        // Only an index below the array length is applied. Any other value changes nothing and
        // saves nothing.
        if (theValue < itsCardTextures.Length)
        {
            itsTextureIndex = theValue;

            MakeSprites(itsCardTextures[itsTextureIndex]);
            // Sprites are rebuilt before the broadcast, so CardTextureChanged handlers on this
            // object and its children already fetch the new sprites. A missing receiver is not an
            // error.
            BroadcastMessage("CardTextureChanged", SendMessageOptions.DontRequireReceiver);

            PlayerPrefs.SetInt(itsPrefsKey, itsTextureIndex);
        }
    }

    public int RefTextureIndex()
    {
        return itsTextureIndex;
    }

    public Sprite GetCardFace(int theIndexS, int theIndexN)
    {
        // theIndexS picks the suit row (0 to 3) and theIndexN picks the number (0 to 12). Values
        // outside these ranges throw.
        return itsSuits[theIndexS][theIndexN];
    }

    public Sprite GetCardGuide(int theIndexS, int theIndexN)
    {
        return itsGuide[theIndexS][theIndexN];
    }

    public Sprite GetCardBack()
    {
        return itsBack;
    }

    public Sprite GetHolderN()
    {
        return itsHolderN;
    }

    public Sprite GetHolderR()
    {
        return itsHolderR;
    }

    public Sprite GetHighlight()
    {
        return itsHighlight;
    }

    public Sprite GetShadow()
    {
        return itsShadow;
    }

    public Sprite GetMarkN(int theIndex)
    {
        return itsMarkN[theIndex];
    }

    public Sprite GetMarkR(int theIndex)
    {
        return itsMarkR[theIndex];
    }

}
