using System;
using UnityEngine;

/// <summary>
/// The example that does the engine's part: reads one command a line from standard input.
/// The first argument, if given, is the data folder (default: the repository's Assets).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        GameHost host = new GameHost(args.Length > 0 ? args[0] : GameHost.FindAssets());
        Console.Write(host.Execute("show"));
        string line;
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.Write(host.Execute(line));
        }
    }
}
