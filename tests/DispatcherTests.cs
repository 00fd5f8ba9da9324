using UnityEngine;
using Xunit;

public class DispatcherTests : PlayTest
{
    [Fact]
    public void ClickWhereCardsOverlapReachesTheNearestCard()
    {
        Deal(3, 42);
        // 8H lies over 5D, 9D, KC and the holder Field1 at the point clicked.
        Vector3 point = GameHost.Reach(Host.Card(1, 7)).Value;
        Assert.True(Physics2D.OverlapPointAll(point).Length >= 3);

        Assert.StartsWith("sounds: CardOn\n", Run("click 8H"));
        Assert.Equal("(KC) 9D 5D 8H* JH* 10S*", Cards("Field1"));
    }

    [Fact]
    public void ClickOverNothingDropsTheSelection()
    {
        Host.Start();
        Run("click 8D");
        Assert.Equal("4D 2H 3S 5D 7C 8D*", Cards("Field7"));

        Assert.StartsWith("sounds: CardOff\n", Run("click nothing"));
        Assert.DoesNotContain("*", Board());
        Assert.Equal("4D 2H 3S 5D 7C 8D", Cards("Field7"));
    }

    [Fact]
    public void DoubleClickOnASelectedCardSendsItToTheNearestFreeCell()
    {
        Deal(1, 42);
        Run("click 10C");
        // A second click later on is no double click: the card stays selected.
        Assert.StartsWith("console:", Run("click 10C"));
        Assert.Equal("5D 9H AC 10H QD 10C*", Cards("Field3"));

        // Column 3 looks at cells 3, 4, 2, 5 (dealt full) and then 1.
        Run("dclick 10C");
        Assert.Equal("10C", Cards("Free1"));
        Assert.Equal("-", Cards("Free0"));
        Assert.Equal("5D 9H AC 10H QD", Cards("Field3"));
    }
}
