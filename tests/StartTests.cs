/*
 * Tests that drive a shared Host. Starting shows the banner and restores the last game in STANDBY
 * with fixed field columns. A fault thrown inside a UI callback is reported in the command output
 * while later commands still run. Shuffling by number gives a repeatable order of 52 distinct
 * cards.
 */
using UnityEngine;
using Xunit;

public class StartTests : HostTest
{
    [Fact]
    public void StartDealsTheLastGameOnAStandingConsole()
    {
        string view = Host.Start();

        Assert.Contains("seen: banner", view);
        Assert.Contains("console: フリーセル #1 | moves 0", view);
        Assert.Equal("STANDBY", Host.Phase);
        Assert.Equal("5C AD 10S QS 10H JH QC", Cards("Field0"));
        Assert.Equal("4D 2H 3S 5D 7C 8D", Cards("Field7"));
    }

    [Fact]
    public void AFaultInAUiCallbackIsShownAndTheNextCommandStillRuns()
    {
        Host.Start();
        for (int i = 0; i < 9; i++) Run("press Next");
        Run("press Number", "choose history 3", "key escape");

        // Choosing entry 0 must report the exception raised in ChangeDropdown, yet entry 1 still
        // loads deal #2.
        Assert.Contains("error: GameHistoryManager.ChangeDropdown: System.IndexOutOfRangeException", Run("choose history 0"));
        Assert.Contains("フリーセル #2 |", Run("choose history 1"));
        // Errors is reached through the type, so clearing it keeps this expected fault out of
        // other tests.
        EngineHost.Errors.Clear();
    }
}

public class DealTests : HostTest
{
    [Fact]
    public void NumberedDealGivesTheSameOrderOfAllFiftyTwoCards()
    {
        Host.Start();
        CardSetManager cards = Host.CardSet;

        string Deal(int number)
        {
            cards.ShuffleCard(number);
            var order = new System.Collections.Generic.List<string>();
            // Draws with GetNextCard(true) until it returns null, recording card names in dealt
            // order.
            for (GameObject card; (card = cards.GetNextCard(true)) != null;) order.Add(card.name);
            return string.Join(" ", order);
        }

        string first = Deal(777);
        Assert.Equal(52, new System.Collections.Generic.HashSet<string>(first.Split(' ')).Count);
        Assert.Equal(first, Deal(777));
        Assert.NotEqual(first, Deal(778));
    }
}
