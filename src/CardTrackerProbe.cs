//-----------------------------------------------------------------
//  Class:          CardTrackerProbe
//  Description:    ゲームカードトラッキング支援クラス(カードに付属させる)
//  Ver.No:         Unity2021.1.16f1
//-----------------------------------------------------------------

using UnityEngine;

/// <summary>
/// Relays pointer enter and exit on a card to the shared CardTracker, adding the card's suit,
/// number and face-up flag.
/// </summary>
public class CardTrackerProbe : MonoBehaviour
{
    private GameCardController itsController;
    /// <summary>
    /// Static, so all probes share one tracker reference, fetched by the first probe whose Start
    /// runs.
    /// </summary>
    private static CardTracker itsHost;

    //---------------------------------------------------------------------

    private void Awake()
    {
        itsController = GetComponent<GameCardController>();
    }

    private void Start()
    {
        // Fetched in Start, after the scene's Awake calls, by which point CardTracker.Awake has
        // stored its instance.
        if (!itsHost)
        {
            itsHost = CardTracker.RefInstance();
        }
    }

    public void MouseEnter()
    {
        var (theSuite, theNumber, theFlip) = itsController.RefCardType();

        itsHost.MouseEnter(theSuite, theNumber, theFlip);
    }

    public void MouseExit()
    {
        itsHost.MouseExit();
    }
}
