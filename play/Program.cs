// The start: builds the game's scene on the engine stand-in, then plays the typed
// commands read from standard input, one a line, until quit or the end of input.
using System;

public static class Program
{
    public static void Main()
    {
        var host = new Host(Console.Out);
        host.Build();
        Console.WriteLine("Commands: screen, tap VIEW, click PANEL NAME, press PATH, draw X,Y X,Y ..., key KEY, wait SECONDS, quit");
        string line;
        while ((line = Console.ReadLine()) != null && host.Execute(line))
        {
        }
    }
}
