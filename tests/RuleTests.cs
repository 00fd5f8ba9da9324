/*
 * Rule tests for each game type, driven like a player through the host. PlayTest starts the host,
 * switches to a type, deals a number, then reads holders by card count or by their printed line.
 * Cards prints bottom to top, with face-down cards in parentheses and selected ones starred; Down
 * and AssertRefused rely on that. Each test checks the dealt layout first, then legal moves and
 * the move count, then a move the rules refuse.
 */
using System.Linq;
using Xunit;

/// <summary>Deals a given game and number as the player does, and reads the board.</summary>
public abstract class PlayTest : HostTest
{
    protected void Deal(int type, int number)
    {
        Host.Start();
        // The host starts on FreeCell, type 0, so only other types need choosing before the number
        // is typed.
        if (type != 0) Run("choose type " + type);
        Deal(number);
    }

    /// <summary>
    /// Counts the cards on a holder directly, without reading its printed line.
    /// </summary>
    protected int Count(string holder) => Host.Holder(holder).RefCardCount();

    /// <summary>
    /// Face-down cards print in parentheses, so each "(" counts one: "(KC) 9D" gives 1.
    /// </summary>
    protected static int Down(string cards) => cards.Count(c => c == '(');

    /// <summary>The commands end in Boo and no card has changed place or side.</summary>
    protected void AssertRefused(params string[] commands)
    {
        // Stars only mark the selection, which a refused click may change, so they are stripped
        // before comparing.
        string before = Board().Replace("*", "");
        Assert.StartsWith("sounds: Boo\n", Run(commands));
        Assert.Equal(before, Board().Replace("*", ""));
    }
}

public class RuleTests : PlayTest
{
    // ---- FreeCell (0) ----

    [Fact]
    public void FreeCellDealsEightOpenColumnsAndMovesByColourAndRank()
    {
        Deal(0, 42);
        // Deal 42 lays out 52 cards in eight columns, 4 × 7 + 4 × 6, all face up.
        for (int i = 0; i < 8; i++)
        {
            Assert.Equal(i < 4 ? 7 : 6, Count("Field" + i));
            Assert.Equal(0, Down(Cards("Field" + i)));
        }

        string print = Run("click 5S", "click 6D");
        Assert.Equal("KC 5H 2C KD 9C JD 6D 5S", Cards("Field1"));
        Assert.Equal("5D 9H AC 10H QD 10C", Cards("Field3"));
        Assert.Contains("| moves 1 |", print);

        // 2H cannot go on 4C because their ranks are two apart.
        AssertRefused("click 2H", "click 4C");
    }

    [Fact]
    public void FreeCellDoubleClicksFillTheNearestCellsAndEmptyHoldersLimitTheRun()
    {
        Deal(0, 42);
        // 5S onto 6D, then 4H onto 5S, builds the run 6D 5S 4H on Field1.
        Run("click 5S", "click 6D", "click 4H", "click 5S");
        Run("dclick 2H", "dclick 4C", "dclick 7C");
        // Each double click takes the nearest free cell, which leaves Free1 empty.
        Assert.Equal(("4C", "-", "7C", "2H"), (Cards("Free0"), Cards("Free1"), Cards("Free2"), Cards("Free3")));

        // One empty holder: only two cards of the run 6D 5S 4H may go.
        Run("click 6D");
        // With Free1 as the only empty holder, the selection from 6D covers just 5S and 4H.
        Assert.Equal("KC 5H 2C KD 9C JD 6D 5S* 4H*", Cards("Field1"));
    }

    [Fact]
    public void FreeCellMoveRunsAutoMovesToTheGoalsAndTheConsoleKeepsTheGoalCount()
    {
        Host.Start();
        string print = Run("click 8D", "click Free0");
        // One player move and two automatic goal moves give three CardMove sounds and a count of
        // 3.
        Assert.StartsWith("sounds: CardMove x3\n", print);
        Assert.Equal(("8D", "AS", "AH"), (Cards("Free0"), Cards("Goal0"), Cards("Goal1")));
        Assert.Equal("KD 3D 2S 6S", Cards("Field5"));
        Assert.Contains("| moves 3 |", print);

        // Redealing deal 1 resets the moves to 0 while the console still shows goal 2.
        print = Run("press Number", "type 1", "key enter");
        Assert.Contains("#1 | moves 0 | goal 2 |", print);
    }

    [Fact]
    public void FreeCellRightClickSendsToTheGoalAndAutoModeOffLeavesTheRest()
    {
        Host.Start();
        // With auto mode off, AS stays on Field5 after AH goes up.
        Run("press Prefs", "choose AutoMode オフ", "press CloseButton");
        string print = Run("rclick AH");
        Assert.Equal(("-", "AH"), (Cards("Goal0"), Cards("Goal1")));
        Assert.Equal("KD 3D 2S 6S AS", Cards("Field5"));
        Assert.Contains("| moves 1 |", print);
    }

    // ---- Eight Off (1) ----

    [Fact]
    public void EightOffDealsSixAColumnAndFourCellsAndMovesBySuit()
    {
        Deal(1, 42);
        for (int i = 0; i < 8; i++)
        {
            Assert.Equal(6, Count("Field" + i));
            // Cells 2 to 5 each get one card: 8 × 6 + 4 = 52.
            Assert.Equal(i >= 2 && i <= 5 ? 1 : 0, Count("Free" + i));
        }

        string print = Run("rclick AS");
        Assert.Equal("AS", Cards("Goal0"));
        Assert.Contains("| moves 1 |", print);

        // 6C moves from Free4 onto 7C of the same suit and empties that cell.
        print = Run("click 6C", "click 7C");
        Assert.Equal("8H JS 8S JC 8C 7C 6C", Cards("Field4"));
        Assert.Equal("-", Cards("Free4"));
        Assert.Contains("| moves 2 |", print);

        // 6D on 6C is refused: same rank, other suit.
        AssertRefused("click 6D", "click 6C");
    }

    [Fact]
    public void EightOffRunIsLimitedByEmptyHolders()
    {
        Deal(1, 42);
        // After these moves one holder is empty, so clicking 8C selects only the two cards above
        // it.
        Run("click 6C", "click 7C", "dclick 7D", "dclick JD", "dclick 10C", "dclick 4D");
        Assert.Equal(1, Enumerable.Range(0, 8).Count(i => Count("Free" + i) == 0));

        Run("click 8C");
        Assert.Equal("8H JS 8S JC 8C 7C* 6C*", Cards("Field4"));
    }

    // ---- Klondike (2) ----

    [Fact]
    public void KlondikeDealsAStairWithTheStockAndTurnsUpWhatAMoveUncovers()
    {
        Deal(2, 42);
        for (int i = 0; i < 7; i++)
        {
            // Column i holds i + 1 cards with i face down: 28 in the stair plus 24 in the stock
            // make 52.
            Assert.Equal(i + 1, Count("Field" + i));
            Assert.Equal(i, Down(Cards("Field" + i)));
        }
        Assert.Equal((24, 24, 0), (Count("Stock"), Down(Cards("Stock")), Count("Waste")));

        // 4S onto 5H uncovers AD: it turns up and goes to its goal by itself.
        string print = Run("click 4S", "click 5H");
        Assert.Equal("(10S) (AH) (3C) 5H 4S", Cards("Field3"));
        Assert.Equal("(QH) (9H) JS", Cards("Field4"));
        Assert.Equal("AD", Cards("Goal3"));
        // The player's move and the automatic AD move count as two.
        Assert.Contains("| moves 2 |", print);

        AssertRefused("click JH", "click 9D");
    }

    [Fact]
    public void KlondikeRightClickSendsTheTopCardToItsGoal()
    {
        Host.Start();
        Run("choose type 2");    // deal #1: AC lies on (9H)
        string print = Run("rclick AC");
        Assert.Equal("AC", Cards("Goal2"));
        Assert.Equal("(2H) (10S) (3C) (2C) 9H", Cards("Field5"));
        Assert.Contains("| moves 1 |", print);
    }

    [Fact]
    public void KlondikeTurnsTheStockByThreesAndRecyclesTheWaste()
    {
        Deal(2, 42);
        string stock = Cards("Stock");

        string print = Run("click Stock");
        Assert.Equal("5S 6C 6D", Cards("Waste"));
        Assert.Equal(21, Count("Stock"));
        Assert.Contains("| moves 1 |", print);

        // Seven more clicks empty the stock (24 cards at 3 a turn is 8 turns), and all 24 show
        // face up in the waste.
        for (int i = 0; i < 7; i++) Run("click Stock");
        Assert.Equal((0, 24), (Count("Stock"), Count("Waste")));
        Assert.Equal(0, Down(Cards("Waste")));

        // A click on the empty stock turns the waste back, giving the same printed stock as dealt.
        Run("click Stock");
        Assert.Equal("-", Cards("Waste"));
        Assert.Equal(stock, Cards("Stock"));
    }

    [Fact]
    public void UndoRestoresTheEarlierLayoutAndPlayGoesOnFromIt()
    {
        Deal(2, 42);
        string dealt = Board();
        Run("click 4S", "click 5H");
        string moved = Board();

        Run("press Back");
        Assert.Equal(dealt, Board());
        Run("wheel up");
        Assert.Equal(moved, Board());
        Run("wheel down");
        Assert.Equal(dealt, Board());

        // From the restored layout, 8S onto 9D also sends AC to its goal. Field4 matches the dealt
        // column, so the undone move is gone, and no redo step remains.
        string print = Run("click 8S", "click 9D");
        Assert.Equal("(KC) 9D 8S", Cards("Field1"));
        Assert.Equal("(7H) (3S) (2C) QS", Cards("Field5"));
        Assert.Equal("AC", Cards("Goal2"));
        Assert.Equal("(QH) (9H) (JS) (AD) 4S", Cards("Field4"));
        Assert.DoesNotContain("Forward", ConsoleLine(print));
    }

    // ---- Yukon (3) ----

    [Fact]
    public void YukonDealsFaceDownStairsAndMovesAnyOpenCardWithWhatLiesOnIt()
    {
        Deal(3, 42);
        // Column 0 holds one card and column i of the others i + 5, with i face down: 1 + (6 + … +
        // 11) = 52.
        Assert.Equal(1, Count("Field0"));
        for (int i = 1; i < 7; i++)
        {
            Assert.Equal(i + 5, Count("Field" + i));
            Assert.Equal(i, Down(Cards("Field" + i)));
        }

        string print = Run("rclick AD");
        Assert.Equal("AD", Cards("Goal3"));
        Assert.Contains("| moves 1 |", print);

        // 5H is not a run with QH 9H JS, yet they go along; 3C is turned up.
        print = Run("click 5H", "click 6S");
        // 5H carries the four cards lying on it, and the card under it, 3C, is turned up.
        Assert.Equal("(AH) 3C", Cards("Field2"));
        Assert.Equal("(KS) (3D) (3H) (KD) 2D 10H JC QC 6S 5H QH 9H JS", Cards("Field4"));
        Assert.Contains("| moves 2 |", print);

        // 9D on 6H is refused.
        AssertRefused("click 9D", "click 6H");
    }

    // ---- Pyramid (4) ----

    [Fact]
    public void PyramidDealsTwentyEightAndTakesKingsAndPairsOfThirteen()
    {
        Deal(4, 42);
        // 28 pyramid cards plus 24 in Base5 make 52.
        for (int i = 1; i <= 28; i++) Assert.Equal(1, Count("Pyramid" + i));
        Assert.Equal((24, 0), (Count("Base5"), Count("Goal")));
        Assert.Equal(0, Down(string.Concat(Enumerable.Range(1, 28).Select(i => Cards("Pyramid" + i)))));

        // KS by hand, then KD by itself.
        string print = Run("click KS", "click Goal");
        // KS by click and KD without one give two moves.
        Assert.Equal("KS KD", Cards("Goal"));
        Assert.Contains("| moves 2 |", print);

        // 3D and 10H add up to 13 and leave together, so both of their places print empty.
        Run("click 3D", "click 10H");
        Assert.Equal("KS KD 10H 3D", Cards("Goal"));
        Assert.Equal(("-", "-"), (Cards("Pyramid24"), Cards("Pyramid28")));

        // 2S and 2D add up to 4 and are refused.
        AssertRefused("click 2S", "click 2D");
        // The click on nothing drops the selection, so 6H is tried alone and refused, as it is not
        // a king.
        Run("click nothing");
        AssertRefused("click 6H");
    }

    [Fact]
    public void PyramidTurnsTheStockAndTurnsItBackForTheNextRound()
    {
        Deal(4, 42);
        // A turn moves Base5's top card face up onto Base4.
        Run("click Base5");
        Assert.Equal("5S", Cards("Base4"));
        Assert.EndsWith("(6D) 6C", Cards("Base5"));

        for (int i = 1; i < 24; i++) Run("click Base5");
        Assert.Equal(0, Count("Base5"));
        // Auto mode took the free kings: KD and KS after the first turn, KH once turned up.
        Assert.Equal("KD KS KH", Cards("Goal"));

        // After 24 turns Base5 is empty; auto mode took KH, which leaves 23 on Base4, and clicking
        // Base1 moves them back onto Base3.
        Run("click Base1");
        Assert.Equal(0, Count("Base4"));
        Assert.Equal(23, Count("Base3"));
        Assert.EndsWith("(6C) 5S", Cards("Base3"));

        // The next round starts from Base3, so 5S is the first card again.
        Run("click Base3");
        Assert.Equal("5S", Cards("Base2"));
    }

    // ---- Golf (6) ----

    [Fact]
    public void GolfDealsSevenColumnsAndTakesOneUpOrDownOrTheStock()
    {
        Deal(6, 42);
        // 7 columns of 5, 16 in the stock and 5S on the goal make 52.
        for (int i = 0; i < 7; i++) Assert.Equal(5, Count("Field" + i));
        Assert.Equal((16, 16, "5S"), (Count("Stock"), Down(Cards("Stock")), Cards("Goal")));

        // Each card goes one rank up or down from the top goal card: 5S to 6S to 7D to 6C.
        Run("click 6S", "click Goal");       // up
        Run("rclick 7D");                     // up, by right click
        string print = Run("rclick 6C");      // down
        Assert.Equal("5S 6S 7D 6C", Cards("Goal"));
        Assert.Contains("| moves 3 |", print);

        // 8S is two ranks from 6C and is refused; the click on nothing then drops the selection
        // before the stock turn.
        AssertRefused("click 8S", "click Goal");
        Run("click nothing");
        // A stock turn lays 7H on the goal and counts as a move.
        print = Run("rclick Stock");
        Assert.Equal("5S 6S 7D 6C 7H", Cards("Goal"));
        Assert.Equal(15, Count("Stock"));
        Assert.Contains("| moves 4 |", print);
    }
}
