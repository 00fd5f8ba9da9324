// Reads commands from standard input, one a line, and prints what the game shows after each.
using System;
using System.Text;

internal static class Program
{
    public static int Main()
    {
        Console.OutputEncoding = new UTF8Encoding(false);
        Console.InputEncoding = new UTF8Encoding(false);
        var host = new GameHost();
        Console.Write(host.Start());
        string line;
        while (!host.Quitting && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            Console.Write(host.Execute(line));
        }
        if (!host.Quitting)
        {
            host.Quit();
            Console.WriteLine("window closed");
        }
        return 0;
    }
}
