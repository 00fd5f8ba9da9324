using System;
using System.IO;
using System.Linq;
using Xunit;

// The engine stand-in keeps one scene per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program from the host as the README start command does, with its data, prefs and
/// backup folders in a fresh temporary place.
/// </summary>
public abstract class HostTest : IDisposable
{
    protected readonly GameHost Host = new GameHost();
    protected readonly string DataPath;
    protected readonly string HomePath;
    private readonly string itsRoot;

    protected HostTest()
    {
        itsRoot = Path.Combine(Path.GetTempPath(), "solitaire-test-" + Guid.NewGuid().ToString("N"));
        DataPath = Path.Combine(itsRoot, "data");
        HomePath = Path.Combine(itsRoot, "home");
        Directory.CreateDirectory(HomePath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("HOME", HomePath);
    }

    /// <summary>Runs the commands in order and returns what the last one printed.</summary>
    protected string Run(params string[] commands)
    {
        string last = "";
        foreach (string command in commands) last = Host.Execute(command);
        return last;
    }

    /// <summary>The holder's cards bottom to top as the board shows them, e.g. "5C (AD) 10S*".</summary>
    protected string Cards(string holder) => Line(Host.View(), holder);

    /// <summary>Deals a number through the number input, as the player does.</summary>
    protected string Deal(int number) => Run("press Number", "type " + number, "key enter");

    /// <summary>Every holder line of the board, as the player sees it.</summary>
    protected string Board() => string.Join("\n", Host.View().Split('\n').Where(l => l.StartsWith("  ")));

    protected static string ConsoleLine(string view) => view.Split('\n').First(l => l.StartsWith("console:"));

    protected static string Line(string view, string holder)
    {
        string line = view.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(holder + ":") || l.StartsWith(holder + "("));
        return line == null ? null : line.Substring(line.IndexOf(':') + 1).Trim();
    }

    public void Dispose()
    {
        Assert.Empty(UnityEngine.EngineHost.Errors);
        try { Directory.Delete(itsRoot, true); } catch (IOException) { }
    }
}
