//-----------------------------------------------------------------
//  Class:          CardTracker
//  Description:    カードオーバーパネルのコントロールクラス(背後に配置する)
//  Ver.No:         Unity2021.1.16f1
//-----------------------------------------------------------------

using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the guide sprite of a face-up card once the pointer has rested on it for 0.2 s, and hides
/// it when the pointer leaves. The single instance is reached statically through RefInstance.
/// </summary>
public class CardTracker : MonoBehaviour
{
    public CardSpriteProvider itsSpriteProvider;

    private static CardTracker itsInstance;
    private SpriteRenderer itsRenderer;
    /// <summary>
    /// A value of -1 in both fields means nothing is pending. MouseExit restores it, so a delayed
    /// run that is still waiting shows nothing.
    /// </summary>
    private int itsDisplaySuite = -1;
    private int itsDisplayNumber = -1;

    //-------------------------------------------------------------------
    private void Awake()
    {
        itsInstance = this;
        itsRenderer = GetComponent<SpriteRenderer>();
    }

    public void MouseEnter(int theSuite, int theNumber, bool theFlip)
    {
        if (theFlip)
        {
            itsDisplaySuite = theSuite;
            itsDisplayNumber = theNumber;
            // Started by name so that MouseExit can cancel it with StopCoroutine and the same
            // string.
            StartCoroutine("DisplayWaitSequence");
        }
    }

    private IEnumerator DisplayWaitSequence()
    {
        yield return new WaitForSeconds(0.2f);

        if (0 <= itsDisplaySuite)
        {
            itsRenderer.sprite = itsSpriteProvider.GetCardGuide(itsDisplaySuite, itsDisplayNumber);
            itsRenderer.enabled = true;
        }
    }

    public void MouseExit()
    {
        StopCoroutine("DisplayWaitSequence");
        itsDisplaySuite = -1;
        itsDisplayNumber = -1;
        itsRenderer.enabled = false;
        itsRenderer.sprite = null;
    }

    public static CardTracker RefInstance()
    {
        return itsInstance;
    }
}
