// Stand-in for the engine's player: the program's start. It sets up the engine stand-in, loads the first
// scene (GoeLogo) and runs frames at a fixed time step until the game quits or the frame limit is reached,
// printing the engine's log. Without --server it starts the game server stand-in (stubs/Server) on 127.0.0.1.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = 600;
        string data = Path.Combine(Directory.GetCurrentDirectory(), "playerdata");
        string server = null;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--frames": frames = int.Parse(args[++i]); break;
                case "--data": data = args[++i]; break;
                case "--server": server = args[++i]; break;
                default:
                    Console.Error.WriteLine("usage: Player [--frames N] [--data DIR] [--server http://127.0.0.1:PORT/]");
                    return 2;
            }
        }
        Directory.CreateDirectory(data);
        GameServerStandIn.GameServer local = null;
        if (server == null)
        {
            local = new GameServerStandIn.GameServer(GameServerStandIn.GameServer.FreePort());
            local.Start();
            server = local.BaseUrl;
        }
        Console.WriteLine("Game server: " + server);
        SceneTable.ServerUrl = server.EndsWith("/") ? server : server + "/";
        EngineHost.Reset();
        EngineHost.DataPath = data;
        EngineHost.LogWritten += Print;
        SceneTable.Install();
        Application.LoadLevel("GoeLogo");
        for (int f = 0; f < frames && !EngineHost.QuitRequested; f++)
        {
            EngineHost.Step();
        }
        Print(null);
        if (local != null) local.Stop();
        Console.WriteLine("Player stopped after " + Time.frameCount + " frames");
        return 0;
    }

    static string last;
    static int repeats;

    /// <summary>Prints a log line; a line the same as the one before is counted instead.</summary>
    static void Print(string line)
    {
        if (line != null && line == last)
        {
            repeats++;
            return;
        }
        if (repeats > 0)
        {
            Console.WriteLine("  (the line above " + repeats + " more times)");
        }
        repeats = 0;
        last = line;
        if (line != null)
        {
            Console.WriteLine(line);
        }
    }
}
