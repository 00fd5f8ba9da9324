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
}
