/*
 * Builds shared message sprites on Awake. It makes a white copy of an alpha texture through
 * AlphaTextureUtil and cuts it into four static sets: eight game-type labels, four text pieces,
 * ten digits and three greetings. The static getters return these arrays themselves. Callers
 * should use them after this Awake has run, because until then every entry is null.
 */
using UnityEngine;

public class MsgSpriteProvider : MonoBehaviour
{
    [SerializeField]
    private Texture2D   itsAlphaTexture;

    //------------------------------------------------------------------------------------

    private static Sprite[]  itsGameTypeSprites =new Sprite[8];
    private static Sprite[]  itsTextSprites     =new Sprite[4];
    private static Sprite[]  itsDigitSprites    =new Sprite[10];
    private static Sprite[]  itsGreetingSprites =new Sprite[3];

    //------------------------------------------------------------------------------------

    private void Awake()
    {
        Texture2D   myWhiteTexture =AlphaTextureUtil.MakeWhiteTexture(itsAlphaTexture);

        Rect        myRect;
        Vector2     myPivot   =new Vector2(0.5f, 0.5f);
        float       myRate    =100;
        uint        myExtrude =0;
        SpriteMeshType
                    myType    =SpriteMeshType.FullRect;

        int         i, j, k;

        for (j =0; j <2; j ++)
        {
            for (i =0; i <4; i ++)
            {
                k =j *4 + i;
                // Game-type labels sit in two 192-pixel columns of four 32-pixel rows; k = j*4 + i
                // with i = 0 at the top (y 224). Example: k 5 is column 1, row 1, rect (192, 192,
                // 192, 32).
                myRect =new Rect(j *192, 224 - i *32, 192, 32);
                itsGameTypeSprites[k] =Sprite.Create(myWhiteTexture, myRect, myPivot,
                                                                myRate, myExtrude, myType);
            }
        }

        // Three text pieces stack in the column at x 384, 112, 88 and 72 pixels wide, from y 64
        // down to 0; element 3 is a 28-wide piece at x 484, so the texture must be at least 512
        // wide.
        itsTextSprites[0] =Sprite.Create(myWhiteTexture, new Rect(384, 64, 112, 32), myPivot,
                                                        myRate, myExtrude, myType);
        itsTextSprites[1] =Sprite.Create(myWhiteTexture, new Rect(384, 32,  88, 32), myPivot,
                                                        myRate, myExtrude, myType);
        itsTextSprites[2] =Sprite.Create(myWhiteTexture, new Rect(384,  0,  72, 32), myPivot,
                                                        myRate, myExtrude, myType);

        itsTextSprites[3] =Sprite.Create(myWhiteTexture, new Rect(484, 0,   28,32), myPivot,
                                                        myRate, myExtrude, myType);

        for (j =0; j <10; j ++)
        {
            // Digit d is the 20-by-32 cell at x = d*20, y 96, so the array index equals the digit
            // value, which NumberDisplay relies on when it indexes by value % 10.
            myRect               =new Rect(j *20, 96, 20, 32);
            itsDigitSprites[j]   =Sprite.Create(myWhiteTexture, myRect, myPivot, 
                                                        myRate, myExtrude, myType);
        }

        for (j =0; j <3; j ++)
        {
            // Greetings are 384-wide strips at y 64, 32 and 0, from top to bottom.
            myRect               =new Rect(0, 64 - j *32, 384, 32);
            itsGreetingSprites[j]=Sprite.Create(myWhiteTexture, myRect, myPivot,
                                                        myRate, myExtrude, myType);
        }
    }

    //------------------------------------------------------------------------------------

    public static Sprite[]   GetGameType()
    {
        return itsGameTypeSprites;
    }

    //------------------------------------------------------------------------------------

    public static Sprite[]   GetText()
    {
        return itsTextSprites;
    }

    //------------------------------------------------------------------------------------

    public static Sprite[]   GetDigit()
    {
        return itsDigitSprites;
    }

    //------------------------------------------------------------------------------------

    public static Sprite[]   GetGreeting()
    {
        return itsGreetingSprites;
    }
}
