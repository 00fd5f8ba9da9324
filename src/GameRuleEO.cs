/*
 * Runs a solitaire ruleset whose holders all live in one 20-slot itsCardHolder array: goals 0-3
 * (index equals suit), free cells 4-11 and columns 12-19. PlaceCard deals the deck in rounds. The
 * click handlers share the selection state (itsSelectHolder, itsSelectCard): they pick a card or
 * run, check the target and call MoveSelected. Goals build up in one suit from Number 0, and
 * columns build down in the same suit. AutoMove picks the next card a goal can take, and
 * AdjustSelection trims a picked run to what the empty holders allow.
 */
using UnityEngine;

public class GameRuleEO : GameRule {
    public CardStackController[] itsGoalCell = new CardStackController[4];
    public CardSingleController[] itsFreeCell = new CardSingleController[8];
    public CardSpreadController[] itsFieldCell = new CardSpreadController[8];

    /// <summary>
    /// Free-cell search orders for CardClick10, one per column; offsets 0-7 are added to 4 to get
    /// the holder, nearest first. For example, column 3 tries free cells 3, 4, 2, 5, 1, 6, 0, 7.
    /// </summary>
    private static readonly int[] itsNearHolder0 = new int[] { 0, 1, 2, 3, 4, 5, 6, 7 };
    private static readonly int[] itsNearHolder1 = new int[] { 1, 2, 0, 3, 4, 5, 6, 7 };
    private static readonly int[] itsNearHolder2 = new int[] { 2, 3, 1, 4, 0, 5, 6, 7 };
    private static readonly int[] itsNearHolder3 = new int[] { 3, 4, 2, 5, 1, 6, 0, 7 };
    private static readonly int[] itsNearHolder4 = new int[] { 4, 3, 5, 2, 6, 1, 7, 0 };
    private static readonly int[] itsNearHolder5 = new int[] { 5, 4, 6, 3, 7, 2, 1, 0 };
    private static readonly int[] itsNearHolder6 = new int[] { 6, 5, 7, 4, 3, 2, 1, 0 };
    private static readonly int[] itsNearHolder7 = new int[] { 7, 6, 5, 4, 3, 2, 1, 0 };
    /// <summary>
    /// Indexed by column number, which is holder minus 12.
    /// </summary>
    private readonly int[][] itsNearHolders = new int[][] { itsNearHolder0, itsNearHolder1, itsNearHolder2, itsNearHolder3, itsNearHolder4, itsNearHolder5, itsNearHolder6, itsNearHolder7 };

    /// <summary>
    /// Suit that AutoMove tries first; its second pass sets it to any other suit it picks, so
    /// automatic moves keep feeding one goal while they can.
    /// </summary>
    private int itsAutoMoveSuite;

    protected override void InitializeRule() {
        // This slot order fixes the holder numbers every other method compares against, and each
        // controller gets its number through Setup.
        itsCardHolder = new CardHolderController[20];
        for (int order = 0; order < 4; order++) {
            int holder = order + 0;
            itsGoalCell[order].Setup(this, holder);
            itsCardHolder[holder] = itsGoalCell[order];
        }
        for (int order = 0; order < 8; order++) {
            int holder = order + 4;
            itsFreeCell[order].Setup(this, holder);
            itsCardHolder[holder] = itsFreeCell[order];
        }
        for (int order = 0; order < 8; order++) {
            int holder = order + 12;
            itsFieldCell[order].Setup(this, holder);
            itsCardHolder[holder] = itsFieldCell[order];
        }
    }

    /// <summary>
    /// Sub-phases below 6 deal one card to each of the 8 columns and return true. Any later
    /// sub-phase puts one card in each of free cells 2 to 5 and returns false. Six column rounds
    /// give 48 cards, and 4 more in the free cells make 52.
    /// </summary>
    protected override bool PlaceCard(int theSubPhase) {
        bool result = false;
        if (theSubPhase < 6) {
            for (int order = 0; order < 8; order++) {
                GameObject card = itsCardSet.GetNextCard(true);
                itsFieldCell[order].SetCard(card, 0.0f);
            }
            result = true;
            itsAudioPlayer.PlayCardStep(1.5f);
        }
        else {
            for (int order = 2; order < 6; order++) {
                GameObject card = itsCardSet.GetNextCard(true);
                itsFreeCell[order].SetCard(card, 0.0f);
            }
            itsAudioPlayer.PlayCardStep(1.0f);
        }
        return result;
    }

    /// <summary>
    /// Clears any selection, then scans the top card of every free cell and column for one whose
    /// Number equals its suit's goal count. It selects that card and returns the goal, or returns
    /// null. Example: goal counts 3,0,1,0 with favourite suit 0 mean a suit-0 Number 3 wins, even
    /// if a suit-2 Number 1 sits on an earlier holder.
    /// </summary>
    protected override CardHolderController AutoMove() {
        CardHolderController holder = null;
        int[] goalcount = new int[4];
        if (0 <= itsSelectHolder) {
            // 999 is the no-card value that AdjustSelection tests for.
            itsCardHolder[itsSelectHolder].SelectCard(999);
            itsSelectHolder = -1;
            itsSelectCard = 999;
        }
        for (int order = 0; order < 4; ++order) {
            goalcount[order] = itsGoalCell[order].RefCardCount();
        }
        for (int n = 4; n < 20; n++) {
            int max = itsCardHolder[n].RefCardCount();
            if (0 < max) {
                var value = itsCardHolder[n].RefCard(-1).GetComponent<GameCardController>().RefCardType();
                // Because a goal's index equals its suit, goalcount[value.Suite] is the Number
                // that suit needs next.
                if ((value.Suite == itsAutoMoveSuite) && (value.Number == goalcount[value.Suite])) {
                    itsCardHolder[n].SelectCard(max - 1);
                    itsSelectHolder = n;
                    itsSelectCard = max - 1;
                    // The card stays selected, with itsSelectHolder and itsSelectCard set,
                    // alongside the returned goal holder.
                    holder = itsCardHolder[value.Suite];
                    break;
                }
            }
        }
        if (holder == null) {
            for (int n = 4; n < 20; n++) {
                int max = itsCardHolder[n].RefCardCount();
                if (0 < max) {
                    var value = itsCardHolder[n].RefCard(-1).GetComponent<GameCardController>().RefCardType();
                    if ((value.Suite != itsAutoMoveSuite) && (value.Number == goalcount[value.Suite])) {
                        itsCardHolder[n].SelectCard(max - 1);
                        itsSelectHolder = n;
                        itsSelectCard = max - 1;
                        holder = itsCardHolder[value.Suite];
                        itsAutoMoveSuite = value.Suite;
                        break;
                    }
                }
            }
        }
        return holder;
    }

    protected override int GetGoalCount() {
        int count = 0;
        for (int i = 0; i < 4; ++i) {
            count += itsGoalCell[i].RefCardCount();
        }
        return count;
    }

    /// <summary>
    /// Dispatches on button codes 0, 1 and 10; any other code is ignored.
    /// </summary>
    public override void CardClick(int theHolder, int theOrder, int theButton) {
        switch (theButton) {
            case 0: CardClick00(theHolder, theOrder); break;
            case 1: CardClick01(theHolder, theOrder); break;
            case 10: CardClick10(theHolder, theOrder); break;
        }
    }

    /// <summary>
    /// With nothing selected, clicking a free cell or column card selects starting at that card,
    /// trimmed by AdjustSelection, while goal clicks are refused. With a selection, a click on
    /// another holder is a move attempt.
    /// </summary>
    private void CardClick00(int theHolder, int theOrder) {
        if (itsSelectHolder < 0) {
            if (3 < theHolder) {
                itsCardHolder[theHolder].SelectCard(theOrder);
                itsSelectHolder = theHolder;
                itsSelectCard = theOrder;
                AdjustSelection();
                itsAudioPlayer.PlayCardOn();
            }
            else {
                itsAudioPlayer.PlayBoo();
            }
        }
        else if (theHolder == itsSelectHolder) {
            // Only columns allow moving the start of a selection; reclicking the selected free
            // cell, or the same card, does nothing.
            if ((11 < theHolder) && (theOrder != itsSelectCard)) {
                itsCardHolder[theHolder].SelectCard(theOrder);
                itsSelectCard = theOrder;
                AdjustSelection();
                itsAudioPlayer.PlayCardOn();
            }
        }
        else {
            // Targets below 12 are goals or free cells. A card click on a free cell is always
            // refused here, and a goal accepts only a one-card selection.
            if (theHolder < 12) {
                if (theHolder < 4) {
                    CardHolderController from = itsCardHolder[itsSelectHolder];
                    if (from.RefSelectCount() == 1) {
                        var value = from.RefCard(-1).GetComponent<GameCardController>().RefCardType();
                        // A goal holding n cards needs Number n of its own suit next; for example,
                        // a goal with 4 cards takes Number 4.
                        if ((value.Number == itsCardHolder[theHolder].RefCardCount()) && (value.Suite == theHolder)) {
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
                else {
                    itsAudioPlayer.PlayBoo();
                }
            }
            else {
                CardHolderController from = itsCardHolder[itsSelectHolder];
                CardHolderController to = itsCardHolder[theHolder];
                // Compares the first selected card with the target column's top card: they must
                // share a suit and the moved card must be one lower, e.g. 6 onto 7.
                GameObject cfrom = from.RefCard(from.RefSelectIndex());
                GameObject cto = to.RefCard(-1);
                GameCardController gcfrom = cfrom.GetComponent<GameCardController>();
                GameCardController gcto = cto.GetComponent<GameCardController>();
                var vafrom = gcfrom.RefCardType();
                var vato = gcto.RefCardType();
                if ((vafrom.Suite == vato.Suite) && (vafrom.Number == vato.Number - 1)) {
                    MoveSelected(theHolder);
                }
                else {
                    itsAudioPlayer.PlayBoo();
                }
            }
        }
    }

    /// <summary>
    /// Sends the clicked card straight to its suit's goal. It must be the top card of a free cell
    /// or column, with no selection or the same holder selected. The card is selected before the
    /// check, so a refused move leaves it selected.
    /// </summary>
    private void CardClick01(int theHolder, int theOrder) {
        if (3 < theHolder) {
            if ((itsSelectHolder < 0) || (itsSelectHolder == theHolder)) {
                if (theOrder == (itsCardHolder[theHolder].RefCardCount() - 1)) {
                    var value = itsCardHolder[theHolder].RefCard(-1).GetComponent<GameCardController>().RefCardType();
                    int suite = value.Suite;
                    itsCardHolder[theHolder].SelectCard(theOrder);
                    itsSelectHolder = theHolder;
                    itsSelectCard = theOrder;
                    if (value.Number == itsCardHolder[suite].RefCardCount()) {
                        MoveSelected(suite);
                    }
                    else {
                        itsAudioPlayer.PlayBoo();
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
        else {
            itsAudioPlayer.PlayBoo();
        }
    }

    /// <summary>
    /// Sends one selected column card to the nearest empty free cell in that column's
    /// itsNearHolders order. It is refused for a longer selection or when all eight free cells hold
    /// cards.
    /// </summary>
    private void CardClick10(int theHolder, int theOrder) {
        if (12 <= theHolder) {
            if (itsCardHolder[theHolder].RefSelectCount() == 1) {
                int[] neighbor = itsNearHolders[theHolder - 12];
                int targetholder = -1;
                for (int n = 0; n < 8; n++) {
                    // Example: column holder 15 uses table 3, so holders 7, 8, 6, 9, 5, 10, 4, 11
                    // are tried in turn.
                    int hh = neighbor[n] + 4;
                    if (itsCardHolder[hh].RefCardCount() == 0) {
                        targetholder = hh;
                        break;
                    }
                }
                if (0 <= targetholder) {
                    MoveSelected(targetholder);
                }
                else {
                    itsAudioPlayer.PlayBoo();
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
    /// Only button 0 with an active selection does anything. Below 12 only a single card may move:
    /// a goal takes only a Number 0 card of its own suit, and a free cell takes any card.
    /// </summary>
    public override void HolderClick(int theHolder, int theButton) {
        if ((theButton == 0) && (0 <= itsSelectHolder)) {
            CardHolderController from = itsCardHolder[itsSelectHolder];
            int fromn = from.RefSelectCount();
            if (theHolder < 12) {
                if (fromn == 1) {
                    if (theHolder < 4) {
                        var value = from.RefCard(-1).GetComponent<GameCardController>().RefCardType();
                        if ((value.Number == 0) && (value.Suite == theHolder)) {
                            MoveSelected(theHolder);
                        }
                        else {
                            itsAudioPlayer.PlayBoo();
                        }
                    }
                    else {
                        MoveSelected(theHolder);
                    }
                }
                else {
                    itsAudioPlayer.PlayBoo();
                }
            }
            else {
                // A source below 8, or a one-card selection, moves at once. A longer run needs at
                // least as many empty holders in 4-19 (the clicked one included) as it has cards,
                // so a 3-card run with 2 empties is refused.
                if (itsSelectHolder < 8) {
                    MoveSelected(theHolder);
                }
                else if (fromn == 1) {
                    MoveSelected(theHolder);
                }
                else {
                    int blank = 0;
                    for (int n = 4; n < 20; n++) {
                        if (itsCardHolder[n].RefCardCount() == 0) {
                            blank++;
                        }
                    }
                    if (fromn <= blank) {
                        MoveSelected(theHolder);
                    }
                    else {
                        itsAudioPlayer.PlayBoo();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps a count v to 2v - 1, e.g. 3 becomes 5 and 1 stays 1.
    /// </summary>
    protected override int AdjustMoveCount(int theValue) {
        return (theValue * 2) - 1;
    }

    /// <summary>
    /// Shrinks a selection that starts below the top card to the longest legal run ending at the
    /// top. With no empty free cell or column, only the top card stays selected; otherwise the run
    /// holds at most blank + 1 cards.
    /// </summary>
    private void AdjustSelection() {
        if ((0 <= itsSelectHolder) && (itsSelectCard < 999)) {
            CardHolderController holder = itsCardHolder[itsSelectHolder];
            int max = holder.RefCardCount();
            if (itsSelectCard < (max - 1)) {
                int start = itsSelectCard;
                int blank = 0;
                for (int n = 4; n < 20; n++) {
                    if (itsCardHolder[n].RefCardCount() == 0) {
                        blank++;
                    }
                }
                if (blank == 0) {
                    start = max - 1;
                }
                else {
                    // Example: with 10 cards, a selection at 4 and 2 empties, start becomes max(4,
                    // 7) = 7, limiting the run to cards 7-9.
                    start = Mathf.Max(start, max - 1 - blank);
                    var value = holder.RefCard(max - 1).GetComponent<GameCardController>().RefCardType();
                    int bsuite = value.Suite;
                    int bnumber = value.Number;
                    // Walks down from the card under the top: each lower card must share a suit
                    // with the card above and be one higher. The first break puts start just above
                    // it; a break at card 8 gives start 9.
                    for (int n = max - 2; start <= n; n--) {
                        var value2 = holder.RefCard(n).GetComponent<GameCardController>().RefCardType();
                        int nsuite = value2.Suite;
                        int nnumber = value2.Number;
                        if ((nsuite != bsuite) || nnumber != (bnumber + 1)) {
                            start = n + 1;
                            break;
                        }
                        else {
                            bsuite = nsuite;
                            bnumber = nnumber;
                        }
                    }
                }
                holder.SelectCard(start);
                itsSelectCard = start;
            }
        }
    }
}
