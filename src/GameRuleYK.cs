/*
 * Runs one card game on top of GameRule with 11 holders: goals 0–3 and seven spread field columns
 * 4–10, with no stock, so PlaceCard deals the whole deck to the field. Goal i accepts a card whose
 * Item1 is i once its Item2 equals the goal's current count. Clicks record a selection in
 * itsSelectHolder and itsSelectCard and then call MoveSelected or play a refusal sound. A field
 * drop checks only the lowest selected card against the target's top card. After moves, PostMove
 * flips field tops, and AutoMove feeds the lowest goals while preferring the Item1 value it chose
 * last.
 */
using UnityEngine;
public class GameRuleYK : GameRule
{
    /// <summary>
    /// Goal stacks at holders 0–3. Goal index equals the Item1 value it accepts.
    /// </summary>
    public CardStackController[] itsGoalCell = new CardStackController[4];
    /// <summary>
    /// Field spreads at holders 4–10. PlaceCard deals column n to holder n+4.
    /// </summary>
    public CardSpreadController[] itsFieldCell = new CardSpreadController[7];
    /// <summary>
    /// Item1 value last chosen by AutoMove's second pass. The first pass prefers it, and it starts
    /// at 0.
    /// </summary>
    private int itsAutoMoveSuite;
    protected override void InitializeRule()
    {
        // Every range test below assumes this layout: any holder above 3 is a field column.
        itsCardHolder = new CardHolderController[11];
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
    }
    protected override bool PlaceCard( int theSubPhase )
    {
        GameObject aCardObj;
        // Subphase 0 puts one card on column 0 via GetNextCard(true). Each later subphase s puts s
        // cards fetched with false on column s, then 5 fetched with true. For example, subphase 3
        // gives holder 7 eight cards.
        if( theSubPhase == 0 )
        {
            aCardObj = itsCardSet.GetNextCard( true );
            itsFieldCell[0].SetCard( aCardObj, 0.0f );
            itsAudioPlayer.PlayCardStep( 1.0f );
        }
        else
        {
            int aCardIdx;
            for( aCardIdx = 0; aCardIdx < theSubPhase; aCardIdx++ )
            {
                aCardObj = itsCardSet.GetNextCard( false );
                itsFieldCell[theSubPhase].SetCard( aCardObj, 0.0f );
            }
            for( aCardIdx = 0; aCardIdx < 5; aCardIdx++ )
            {
                aCardObj = itsCardSet.GetNextCard( true );
                itsFieldCell[theSubPhase].SetCard( aCardObj, 0.0f );
            }
            itsAudioPlayer.PlayCardStep( 1.5f );
        }
        // Returns true for subphases 0–5 and false at 6, the last column dealt.
        return theSubPhase < 6;
    }
    protected override CardHolderController AutoMove()
    {
        CardHolderController aResult = null;
        bool[] isMatchs = new bool[4];
        int[] aSuiteCounts = new int[4];
        int aMinSuiteCount = 14;
        // Clears any selection (holder -1, card 999) so a failed search leaves nothing selected.
        if( 0 <= itsSelectHolder )
        {
            itsCardHolder[itsSelectHolder].SelectCard( 999 );
            itsSelectHolder = -1;
            itsSelectCard = 999;
        }
        // Only goals tied for the lowest count are eligible. For example, counts 1,1,3,2 give a
        // minimum of 1, so only goals 0 and 1 can receive a card, and it needs Item2 1.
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

        // First pass over field holders 4–10 looks for a top card with the preferred Item1 that is
        // the next card for an eligible goal. The goal index equals Item1, so it doubles as the
        // destination.
        for( aCell1 = 4; aCell1 < 11; aCell1++ )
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
                    aResult = itsCardHolder[aCardInfo.Item1];
                    break;
                }
            }
        }
        // Second pass accepts any other Item1 passing the same test and makes it the preferred
        // value. If no top card qualifies, null is returned.
        if( !aResult )
        {
            for( aCell1 = 4; aCell1 < 11; aCell1++ )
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
        // Button 0 goes to CardClick00 and button 1 goes to CardClick01; other buttons are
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
        // With no selection, a click on any field holder selects from theOrder, trimmed by
        // AdjustSelection. A goal click is refused.
        if( itsSelectHolder < 0 )
        {
            if( 3 < theHolder )
            {
                itsCardHolder[theHolder].SelectCard( theOrder );
                itsSelectHolder = theHolder;
                itsSelectCard = theOrder;
                AdjustSelection();
                itsAudioPlayer.PlayCardOn();
            }
            else
            {
                itsAudioPlayer.PlayBoo();
            }
        }
        else
        {
            // Clicking another card in the already selected holder moves the start of the
            // selection.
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
                // Goal target: the move needs a single selected card whose Item1 equals the goal
                // index and whose Item2 equals the goal's card count.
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
                    // Field target: the lowest selected card must have the opposite Item1 parity
                    // to the target's top card and Item2 one lower. For example, (0,9) onto (3,10)
                    // passes because 0+3=3 is odd and 9=10-1.
                    aMoveStackCells = itsCardHolder[itsSelectHolder];
                    CardHolderController aToHolderCells = itsCardHolder[theHolder];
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
            }
        }
        return;
    }
    private void CardClick01( int theHolder, int theOrder )
    {
        int aGoalHolderIndex;
        // Button 1 sends a field holder's top card straight to goal Item1 when its Item2 matches
        // that goal's count. It requires that nothing else is selected and that the click is on
        // the top card.
        if( 3 < theHolder )
        {
            if( ( itsSelectHolder < 0 ) || ( itsSelectHolder == theHolder ) )
            {
                if( theOrder == ( itsCardHolder[theHolder].RefCardCount() - 1 ) )
                {
                    (int, int, bool) aCardInfo = itsCardHolder[theHolder].RefCard( -1 ).GetComponent<GameCardController>().RefCardType();
                    aGoalHolderIndex = aCardInfo.Item1;
                    // Selects before testing so that MoveSelected has a source. A refused move
                    // keeps this selection.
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
        // Only button 0 with an existing selection acts; there is no stock to turn here.
        if( ( theButton == 0 ) && ( 0 <= itsSelectHolder ) )
        {
            CardHolderController aMoveStackCells = itsCardHolder[itsSelectHolder];
            int aMoveCount = aMoveStackCells.RefSelectCount();
            // A goal accepts only a single card with Item2 0 and an Item1 matching the goal.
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
                // Any field holder accepts a selection whose lowest card, indexed by
                // itsSelectCard, has Item2 12.
                if( aMoveStackCells.RefCard( itsSelectCard ).GetComponent<GameCardController>().RefCardType().Item2 == 12 )
                {
                    MoveSelected( theHolder );
                }
                else
                {
                    itsAudioPlayer.PlayBoo();
                }
            }
        }
        return;
    }
    protected override void PostMove()
    {

        CardHolderController aHolderCell;
        // Flips any field top card whose Item3 flag is false.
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
    /// Moves the selection start up so that it covers only the run of Item3-true cards just under
    /// the top card. Example: 5 cards, selection at 0, cards 0–1 false and 2–4 true; index 3
    /// passes, 2 passes, 1 fails, so the start becomes 2. If no such card is found, the selection
    /// stays.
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
