/*
 * Runs a solitaire ruleset with a 16-slot itsCardHolder array: goals 0-3 (index equals suit), free
 * cells 4-7 and columns 8-15. PlaceCard deals the deck in rounds. The click handlers share
 * itsSelectHolder and itsSelectCard to pick a card or run, check the target and call MoveSelected.
 * Columns build down with suit indices of opposite parity, and goals build up in one suit from
 * Number 0. AutoMove only feeds the goals that are lowest, and AdjustSelection trims a picked run
 * to the alternating run the empty holders allow.
 */
using UnityEngine;

public class GameRuleFC : GameRule {
    public CardStackController[] itsGoalCell = new CardStackController[4];
    public CardSingleController[] itsFreeCell = new CardSingleController[4];
    public CardSpreadController[] itsFieldCell = new CardSpreadController[8];

    /// <summary>
    /// Free-cell search orders for CardClick10, indexed by column (holder minus 8), with offsets
    /// 0-3 added to 4. Columns 3 to 7 share the order 3, 2, 1, 0, so they try holder 7 first.
    /// </summary>
    private static readonly int[] itsNearHolder0 = new int[] { 0, 1, 2, 3 };
    private static readonly int[] itsNearHolder1 = new int[] { 1, 2, 0, 3 };
    private static readonly int[] itsNearHolder2 = new int[] { 2, 3, 1, 0 };
    private static readonly int[] itsNearHolder3 = new int[] { 3, 2, 1, 0 };
    private static readonly int[] itsNearHolder4 = new int[] { 3, 2, 1, 0 };
    private static readonly int[] itsNearHolder5 = new int[] { 3, 2, 1, 0 };
    private static readonly int[] itsNearHolder6 = new int[] { 3, 2, 1, 0 };
    private static readonly int[] itsNearHolder7 = new int[] { 3, 2, 1, 0 };
    private readonly int[][] itsNearHolders = new int[][] { itsNearHolder0, itsNearHolder1, itsNearHolder2, itsNearHolder3, itsNearHolder4, itsNearHolder5, itsNearHolder6, itsNearHolder7 };

    /// <summary>
    /// Suit AutoMove tries first; its second pass replaces it with any other suit it picks.
    /// </summary>
    private int itsAutoMoveSuite;

    protected override void InitializeRule() {
        // The goal, free cell and column ranges set here are the numbers every comparison below
        // relies on.
        itsCardHolder = new CardHolderController[16];
        for (int order = 0; order < 4; order++) {
            int holder = order + 0;
            itsGoalCell[order].Setup(this, holder);
            itsCardHolder[holder] = itsGoalCell[order];
        }
        for (int order = 0; order < 4; order++) {
            int holder = order + 4;
            itsFreeCell[order].Setup(this, holder);
            itsCardHolder[holder] = itsFreeCell[order];
        }
        for (int order = 0; order < 8; order++) {
            int holder = order + 8;
            itsFieldCell[order].Setup(this, holder);
            itsCardHolder[holder] = itsFieldCell[order];
        }
    }

    /// <summary>
    /// Sub-phases below 6 deal one card to each of the 8 columns and return true. A later sub-phase
    /// deals 4 more cards to columns 0-3 and returns false. If each sub-phase from 0 to 6 runs
    /// once, columns 0-3 end with 7 cards and columns 4-7 with 6.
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
            for (int order = 0; order < 4; order++) {
                GameObject card = itsCardSet.GetNextCard(true);
                itsFieldCell[order].SetCard(card, 0.0f);
            }
            itsAudioPlayer.PlayCardStep(1.0f);
        }
        return result;
    }

    /// <summary>
    /// Clears any selection, then allows only goals whose count equals the lowest goal count, and
    /// only a top card whose Number is that count, so the goals rise together. Example: counts
    /// 2,3,2,4 give goalmin 2 and let only suits 0 and 2 receive a Number 2. The favourite suit is
    /// scanned first, then the others; the result is null when nothing fits.
    /// </summary>
    protected override CardHolderController AutoMove() {
        CardHolderController holder = null;
        bool[] ok = new bool[4];
        int[] goalcount = new int[4];
        // 14 is only a starting bound that any lower goal count replaces through Mathf.Min.
        int goalmin = 14;
        if (0 <= itsSelectHolder) {
            itsCardHolder[itsSelectHolder].SelectCard(999);
            itsSelectHolder = -1;
            itsSelectCard = 999;
        }
        for (int order = 0; order < 4; ++order) {
            goalcount[order] = itsGoalCell[order].RefCardCount();
            goalmin = Mathf.Min(goalmin, goalcount[order]);
        }
        for (int order = 0; order < 4; ++order) {
            ok[order] = goalcount[order] == goalmin;
        }
        for (int n = 4; n < 16; n++) {
            int max = itsCardHolder[n].RefCardCount();
            if (0 < max) {
                var value = itsCardHolder[n].RefCard(-1).GetComponent<GameCardController>().RefCardType();
                if ((value.Suite == itsAutoMoveSuite) && ok[value.Suite] && (value.Number == goalmin)) {
                    itsCardHolder[n].SelectCard(max - 1);
                    itsSelectHolder = n;
                    itsSelectCard = max - 1;
                    holder = itsCardHolder[value.Suite];
                    break;
                }
            }
        }
        if (holder == null) {
            for (int n = 4; n < 16; n++) {
                int max = itsCardHolder[n].RefCardCount();
                if (0 < max) {
                    var value = itsCardHolder[n].RefCard(-1).GetComponent<GameCardController>().RefCardType();
                    if ((value.Suite != itsAutoMoveSuite) && ok[value.Suite] && (value.Number == goalmin)) {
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
    /// With nothing selected, clicking a free cell or column card selects from it, trimmed by
    /// AdjustSelection; goal clicks are refused. With a selection, a click on another holder is a
    /// move attempt.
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
            // Only columns 8-15 allow moving a selection's start; reclicking the selected free
            // cell, or the same card, does nothing.
            if ((7 < theHolder) && (theOrder != itsSelectCard)) {
                itsCardHolder[theHolder].SelectCard(theOrder);
                itsSelectCard = theOrder;
                AdjustSelection();
                itsAudioPlayer.PlayCardOn();
            }
        }
        else {
            // Below 8, a card click on a free cell is always refused. A goal takes one card of its
            // suit whose Number equals the goal's count.
            if (theHolder < 8) {
                if (theHolder < 4) {
                    CardHolderController from = itsCardHolder[itsSelectHolder];
                    if (from.RefSelectCount() == 1) {
                        var value = from.RefCard(-1).GetComponent<GameCardController>().RefCardType();
                        if ((value.Number == itsCardHolder[theHolder].RefCardCount()) &&
                            (value.Suite == theHolder)) {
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
                GameObject cfrom = from.RefCard(from.RefSelectIndex());
                GameObject cto = to.RefCard(-1);
                GameCardController gcfrom = cfrom.GetComponent<GameCardController>();
                GameCardController gcto = cto.GetComponent<GameCardController>();
                var vafrom = gcfrom.RefCardType();
                var vato = gcto.RefCardType();
                // Suit indices summing to an odd number count as opposite, so 0 and 1 pass while 0
                // and 2 fail. The first moved card must also be one lower than the target's top.
                int sum = vafrom.Suite + vato.Suite;
                if ((sum % 2 == 1) && (vafrom.Number == (vato.Number - 1))) {
                    MoveSelected(theHolder);
                }
                else {
                    itsAudioPlayer.PlayBoo();
                }
            }
        }
    }

    /// <summary>
    /// Sends the clicked top card of a free cell or column straight to its suit's goal. This needs
    /// no selection, or the same holder selected. The card is selected before the check, so a
    /// refused move leaves it selected.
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
    /// Sends one selected column card to the nearest empty free cell in that column's order, and is
    /// refused for longer selections or when all four free cells hold cards.
    /// </summary>
    private void CardClick10(int theHolder, int theOrder) {
        if (8 <= theHolder) {
            if (itsCardHolder[theHolder].RefSelectCount() == 1) {
                int[] neighbor = itsNearHolders[theHolder - 8];
                int targetholder = -1;
                for (int n = 0; n < 4; n++) {
                    // Example: column holder 9 uses table 1, trying holders 5, 6, 4, 7.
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
    /// Only button 0 with an active selection acts. Below 8 only a single card moves: a goal takes
    /// only a Number 0 card of its suit, and a free cell takes any card.
    /// </summary>
    public override void HolderClick(int theHolder, int theButton) {
        if ((theButton == 0) && (0 <= itsSelectHolder)) {
            CardHolderController from = itsCardHolder[itsSelectHolder];
            int fromn = from.RefSelectCount();
            if (theHolder < 8) {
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
                // Goal or free-cell sources and one-card selections move at once. A longer run
                // needs at least as many empty holders in 4-15 (the clicked one included) as it
                // has cards: 4 cards with 3 empties are refused.
                if (itsSelectHolder < 8) {
                    MoveSelected(theHolder);
                }
                else if (fromn == 1) {
                    MoveSelected(theHolder);
                }
                else {
                    int blank = 0;
                    for (int n = 4; n < 16; n++) {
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
    /// Maps a count v to 2v - 1, e.g. 4 becomes 7.
    /// </summary>
    protected override int AdjustMoveCount(int theValue) {
        return (theValue * 2) - 1;
    }

    /// <summary>
    /// Shrinks a selection below the top card to the longest opposite-parity descending run ending
    /// at the top. With no empty holder only the top card remains; otherwise the run holds at most
    /// blank + 1 cards.
    /// </summary>
    private void AdjustSelection() {
        if ((0 <= itsSelectHolder) && (itsSelectCard < 999)) {
            CardHolderController holder = itsCardHolder[itsSelectHolder];
            int max = holder.RefCardCount();
            if (itsSelectCard < (max - 1)) {
                int start = itsSelectCard;
                int blank = 0;
                for (int n = 4; n < 16; n++) {
                    if (itsCardHolder[n].RefCardCount() == 0) {
                        blank++;
                    }
                }
                if (blank == 0) {
                    start = max - 1;
                }
                else {
                    // Example: with 8 cards, a selection at 2 and 1 empty, start becomes max(2, 6)
                    // = 6.
                    start = Mathf.Max(start, max - 1 - blank);
                    var value = holder.RefCard(max - 1).GetComponent<GameCardController>().RefCardType();
                    int bsuite = value.Suite;
                    int bnumber = value.Number;
                    for (int n = max - 2; start <= n; n--) {
                        var value2 = holder.RefCard(n).GetComponent<GameCardController>().RefCardType();
                        int nsuite = value2.Suite;
                        int nnumber = value2.Number;
                        // The walk stops at the first pair whose suit indices sum to an even
                        // number or whose lower card is not exactly one higher than the card
                        // above; start then sits just above that pair.
                        int sum = nsuite + bsuite;
                        if ((sum % 2 == 0) || (nnumber != (bnumber + 1))) {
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
