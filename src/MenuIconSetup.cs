/*
 * Cuts one texture into sixteen 32-pixel icons on a 4-by-4 grid and puts them on three dropdowns'
 * options. Icons 0-7 go to the color select, 8-12 to animation and 13-15 to card texture. Runs on
 * Start, then removes itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuIconSetup : MonoBehaviour
{
    [SerializeField]
    private Texture2D   itsBaseTexture;

    //------------------------------------------------------------------------------------

    private static Sprite[] itsIconSprites    =new Sprite[16];

    //------------------------------------------------------------------------------------

    private void Start()
    {
        Rect        myRect    =new Rect(0, 0, 32, 32);
        Vector2     myPivot   =new Vector2(0.5f, 0.5f);
        float       myRate    =200;
        uint        myExtrude =0;
        SpriteMeshType
                    myType    =SpriteMeshType.FullRect;

        Transform   myTransform   =transform;

        int         i, j, k;

        for (j =0; j <4; j ++)
        {
            // Sprite rects count y from the texture's bottom, so grid row j starts at (3 - j)*32;
            // row 0 is the top row at y 96, and the texture needs at least 128 by 128 pixels.
            myRect.y =(3 - j) *32;
            for (i =0; i <4; i ++)
            {
                k =j *4 + i;
                myRect.x =i *32;
                itsIconSprites[k] =Sprite.Create(itsBaseTexture, myRect, myPivot,
                                                        myRate, myExtrude, myType);
            }
        }

        Dropdown    myColorSelect =myTransform.Find("ColorSelectPanel").Find("ColorSelectDropdown")
                                              .GetComponent<Dropdown>();
        Dropdown    myAnimation   =myTransform.Find("AnimationPanel").Find("AnimationDropdown")
                                              .GetComponent<Dropdown>();
        Dropdown    myCardTexture =myTransform.Find("CardTexturePanel").Find("CardTextureDropdown")
                                              .GetComponent<Dropdown>();

        List<Dropdown.OptionData>
                    myOptions =myColorSelect.options;

        // The dropdowns need at least 8, 5 and 3 options respectively, matching the icon counts
        // assigned.
        for (k =0; k <8; k ++)
        {
            myOptions[k].image =itsIconSprites[k];
        }
        // Refreshes the caption so the currently selected option shows its new image.
        myColorSelect.RefreshShownValue();

        myOptions =myAnimation.options;
        for (k =0; k <5; k ++)
        {
            myOptions[k].image =itsIconSprites[k +8];
        }
        myAnimation.RefreshShownValue();

        myOptions =myCardTexture.options;
        for (k =0; k <3; k ++)
        {
            myOptions[k].image =itsIconSprites[k +13];
        }
        myCardTexture.RefreshShownValue();

        Destroy(this);
    }
}
