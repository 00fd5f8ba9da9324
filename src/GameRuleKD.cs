/*
 * Runs one card game on top of GameRule with 13 holders: goals 0–3, seven spread field columns
 * 4–10, and base stacks 11–12. InitializeRule fixes that index order, and every range test in the
 * click handlers, AutoMove and PostMove depends on it. PlaceCard deals the field and then puts the
 * rest of the deck on holder 12. Clicks record a selection in itsSelectHolder and itsSelectCard,
 * then either call MoveSelected or play a refusal sound. Goal i accepts only cards whose
 * RefCardType Item1 is i, and only when the card's Item2 equals the goal's current card count, so
 * each goal fills in Item2 order 0, 1, 2 and so on.
 */
using UnityEngine;
public class GameRuleKD : GameRule
{
    /// <summary>
    /// Goal stacks at holders 0–3. A goal's index is also the Item1 value of the cards it accepts,
    /// so code can use Item1 directly as a holder index.
    /// </summary>
    public CardStackController[] itsGoalCell = new CardStackController[4];
    /// <summary>
    /// Field spreads at holders 4–10. PlaceCard deals field column n to holder n+4.
    /// </summary>
    public CardSpreadController[] itsFieldCell = new CardSpreadController[7];
    /// <summary>
    /// Base stacks at holders 11 and 12. Index 1 (holder 12) receives every card left after the
    /// field deal.
    /// </summary>
    public CardStackController[] itsBaseCell = new CardStackController[2];
    /// <summary>
    /// Item1 value that AutoMove's second pass chose most recently. The first pass prefers this
    /// value, so consecutive automatic moves stay on one goal while they can. It starts at 0.
    /// </summary>
    private int itsAutoMoveSuite;
    protected override void InitializeRule()
    {
        // The holder order built here (goals 0–3, field 4–10, base 11–12) is what the numeric
        // range checks elsewhere assume. Reordering these loops would send clicks and auto moves
        // to the wrong holders.
        itsCardHolder = new CardHolderController[13];
        int aIndex;
        for( int idx = 0; idx < 4; idx++ )
        {
            aIndex = idx;
            itsGoalCell[idx].Setup( this, aIndex );
            itsCardHolder[aIndex] = itsGoalCell[idx];
        }
        for( int idx = 0; idx < 7; idx++ )
        {
            aIndex = idx + 4;
            itsFieldCell[idx].Setup( this, aIndex );
            itsCardHolder[aIndex] = itsFieldCell[idx];
        }
        for( int idx = 0; idx < 2; idx++ )
        {
            aIndex = idx + 11;
            itsBaseCell[idx].Setup( this, aIndex );
            itsCardHolder[aIndex] = itsBaseCell[idx];
        }
    }
    protected override bool PlaceCard( int theSubPhase )
    {
        GameObject aCardObj;
        bool aResult = false;
        // Subphases 0–6 each deal theSubPhase+1 cards to field column theSubPhase, and the pitch
        // rises with the subphase. For example, subphase 3 puts 4 cards on holder 7 and plays at
        // 0.8+0.3=1.1.
        if( theSubPhase < 7 )
        {
            int aCardIdx;
            for( aCardIdx = 0; aCardIdx <= theSubPhase; aCardIdx++ )
            {
                aCardObj = itsCardSet.GetNextCard( false );
                itsFieldCell[theSubPhase].SetCard( aCardObj, 0.0f );
            }
            // Only the field subphases return true; the final pass returns false.
            aResult = true;
            itsAudioPlayer.PlayCardStep( 0.8f + 0.1f * theSubPhase );
        }
        else
        {
            // Any subphase from 7 on drains the remaining deck onto holder 12, stopping when
            // GetNextCard yields no object.
            while( true )
            {
                aCardObj = itsCardSet.GetNextCard( false );
                if( !aCardObj )
                {
                    break;
                }
                itsBaseCell[1].SetCard( aCardObj, 0.0f );
            }
            itsAudioPlayer.PlayCardStep( 1.5f );
        }
        return aResult;
    }
    protected override CardHolderController AutoMove()
    {
        CardHolderController aResult = null;
        bool[] isMatchs = new bool[4];
        int[] aSuiteCounts = new int[4];
        int aMinSuiteCount = 14;
        // Clears any existing selection, using -1 for the holder and 999 for the card as the
        // "nothing selected" pair used throughout, so the search starts clean.
        if( 0 <= itsSelectHolder )
        {
            itsCardHolder[itsSelectHolder].SelectCard( 999 );
            itsSelectHolder = -1;
            itsSelectCard = 999;
        }
        // Only goals tied for the lowest card count may receive a card, which keeps the goals
        // filled evenly. For example, counts 3,2,2,4 give a minimum of 2 and isMatchs
        // false,true,true,false.
        for( int aCell = 0; aCell < 4; aCell++ )
        {
            aSuiteCounts[aCell] = itsGoalCell[aCell].RefCardCount();
            aMinSuiteCount = Mathf.Min( aMinSuiteCount, aSuiteCounts[aCell] );
        }
        for( int aCell = 0; aCell < 4; aCell++ )
        {
            isMatchs[aCell] = ( aSuiteCounts[aCell] == aMinSuiteCount );
        }
        int aCardCount;
        int aCell1;

        // First pass over holders 4–11 (the field plus base holder 11). It takes a top card with
        // the preferred Item1 whose goal sits at the minimum count and whose Item2 equals that
        // minimum, which is exactly the next card that goal accepts.
        for( aCell1 = 4; aCell1 < 12; aCell1++ )
        {
            aCardCount = itsCardHolder[aCell1].RefCardCount();
            if( 0 < aCardCount )
            {
                (int, int, bool) aCardInfo = itsCardHolder[aCell1].RefCard( -1 ).GetComponent<GameCardController>().RefCardType();
                if( ( aCardInfo.Item1 == itsAutoMoveSuite ) && isMatchs[aCardInfo.Item1] && ( aCardInfo.Item2 == aMinSuiteCount ) )
                {
                    itsCardHolder[aCell1].SelectCard( aCardCount - 1 );
                    itsSelectHolder = aCell1;
                    itsSelectCard = aCardCount - 1;
                    // Because goals occupy holders 0–3, Item1 indexes the destination directly.
                    // The source card is left recorded in the selection fields.
                    aResult = itsCardHolder[aCardInfo.Item1];
                    break;
                }
            }
        }
        // The second pass accepts any other Item1 that passes the same test and makes it the new
        // preferred value. If neither pass matches, null is returned with the selection already
        // cleared.
        if( !aResult )
        {
            for( aCell1 = 4; aCell1 < 12; aCell1++ )
            {
                aCardCount = itsCardHolder[aCell1].RefCardCount();
                if( 0 < aCardCount )
                {
                    var cardInfo = itsCardHolder[aCell1].RefCard( -1 ).GetComponent<GameCardController>().RefCardType();
                    if( ( cardInfo.Item1 != itsAutoMoveSuite ) &&
                        isMatchs[cardInfo.Item1] && ( cardInfo.Item2 == aMinSuiteCount ) )
                    {
                        itsCardHolder[aCell1].SelectCard( aCardCount - 1 );
                        itsSelectHolder = aCell1;
                        itsSelectCard = aCardCount - 1;
                        aResult = itsCardHolder[cardInfo.Item1];
                        itsAutoMoveSuite = cardInfo.Item1;
                        break;
                    }
                }
            }
        }
        return aResult;
    }
    protected override int GetGoalCount()
    {
        int aCount = 0;
        // Total number of cards on the four goals.
        for( int idx = 0; idx < 4; idx++ )
        {
            aCount += itsGoalCell[idx].RefCardCount();
        }
        return aCount;
    }

    public override void CardClick( int theHolder, int theOrder, int theButton )
    {
        // Button 0 goes to CardClick00 and button 1 goes to CardClick01; any other button is
        // ignored.
        switch( theButton )
        {
            case 0:
                CardClick00( theHolder, theOrder );
                break;
            case 1:
                CardClick01( theHolder, theOrder );
                break;
        }
        return;
    }
    private void CardClick00( int theHolder, int theOrder )
    {
        CardHolderController aMoveStackCells;
        GameObject aMoveCardObj;
        GameObject aToCardObj;
        // With no selection there are three cases. A click in holders 4–11 selects from theOrder,
        // trimmed by AdjustSelection. A click on holder 12 calls TurnStack with holders 12 and 11
        // and a count of 3. A goal click is refused.
        if( itsSelectHolder < 0 )
        {
            if( 3 < theHolder )
            {
                if( theHolder < 12 )
                {
                    itsCardHolder[theHolder].SelectCard( theOrder );
                    itsSelectHolder = theHolder;
                    itsSelectCard = theOrder;
                    AdjustSelection();
                    itsAudioPlayer.PlayCardOn();
                }
                else
                {
                    TurnStack( 12, 11, 3 );
                }
            }
            else
            {
                itsAudioPlayer.PlayBoo();
            }
        }
        else
        {
            // Clicking a different card in the selected holder moves the start of the selection.
            // Clicking the same card again changes nothing.
            if( theHolder == itsSelectHolder )
            {
                if( theOrder != itsSelectCard )
                {
                    itsCardHolder[theHolder].SelectCard( theOrder );
                    itsSelectCard = theOrder;
                    AdjustSelection();
                    itsAudioPlayer.PlayCardOn();
                }
            }
            else
            {
                // Goal target: the move needs a single selected card whose Item1 is this goal's
                // index and whose Item2 equals the goal's count. For example, Item2 5 may go onto
                // a goal that already holds 5 cards.
                if( theHolder < 4 )
                {

                    aMoveStackCells = itsCardHolder[itsSelectHolder];
                    if( aMoveStackCells.RefSelectCount() == 1 )
                    {
                        (int, int, bool) aCardInfo = aMoveStackCells.RefCard( -1 ).GetComponent<GameCardController>().RefCardType();
                        if( ( aCardInfo.Item2 == itsCardHolder[theHolder].RefCardCount() ) && ( aCardInfo.Item1 == theHolder ) )
                        {
                            MoveSelected( theHolder );
                        }
                        else
                        {
                            itsAudioPlayer.PlayBoo();
                        }
                    }
                    else
                    {
                        itsAudioPlayer.PlayBoo();
                    }
                }
                else
                {
                    // Field target (4–10): the lowest selected card must differ in Item1 parity
                    // from the target's top card and have Item2 exactly one lower. For example,
                    // (1,5) onto (2,6) passes because 1+2=3 is odd and 5=6-1. Holders 11 and 12
                    // never accept a drop.
                    if( theHolder < 11 )
                    {
                        aMoveStackCells = itsCardHolder[itsSelectHolder];
                        CardHolderController aToHolderCells = itsCardHolder[theHolder];
                        // RefSelectIndex gives the lowest selected card, which is the one that has
                        // to fit onto the target's top card.
                        aMoveCardObj = aMoveStackCells.RefCard( aMoveStackCells.RefSelectIndex() );
                        aToCardObj = aToHolderCells.RefCard( -1 );
                        GameCardController aMoveCardCtlr = aMoveCardObj.GetComponent<GameCardController>();
                        GameCardController aToCardCtlr = aToCardObj.GetComponent<GameCardController>();
                        (int, int, bool) aMoveCardInfo = aMoveCardCtlr.RefCardType();
                        (int, int, bool) aToCardInfo = aToCardCtlr.RefCardType();
                        if( ( ( aMoveCardInfo.Item1 + aToCardInfo.Item1 ) % 2 == 1 )
                            && ( aMoveCardInfo.Item2 == aToCardInfo.Item2 - 1 ) )
                        {
                            MoveSelected( theHolder );
                        }
                        else
                        {
                            itsAudioPlayer.PlayBoo();
                        }
                    }
                    else
                    {
                        itsAudioPlayer.PlayBoo();
                    }
                }
            }
        }
        return;
    }
    private void CardClick01( int theHolder, int theOrder )
    {
        int aGoalHolderIndex;
        // Button 1 sends the top card of a holder in 4–11 straight to goal Item1 when its Item2
        // equals that goal's count. It works only when nothing is selected or this holder is
        // already the selected one, and only if the clicked card is the top card.
        if( ( 4 <= theHolder ) && ( theHolder <= 11 ) )
        {
            if( ( itsSelectHolder < 0 ) || ( itsSelectHolder == theHolder ) )
            {
                if( theOrder == ( itsCardHolder[theHolder].RefCardCount() - 1 ) )
                {
                    (int, int, bool) aCardInfo = itsCardHolder[theHolder].RefCard( -1 ).GetComponent<GameCardController>().RefCardType();
                    aGoalHolderIndex = aCardInfo.Item1;
                    // The card is selected before the goal test so that MoveSelected has a source.
                    // On refusal this selection stays in place.
                    itsCardHolder[theHolder].SelectCard( theOrder );
                    itsSelectHolder = theHolder;
                    itsSelectCard = theOrder;
                    if( aCardInfo.Item2 == itsCardHolder[aGoalHolderIndex].RefCardCount() )
                    {
                        MoveSelected( aGoalHolderIndex );
                    }
                    else
                    {
                        itsAudioPlayer.PlayBoo();
                    }
                }
                else
                {
                    itsAudioPlayer.PlayBoo();
                }
            }
            else
            {
                itsAudioPlayer.PlayBoo();
            }
        }
        else
        {
            itsAudioPlayer.PlayBoo();
        }
        return;
    }
    public override void HolderClick( int theHolder, int theButton )
    {
        if( theButton == 0 )
        {
            // With a selection, a goal accepts only a single card with Item2 0 and a matching
            // Item1. A field holder 4–10 accepts a selection whose lowest card has Item2 12.
            // Holders 11–12 refuse.
            if( 0 <= itsSelectHolder )
            {
                CardHolderController aMoveStackCells = itsCardHolder[itsSelectHolder];
                int aMoveCount = aMoveStackCells.RefSelectCount();
                if( theHolder < 4 )
                {
                    if( aMoveCount == 1 )
                    {
                        (int, int, bool) aCardInfo = aMoveStackCells.RefCard( -1 ).GetComponent<GameCardController>().RefCardType();
                        if( aCardInfo.Item2 == 0 && aCardInfo.Item1 == theHolder )
                        {
                            MoveSelected( theHolder );
                        }
                        else
                        {
                            itsAudioPlayer.PlayBoo();
                        }
                    }
                    else
                    {
                        itsAudioPlayer.PlayBoo();
                    }
                }
                else
                {
                    if( theHolder < 11 )
                    {
                        // Here itsSelectCard indexes the lowest selected card, so only that card's
                        // Item2 is tested.
                        if( aMoveStackCells.RefCard( itsSelectCard ).GetComponent<GameCardController>().RefCardType().Item2 == 12 )
                        {
                            MoveSelected( theHolder );
                        }
                        else
                        {
                            itsAudioPlayer.PlayBoo();
                        }
                    }
                    else
                    {
                        itsAudioPlayer.PlayBoo();
                    }
                }
            }
            else
            {
                // Without a selection only holder 12 reacts. It calls TurnStack with holders 11
                // and 12, the reverse of the card-click case, and a count of 52.
                switch( theHolder )
                {
                    case 12:
                        TurnStack( 11, 12, 52 );
                        break;
                }
            }
        }
        return;
    }
    protected override void PostMove()
    {
        CardHolderController aHolderCell;
        // Checks only field holders 4–10, so base holder 11 is never flipped here. Any top card
        // whose Item3 flag is false gets SetFlipState(true).
        for( int idx = 4; idx < 11; idx++ )
        {
            aHolderCell = itsCardHolder[idx];
            if( 0 < aHolderCell.RefCardCount() )
            {
                GameCardController aCardCtlr = aHolderCell.RefCard( -1 ).GetComponent<GameCardController>();
                if( !aCardCtlr.RefCardType().Item3 )
                {
                    aCardCtlr.SetFlipState( true );
                }
            }
        }
        return;
    }
    protected override int AdjustMoveCount( int theValue )
    {
        // Ignores theValue and always reports 1.
        return 1;
    }
    /// <summary>
    /// Shrinks the selection to the unbroken run of Item3-true cards directly under the top card.
    /// It scans from count-2 down to itsSelectCard, and the first Item3-false card moves the start
    /// to just above it. Example: 6 cards, selection at 1, cards 0–2 false and 3–5 true; indexes 4
    /// and 3 pass, 2 fails, so the start becomes 3. The top card itself is never tested.
    /// </summary>
    private void AdjustSelection()
    {
        if( ( 0 <= itsSelectHolder ) && ( itsSelectCard < 999 ) )
        {
            CardHolderController aFromCell = itsCardHolder[itsSelectHolder];
            int aCardCount = aFromCell.RefCardCount();
            if( itsSelectCard < ( aCardCount - 1 ) )
            {
                int idx = itsSelectCard;
                for( int jdx = aCardCount - 2; idx <= jdx; jdx-- )
                {
                    if( !aFromCell.RefCard( jdx ).GetComponent<GameCardController>().RefCardType().Item3 )
                    {
                        idx = jdx + 1;
                        break;
                    }
                }
                aFromCell.SelectCard( idx );
                itsSelectCard = idx;
            }
        }
        return;
    }
}
