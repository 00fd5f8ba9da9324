/*
 * Runs a pairing card game on top of GameRule with 35 holders: holder 0 is the single goal,
 * holders 1–28 form seven field rows of 1 to 7 stacks, and holders 29–34 are stock stacks. A
 * holder may be used only when uncovered. itsBlockHolderL and itsBlockHolderR name the two holders
 * covering each one, and BlockTest passes only when both are null or empty. A top card with Item2
 * 12 goes to the goal alone. Two uncovered top cards whose Item2 values sum to 11 are stacked with
 * MoveSelected; itsContMoveHolder then lets ContMove send that stack to the goal. AutoMove sends
 * Item2-12 cards to the goal, and PostMove flips stock tops.
 */
using UnityEngine;

public class GameRulePY : GameRule
{
    /// <summary>
    /// The only goal, holder 0; GetGoalCount reports its card count.
    /// </summary>
    public CardStackController itsGoalCell;
    /// <summary>
    /// Field stacks at holders 1–28 in row order. Row r (0–6) starts at field index r(r+1)/2 and
    /// holds r+1 stacks.
    /// </summary>
    public CardStackController[] itsFieldCell = new CardStackController[28];

    /// <summary>
    /// Stock stacks at holders 29–34. PlaceCard puts all cards left after the field deal into index
    /// 5 (holder 34).
    /// </summary>
    public CardStackController[] itsBaseCell = new CardStackController[6];
    // ブロックカード取得用
    private CardHolderController[] itsBlockHolderL = new CardHolderController[35];
    /// <summary>
    /// Indexed by holder number, paired with itsBlockHolderL. Each entry names the covering holder
    /// on that side, and null means no cover.
    /// </summary>
    private CardHolderController[] itsBlockHolderR = new CardHolderController[35];

    /// <summary>
    /// Holder that just received a pairing move, or 0 when nothing is pending. ContMove consumes it
    /// and resets it to 0.
    /// </summary>
    private int itsContMoveHolder;

    protected override void InitializeRule()
    {
        // The indexes fixed here (goal 0, field 1–28, stock 29–34) are the ones the scan ranges
        // and the cover tables below are written against.
        itsCardHolder = new CardHolderController[35];
        int index;
        //ゴール
        itsGoalCell.Setup(this, 0);
        itsCardHolder[0] = itsGoalCell;
        //フィールド
        for (int i = 0; i < 28; i++)
        {
            index = i + 1;
            itsFieldCell[i].Setup(this, index);
            itsCardHolder[index] = itsFieldCell[i];
        }
        //ストック
        for (int i=0;i < 6;i++)
        {
            index = i + 29;
            itsBaseCell[i].Setup(this, index);
            itsCardHolder[index] = itsBaseCell[i];
        }
        // ブロックカードのセット
        // ゴールは取れない
        itsBlockHolderL[0] = null;
        // Holder 0 has no covers, so BlockTest(0) always passes.
        itsBlockHolderR[0] = null;
        // フィールドカード
        itsBlockHolderL[ 1] = itsCardHolder[ 2];
        // Each field holder is covered by the two adjacent holders of the next row. For example,
        // holder 5 (row 2, middle) is covered by 8 and 9, and those are covered by 12/13 and
        // 13/14.
        itsBlockHolderR[ 1] = itsCardHolder[ 3];
        itsBlockHolderL[ 2] = itsCardHolder[ 4];
        itsBlockHolderR[ 2] = itsCardHolder[ 5];
        itsBlockHolderL[ 3] = itsCardHolder[ 5];
        itsBlockHolderR[ 3] = itsCardHolder[ 6];
        itsBlockHolderL[ 4] = itsCardHolder[ 7];
        itsBlockHolderR[ 4] = itsCardHolder[ 8];
        itsBlockHolderL[ 5] = itsCardHolder[ 8];
        itsBlockHolderR[ 5] = itsCardHolder[ 9];
        itsBlockHolderL[ 6] = itsCardHolder[ 9];
        itsBlockHolderR[ 6] = itsCardHolder[10];
        itsBlockHolderL[ 7] = itsCardHolder[11];
        itsBlockHolderR[ 7] = itsCardHolder[12];
        itsBlockHolderL[ 8] = itsCardHolder[12];
        itsBlockHolderR[ 8] = itsCardHolder[13];
        itsBlockHolderL[ 9] = itsCardHolder[13];
        itsBlockHolderR[ 9] = itsCardHolder[14];
        itsBlockHolderL[10] = itsCardHolder[14];
        itsBlockHolderR[10] = itsCardHolder[15];
        itsBlockHolderL[11] = itsCardHolder[16];
        itsBlockHolderR[11] = itsCardHolder[17];
        itsBlockHolderL[12] = itsCardHolder[17];
        itsBlockHolderR[12] = itsCardHolder[18];
        itsBlockHolderL[13] = itsCardHolder[18];
        itsBlockHolderR[13] = itsCardHolder[19];
        itsBlockHolderL[14] = itsCardHolder[19];
        itsBlockHolderR[14] = itsCardHolder[20];
        itsBlockHolderL[15] = itsCardHolder[20];
        itsBlockHolderR[15] = itsCardHolder[21];
        itsBlockHolderL[16] = itsCardHolder[22];
        itsBlockHolderR[16] = itsCardHolder[23];
        itsBlockHolderL[17] = itsCardHolder[23];
        itsBlockHolderR[17] = itsCardHolder[24];
        itsBlockHolderL[18] = itsCardHolder[24];
        itsBlockHolderR[18] = itsCardHolder[25];
        itsBlockHolderL[19] = itsCardHolder[25];
        itsBlockHolderR[19] = itsCardHolder[26];
        itsBlockHolderL[20] = itsCardHolder[26];
        itsBlockHolderR[20] = itsCardHolder[27];
        itsBlockHolderL[21] = itsCardHolder[27];
        itsBlockHolderR[21] = itsCardHolder[28];
        itsBlockHolderL[22] = null;
        // Bottom-row holders 22–28 have no covers, so BlockTest always passes for them.
        itsBlockHolderR[22] = null;
        itsBlockHolderL[23] = null;
        itsBlockHolderR[23] = null;
        itsBlockHolderL[24] = null;
        itsBlockHolderR[24] = null;
        itsBlockHolderL[25] = null;
        itsBlockHolderR[25] = null;
        itsBlockHolderL[26] = null;
        itsBlockHolderR[26] = null;
        itsBlockHolderL[27] = null;
        itsBlockHolderR[27] = null;
        itsBlockHolderL[28] = null;
        itsBlockHolderR[28] = null;
        // ストックカード
        itsBlockHolderL[29] = itsCardHolder[31];
        // Stock holders work in pairs (29,30), (31,32), (33,34). Holder 29 is covered by 31 and 30
        // by 32; 31 by 33 and 32 by 34. Holders 33 and 34 are never covered, so each pair stays
        // blocked while the next pair still holds cards.
        itsBlockHolderR[29] = itsCardHolder[31];
        itsBlockHolderL[30] = itsCardHolder[32];
        itsBlockHolderR[30] = itsCardHolder[32];
        itsBlockHolderL[31] = itsCardHolder[33];
        itsBlockHolderR[31] = itsCardHolder[33];
        itsBlockHolderL[32] = itsCardHolder[34];
        itsBlockHolderR[32] = itsCardHolder[34];
        itsBlockHolderL[33] = null;
        itsBlockHolderR[33] = null;
        itsBlockHolderL[34] = null;
        itsBlockHolderR[34] = null;
    }
    private bool BlockTest(int theHolderId)
    {
        // Starts as free and turns false if the covering holder on either side holds at least one
        // card. A field card therefore needs both covers emptied.
        bool result = true;
        CardHolderController aCardHolderController = itsBlockHolderL[theHolderId];
        if( ( aCardHolderController )&&( 0 < aCardHolderController.RefCardCount() ) )
        {
            result = false;
        }
        aCardHolderController = itsBlockHolderR[theHolderId];
        if ((aCardHolderController) && (0 < aCardHolderController.RefCardCount()))
        {
            result = false;
        }
        return result;
    }
    protected override bool PlaceCard( int theSubPhase )
    {
        GameObject aCardObj;
        bool aResult = false;
        // Subphase s deals s+1 cards starting at field index s(s+1)/2, filling one whole row. For
        // example, subphase 3 starts at index 6 and fills field indexes 6–9 (holders 7–10). Unlike
        // the stock deal, these cards are fetched with GetNextCard(true).
        if( theSubPhase < 7 )
        {
            int aCardIdx;
            int aFieldIdx = ( theSubPhase + 1 ) * theSubPhase / 2;
            for( aCardIdx = 0; aCardIdx <= theSubPhase; aCardIdx++ )
            {
                aCardObj = itsCardSet.GetNextCard( true );
                itsFieldCell[aFieldIdx].SetCard( aCardObj, 0.0f );
                aFieldIdx++;
            }
            aResult = true;
            itsAudioPlayer.PlayCardStep( 0.8f + 0.1f * theSubPhase );
        }
        else
        {
            // From subphase 7 on, the rest of the deck goes to holder 34 until GetNextCard yields
            // no object. Only the row subphases return true.
            while( true )
            {
                aCardObj = itsCardSet.GetNextCard( false );
                if( !aCardObj )
                {
                    break;
                }
                itsBaseCell[5].SetCard( aCardObj, 0.0f );
            }
            itsAudioPlayer.PlayCardStep( 1.5f );
        }
        return aResult;
    }

    protected override CardHolderController ContMove()
    {
        CardHolderController aResult = null;
        // Completes a pairing move. It selects from the second-from-top card of itsContMoveHolder,
        // the card beneath the one just moved onto it, and returns the goal as the destination.
        // With nothing pending it returns null.
        if( 0 < itsContMoveHolder )
        {
            int aCardCount = itsCardHolder[itsContMoveHolder].RefCardCount();
            if( 0 <= itsSelectHolder )
            {
                // Clears the old holder's selection marking before the new selection is made.
                itsCardHolder[itsSelectHolder].SelectCard( 999 );
            }
            itsCardHolder[itsContMoveHolder].SelectCard( aCardCount - 2 );
            itsSelectHolder = itsContMoveHolder;
            itsSelectCard = aCardCount - 2;
            aResult = itsCardHolder[0];
            itsContMoveHolder = 0;
        }
        return aResult;
    }

    protected override CardHolderController AutoMove()
    {
        CardHolderController aResult = null;
       
        // Starts from no selection (holder -1, card 999) so a failed search leaves nothing
        // selected.
        if( 0 <= itsSelectHolder )
        {
            itsCardHolder[itsSelectHolder].SelectCard( 999 );
            itsSelectHolder = -1;
            itsSelectCard = 999;
        }
        // フィールドは下から探す
        int aCardCount;
        // Field holders are scanned from 28 down to 1, so lower rows are tried first. A holder
        // counts only when BlockTest passes and its top card has Item2 12.
        for ( int aCell1 = 28; 0 < aCell1; aCell1--)
        {
            if ( BlockTest( aCell1 ) )
            {
                aCardCount = itsCardHolder[aCell1].RefCardCount();
                if (0 < aCardCount)
                {
                    (int, int, bool) aCardInfo = itsCardHolder[aCell1].RefCard(-1).GetComponent<GameCardController>().RefCardType();
                    if (  aCardInfo.Item2 == 12)
                    {
                        itsCardHolder[aCell1].SelectCard(aCardCount - 1);
                        itsSelectHolder = aCell1;
                        itsSelectCard = aCardCount - 1;
                        aResult = itsCardHolder[0];
                        break;
                    }
                }
            }
        }
        // フィールドブロックが取れなければストックを検索
        if (!aResult)
        {
            // Stock holders 34 down to 29 are tried only when no field card qualified. Here the
            // empty check runs before BlockTest. Null is returned when neither scan finds a card.
            for (int aCell1 = 34; 28 < aCell1; aCell1--)
            {
                aCardCount = itsCardHolder[aCell1].RefCardCount();
                if( ( 0 < aCardCount ) && BlockTest( aCell1 ) )
                {
                    (int, int, bool) aCardInfo = itsCardHolder[aCell1].RefCard(-1).GetComponent<GameCardController>().RefCardType();
                    if ( aCardInfo.Item2 == 12)
                    {
                        itsCardHolder[aCell1].SelectCard(aCardCount - 1);
                        itsSelectHolder = aCell1;
                        itsSelectCard = aCardCount - 1;
                        aResult = itsCardHolder[0];
                        break;
                    }
                }
            }
        }
        return aResult;
    }


    protected override int GetGoalCount()
    {
        // Card count of the single goal holder.
        return itsGoalCell.RefCardCount();
    }

    public override void CardClick( int theHolder, int theOrder, int theButton )
    {
        if( theButton == 0 )
        {
            if( theHolder == 0 ) // ゴールカード
            {
                // A goal click with a selection moves it only when the selected holder's top card
                // has Item2 12. Without a selection the click does nothing, not even the refusal
                // sound.
                if( 0 < itsSelectHolder )
                {
                    if (itsCardHolder[itsSelectHolder].RefCard(-1).GetComponent<GameCardController>().RefCardType().Item2 == 12)
					{
						MoveSelected( theHolder );
					}
					else
					{
						itsAudioPlayer.PlayBoo();
					}
                }
            }
            else    // ゴール以外なら
            {
                // Every non-goal click first requires the clicked holder to be uncovered.
                if (BlockTest(theHolder))
                {
                    if( itsSelectHolder < 0 )
                    {
                        itsCardHolder[theHolder].SelectCard( theOrder );
                        itsSelectHolder = theHolder;
                        itsSelectCard = theOrder;
                        // With no selection, clicking holder 30, 32 or 34 immediately moves its
                        // card onto 29, 31 or 33. Any other holder just keeps the new selection.
                        switch ( theHolder )
                        {
                        case 30:
                            MoveSelected(29);
                            break;
                        case 32:
                            MoveSelected(31);
                            break;
                        case 34:
                            MoveSelected(33);
                            break;
                        default:
                            itsAudioPlayer.PlayCardOn();
                            break;
                        }
                    }
                    else
                    {
                        // With a selection, the two top cards pair when their Item2 values sum to
                        // 11, for example 4 and 7. The target holder is then recorded so that
                        // ContMove can send the stacked pair to the goal.
                        var cardInfo1 = itsCardHolder[itsSelectHolder].RefCard(-1).GetComponent<GameCardController>().RefCardType();
                        var cardInfo2 = itsCardHolder[theHolder].RefCard(-1).GetComponent<GameCardController>().RefCardType();
                        if( ( cardInfo1.Item2 + cardInfo2.Item2 ) == 11 )
                        {
                            MoveSelected(theHolder);
                            itsContMoveHolder = theHolder;
                        }
                        else
                        {
                            itsAudioPlayer.PlayBoo();
                        }
                    }
                }
                else
                {
                    itsAudioPlayer.PlayBoo();
                }
            }
        }
        return;
    }

    public override void HolderClick( int theHolder, int theButton )
    {
        if( theButton == 0 )
        {
            // Only button 0 is handled. Holder 30 recycles a stock pair and holder 0 takes an
            // Item2-12 card; other holders ignore the click.
            switch( theHolder )
            {
                case 30:
                    if( itsSelectHolder < 0 )
                    {
                        // 31から巻き戻す出す
                        if (0 < itsCardHolder[31].RefCardCount())
                        {
                            // With no selection, TurnStack runs on pair 31/30 when holder 31 has
                            // cards, otherwise on pair 33/32. If both are empty the click is
                            // refused.
                            TurnStack(31, 30, 52);
                        }
                        else
                        {
                            // 33から巻き戻す出す
                            if (0 < itsCardHolder[33].RefCardCount())
                            {
                                TurnStack(33, 32, 52);
                            }
                            else
                            {
                                itsAudioPlayer.PlayBoo();
                            }
                        }
                    }
                    else
                    {
                        itsAudioPlayer.PlayBoo();
                    }
                    break;
                case 0:
                    if( 0 < itsSelectHolder )
                    {
                    	// Same test as a goal card click: the selected holder's top card must have
                    	// Item2 12.
                    	if (itsCardHolder[itsSelectHolder].RefCard(-1).GetComponent<GameCardController>().RefCardType().Item2 == 12)
						{
							MoveSelected( theHolder );
						}
						else
						{
							itsAudioPlayer.PlayBoo();
						}
                    }
                    break;
            }
        }
        return;
    }

    protected override void PostMove()
    {
        CardHolderController aHolderCell;
        // Only stock holders 29–34 are checked. A top card whose Item3 flag is false gets
        // SetFlipState(true), and the field keeps its dealt state.
        for( int idx = 29; idx < 35; idx++ )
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
}
