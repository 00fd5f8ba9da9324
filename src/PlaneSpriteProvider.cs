/*
 * Builds one sprite covering the whole serialized texture when the component wakes and keeps it in
 * a static field, so any code can fetch it through the static getter without a reference to this
 * object; a later provider's Awake replaces it for every caller.
 */
using UnityEngine;

public class PlaneSpriteProvider : MonoBehaviour
{
    [SerializeField]
    private Texture2D   itsBaseTexture;

    //------------------------------------------------------------------------------------

    private static Sprite    itsPlaneSprite;

    //------------------------------------------------------------------------------------

    private void Awake()
    {
        // One sprite of the whole texture; readers take it in their Start, after this Awake.
        Rect        myRect    =new Rect(0, 0, itsBaseTexture.width, itsBaseTexture.height);
        Vector2     myPivot   =new Vector2(0.5f, 0.5f);
        // At 100 pixels per world unit, a 256 by 256 texture gives a sprite 2.56 units wide,
        // centred on its pivot.
        float       myRate    =100;
        uint        myExtrude =0;
        SpriteMeshType
                    myType    =SpriteMeshType.FullRect;

        itsPlaneSprite =Sprite.Create(itsBaseTexture, myRect, myPivot, myRate, myExtrude, myType);
    }

    //------------------------------------------------------------------------------------

    public static Sprite     GetPlaneSprite()
    {
        return itsPlaneSprite;
    }
}
