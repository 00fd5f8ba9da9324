/*
 * Integration tests that drive the host through text commands, one class per job, and check what
 * it prints, the board lines, the score and backup files in the temporary folders, and private
 * engine state. JobTest adds shared readings on top of HostTest: it parses the console line, reads
 * score and text files, and fetches sprites from holders. Most tests call Host.Start first and
 * then chain Run commands, so each step acts on the state the previous one left. PlayGolfDeal3
 * relies on that start having already happened.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Commands and readings that the job tests share.</summary>
public abstract class JobTest : HostTest
{
    /// <summary>Golf deal 3 is cleared by right-clicking these in order (51 moves).</summary>
    protected static readonly string[] GolfDeal3 = ("AH Stock 4H 5S 6S Stock Stock 9S 10H JH 10C Stock 2H 3C Stock 5D Stock 5H Stock 9C 8C "
        + "7D 6H 7C Stock JC QD KS Stock 5C Stock 2D AS 2C 3D Stock Stock 8D 7S Stock 9H 10S JS QC KD Stock 6C Stock Stock QS KH").Split(' ');

    /// <summary>Deals Golf deal 3 and plays the first given number of its clearing moves.</summary>
    protected void PlayGolfDeal3(int moves)
    {
        // Golf is type 6; it must be chosen first because Deal only enters a number for whatever
        // type is current.
        Run("choose type 6");
        Deal(3);
        // Take stops at the given count, so 51 plays the whole list and clears the deal, while 50
        // leaves the last move for the test to make.
        foreach (string target in GolfDeal3.Take(moves)) Run("rclick " + target);
    }

    /// <summary>The console buttons shown enabled.</summary>
    protected static string Enabled(string view) => ConsoleLine(view).Split(" | ").First(p => p.StartsWith("enabled: ")).Substring(9);

    /// <summary>
    /// Reads the score file for a game type, named with two digits such as Score06. The tests read
    /// entry i as deal i + 1 (deal 3 at index 2) and look separately at the lines from index 32000
    /// on.
    /// </summary>
    protected string[] ScoreLines(int type) => File.ReadAllLines(Path.Combine(DataPath, "Score" + type.ToString("D2")));

    /// <summary>The backup files under HOME whose names start with the given text.</summary>
    protected string[] Backups(string prefix) => Directory.GetFiles(HomePath, prefix + "*", SearchOption.AllDirectories).OrderBy(f => f.Length).ToArray();

    /// <summary>
    /// Reads a file from the Texts folder next to the test assembly, so dialog contents can be
    /// compared with it word for word.
    /// </summary>
    protected static string Text(string name) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Texts", name + ".txt"));

    /// <summary>
    /// First throws when no line starts with "prefs dialog", so call this only while the prefs
    /// dialog is open.
    /// </summary>
    protected string Prefs() => Host.View().Split('\n').First(l => l.StartsWith("prefs dialog"));

    /// <summary>
    /// Scales each channel from 0..1 to 0..255 and rounds, ignoring alpha, so a colour compares
    /// with the integer samples the prefs dialog prints.
    /// </summary>
    protected static string Rgb(Color c) => Mathf.RoundToInt(c.r * 255) + "," + Mathf.RoundToInt(c.g * 255) + "," + Mathf.RoundToInt(c.b * 255);

    /// <summary>
    /// The sprite drawn for the holder's own frame, not for any card lying on it.
    /// </summary>
    protected Sprite HolderSprite(string holder) => Host.Holder(holder).GetComponent<SpriteRenderer>().sprite;

    protected CardSpriteProvider Sprites => Host.Master.GetComponent<CardSpriteProvider>();
}

// 8. Clearing a game.
public class ClearTests : JobTest
{
    [Fact]
    public void ClearingGolfDealThreeShowsTheSplashUntilItsSoundEndsAndWritesTheRecord()
    {
        Host.Start();
        // Stopping one move short lets the clearing move be timed and its output checked on its
        // own.
        PlayGolfDeal3(50);
        float before = Time.time;
        string last = Run("rclick " + GolfDeal3[50]);

        Assert.Contains("sounds: CardMove Fanfare", last);
        // The splash was seen during the move but is no longer in the view the command returns.
        Assert.Contains("seen: result splash", last);
        Assert.DoesNotContain("\nresult splash", last);
        // The splash must outlast 0.2 s plus the 2.5 s sound, so more than 2.7 s must pass during
        // the clearing move.
        Assert.True(Time.time - before > 0.2f + 2.5f, "the splash went before its 2.5 s sound ended");
        Assert.Contains("ゴルフ #3 | moves 51 | record 51 |", last);

        Run("quit");
        string[] score = ScoreLines(6);
        // 32000 entries, one for each deal number the number input allows, plus two lines after
        // them. Deal 3's entry sits at index 2, and both trailing lines read 1 after one cleared
        // game.
        Assert.Equal(32002, score.Length);
        Assert.Equal("5152", score[2]);
        Assert.Equal(new[] { "1", "1" }, score.Skip(32000));
        // The single Backup06 file under HOME must match the score file line for line.
        Assert.Equal(score, File.ReadAllLines(Assert.Single(Backups("Backup06"))));
    }

    [Fact]
    public void TheSplashShowsTheLevelOfTheClearedDealCountEachTime()
    {
        Directory.CreateDirectory(DataPath);
        // Seeds a score file before the start: indexes 0 to 15999 hold the same entry as the
        // cleared deal, 16000 to 31999 hold n, and both trailing lines hold 16000.
        File.WriteAllLines(Path.Combine(DataPath, "Score06"), Enumerable.Range(0, 32002).Select(i => i < 16000 ? "5152" : i < 32000 ? "n" : "16000"));
        Host.Start();
        Image splash = Host.Result.transform.Find("ResultPanel").GetComponent<Image>();
        PlayGolfDeal3(51);
        // With that many entries already recorded, the splash sprite is cut from rect y 128.
        Assert.Equal(128, splash.sprite.rect.y);

        // Holding m and s for 5.5 s enables Forget, which empties the record. Back then undoes the
        // clearing move, so the same last move clears the deal again and the splash now uses rect
        // y 0.
        Run("press Map", "hold m s 5.5", "press ForgetButton", "press CloseButton", "press Back");
        Assert.Contains("seen: result splash", Run("rclick " + GolfDeal3[50]));
        Assert.Equal(0, splash.sprite.rect.y);
    }
}

// 9. Changing the game type.
public class GameTypeTests : JobTest
{
    [Fact]
    public void ChangingTypeCountsThePlayedGameDealsTheTypesLastDealAndClearsTheHistory()
    {
        Host.Start();
        // One move on FreeCell deal 1 makes it a played game, so leaving the type must record it.
        Run("click 8D", "click Free0");
        Run("choose type 6");
        // FreeCell's file is Score00: deal 1's entry reads 2 and the line at index 32000 reads 1.
        Assert.Equal("2", ScoreLines(0)[0]);
        Assert.Equal("1", ScoreLines(0)[32000]);

        Assert.Contains("ゴルフ #5 |", Deal(5));
        string golf5 = Board();
        string view = Run("choose type 0");
        Assert.Contains("console: フリーセル #1 | moves 0 | goal 2 |", view);
        Assert.DoesNotContain("history:", view);

        // Each type keeps its own last deal, so going back to Golf deals 5 again with the same
        // layout and no moves.
        view = Run("choose type 6");
        Assert.Contains("console: ゴルフ #5 | moves 0 |", view);
        Assert.DoesNotContain("history:", view);
        Assert.Equal(golf5, Board());
    }
}

// 10. Random and next deals.
public class RandomNextTests : JobTest
{
    [Fact]
    public void NextDealsTheFollowingNumberAndRandomAnyNumber()
    {
        Host.Start();
        Assert.Contains("フリーセル #2 |", Run("press Next"));
        // With the engine's random state seeded with 7, Random is expected to draw the same number
        // as System.Random(7).Next(1, 32000), a deal from 1 to 31999.
        UnityEngine.Random.InitState(7);
        Assert.Contains("フリーセル #" + new System.Random(7).Next(1, 32000) + " |", Run("press Random"));
        // Deal 1's first column is 5C AD 10S QS 10H JH QC, so a different line shows that a new
        // deal was laid out.
        Assert.NotEqual("5C AD 10S QS 10H JH QC", Cards("Field0"));
    }

    [Fact]
    public void InChallengeModeRandomAndNextSkipToTheNextDealNeverTried()
    {
        // Works out Random's pick ahead of time; it must be above 4 so that neither it nor random
        // + 1 can fall on deals 1 to 3 used below.
        int random = new System.Random(7).Next(1, 32000);
        Assert.True(random > 4);
        Host.Start();
        // Next from deal 1 plus one stock turn leave deal 2 tried; a single move is enough to
        // count a deal as tried.
        Run("choose type 6", "press Next", "rclick Stock");      // deal 2 played
        Deal(random);
        Run("rclick Stock");                                        // the random deal played
        Deal(1);
        // Back on deal 1 with challenge mode on: Next skips the tried deal 2 and lands on 3, and
        // Random skips its tried pick to the number after it.
        Run("press Prefs", "choose ChallengeMode 0", "press CloseButton");

        Assert.Contains("ゴルフ #3 |", Run("press Next"));
        UnityEngine.Random.InitState(7);
        Assert.Contains("ゴルフ #" + (random + 1) + " |", Run("press Random"));
    }
}

// 11. Deal by number.
public class NumberInputTests : JobTest
{
    [Fact]
    public void TheFieldKeepsTheLastGoodNumberAndAcceptDealsIt()
    {
        Host.Start();
        // The field opens on the current deal number; a newline right after the brackets means
        // accept is not enabled.
        Assert.Contains("number input: [1]\n", Run("press Number"));
        // 32001 is over the top, so the field keeps 1; 32000 is the highest number taken.
        Assert.Contains("number input: [1]\n", Run("type 32001"));
        Assert.Contains("number input: [32000] accept enabled", Run("type 32000"));
        // -2 and 12a are refused and the field keeps 32000, while an empty entry clears the field
        // and disables accept.
        Assert.Contains("number input: [32000] accept enabled", Run("type -2"));
        Assert.Contains("number input: [32000] accept enabled", Run("type 12a"));
        Assert.Contains("number input: []\n", Run("type"));
        // -1 is taken; accepting it deals a layout whose console line shows no deal number.
        Assert.Contains("number input: [-1] accept enabled", Run("type -1"));

        string view = Run("press AcceptButton");
        Assert.Contains("console: フリーセル | moves 0 |", view);
        Assert.DoesNotContain("number input", view);
        Assert.Equal("AS 9S 4H QH 7C 2D 10D", Cards("Field0"));
    }

    [Fact]
    public void EnterDealsTheNumberAndEscapeOrCancelDealNothing()
    {
        Host.Start();
        Assert.Contains("フリーセル #123 |", Deal(123));
        string board = Board();

        Assert.Contains("number input: [123]", Run("press Number"));
        // Escape closes the field without dealing, so the console still shows deal 123.
        string view = Run("type 45", "key escape");
        Assert.DoesNotContain("number input", view);
        Assert.DoesNotContain("CardStep", view);
        Assert.Contains("フリーセル #123 |", view);

        // Cancel acts like escape; the board comparison checks that neither of them touched the
        // cards.
        view = Run("press Number", "type 46", "press CancelButton");
        Assert.DoesNotContain("number input", view);
        Assert.DoesNotContain("CardStep", view);
        Assert.Contains("フリーセル #123 |", view);
        Assert.Equal(board, Board());
    }
}

// 12. History.
public class HistoryTests : JobTest
{
    [Fact]
    public void EarlierDealsAreListedAndChoosingOneDealsIt()
    {
        Host.Start();
        Run("press Next");
        // Each Next pushes the deal being left, written with five digits, onto the list.
        Assert.EndsWith("| history: #00001 #00002", ConsoleLine(Run("press Next")));

        // Choosing an entry deals it and removes it from the list, while the deal being left, 3,
        // joins the list.
        string view = Run("choose history #00001");
        Assert.Contains("フリーセル #1 |", view);
        Assert.EndsWith("| history: #00002 #00003", ConsoleLine(view));
        Assert.Equal("5C AD 10S QS 10H JH QC", Cards("Field0"));
    }
}

// 13. Undo and redo.
public class UndoRedoTests : JobTest
{
    [Fact]
    public void NavigationRestoresEachLayoutAndANewMoveDropsTheRedoSteps()
    {
        Host.Start();
        // layout[k] holds the board after k moves; all four must differ for the navigation checks
        // to mean anything.
        var layout = new string[4];
        layout[0] = Board();
        Assert.DoesNotContain("First", Enabled(Host.View()));
        Run("click 8D", "click Free0");
        layout[1] = Board();
        Run("click 7C", "click Free1");
        layout[2] = Board();
        // At the newest step First and Back are enabled while Forward and Last are not.
        Assert.Equal("Random Next Number Map Prefs Rule First Back Help Quit", Enabled(Run("click 5D", "click Free2")));
        layout[3] = Board();
        Assert.Equal(4, layout.Distinct().Count());

        Assert.Equal("Random Next Number Map Prefs Rule First Back Forward Last Help Quit", Enabled(Run("press Back")));
        Assert.Equal(layout[2], Board());
        // A wheel down undoes one step like Back and plays NavUndo.
        Assert.Contains("NavUndo", Run("wheel down"));
        Assert.Equal(layout[1], Board());
        Assert.Equal("Random Next Number Map Prefs Rule Forward Last Help Quit", Enabled(Run("press First")));
        Assert.Equal(layout[0], Board());
        // At the first step a further undo plays NavStop and changes nothing.
        Assert.Contains("NavStop", Run("wheel down"));
        Assert.Equal(layout[0], Board());
        Run("press Forward");
        Assert.Equal(layout[1], Board());
        Assert.Equal("Random Next Number Map Prefs Rule First Back Help Quit", Enabled(Run("press Last")));
        Assert.Equal(layout[3], Board());
        // An undo by wheel followed by a redo by wheel up returns to the last layout and plays
        // NavRedo.
        Run("wheel down");
        Assert.Contains("NavRedo", Run("wheel up"));
        Assert.Equal(layout[3], Board());

        // A new move after an undo drops the redo step, so Forward is refused and a redo plays
        // NavStop.
        Run("press Back");
        Assert.Equal("Random Next Number Map Prefs Rule First Back Help Quit", Enabled(Run("click 5D", "click Free3")));
        string moved = Board();
        Assert.Equal("5D", Cards("Free3"));
        Assert.Equal("Forward is not enabled\n", Run("press Forward"));
        Assert.Contains("NavStop", Run("wheel up"));
        Assert.Equal(moved, Board());
    }

    [Fact]
    public void TheThousandthMoveOfADealIsRecordedAndUndone()
    {
        Host.Start();
        // The history stands as after 998 moves.
        int[][] table = GameHost.Get<int[][]>(Host.Master, "itsHistoryTable");
        for (int i = 1; i < 999; i++) table[i] = table[0];
        foreach (string field in new[] { "itsHistoryPoint", "itsHistoryEnd" })
            typeof(GameMasterController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Host.Master, 998);

        // These two moves become moves 999 and 1000; Back after the second must bring back the
        // board after the first.
        Run("click 8D", "click Free0");
        string move999 = Board();
        Run("click 7C", "click Free1");
        Assert.Equal("7C", Cards("Free1"));
        Assert.Contains("NavUndo", Run("press Back"));
        Assert.Equal(move999, Board());
    }
}

// 14. The map dialog.
public class MapTests : JobTest
{
    [Fact]
    public void TheMapShowsTotalsAndCellsAndClosingDealsThePickedCell()
    {
        Host.Start();
        PlayGolfDeal3(51);
        // The right click on the stock counts deal 4 as tried, and Next leaves the current deal on
        // 5.
        Run("press Next", "rclick Stock", "press Next");     // deal 4 tried, now on deal 5

        // Two deals tried with one cleared gives a rate of 50.0%.
        Assert.Contains("map dialog (CloseButton enabled): 《ゴルフ》 | deals tried 2 cleared 1 rate 50.0% cover 0.0% | games 2 cleared 1 rate 50.0%\n", Run("press Map"));
        Assert.Contains("map cell: 3　クリア済 (right click to choose)", Run("hover cell 3"));
        Assert.Contains("map cell: 4　未クリア", Run("hover cell 4"));
        Assert.Contains("map cell: 32000　未挑戦", Run("hover cell 32000"));
        // A right click on a cell picks it; closing the dialog then deals that cell's number.
        Assert.Contains("map chosen: 4\n", Run("click cell 4 right"));

        string view = Run("press CloseButton");
        Assert.DoesNotContain("map dialog", view);
        Assert.Contains("console: ゴルフ #4 | moves 0 | goal 2 |", view);
    }

    [Fact]
    public void HoldingMAndSEnablesForgetAndRestoreAndCopiesTheBackup()
    {
        Host.Start();
        Run("choose type 6", "rclick Stock", "press Next", "choose type 0", "choose type 6");  // Score06 and Backup06 written
        const string totals = "deals tried 1 cleared 0 rate 0% cover 0% | games 1 cleared 0 rate 0%";
        Assert.Contains(totals, Run("press Map"));

        // Forget and Restore need both m and s held for longer than 4 s; 5.5 s is enough, and only
        // then is a second backup written.
        Assert.DoesNotContain("ForgetButton enabled", Run("hold m 6"));
        Assert.DoesNotContain("ForgetButton enabled", Run("hold m s 4"));
        Assert.Empty(Backups("Backup06at"));
        string view = Run("hold m s 5.5");
        Assert.Contains("ForgetButton enabled\nRestoreButton enabled\n", view);
        // Backups sorts by path length, so the plain Backup06 comes before the name with twelve
        // digits after "at", and the two hold the same bytes.
        string[] backups = Backups("Backup06");
        Assert.Equal(2, backups.Length);
        Assert.Matches(@"Backup06at\d{12}$", backups[1]);
        Assert.Equal(File.ReadAllBytes(backups[0]), File.ReadAllBytes(backups[1]));

        // Forget empties the totals and leaves Restore disabled until the keys are held again;
        // Restore then brings the earlier totals back.
        view = Run("press ForgetButton");
        Assert.Contains("deals tried 0 cleared 0 rate 0% cover 0% | games 0 cleared 0 rate 0%", view);
        Assert.DoesNotContain("RestoreButton enabled", view);
        Assert.Contains(totals, Run("hold m s 5.5", "press RestoreButton"));
    }
}

// 15. Preferences.
public class PrefsTests : JobTest
{
    [Fact]
    public void CardSheetChangesAndNoAnimationStillMovesTheCards()
    {
        Host.Start();
        // Sheet 2 applies to cards and holder frames alike. Host.Card(3, 7) is 8D, as its position
        // after the move shows.
        Run("press Prefs", "choose CardTexture 2", "choose Animation 0", "press CloseButton");
        Assert.Equal("CardSheet2", Host.Card(3, 7).GetComponent<SpriteRenderer>().sprite.texture.name);
        Assert.Equal("CardSheet2", HolderSprite("Free0").texture.name);

        Run("click 8D", "click Free0");
        Assert.Equal("8D", Cards("Free0"));
        // With animation 0 the card still lands on the cell, within three decimal places.
        Vector3 card = Host.Card(3, 7).transform.position, free = Host.Holder("Free0").transform.position;
        Assert.Equal(free.x, card.x, 3);
        Assert.Equal(free.y, card.y, 3);
    }

    [Fact]
    public void BackgroundColourByPresetAndBySlidersFadesTheBackdropAndSwitchesHolderSprites()
    {
        Host.Start();
        // Preset 5 prints its slider levels and a sample of each level times 17: 11, 12 and 6 give
        // 187, 204 and 102.
        string view = Run("press Prefs", "choose ColorSelect 5");
        Assert.Contains("back colour 若草 R11 G12 B6 (fixed) sample 187,204,102", view);
        // A preset colour locks the sliders.
        Assert.Equal("RedSlider is not enabled\n", Run("drag RedSlider 3"));
        Run("press CloseButton");
        // The 187,204,102 backdrop gets the R holder and mark sprites; the 0,51,102 custom
        // backdrop below gets the N ones.
        Assert.Equal(Sprites.GetHolderR(), HolderSprite("Free0"));
        Assert.Equal(Sprites.GetMarkR(0), Host.Holder("Goal0").transform.Find("HolderMark").GetComponent<SpriteRenderer>().sprite);
        string light = Host.View();

        // Custom, index 7, unlocks the sliders: red 0 and green 3, with blue left at 6, give 0, 51
        // and 102.
        Run("press Prefs", "choose ColorSelect 7", "drag RedSlider 0", "drag GreenSlider 3");
        Assert.Contains("back colour カスタム R0 G3 B6 sample 0,51,102", Prefs());
        Run("press CloseButton");
        Assert.Equal(Sprites.GetHolderN(), HolderSprite("Free0"));
        Assert.Equal(Sprites.GetMarkN(0), Host.Holder("Goal0").transform.Find("HolderMark").GetComponent<SpriteRenderer>().sprite);
        Assert.Contains("background: 187,204,102 |", light);
        Assert.Contains("background: 0,51,102 |", Host.View());

        // Custom is saved: a preset, then custom again, then a slider applies what the sample shows.
        Run("press Prefs", "choose ColorSelect 5", "choose ColorSelect 7", "drag BlueSlider 15");
        // Red and green come from preset 5 (187 = 11 × 17, 204 = 12 × 17) and blue 15 gives 255;
        // closing the dialog applies the colour.
        Assert.Contains("sample 187,204,255", Prefs());
        Assert.Contains("background: 187,204,255 |", Run("press CloseButton"));
    }

    [Fact]
    public void TurningAutoModeOnPlaysThePendingMovesOnceTheDialogCloses()
    {
        Host.Start();
        // AutoMode 1 turns auto play off, so moving 8D to the cell stays one move and AS and AH
        // stay on Field5.
        Run("press Prefs", "choose AutoMode 1", "press CloseButton", "click 8D");
        Assert.Contains("moves 1 |", Run("click Free0"));
        Assert.Equal("KD 3D 2S 6S AS AH", Cards("Field5"));

        // Turning auto play on changes nothing while the dialog is open; closing it plays both
        // aces to the goals, bringing the count to 3.
        Run("press Prefs", "choose AutoMode 0");
        Assert.Equal("KD 3D 2S 6S AS AH", Cards("Field5"));
        string view = Run("press CloseButton");
        Assert.Contains("moves 3 |", view);
        Assert.Equal("AS", Cards("Goal0"));
        Assert.Equal("AH", Cards("Goal1"));
    }

    [Fact]
    public void ConsoleHelpCanBeTurnedOffAndStaysOff()
    {
        Host.Start();
        // ConsoleHelp 1 hides the help, and a quit followed by a fresh start shows that the choice
        // is stored.
        Run("press Prefs", "choose ConsoleHelp 1", "press CloseButton");
        Assert.DoesNotContain("console help shown", Run("hover ConsoleHelpProbe"));
        Host.Quit();
        Host.Start();
        Assert.DoesNotContain("console help shown", Run("hover ConsoleHelpProbe"));
        // Hovering nothing first makes the later hover on the probe a new entry.
        Run("hover nothing", "press Prefs", "choose ConsoleHelp 0", "press CloseButton");
        Assert.Contains("console help shown", Run("hover ConsoleHelpProbe"));
    }

    [Fact]
    public void TheVolumeSliderPlaysItsTestSoundAndSetsTheVolume()
    {
        Host.Start();
        // The slider value is ten times the printed volume: 500 prints volume 50, and the listener
        // volume becomes (101^0.5 − 1) / 100, about 0.0905.
        string view = Run("press Prefs", "drag VolumeSlider 500");
        Assert.Contains("sounds: VolumeTest", view);
        Assert.Contains("| volume 50\n", view);
        Assert.Equal((Mathf.Pow(101f, 0.5f) - 1f) / 100f, AudioListener.volume, 4);
    }

    [Fact]
    public void AnInfoButtonShowsItsText()
    {
        Host.Start();
        Run("press Prefs");
        // The help line must match the PrefsBackColor text file with its trailing whitespace
        // trimmed, followed by a newline.
        Assert.Contains("prefs help: " + Text("PrefsBackColor").TrimEnd() + "\n", Run("press ColorSelectInfo"));
    }

    [Fact]
    public void EveryChoiceIsKeptAcrossStarts()
    {
        Host.Start();
        // Sets every pref, then quits, so the next start must read them all back from storage.
        Run("press Prefs", "choose CardTexture 1", "choose Animation 4", "choose ColorSelect 7", "drag RedSlider 15", "drag GreenSlider 0",
            "drag BlueSlider 0", "choose ChallengeMode 0", "choose AutoMode 1", "drag VolumeSlider 300", "press CloseButton");
        Host.Quit();

        Host.Start();
        Assert.Equal("CardSheet1", Host.Card(0, 0).GetComponent<SpriteRenderer>().sprite.texture.name);
        // Volume 30 gives (101^0.3 − 1) / 100, about 0.0299.
        Assert.Equal((Mathf.Pow(101f, 0.3f) - 1f) / 100f, AudioListener.volume, 4);
        Run("press Prefs");
        // Red 15 with green and blue 0 prints as sample 255,0,0.
        Assert.Equal("prefs dialog (CloseButton enabled): card texture 大きな文字 | animation とても遅い | back colour カスタム R15 G0 B0 sample 255,0,0"
            + " | challenge オン | auto オフ | console help オン | volume 30", Prefs());
    }
}

// 16. Rules dialog.
public class RuleDialogTests : JobTest
{
    [Fact]
    public void TheRuleDialogShowsTheCurrentTypesRules()
    {
        Host.Start();
        Assert.Contains("rule dialog (CloseButton enabled):\n《フリーセル》", Run("press Rule"));
        // Type 0's rule text must equal Texts/Rule0.txt exactly.
        Assert.Equal(Text("Rule0"), Host.Rules.itsRuleField.text);
    }
}

// 17. Help dialog.
public class HelpDialogTests : JobTest
{
    [Fact]
    public void TheHelpDialogHasFourPagesWithTheCurrentPagesButtonDisabled()
    {
        Host.Start();
        string view = Run("press Help");
        for (int page = 1; page <= 4; page++)
        {
            // Page 1 is open on entry; each other page is reached through its own button.
            if (page > 1) view = Run("press Page" + page + "Button");
            Assert.Contains("help dialog (CloseButton enabled) page " + page + ":", view);
            Assert.Equal(Text("Help" + page), Host.Help.itsHelpField.text);
            // Only the button at index page − 1 is disabled.
            for (int i = 0; i < 4; i++)
                Assert.Equal(i != page - 1, Host.Help.itsPageButton[i].GetComponent<Button>().interactable);
        }
        Assert.Equal("Page4Button is not enabled\n", Run("press Page4Button"));
    }
}

// 18. Console help.
public class ConsoleHelpTests : JobTest
{
    [Fact]
    public void HoveringTheProbeShowsTheHelpWhichStaysTransparentWhileADropdownIsOpen()
    {
        Host.Start();
        Assert.Contains("console help shown", Run("hover ConsoleHelpProbe"));

        // While the type list is open the help is not shown; choosing an entry closes the list and
        // the help shows again.
        Assert.DoesNotContain("console help shown", Run("open type"));
        Assert.Contains("console help shown", Run("choose type 0"));

        // Cancel or a click anywhere closes an open list without a choice, and the click does nothing else.
        Run("open type", "key escape");
        Assert.Contains("console help shown", Run("hover ConsoleHelpProbe"));
        Run("open type");
        // The click only closes the list: 8D gets no star and the move count stays 0.
        Assert.Contains("console: フリーセル #1 | moves 0", Run("click 8D"));
        Assert.Equal("4D 2H 3S 5D 7C 8D", Cards("Field7"));
        Assert.Contains("console help shown", Run("hover ConsoleHelpProbe"));

        Assert.DoesNotContain("console help shown", Run("hover nothing"));
    }
}

// 19. Card preview.
public class CardPreviewTests : JobTest
{
    [Fact]
    public void HoveringAFaceUpCardShowsItsGuideAndAFaceDownCardNothing()
    {
        Host.Start();
        Run("choose type 6");
        // In Golf deal 1, AC lies face up and the stock's top card, 2H, lies face down, so only
        // the first hover shows a guide.
        Assert.Contains("card guide: AC\n", Run("hover AC"));
        Assert.Equal("(2H)", Cards("Stock").Split(' ').Last());
        Assert.DoesNotContain("card guide", Run("hover Stock"));
    }
}

// 20. Spread hover.
public class SpreadHoverTests : JobTest
{
    [Fact]
    public void HoveringACardInALongColumnOpensTheGapAtThatCard()
    {
        Host.Start();
        // Yukon deal 4. Moving QD onto KC makes Field6 sixteen cards long, and hovering nothing
        // makes sure no gap is open at the start.
        Run("choose type 3");
        Deal(4);
        Run("click QD", "click KC", "hover nothing");
        var column = Host.Holder("Field6");
        Assert.Equal(16, column.RefCardCount());
        // Gaps()[i] is the vertical distance between card i and card i + 1, giving fifteen gaps
        // for sixteen cards.
        float[] Gaps() => Enumerable.Range(1, 15).Select(i => column.RefCard(i - 1).transform.localPosition.y - column.RefCard(i).transform.localPosition.y).ToArray();
        float narrow = Gaps()[0];
        Assert.True(narrow < 0.245f);
        Assert.All(Gaps(), g => Assert.Equal(narrow, g, 3));

        // 7D is card 8, so gap 8 below it opens to 0.25 and every other gap becomes narrower than
        // before.
        Run("hover 7D");
        Assert.Same(Host.Card(3, 6), column.RefCard(8));     // 7D
        float[] open = Gaps();
        Assert.Equal(0.25f, open[8], 3);
        Assert.All(open.Where((g, i) => i != 8), g => Assert.True(g < narrow));

        Run("hover nothing");
        Assert.All(Gaps(), g => Assert.Equal(narrow, g, 3));
    }
}

// 21. Quitting.
public class QuitTests : JobTest
{
    [Fact]
    public void QuitShowsTheByePlateBlacksOutSavesAndEnds()
    {
        Host.Start();
        Run("choose type 6", "rclick Stock");
        // Quit shows the bye plate and saves Golf's score (deal 1's entry 2, index 32000 at 1). It
        // also stores game type 6 in playerprefs.txt and leaves the backdrop black before the
        // window closes.
        string view = Run("press Quit");
        Assert.Contains("seen: bye plate", view);
        Assert.EndsWith("window closed\n", view);
        Assert.True(Host.Quitting);
        Assert.Equal("2", ScoreLines(6)[0]);
        Assert.Equal("1", ScoreLines(6)[32000]);
        Assert.Contains("UserPrefs_GameType\t6", File.ReadAllText(Path.Combine(DataPath, "playerprefs.txt")));
        Assert.Equal("0,0,0", Rgb(Host.Backdrop.GetComponent<SpriteRenderer>().color));
    }

    [Fact]
    public void ClosingTheWindowMidGameSavesTheScores()
    {
        Host.Start();
        Run("choose type 6", "rclick Stock");
        // Host.Quit closes the window mid game; the score is still saved, and the next start
        // resumes Golf deal 1 at zero moves.
        Host.Quit();
        Assert.Equal("1", ScoreLines(6)[32000]);

        Assert.Contains("console: ゴルフ #1 | moves 0 | goal 2 |", Host.Start());
    }
}
