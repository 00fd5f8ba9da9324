/*
 * Runs a card game's timing and bookkeeping, while a subclass supplies the dealing, the move
 * choices and the goal count. Dealing calls PlaceCard with a rising phase until it returns false,
 * then runs PostMove. A click, a stack turn or an auto test starts a chain: the busy flag goes up,
 * the master is told, and ChainSequence waits for the animation, reports the move, then keeps
 * moving through ContMove or AutoMove until neither gives a holder. The busy flag blocks every new
 * move until that chain clears it. Snapshots flatten all holders into one int array that
 * RestoreSnapshot reads back in the same holder order.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of every rule: deals through PlaceCard, carries the selection with the card float, and
/// runs each move as a chain that goes on through ContMove and, in auto mode, AutoMove.
/// </summary>
public abstract class GameRule : MonoBehaviour {
    protected CardHolderController[] itsCardHolder;
    protected int itsSelectHolder = -1;     // -1:none
    protected int itsSelectCard = 999;      // 999:none
    protected CardSetManager itsCardSet;
    protected AudioClipPlayer itsAudioPlayer;

    private GameMasterController itsMaster;
    private CardFloatController itsCardFloat;
    private CardTurnerController itsCardTurner;

    private bool itsAutoMode = true;
    private bool itsBusyFlag;
    /// <summary>
    /// True while the running chain was started by the player's click; auto tests report false.
    /// </summary>
    private bool itsHandFlag;

    /// <summary>
    /// Seconds waited after every PlaceCard call, including the last one that returns false.
    /// </summary>
    private readonly float itsDealWait = 0.1f;

    protected abstract void InitializeRule();
    protected abstract bool PlaceCard(int theSubPhase);
    protected abstract int GetGoalCount();
    public abstract void CardClick(int theHolder, int theOrder, int theButton);
    public abstract void HolderClick(int theHolder, int theButton);

    protected virtual CardHolderController AutoMove() { return null; }
    protected virtual CardHolderController ContMove() { return null; }
    protected virtual void PostMove() {}
    protected virtual int AdjustMoveCount(int theValue) { return theValue; }

    /// <summary>
    /// Called right after the prefab is instantiated, so the holders have run their Awake.
    /// </summary>
    public void Setup(GameMasterController theMaster, CardSetManager theCardSet, CardFloatController theCardFloat,
                      CardTurnerController theCardTurner, AudioClipPlayer theAudioPlayer) {
        itsMaster = theMaster;
        itsCardSet = theCardSet;
        itsCardFloat = theCardFloat;
        itsCardTurner = theCardTurner;
        itsAudioPlayer = theAudioPlayer;
        InitializeRule();
    }

    public void SetAutoMode(bool theValue) {
        itsAutoMode = theValue;
    }

    public bool RefBusy() {
        return itsBusyFlag;
    }

    //-------------------------------------------
    // 配り

    public void GameStart() {
        DropSelection();
        itsBusyFlag = true;
        StartCoroutine(DealSequence());
    }

    private IEnumerator DealSequence() {
        int phase = 0;
        bool next = true;
        while (next) {
            // The call that returns false still places its phase; if PlaceCard(3) returns false,
            // phases 0 to 3 run, each followed by 0.1 s.
            next = PlaceCard(phase);
            phase++;
            yield return new WaitForSeconds(itsDealWait);
        }
        // Deals may leave columns face down; PostMove turns the last card of each one up.
        PostMove();
        itsBusyFlag = false;
    }

    //-------------------------------------------
    // 移動

    protected void MoveSelected(int theHolder) {
        // A blocked move leaves the current selection in place.
        if (itsBusyFlag || (itsSelectHolder < 0)) {
            return;
        }
        int count = CarrySelected(theHolder);
        // A count of 0 means nothing moved, so no chain starts and the busy flag stays down.
        if (0 < count) {
            BeginChain(true);
            StartCoroutine(ChainSequence(count, false));
        }
    }

    protected void TurnStack(int theSource, int theDest, int theCount) {
        if (itsBusyFlag) {
            return;
        }
        CardHolderController from = itsCardHolder[theSource];
        // An empty source only plays the error sound and keeps the selection.
        if (0 < from.RefCardCount()) {
            DropSelection();
            itsCardTurner.TurnCard(from, itsCardHolder[theDest], theCount);
            itsAudioPlayer.PlayCardMove();
            BeginChain(true);
            // A turn is reported as one move whatever theCount is, and the turn flag makes the
            // chain wait on the turner.
            StartCoroutine(ChainSequence(1, true));
        }
        else {
            itsAudioPlayer.PlayBoo();
        }
    }

    public void TestAutoMode() {
        if (itsBusyFlag || !itsAutoMode) {
            return;
        }
        // The returned holder is only the destination, because cards always leave from
        // itsSelectHolder. AutoMove must therefore set a selection for anything to move.
        CardHolderController holder = AutoMove();
        if (holder) {
            // A holder not in itsCardHolder gives -1, so CarrySelected moves nothing.
            int count = CarrySelected(RefHolderIndex(holder));
            if (0 < count) {
                BeginChain(false);
                StartCoroutine(ChainSequence(count, false));
            }
        }
    }

    private void BeginChain(bool theHandFlag) {
        // Busy is raised before CardMoving, whose snapshot waits until this chain is over.
        itsBusyFlag = true;
        itsHandFlag = theHandFlag;
        itsMaster.CardMoving();
    }

    /// <summary>
    /// Hands the selection to the float and drops it; returns how many cards left the source.
    /// </summary>
    private int CarrySelected(int theDest) {
        int count = 0;
        if ((0 <= itsSelectHolder) && (0 <= theDest)) {
            count = itsCardFloat.MoveCard(itsCardHolder[itsSelectHolder], itsCardHolder[theDest]);
        }
        // The selection is cleared even when no card moved.
        DropSelection();
        if (0 < count) {
            itsAudioPlayer.PlayCardMove();
        }
        return count;
    }

    private IEnumerator ChainSequence(int theCount, bool theTurnFlag) {
        int count = theCount;
        bool turn = theTurnFlag;
        while (true) {
            if (turn) {
                yield return new WaitWhile(() => itsCardTurner.RefMoving());
            }
            else {
                yield return new WaitWhile(() => itsCardFloat.RefMoving());
            }
            PostMove();
            // A goal count of 52 is passed on as the finished flag.
            int goal = GetGoalCount();
            itsMaster.CardMoved(AdjustMoveCount(turn ? 1 : count), goal, goal == 52, itsHandFlag);

            // ContMove comes first, and AutoMove is asked only when ContMove gives nothing and
            // auto mode is on.
            CardHolderController next = ContMove();
            if (!next && itsAutoMode) {
                next = AutoMove();
            }
            if (!next) {
                break;
            }
            count = CarrySelected(RefHolderIndex(next));
            // Follow-up moves always go through the float, so from here on the chain waits on the
            // float, not the turner.
            turn = false;
            if (count == 0) {
                break;
            }
        }
        // This is the only place a chain lowers the busy flag, so no other move can start while a
        // chain runs.
        itsBusyFlag = false;
    }

    private int RefHolderIndex(CardHolderController theHolder) {
        // Holders are matched by reference, and the first match wins.
        for (int i = 0; i < itsCardHolder.Length; i++) {
            if (itsCardHolder[i] == theHolder) {
                return i;
            }
        }
        return -1;
    }

    //-------------------------------------------
    // 選択・後始末

    private void DropSelection() {
        // An index that is out of range is reset without touching any holder.
        if ((0 <= itsSelectHolder) && (itsSelectHolder < itsCardHolder.Length)) {
            itsCardHolder[itsSelectHolder].SelectCard(999);
        }
        itsSelectHolder = -1;
        itsSelectCard = 999;
    }

    public void FieldEscape(bool theSoundFlag) {
        // The card-off sound plays only when a selection was actually dropped.
        bool selected = 0 <= itsSelectHolder;
        DropSelection();
        if (theSoundFlag && selected) {
            itsAudioPlayer.PlayCardOff();
        }
    }

    public void CleanUp() {
        DropSelection();
        foreach (CardHolderController holder in itsCardHolder) {
            holder.CleanUp();
        }
    }

    //-------------------------------------------
    // 手順記憶

    /// <summary>
    /// Per holder in holder order: the card count, then each card bottom to top as
    /// (suit * 13 + number) * 2 + (face up ? 1 : 0).
    /// </summary>
    public int[] MakeSnapshot() {
        int size = 0;
        foreach (CardHolderController holder in itsCardHolder) {
            // For example, holders with 3 and 0 cards need (1+3)+(1+0) = 5 ints.
            size += 1 + holder.RefCardCount();
        }
        int[] snapshot = new int[size];
        int point = 0;
        foreach (CardHolderController holder in itsCardHolder) {
            int max = holder.RefCardCount();
            snapshot[point++] = max;
            for (int n = 0; n < max; n++) {
                var (suite, number, open) = holder.RefCard(n).GetComponent<GameCardController>().RefCardType();
                // For example, suite 2, number 5, face up gives (26+5)*2+1 = 63.
                snapshot[point++] = (suite * 13 + number) * 2 + (open ? 1 : 0);
            }
        }
        return snapshot;
    }

    public void RestoreSnapshot(int[] theSnapshot) {
        // The holders are emptied first, and the array is read in holder order without any length
        // check, so it must come from the same holder layout.
        CleanUp();
        int point = 0;
        foreach (CardHolderController holder in itsCardHolder) {
            int max = theSnapshot[point++];
            for (int n = 0; n < max; n++) {
                int code = theSnapshot[point++];
                // Code 63 gives 63/2 = 31, which is suite*13+number, and 63%2 = 1, which means
                // face up.
                holder.SetCard(itsCardSet.RefGameCard(code / 2, (code % 2) == 1), 0.0f);
            }
        }
        foreach (CardHolderController holder in itsCardHolder) {
            // Each holder is fixed only after all of the cards have been placed.
            holder.FixHolder();
        }
    }
}
