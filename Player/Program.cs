// Stand-in for the engine's player program (the start): builds the scene and runs typed commands, a frame each.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: dotnet run --project Player [-- --server URL] [--data DIR] [--script FILE]. Builds
/// the scene and runs one command a line from standard input or the script.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string server = null, data = "save", script = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--server": server = args[i + 1]; break;
                case "--data": data = args[i + 1]; break;
                case "--script": script = args[i + 1]; break;
                default:
                    Console.Error.WriteLine("usage: Player [--server URL] [--data DIR] [--script FILE]");
                    return 2;
            }
        }

        Scene.Build(data, server);
        Runner runner = new Runner(Console.Out) { Echo = script != null };
        using (TextReader input = script != null ? File.OpenText(script) : Console.In)
        {
            // The first frame runs the Starts.
            runner.Frame();
            string line;
            while (!runner.Done && !PlayerLoop.Quit && (line = input.ReadLine()) != null)
                runner.Run(line);
        }
        return 0;
    }
}
