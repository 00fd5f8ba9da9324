/*
 * Draws an integer with an array of digit images, itsDigit[0] being the ones place, using the
 * digit sprites from MsgSpriteProvider. Places beyond the image count are dropped. With zero
 * suppression on, images above the highest nonzero digit are hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberDisplay : MonoBehaviour
{
    [SerializeField]
    private Image[]   itsDigit;
    [SerializeField]
    private bool      itsSuppressZeroFlag;

    private int       itsValue;

    private int       itsDigitCount;

    private static Sprite[] itsSprite;

    //------------------------------------------------------------------------------------

    private void Start()
    {
        // Static cache shared by every instance, fetched from the provider by the first Start.
        if (itsSprite ==null)
        {
            itsSprite =MsgSpriteProvider.GetDigit();
        }

        itsDigitCount =itsDigit.Length;
        MakeDigit();
    }

    //------------------------------------------------------------------------------------

    public void SetValue(int theValue)
    {
        itsValue =theValue;

        MakeDigit();
    }

    //------------------------------------------------------------------------------------

    private void MakeDigit()
    {
        int     myValue =itsValue;
        int     index;

        for (index =0; index <itsDigitCount; index ++)
        {
            itsDigit[index].sprite
                     =itsSprite[myValue %10];
            itsDigit[index].enabled
                     =true;
            myValue /=10;

            // Stops once the remaining value is zero, after drawing the current digit, so the
            // value 0 still shows one digit.
            if (itsSuppressZeroFlag && myValue ==0)
            {
                break;
            }
        }
        // Example with four images and value 42, suppressed: the loop breaks at index 1, then
        // indexes 2 and 3 are hidden. If the loop ran to the end or broke at the last image,
        // nothing is hidden.
        if (index <itsDigitCount - 1)
        {
            index ++;
            for (; index <itsDigitCount; index ++)
            {
                itsDigit[index].enabled
                     =false;
            }
        }
    }
}
