/*
 * Runs a solitaire ruleset with a 9-slot itsCardHolder array: goal row 0, columns 1-7 and base
 * stack 8. PlaceCard fills the base, then the columns, then lays one starting card on the goal.
 * Only top cards move, and always onto the goal: from the base with no check, and from a column
 * when its Number is one above or below the goal's top Number and that top is below 12. Button 0
 * selects and then confirms in two clicks, while button 1 selects and moves at once. Holder clicks
 * are always refused, and PostMove flips the goal's top card.
 */
using UnityEngine;

public class GameRuleGF : GameRule {
    public CardRowController itsGoalCell;
    public CardSpreadController[] itsFieldCell = new CardSpreadController[7];
    public CardStackController itsBaseCell;

    /// <summary>
    /// These holder numbers (goal 0, columns 1-7, base 8) are the ones the click handlers test
    /// against.
    /// </summary>
    protected override void InitializeRule() {
        itsCardHolder = new CardHolderController[9];
        itsGoalCell.Setup(this, 0);
        itsCardHolder[0] = itsGoalCell;
        for (int order = 0; order < 7; order++) {
            int holder = order + 1;
            itsFieldCell[order].Setup(this, holder);
            itsCardHolder[holder] = itsFieldCell[order];
        }
        itsBaseCell.Setup(this, 8);
        itsCardHolder[8] = itsBaseCell;
    }

    /// <summary>
    /// Sub-phase 0 stacks 16 cards on the base, and sub-phases 1 to 7 deal 5 cards to column
    /// sub-phase minus 1. Any later sub-phase puts one card on the goal and returns false: 16 + 35
    /// + 1 = 52.
    /// </summary>
    protected override bool PlaceCard(int theSubPhase) {
        bool result = false;
        if (theSubPhase == 0) {
            for (int order = 0; order < 16; order++) {
                GameObject card = itsCardSet.GetNextCard(false);
                itsBaseCell.SetCard(card, 0.0f);
            }
            result = true;
            itsAudioPlayer.PlayCardStep(1.5f);
        }
        else if (theSubPhase < 8) {
            int field = theSubPhase - 1;
            for (int order = 0; order < 5; order++) {
                GameObject card = itsCardSet.GetNextCard(true);
                itsFieldCell[field].SetCard(card, 0.0f);
            }
            result = true;
            itsAudioPlayer.PlayCardStep(1.5f);
        }
        else {
            GameObject card = itsCardSet.GetNextCard(true);
            itsGoalCell.SetCard(card, 0.0f);
            itsAudioPlayer.PlayCardStep(1.0f);
        }
        return result;
    }

    /// <summary>
    /// The goal row's card count is the only progress measure.
    /// </summary>
    protected override int GetGoalCount() {
        return itsGoalCell.RefCardCount();
    }

    public override void CardClick(int theHolder, int theOrder, int theButton) {
        switch (theButton) {
        case 0: CardClick00(theHolder, theOrder); break;
        case 1: CardClick01(theHolder, theOrder); break;
        }
    }

    /// <summary>
    /// A column or base click with nothing selected selects that holder's top card, whichever card
    /// was clicked. The same click with a selection is refused. A goal click with a selection tries
    /// the move; with none it does nothing.
    /// </summary>
    private void CardClick00(int theHolder, int theOrder) {
        if (0 < theHolder) {
            if (itsSelectHolder < 0) {
                CardHolderController holder = itsCardHolder[theHolder];
                holder.SelectCard(holder.RefCardCount() - 1);
                itsSelectHolder = theHolder;
                itsSelectCard = holder.RefCardCount() - 1;
            }
            else {
                itsAudioPlayer.PlayBoo();
            }
        }
        else {
            if (0 < itsSelectHolder) {
                if (itsSelectHolder == 8) {
                    MoveSelected(theHolder);
                }
                else {
                    // A goal top of Number 12 or more blocks column moves. Otherwise the numbers
                    // must differ by exactly 1, so goal 5 takes 4 or 6 but not 7.
                    var value = itsCardHolder[theHolder].RefCard(-1).GetComponent<GameCardController>().RefCardType();
                    if (value.Number < 12) {
                        var value2 = itsCardHolder[itsSelectHolder].RefCard(-1).GetComponent<GameCardController>().RefCardType();
                        if (Mathf.Abs(value.Number - value2.Number) == 1) {
                            MoveSelected(theHolder);
                        }
                        else {
                            itsAudioPlayer.PlayBoo();
                        }
                    }
                    else {
                        itsAudioPlayer.PlayBoo();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Selects and moves in one click. The base top goes to the goal unchecked, and a column top
    /// passes the same goal test as CardClick00 before anything is selected. Reclicking the already
    /// selected holder just moves it, and any other holder while a selection exists is refused.
    /// </summary>
    private void CardClick01(int theHolder, int theOrder) {
        if (0 < theHolder) {
            if (itsSelectHolder < 0) {
                if (theHolder == 8) {
                    CardStackController holder = itsBaseCell;
                    int index = holder.RefCardCount() - 1;
                    holder.SelectCard(index);
                    itsSelectHolder = theHolder;
                    itsSelectCard = index;
                    MoveSelected(0);
                }
                else {
                    var value = itsGoalCell.RefCard(-1).GetComponent<GameCardController>().RefCardType();
                    if (value.Number < 12) {
                        CardHolderController holder = itsCardHolder[theHolder];
                        var value2 = holder.RefCard(-1).GetComponent<GameCardController>().RefCardType();
                        if (Mathf.Abs(value.Number - value2.Number) == 1) {
                            int index = holder.RefCardCount() - 1;
                            holder.SelectCard(index);
                            itsSelectHolder = theHolder;
                            itsSelectCard = index;
                            MoveSelected(0);
                        }
                        else {
                            itsAudioPlayer.PlayBoo();
                        }
                    }
                    else {
                        itsAudioPlayer.PlayBoo();
                    }
                }
            }
            else if (theHolder == itsSelectHolder) {
                if (theHolder == 8) {
                    MoveSelected(0);
                }
                else {
                    var value = itsGoalCell.RefCard(-1).GetComponent<GameCardController>().RefCardType();
                    if (value.Number < 12) {
                        var value2 = itsCardHolder[theHolder].RefCard(-1).GetComponent<GameCardController>().RefCardType();
                        if (Mathf.Abs(value.Number - value2.Number) == 1) {
                            MoveSelected(0);
                        }
                        else {
                            itsAudioPlayer.PlayBoo();
                        }
                    }
                    else {
                        itsAudioPlayer.PlayBoo();
                    }
                }
            }
            else {
                itsAudioPlayer.PlayBoo();
            }
        }
        else {
            itsAudioPlayer.PlayBoo();
        }
    }

    /// <summary>
    /// Every holder click in this ruleset is refused.
    /// </summary>
    public override void HolderClick(int theHolder, int theButton) {
        itsAudioPlayer.PlayBoo();
    }

    /// <summary>
    /// Calls SetFlipState(true) on the goal row's top card when its Open flag is false.
    /// </summary>
    protected override void PostMove() {
        GameCardController gcontroller = itsGoalCell.RefCard(-1).GetComponent<GameCardController>();
        if (!gcontroller.RefCardType().Open) {
            gcontroller.SetFlipState(true);
        }
    }
}
